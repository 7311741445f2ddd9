using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Room screen and match flow: player slots, the kick menu, start and restart, team score, and
/// detecting when the whole team is dead.
/// </summary>
public class RoomHandler : MonoBehaviour {

    public GameObject hud1;
    public GameObject hud2;
    public GameObject roomOpeningScreen;
    public Text roomNameTitle;
    public Text teamScoreView;

    /// <summary>
    /// One entry per room slot, indexed like playersInRoom. A value of 2 marks that player as dead,
    /// set when event 4 arrives. The size of 4 matches the "/4" room limit.
    /// </summary>
    public static int[] teamAlive = new int[4];
    public static bool isAllTeamDead = false;

    public static int teamScore = 0;
    

    // a list of player slots
    public Button[] playerSlots;
    public Text[] playerButtonsText;
    public Text playersCountTitle;


    // options menu
    public GameObject optionsMenu;
    public Text optionsMenuTitle;

    // starting 
    public Button startButton;
    public Button restartButton;

    // end game screen
    public Text[] otherPlayersPanel;



    PhotonPlayer[] playersInRoom;
    PhotonPlayer[] lastPlayersInRoom;
    Button lastHighlightedPlayer;

    string highlightedPlayer;
    int highlightedPlayerIndex;

    float TimerForRefreshPlayers = 3;
    bool loadedPlayers;
    bool joinedRoom;

    public static bool gotKicked;

    // the player rig, network-instantiated on joining
    public string playerPrefabName;

    // Use this for initialization
    void Start () {
        roomOpeningScreen.SetActive(true);
    }

    private void Awake()
    {
        // Routes Photon RaiseEvent traffic to OnEvent: codes 4, 5, 7 and 8, until OnDestroy.
        PhotonNetwork.OnEventCall += this.OnEvent;
    }

    private void OnJoinedRoom()
    {
        joinedRoom = true;
        gotKicked = false;
        roomNameTitle.text = PhotonNetwork.room.Name;
        PhotonNetwork.Instantiate(playerPrefabName, Vector3.zero, Quaternion.identity, 0);

        // get all players in room

        playersInRoom = PhotonNetwork.playerList;
        // Assumes no more players than playerSlots and playerButtonsText entries. An extra player
        // throws IndexOutOfRange.
        playersCountTitle.text = "Players: " + playersInRoom.Length + "/4";

        // for each player, we found according to the amount of players in the room and show it on the button
        for (int i = 0; i < playersInRoom.Length; i++)
        {

            // show the name in nickname of the player
            playerButtonsText[i].text = playersInRoom[i].NickName;
            // The local player is matched by ID, so a remote player with the same nickname is
            // shown white.
            if (playersInRoom[i].ID == PhotonNetwork.player.ID)
            {
                // if that player is the local player, make the button grey to show that it is the local player
                playerSlots[i].image.color = new Color32(156, 156, 156, 255);
            }
            else
            {
                // if its not, make it white
                playerSlots[i].image.color = new Color32(255, 255, 255, 255);
            }

            // set the buttons name in the editor to the player's nickname
            playerSlots[i].name = playersInRoom[i].NickName;

        }


    }

    public void StartGame()
    {

        // Only the master starts the match. It applies the start locally here, while other clients
        // apply the same steps when event 5 arrives.
        if (PhotonNetwork.player.IsMasterClient)
        {
            GunScriptMP.hasGameStarted = true;
            roomOpeningScreen.SetActive(false);
            hud1.SetActive(true);
            hud2.SetActive(true);

            for (int j = 0; j < playersInRoom.Length; j++)
            {
                otherPlayersPanel[j].text = playersInRoom[j].NickName;
            }

            // Event 5 means the match has started. It has no content and is sent reliably.
            PhotonNetwork.RaiseEvent(5, string.Empty, true, RaiseEventOptions.Default);
        }
    }


    /// <summary>
    /// Event codes: 4 marks the sender's slot dead, 5 starts the match, 7 prepends a kill-feed line
    /// so the newest is on top, and 8 only sets the started flag.
    /// </summary>
    private void OnEvent(byte eventCode, object content, int senderId)
    {
        if(eventCode == 4)
        {
            Debug.Log("player " + senderId + "has died");
            for(int i = 0; i < playersInRoom.Length; i++)
            {
                // Death is mapped from the actor ID to this client's slot order, so teamAlive
                // follows whatever order playersInRoom had.
                if(playersInRoom[i].ID == senderId)
                {
                    teamAlive[i] = 2;
                }
            }
        }

        Debug.Log("event 2 called");
        // if the event is called 5, then the master client has started the game!
        if (eventCode == 5)
        {
            Debug.Log("game has started");
            GunScriptMP.hasGameStarted = true;
            roomOpeningScreen.SetActive(false);
            hud1.SetActive(true);
            hud2.SetActive(true);

            for (int i = 0; i < playersInRoom.Length; i++)
            {
                otherPlayersPanel[i].text = playersInRoom[i].NickName;
            }
        }

        if(eventCode == 7)
        {
            GunScriptMP.killfeedText = content.ToString() + "\n" + GunScriptMP.killfeedText; 
        }

        if(eventCode == 8)
        {
            GunScriptMP.hasGameStarted = true;
        }
    }

    // function to open the options to kick player
    public void ClickSlotButton(int playerIndex)
    {

        // Clicking an empty slot resets its label to "Slot #n" and closes the options menu.
        if (playerIndex < playersInRoom.Length)
        {
            // if there is a player in the button
            Debug.Log("clicked on player: " + playersInRoom[playerIndex]);

            // set the current player to the player we are handling
            highlightedPlayer = playerSlots[playerIndex].name;
            highlightedPlayerIndex = playerIndex;
            if (playersInRoom[playerIndex].ID == PhotonNetwork.player.ID)
            {
                optionsMenuTitle.text = playersInRoom[playerIndex].NickName + " (You)";
            }
            else
            {
                optionsMenuTitle.text = playersInRoom[playerIndex].NickName;
            }

            // open the player options
            optionsMenu.SetActive(true);
        }
        else
        {
            playerButtonsText[playerIndex].text = "Slot #" + (playerIndex + 1);
            playerSlots[playerIndex].name = "Slot " + (playerIndex + 1);
            optionsMenu.SetActive(false);
        }

        
    }

    public void HideDeathMenu()
    {
        GunScriptMP.showDeathMenu = false;
    }

    public void KickPlayer()
    {
        // Uses the index stored by the last ClickSlotButton. Because RefreshPlayers replaces
        // playersInRoom every 3 seconds, it targets whoever holds that slot now.
        PhotonNetwork.CloseConnection(playersInRoom[highlightedPlayerIndex]);

    }

    // Update is called once per frame
    void Update() {

        // Nothing to show until OnJoinedRoom has filled the player list.
        if (playersInRoom == null) return;

        // only the master client can use the start button
        if (!PhotonNetwork.player.IsMasterClient)
        {
            startButton.interactable = false;

        }
        else
        {
            startButton.interactable = true;
        }

        int scoreSum = 0;
        // Once the team is dead the score stops updating, so the summary keeps the final total.
        if (!isAllTeamDead)
        {
            for (int i = 0; i < playersInRoom.Length; i++)
            {
                scoreSum += playersInRoom[i].GetScore();
            }
            teamScore = scoreSum;
        }
        teamScoreView.text = "Team Score: " + teamScore;
        // refresh the players every n seconds
        TimerForRefreshPlayers -= Time.deltaTime;
        // Player list and slot labels are rebuilt every 3 seconds.
        if (TimerForRefreshPlayers <= 0)
        {
            RefreshPlayers();
            TimerForRefreshPlayers = 3;
        }

        // if the player no longer exists, take him back to the lobby scene
        if (!PhotonNetwork.inRoom)
        {
            // joinedRoom stops a client that has not joined yet from being sent away. Losing the
            // room after joining is treated as being kicked.
            if (joinedRoom){
                gotKicked = true;
                SceneManager.LoadScene("Lobby");
            }

        }

        // Counts slots marked dead. When the count equals the player count the team is dead, and
        // this class only ever sets the flag to true.
        int dead = 0;

        for(int i = 0; i < teamAlive.Length; i++)
        {
            if (teamAlive[i] == 2)
            {
                dead++;
            }
        }

        if (dead == playersInRoom.Length)
        {
            Debug.Log("all team is dead");
            isAllTeamDead = true;
        }

        Debug.Log(teamAlive[0] + ", " + teamAlive[1] + ", " + teamAlive[2] + ", " + teamAlive[3]);

        // Runs every frame while the team is dead: it hides the HUD, shows the shared death panel
        // and asks GunScriptMP for the summary again.
        if (isAllTeamDead)
        {
            // hide the hud
            hud1.SetActive(false);
            hud2.SetActive(false);
            GunScriptMP.globalDeathMenuPanel = true;
            GunScriptMP.showDeathMenu = false;

            // if the player is a master client, then let him restart
            if (PhotonNetwork.player.IsMasterClient)
            {
                restartButton.interactable = true;
                restartButton.GetComponentInChildren<Text>().text = "Mount LMG";
            }
            else
            {
                restartButton.interactable = false;
                restartButton.GetComponentInChildren<Text>().text = "Waiting for room admin";
            }


            GunScriptMP.GetMatchSummary();
        }

        // otherwise if the match hasn't ended, and it isnt the first time the player is joining a mounted gun - then let him start the game
        if (!isAllTeamDead && GunScriptMP.numOfGames >= 1)
        {
            hud1.SetActive(true);
            hud2.SetActive(true);
        }
    }

    public void PauseGame()
    {
        GunScriptMP.showHelmetImage = false;
        GunScriptMP.showPauseMenu = true;

    }

    public void ResumeGame()
    {
        GunScriptMP.showHelmetImage = true;
        GunScriptMP.showPauseMenu = false;
        Time.timeScale = 1;
    }

    // Called every few seconds, rechecks the players list, and finds which players left and which joined!
    private void RefreshPlayers()
    {
        // first, we get a list of all last players in the room
        lastPlayersInRoom = playersInRoom;

        // then after we refreshed the list of players
        playersInRoom = PhotonNetwork.playerList;
        playersCountTitle.text = "Players: " + playersInRoom.Length + "/4";

        if (lastPlayersInRoom != playersInRoom)
        {

            for (int i = 0; i < playersInRoom.Length; i++)
            {
                playerButtonsText[i].text = playersInRoom[i].NickName;

                playerSlots[i].name = playersInRoom[i].NickName;

            }
            // slots left by players who have gone are empty again
            for (int i = playersInRoom.Length; i < playerSlots.Length; i++)
            {
                playerButtonsText[i].text = "Slot #" + (i + 1);
                playerSlots[i].name = "Slot " + (i + 1);
            }
        }
    }

    /// <summary>
    /// If the master leaves, hand the role to the first other player so the room keeps someone able
    /// to start and restart. Events stop reaching this handler.
    /// </summary>
    private void OnDestroy()
    {
        PhotonNetwork.OnEventCall -= this.OnEvent;

        // this function makes sure that if the game room is deleted because the master client disconnected
        // then the first player in the other players list becomes the new master client
        if (PhotonNetwork.player.IsMasterClient)
        {

            bool setNewMaster = false;
            for (int j = 0; j < PhotonNetwork.playerList.Length && !setNewMaster; j++)
            {
                if (PhotonNetwork.playerList[j] != PhotonNetwork.player)
                {
                    PhotonNetwork.SetMasterClient(PhotonNetwork.playerList[j]);
                    setNewMaster = true;
                }
            }
        }
    }

    public void LeaveRoom()
    {
        if (PhotonNetwork.player.IsMasterClient)
        {

            bool setNewMaster = false;
            for (int j = 0; j < PhotonNetwork.playerList.Length && !setNewMaster; j++)
            {
                if (PhotonNetwork.playerList[j] != PhotonNetwork.player)
                {
                    PhotonNetwork.SetMasterClient(PhotonNetwork.playerList[j]);
                    setNewMaster = true;
                }
            }
        }

        // The master hand-off above must come first, because after leaving this client can no
        // longer change the master.
        PhotonNetwork.LeaveRoom();
        SceneManager.LoadScene("Lobby");
    }
}
