using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Lobby: connects to Photon, takes the nickname and the room name, and creates or joins that
/// room. RoomHandler gets OnJoinedRoom in the "Multiplayer" scene.
/// </summary>
public class LobbyHandler : MonoBehaviour {

    // Read by GunScriptMP.DeployEnemy.
    public static bool hasCreatedTheRoom;

    public InputField nickname;
    public InputField roomName;

    void Start () {
        PhotonNetwork.ConnectUsingSettings("1.0");
        nickname.text = PlayerPrefs.GetString("playerNickname");
    }

    public void CreateRoom()
    {
        SetNickname();
        // Four slots on the room screen, four places in RoomHandler.teamAlive.
        hasCreatedTheRoom = PhotonNetwork.CreateRoom(roomName.text, new RoomOptions() { MaxPlayers = 4 }, null);
        if (hasCreatedTheRoom) SceneManager.LoadScene("Multiplayer");
    }

    public void JoinRoom()
    {
        SetNickname();
        hasCreatedTheRoom = false;
        if (PhotonNetwork.JoinRoom(roomName.text)) SceneManager.LoadScene("Multiplayer");
    }

    void SetNickname()
    {
        PhotonNetwork.playerName = nickname.text;
        PlayerPrefs.SetString("playerNickname", nickname.text);
    }
}
