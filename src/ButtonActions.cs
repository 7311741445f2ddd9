/*
 * UI button handlers that load a scene and reset Time.timeScale to 1; the lobby path also leaves
 * the Photon room and clears the shared menu flags.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class ButtonActions : MonoBehaviour {

    public void GoToScene(string scene)
    {
        SceneManager.LoadScene(scene);
        Time.timeScale = 1;
    }

    public void ReturnToLobby()
    {
        SceneManager.LoadScene("Lobby");
        PhotonNetwork.LeaveRoom();

        GunScriptMP.showDeathMenu = false;
        GunScriptMP.showPauseMenu = false;
        Time.timeScale = 1;
    }


}
