using UnityEngine;
using UnityEngine.SceneManagement;
using GooglePlayGames;

/// <summary>
/// Main menu: signs in to Play Games at start and opens the game scene with VR off or on. Both
/// flags are static, so the game scene reads what the menu set.
/// </summary>
public class OpenScene : MonoBehaviour {

    public static bool isVrActive;
    public static bool isSignedToGP;

    void Start () {
        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate((bool success) => {
            isSignedToGP = success;
            Debug.Log("signed in to Play Games: " + success);
        });
    }

    public void OpenGame()
    {
        isVrActive = false;
        SceneManager.LoadScene("Game");
    }

    public void OpenVR()
    {
        isVrActive = true;
        SceneManager.LoadScene("Game");
    }
}
