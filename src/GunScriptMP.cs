/*
 * Drives one player's gun in a Photon multiplayer round. The owning copy reads fire input and
 * raycasts each shot to damage tagged targets and change the score. It also detects its own death
 * when a hostile overlaps it, and the master client's copy spawns hostiles on a countdown that
 * shortens as the score grows. Round state lives in static fields shared with other scripts;
 * StartOver resets it, clears tagged network objects and, from the second round, tells other
 * clients to restart. The best session score and team-kill count are kept as a "score,kills" UTF-8
 * string in a Play Games saved game, and SaveToCloud and LoadFromCloud share one callback that
 * writes or reads depending on m_saving.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using GooglePlayGames.BasicApi.Multiplayer;
using System.Text;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.XR;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using ExitGames.Client.Photon;

/// <summary>
/// Per-player weapon. Input, death checks, music and score publishing run only on the owning copy
/// (photonView.isMine). The spawn timer below runs on every copy, but only the master client's own
/// copy instantiates hostiles.
/// </summary>
public class GunScriptMP : Photon.MonoBehaviour {

	public Transform barrel;
	public GameObject bulletEmitter;
	public GameObject bullet;
	public GameObject enemyPrefab;
	/// <summary>
	/// Gate for automatic fire: it is set when a shot starts and cleared by FireAuto after delay
	/// seconds, so holding Fire1 fires at most once per delay.
	/// </summary>
	private bool fired = false;
	public static bool isAlive;
	/// <summary>
	/// Seconds until the next hostile spawn attempt; Update counts it down and resets it to between
	/// 1.5 and 4 seconds depending on userScore.
	/// </summary>
	public float Timer = 0;
	public int maxEnemies;
    public float bulletForce;
	public float range;
    public float delay;
	public int speedOfEnemy;
	/// <summary>
	/// Set from the score tiers in Update, from 20 at over 500 points up to 80 at over 3000, and
	/// only assigned when a tier is passed.
	/// </summary>
	public static int speedBonus = 0;
	public float enemySpeed;
	/// <summary>
	/// Index into spawns for DeployEnemy, advanced on each call.
	/// </summary>
	private int count = 0;

	public string enemyPrefabName;
	public string bulletPrefabName;
	public string smokePrefabName;
	public string muzzlePrefabName;
	public string blitzPrefabName;

	private Vector3[] spawns = new Vector3[2] { new Vector3(6, 1, 8), new Vector3(10, 1,4) };

	public Text killfeed;
    public Text score;


    public Text scoreDetails;

    public GameObject deathMenu;
    public GameObject blitzShield;
    public GameObject mainCamera;

    public GameObject rightHitmarker;
    public GameObject leftHitmarker;
    public static bool gyroActive = false;

    private Image rightHitmarkerImage;
    private Image leftHitmarkerImage;

    /// <summary>
    /// Kills counted toward the 30-kills achievement, incremented for each Enemy-tagged kill in
    /// FireAuto.
    /// </summary>
    private int killsForAch = 0;
    private int currentEnemies = 0;

    public AudioSource shot;
    public AudioSource remoteShield;
    public AudioSource lmgMounted;
    public GameObject muzzle;
    public AudioSource hitSound;
    public AudioSource[] deathSounds;
    public AudioSource music;
	public AudioSource[] underPressure;
	private bool[] pressureSounds;

	/// <summary>
	/// Best score on this device: loaded from SaveLoad in Start, raised in Update and written back
	/// in OnApplicationPause.
	/// </summary>
	private int usersHighScore;
    /// <summary>
    /// Static so other scripts can read the current round's score; StartOver zeroes it and Update
    /// publishes it as the Photon player score while alive.
    /// </summary>
    public static int userScore = 0;
    public static string scoreDetailed;
    public static string killfeedText;

    public static bool showDeathMenu;
	public static bool showHelmetImage;
	public static bool showPauseMenu;
	public static bool activeHitmarker;
	public static string hitmarkerName;
    public static bool enableDeathCam = false;
	public static bool globalDeathMenuPanel;


	public GameObject helmetImage;

    private int activeEnemies = 0;
    /// <summary>
    /// Seconds of the current round, advanced only by the owning copy while the team is not all
    /// dead, and zeroed by StartOver.
    /// </summary>
    public static float matchTime = 0f;
    public Material[] materials = new Material[26];

	public GameObject pauseMenu;
	public GameObject inflateMenu;
	public GameObject pauseButton;
	public GameObject smoke;

	public GameObject reviveButton;
	public GameObject targetForBots;

	public Text controlsText;
	/// <summary>
	/// Camera rotation captured in Start, restored by CenterCamera and StartOver.
	/// </summary>
	private Quaternion startRotation;

	public Camera deathCamera;
	public GameObject vrDeathMenu;

	private int teammatesKilled;
	private int cloudTeammatesKilled;
	/// <summary>
	/// Highest score this player reached at a death this session; this is the value sent to the
	/// leaderboard and the cloud save.
	/// </summary>
	private int userMaxSessionScore;
	/// <summary>
	/// Score read back from the cloud save, 0 until a load succeeds; a save happens only when the
	/// session best beats it.
	/// </summary>
	private int scoreFromCloud = 0;

	/// <summary>
	/// Read when an open completes, so whichever of SaveToCloud or LoadFromCloud ran last decides
	/// whether that callback writes or reads.
	/// </summary>
	private bool m_saving = false;

	public static string matchSummaryString = string.Empty;

	/// <summary>
	/// Name of the saved game used for both reading and writing.
	/// </summary>
	private string filename = "userBestScore";

    private int injureOrDead = 0;
    /// <summary>
    /// Rounds started by StartOver; hostile spawning waits for 1 and the restart event for 2.
    /// </summary>
    public static int numOfGames = 0;


    public static bool isEveryoneDead = false;

    /// <summary>
    /// Seconds left in the 30-kills achievement window, counted down in Update.
    /// </summary>
    public float TimerForAch = 60f;

	private int playerToWatch = 1;
	public static bool hasGameStarted;

    // Use this for initialization
	void Start () {
		this.gameObject.SetActive (true);
		// A copy owned by another client disables the camera on its parent, so only the local
		// player's own view renders.
		if (!photonView.isMine) {
			this.transform.parent.GetComponent<Camera> ().enabled = false;
        }
		Debug.Log("is player mine: " + this.photonView.isMine + ", id: " +this.photonView.viewID);


		XRSettings.enabled = false;
		this.pressureSounds = new bool[2];
		this.pressureSounds[0] = false;
		this.pressureSounds [1] = false;
		// isAlive starts false, so play begins only when Update's hasGameStarted check calls
		// StartOver.
		isAlive = false;
        this.count = 0;
		userScore = 0;
		this.activeEnemies = 0;
        this.currentEnemies = 0;
		this.startRotation = this.mainCamera.transform.rotation;

        // The local best comes from SaveLoad; the cloud load then runs asynchronously and fills
        // scoreFromCloud and teammatesKilled when it finishes.
        SaveData sav = SaveLoad.LoadUserScore();
		this.usersHighScore = sav.userHighScore;
		Debug.Log ("last high score: " + sav.userHighScore);

        if (OpenScene.isSignedToGP)
        {
            // Reported only when the OpenScene flag says the player is signed in to Google Play;
            // the callback ignores the result.
            Social.ReportProgress("ACHIEVEMENT_ID_SIGNED_IN", 100.0f, (bool success) =>
            {

            });

        }
        this.LoadFromCloud();
	}

	public void PostToLeaderBoard() {

		// Submits the session best, not the current round's score.
		Social.ReportScore(this.userMaxSessionScore, "LEADERBOARD_ID_POINTS_PER_SESSION", (bool success) => {

		});
	}

	public void PauseGame(){
		showHelmetImage = false;
		showPauseMenu = true;
	}
	
	public void ResumeGame(){
		showHelmetImage = true;
		showPauseMenu = false;
		// ResumeGame restores Time.timeScale to 1, while PauseGame only flips the display flags
		// and leaves timeScale as it is.
		Time.timeScale = 1;
	}

	void DeployEnemy() {
		// Spawns only when this client created the room and is still in it.
		if (LobbyHandler.hasCreatedTheRoom && PhotonNetwork.inRoom) {
			Vector3 enemySpawn = spawns [this.count];
			this.count++;

			// Re-rolls inside the -5 to 5 square while both x and z exceed 3; for example (6,1,8)
			// is replaced, while (-2,1,4) is kept.
			while (enemySpawn.x > 3 && enemySpawn.z > 3) {
				enemySpawn = new Vector3 (UnityEngine.Random.Range (-5f, 5f), 1, UnityEngine.Random.Range (-5f, 5f));

			}

			// Faces the new enemy toward this gun on the horizontal plane; zeroing y keeps it
			// upright.
			var lookPos = this.transform.position - enemySpawn;
			lookPos.y = 0;
			var rotation = Quaternion.LookRotation (lookPos);
			PhotonNetwork.Instantiate (this.enemyPrefabName, enemySpawn, rotation, 0);

			currentEnemies++;
		}
	}


	void FixedUpdate() {

	}

	private void InflatePauseMenu(GameObject button) {
		Debug.Log ("trying to play animation");
		// The pause menu is shown only if the button's Animation reports it is playing right after
		// Play.
		Animation myAnim = button.GetComponent<Animation> ();
		myAnim.Play ();

		if (myAnim.isPlaying) {
			this.pauseMenu.SetActive (true);
		}
	}
	// Update is called once per frame
	void Update () {

		// hasGameStarted is a one-shot request: when it is set while the player is not alive,
		// StartOver begins a round and the flag is cleared so this runs once.
		if (hasGameStarted && !isAlive) {
			StartOver ();
			hasGameStarted = false;
		}
		
        if (photonView.isMine)
        {
            if (!RoomHandler.isAllTeamDead)
            {
                // The match clock stops once the whole team is dead.
                matchTime += Time.deltaTime;
            }
			
			if (isAlive)
            {
                // Publishes the local score as this player's Photon score every frame while alive,
                // so other clients and GetMatchSummary see it.
                ScoreExtensions.SetScore(PhotonNetwork.player, userScore);
                enableDeathCam = false;
				showHelmetImage = true;
				// Death test: any collider tagged Enemy or blitz within 1 unit of the gun kills
				// the player.
				Collider[] hitColliders = Physics.OverlapSphere (transform.position, 1.0f);
                int i = 0;
                while (i < hitColliders.Length)
                {
					
					// Dies once, however many reach the player in the same frame.
					if (isAlive && (hitColliders[i].transform.tag == "Enemy" || (hitColliders[i].transform.tag == "blitz")))
                    {
						
						isAlive = false;
                        
                        injureOrDead += 1;

                        // Slot indexed by this player's place in the player list, as event 4 marks
                        // them. StartOver clears slots 0 to 3.
                        RoomHandler.teamAlive[Array.IndexOf(PhotonNetwork.playerList, PhotonNetwork.player)] = 2;
                        showHelmetImage = false;
                        enableDeathCam = true;

						// Tells other clients that this player died, with this player's nickname
						// as the payload.
						PhotonNetwork.RaiseEvent(4, PhotonNetwork.player.NickName, true, RaiseEventOptions.Default);
						
                        Debug.Log("raise death event");
                        Social.ReportScore(this.teammatesKilled, "LEADERBOARD_ID_TEAM_KILLS", (bool success) => {

                        });


						if (OpenScene.isVrActive) {
							this.vrDeathMenu.SetActive (true);
						}
                        // userMaxSessionScore becomes the larger of itself and this round's score;
                        // for example, a best of 800 and a death at 950 give 950.
                        if (userMaxSessionScore == 0)
                        {
                            this.userMaxSessionScore = userScore;
                        }
                        else {

                            if (userScore > userMaxSessionScore) {
                                this.userMaxSessionScore = userScore;
                            }
                        }
                        // Saves and posts only when this death set or matched the session best and
                        // that best beats the cloud value; with best 950 and cloud 600 it saves,
                        // while a later death at 700 does not.
                        if (userScore == userMaxSessionScore && userScore > scoreFromCloud) {
                            this.SaveToCloud();
                            this.PostToLeaderBoard();
                        }

                        // An int Random.Range excludes its upper bound, so this picks death sound
                        // 0 or 1.
                        int randomSound = UnityEngine.Random.Range(0, 2);


						this.deathSounds [randomSound].Play ();

						if (photonView.isMine) {
							music.Stop ();
						}

						if (!OpenScene.isVrActive) {
							showHelmetImage = false;
						}
						if (!OpenScene.isVrActive) {
							showDeathMenu = true;
						}

                        // When the whole team is down, every Rigidbody in the scene is stopped.
                        if (RoomHandler.isAllTeamDead)
                        {
                            var gameObjects = FindObjectsOfType<GameObject>();
                            for (int k = 0; k < gameObjects.Length; k++)
                            {
                                Rigidbody rb = gameObjects[k].GetComponent<Rigidbody>();
                                if (rb != null)
                                {
                                    rb.velocity = new Vector3(0, 0, 0);
                                }

                            }
                        }
                        
                    }

					// Friend-tagged objects inside the sphere are destroyed over the network
					// instead of killing the player.
					if (hitColliders [i].transform.tag == "Friend") {
						PhotonNetwork.Destroy (hitColliders [i].gameObject);
					}

                    i++;
                }
            }

			if (!music.isPlaying && isAlive && photonView.isMine) {
				music.Play ();
            }
            // Outside VR, firing needs isAlive; the VR branch below fires on Fire1 without that
            // check.
            if (!OpenScene.isVrActive) {
                if (Input.GetButton("Fire1") && !fired && isAlive)
                {
                    fired = true;
                    // The coroutine is started by name, so renaming FireAuto breaks this call
                    // without a compile error.
                    StartCoroutine("FireAuto");
                    shot.Play();

                }
                
            }
            else if(Input.GetButton("Fire1") && !fired) {
                fired = true;
                StartCoroutine("FireAuto");
                shot.Play();
            }
		}
		Timer -= Time.deltaTime;
		
		if (Timer <= 0) {
			// Keeps the device best score: a stored 0 is replaced by the current score, and
			// otherwise the larger value is kept.
			if (this.usersHighScore == 0) {
				this.usersHighScore = userScore;
			} else if (this.usersHighScore < userScore) {
				this.usersHighScore = userScore;
			}

            // Plays a pressure sound when the whole seconds of matchTime are a multiple of 5; 10.7
            // seconds gives 10, so it plays.
            if ((int)matchTime % 5 == 0)
            {
                int pressureSound = UnityEngine.Random.Range(0, 1);
                this.underPressure[pressureSound].Play();
            }
			// The candidate spawn lies in the -20 to 20 square and is re-rolled while both x and z
			// are under 15, so accepted points have x or z of at least 15; (16,1,-10) is kept and
			// (10,1,10) is re-rolled.
			Vector3 enemySpawn = new Vector3 (UnityEngine.Random.Range (-20f, 20f), 1, UnityEngine.Random.Range (-20f, 20f));
			
			while (enemySpawn.x < 15 && enemySpawn.z < 15) {
				enemySpawn = new Vector3 (UnityEngine.Random.Range (-20f, 20f), 1, UnityEngine.Random.Range (-20f, 20f));

			}

			var lookPos = this.transform.position - enemySpawn;
			lookPos.y = 0;
			var rotation = Quaternion.LookRotation (lookPos);

			// Truncating a float from 0 to 25 gives about 25 equal outcomes, and only 3 picks the
			// blitz prefab, so roughly one spawn in 25 is a blitz.
			int randomHostile = (int) (UnityEngine.Random.Range (0f, 25f));

			// Hostiles spawn only from the master client's own copy, and only after the first StartOver.
			if (PhotonNetwork.player.IsMasterClient && photonView.isMine && numOfGames >= 1) { 
				if (randomHostile == 3) {

					var currentEnemy = PhotonNetwork.Instantiate (this.blitzPrefabName, enemySpawn, transform.rotation, 0);

					// Spawned hostiles face targetForBots rather than this gun.
					currentEnemy.transform.LookAt (targetForBots.transform);
					currentEnemies++;


                    // activeEnemies counts only spawns whose instance is tagged Enemy or blitz.
                    if (currentEnemy.transform.tag == "Enemy" || currentEnemy.transform.tag == "blitz")
                    {
                        activeEnemies++;
                    }
				} else {

					var currentEnemy = PhotonNetwork.Instantiate (this.enemyPrefabName, enemySpawn, transform.rotation, 0);

					if (currentEnemy == null) {
						Debug.Log ("hostile is null");
					}

					currentEnemy.transform.LookAt (targetForBots.transform);
					currentEnemies++;


                    if (currentEnemy.transform.tag == "Enemy" || currentEnemy.transform.tag == "blitz")
                    {
                        activeEnemies++;
                    }

				}
			}
			// The tiers are separate ifs checked upward, so the highest exceeded threshold wins: a
			// score of 1200 passes 500 and 1000, giving a 2.8 second timer and speedBonus 40.
			Timer = 4;
            if (userScore > 500)
            {
                Timer = 3.5f;
				speedBonus = 20;
            }
			if (userScore > 1000)
			{
				Timer = 2.8f;
				speedBonus = 40;

            }
			if (userScore > 1500)
			{
				Timer = 2.4f;
				speedBonus = 50;
            }
            if (userScore > 2000)
            {
                Timer = 2f;
				speedBonus = 70;
            }
            if (userScore > 3000)
            {
                Timer = 1.5f;
				speedBonus = 80;
            }
		}
        this.TimerForAch -= Time.deltaTime;
        // Reported on every frame where 30 kills have been reached while the 60-second window is
        // still open and the player is alive and signed in.
        if(TimerForAch > 0 && isAlive && killsForAch >= 30 && OpenScene.isSignedToGP)
        {
            Social.ReportProgress("ACHIEVEMENT_ID_30_KILLS_IN_A_MINUTE", 100.0f, (bool success) =>
            {

            });
        }
	}

	void OnApplicationQuit()
	{
        // Signs out of Google Play Games when the application quits.
        GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
    }

	void OnApplicationPause() {
		// Writes the device best locally, then starts a cloud load; that load finishes later, so
		// the comparison below uses the scoreFromCloud already held.
		SaveLoad.Save (usersHighScore);

		this.LoadFromCloud ();
		if (userMaxSessionScore > scoreFromCloud) {
			this.SaveToCloud ();
			this.PostToLeaderBoard ();
		}
	}

	public void ShowLeaderboard() {
		Social.ShowLeaderboardUI ();	
	}


	void OpenSavedGame(string fname) {
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		savedGameClient.OpenWithAutomaticConflictResolution(fname, DataSource.ReadCacheOrNetwork,
			ConflictResolutionStrategy.UseOriginal, OnSavedGameOpened);
	}

	public void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game) {
	}

	public bool Authenticated {

		get {
			// True when the Social platform's local user is signed in; SaveToCloud returns without
			// opening the file otherwise.
			return Social.Active.localUser.authenticated;
		}
	}

	void SaveGame (ISavedGameMetadata game, byte[] savedData) {
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

		SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
		builder = builder
			.WithUpdatedDescription("Saved game at " + DateTime.Now);



		byte[] val = System.BitConverter.GetBytes(GunScriptMP.userScore);
    }

    void SaveToCloud()
	{
		if (!Authenticated) {
			return;
		}
		Debug.Log ("Saving to cloud.. filename: " + this.filename);
		// Open the file to get the cloud metadata.
		m_saving = true;
		((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(
			this.filename,
			DataSource.ReadCacheOrNetwork,
			ConflictResolutionStrategy.UseOriginal,
			SavedGameOpened);
	}

	public void LoadFromCloud()
	{

		Debug.Log ("Loading game progress from the cloud.");
		// Clearing m_saving makes SavedGameOpened read the file instead of writing it.
		m_saving = false;
		((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(
			this.filename,
			DataSource.ReadCacheOrNetwork,
			ConflictResolutionStrategy.UseOriginal,
			SavedGameOpened);
	}

	void SavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game) {
		if (status == SavedGameRequestStatus.Success) {
			if (m_saving) {

				// The saved text is the session best and the team-kill total joined by a comma:
				// best 1500, teammatesKilled 2 and cloudTeammatesKilled 1 give "1500,3", the form
				// MergeWith parses.
				byte[] data = ToBytes(userMaxSessionScore + "," + (teammatesKilled + cloudTeammatesKilled));

				SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
				// An empty builder leaves the metadata as it was, so only the data is replaced.
				SavedGameMetadataUpdate updatedMetadata = builder.Build();
				((PlayGamesPlatform)Social.Active).SavedGame.CommitUpdate(game, updatedMetadata, data, SavedGameWritten);

			} else {
				((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(game, SavedGameLoaded);
			}
		} else {
			Debug.LogWarning("Error opening game: " + status);
		}
	}

	void SavedGameLoaded(SavedGameRequestStatus status, byte[] data) {
		if (status == SavedGameRequestStatus.Success) {

			Debug.Log ("SaveGameLoaded, success=" + status);
			// A successful read hands the raw bytes to ProcessCloudData, which decodes and merges
			// them.
			ProcessCloudData(data);

		} else {
			Debug.LogWarning("Error reading game: " + status);
		}
	}
	void SavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game) {
		if (status == SavedGameRequestStatus.Success) {
			Debug.Log("Game " + game.Description + " written");

		} else {
			Debug.LogWarning("Error saving game: " + status);
		}
	}


    void ProcessCloudData(byte[] cloudData)
	{

		// A null payload means nothing has been saved yet, and scoreFromCloud keeps its current
		// value.
		if (cloudData == null)
		{
			Debug.Log("No data saved to the cloud yet...");
			return;
		}
		Debug.Log("Decoding cloud data from bytes.");
		string stringFromCloud = FromBytes(cloudData);
		Debug.Log("Merging with existing game progress.");
		MergeWith(stringFromCloud);


	}

	byte[] ToBytes(string saveString)
	{
		// Uses UTF-8 here and in FromBytes, so a saved string reads back unchanged.
		return System.Text.Encoding.UTF8.GetBytes(saveString);
	}

	string FromBytes(byte[] bytes)
	{
		return System.Text.Encoding.UTF8.GetString(bytes);
	}

	void MergeWith(string other)
	{
		// For example, "1500,3" sets scoreFromCloud to 1500 and raises the local teammatesKilled to 3
		// if it is lower. Text without a comma makes Substring throw, and non-digits make
		// Int32.Parse throw.
		if (other != string.Empty)
		{
	
			this.scoreFromCloud = Int32.Parse(other.Substring(0, other.IndexOf(",")));


			this.teammatesKilled = Math.Max(this.teammatesKilled, Int32.Parse(other.Substring(other.IndexOf(",") + 1)));
			
		}
		else {
			this.scoreFromCloud = 0;
			Debug.Log("Loaded save string doesn't have any content");
		}
	}

	public void CenterCamera() {
		this.mainCamera.transform.rotation = this.startRotation;
	}

	public void changeControls() {
			
		// Flips the static control mode and updates the button label to match.
		gyroActive = !gyroActive;
		Debug.Log ("is gyro active: " +gyroActive);

		if (gyroActive) {
			controlsText.text = "Gyro";

		} else
			controlsText.text = "Touch";
	}

	public static void GetMatchSummary() {

		string bestPlayer = string.Empty;
		// Reads playerList[0] first, so it needs at least one player; the strict < below means a
		// tie keeps the earlier player as best.
		int bestScore = ScoreExtensions.GetScore(PhotonNetwork.playerList[0]);
		bestPlayer = PhotonNetwork.playerList[0].NickName;

		for (int i = 1; i < PhotonNetwork.playerList.Length; i++) {

			if (bestScore < ScoreExtensions.GetScore(PhotonNetwork.playerList[i])) {
				bestScore = ScoreExtensions.GetScore(PhotonNetwork.playerList[i]);
				bestPlayer = PhotonNetwork.playerList[i].NickName;
			}
		
		}

		string playerScores = string.Empty;

		for (int k = 0; k < PhotonNetwork.playerList.Length; k++)
		{

			playerScores += PhotonNetwork.playerList[k].NickName + " - " + ScoreExtensions.GetScore(PhotonNetwork.playerList[k]) + "\n";
		}

		// The average uses integer division: a team score of 1000 over 3 players shows 333.
		matchSummaryString = "Total team score: " + RoomHandler.teamScore + "\nAverage Score Per Player: " + RoomHandler.teamScore/PhotonNetwork.playerList.Length
		+ "\nBest Lord: " + bestPlayer + "\n" + playerScores + "Match Time: " + HudManager.ConvertToTimer();

	}

	public void StartOver()
	{
        // Counted first, so the numOfGames checks here and in Update already see this round.
        numOfGames++;

        Time.timeScale = 1;
		// Clears leftover tagged network objects from the last round before state is reset.
		this.RemoveAllPlayers ();

		isAlive = true;
		userScore = 0;
		scoreDetailed = string.Empty;
		killfeedText = string.Empty;
		showDeathMenu = false;
		showPauseMenu = false;
		globalDeathMenuPanel =false;
		enableDeathCam = false;
        RoomHandler.isAllTeamDead = false;
		RoomHandler.teamAlive [0] = 0;
		RoomHandler.teamAlive [1] = 0;
		RoomHandler.teamAlive [2] = 0;
		RoomHandler.teamAlive [3] = 0;

		// Zeroes every player's Photon score so the summary and score display start fresh.
		for (int i = 0; i < PhotonNetwork.playerList.Length; i++) {
			ScoreExtensions.SetScore(PhotonNetwork.playerList[i], 0);
		
		}

		RoomHandler.teamScore = 0;
		globalDeathMenuPanel = false;

        // The master client tells other clients to restart, but not on its first round.
        if (PhotonNetwork.player.IsMasterClient && numOfGames >= 2)
        {
            PhotonNetwork.RaiseEvent(8, "restart game", true, RaiseEventOptions.Default);
        }

		if (OpenScene.isVrActive) {
			vrDeathMenu.SetActive (false);
		}
		showHelmetImage = true;
		currentEnemies = 0;

		if (!lmgMounted.isPlaying) {
			lmgMounted.Play ();
		}
		// The view returns to the rotation captured in Start and the match clock restarts.
		mainCamera.transform.rotation = this.startRotation;
		matchTime = 0f;
	}

	public void ReviveFriend() {
	
	}

	private void RemoveAllPlayers() {

		// Scans every active GameObject in the scene and destroys, over the network, those tagged
		// Enemy, Friend, blitz or shield.
		var gameObjects = FindObjectsOfType <GameObject>();
		for (int i = 0; i < gameObjects.Length; i++) {
			if (gameObjects [i].transform.tag == "Enemy" || gameObjects [i].transform.tag == "Friend" || gameObjects [i].transform.tag == "blitz" || gameObjects[i].transform.tag == "shield") {
				PhotonNetwork.Destroy (gameObjects [i]);
			} 
		}

	}

	IEnumerator FireAuto()
	{
		// Hits are decided by this ray from the barrel along the gun's forward axis up to range;
		// the bullet spawned by ShootBullet is separate from it.
		Ray ray = new Ray(barrel.position, transform.forward);
		ShootBullet ();

		RaycastHit hit;

		if (Physics.Raycast(ray, out hit, range)) {
			Debug.Log ("collider name: " + hit.collider.gameObject.name);

			// Shooting a UI-tagged object opens the pause menu and hides the pause button.
			if (hit.collider.gameObject.tag == "UI") {
				Debug.Log ("hit a ui element");
				this.pauseMenu.SetActive (true);
				this.pauseButton.SetActive (false);
			}


			// Shooting one of these named buttons closes the menu; Resume does nothing more,
			// mainmenu loads the Main Menu scene and restart calls StartOver.
			if (hit.collider.gameObject.name == "Resume" || hit.collider.gameObject.name == "mainmenu" || hit.collider.gameObject.name == "restart") {
				this.pauseMenu.SetActive (false);
				this.pauseButton.SetActive (true);

				switch (hit.collider.gameObject.name) {
				case "Resume":
					Debug.Log ("resume");
					break;
				case "mainmenu":
					SceneManager.LoadScene ("Main Menu");
					Debug.Log ("main menu");
					break;
				case "restart":
					StartOver ();
					Debug.Log ("restart");
                    break;
				}
			}

			// Each hit removes one health from the target's Enemy component, and only while the
			// shooter is alive.
			if (hit.collider.transform.tag == "Enemy" || hit.collider.transform.tag == "Friend" || hit.collider.transform.tag == "blitz") {
				if (isAlive) {

						if (photonView.isMine) {
							hitSound.Play ();
						}
						// Enemy is dereferenced without a null check, so every collider tagged
						// Enemy, Friend or blitz needs that component.
						Enemy enemy = hit.collider.GetComponent<Enemy>();
                        enemy.health--;

                        // remoteShield plays when the hit object is named Montagne.
                        if (hit.collider.transform.tag == "shield" || hit.collider.name == "Montagne")
                        {
                            remoteShield.Play();
                        }




					if (enemy.health <= 0) {
						string name = hit.collider.name;

						// The kill line is prepended, so the killfeed shows the newest kill first;
						// the owner also raises event 7 with the same line.
						killfeedText = ("" + PhotonPlayer.Find(photonView.ownerId).NickName + "   killed   " + name + "\n")+ killfeedText;
						if (photonView.isMine) {
							PhotonNetwork.RaiseEvent (7, PhotonNetwork.player.NickName + "   killed   " + name, true, RaiseEventOptions.Default);
						}

						// An Enemy kill adds 100 and counts toward the achievement, while a Friend
						// kill below subtracts 100 and counts a team kill.
						if (hit.collider.transform.tag == "Enemy") {
                            scoreDetailed = "+100\nKill";
                            userScore += 100;
							killsForAch++;

                            Social.ReportProgress("ACHIEVEMENT_ID_ENEMY_KILL", 100.0f, (bool success) =>
                            {
                            });
						}
						if (hit.collider.transform.tag == "Friend") {
                            scoreDetailed = "-100\nTeam Kill";
                            userScore -= 100;
							teammatesKilled++;
                            Social.ReportProgress("ACHIEVEMENT_ID_TEAM_KILL", 100.0f, (bool success) =>
                            {
                            });
                            if (hit.collider.name.Contains("Blitz") || hit.collider.name.Contains("Bandit")){
                                Social.ReportProgress("ACHIEVEMENT_ID_SPECIAL_TEAM_KILL", 100.0f, (bool success) =>
                                {
                                });
                            }
                        }

                        // Decremented on every kill, Friend kills included.
                        activeEnemies--;
					}
				}
			}

            // The hitmarker type follows the tag, and a target at 0 health or below overrides it
            // with kill.
            if (hit.collider.transform.tag == "Enemy" || hit.collider.transform.tag == "Friend" || hit.collider.transform.tag == "blitz" || hit.collider.transform.tag == "shield" ){

                GetHitmarker();
				if (hit.collider.tag == "Friend") {
					hitmarkerName = "friend";
				} else if (hit.collider.tag == "Enemy" || hit.collider.tag == "blitz") {
					hitmarkerName = "enemy";
                } else if (hit.collider.tag == "shield" || hit.collider.gameObject.name == "Montagne")
                {
                    hitmarkerName = "shield";
                }

                // This again needs an Enemy component, here on shield-tagged colliders as well.
                Enemy enemy = hit.collider.GetComponent<Enemy>();
				if (enemy.health <= 0)
				{
					hitmarkerName = "kill";
                }

			}

			// Every Friend hit costs 5 more, after the kill check: a killing shot on a Friend
			// totals -105 and leaves scoreDetailed as the friendly-fire text.
			if (hit.collider.transform.tag == "Friend") {
                userScore -= 5;
				scoreDetailed = "-5\nFriendly Fire";
			}
		}
		// These achievements are reported after every shot while the score stays at or above each
		// threshold.
		if (userScore >= 500)
		{
            Social.ReportProgress("ACHIEVEMENT_ID_SCORE_500", 100.0f, (bool success) =>
            {
            });
        }
		if (userScore >= 1500) {
            Social.ReportProgress("ACHIEVEMENT_ID_SCORE_1500", 100.0f, (bool success) =>
            {
            });
        }
		if (userScore >= 3000) {
            Social.ReportProgress("ACHIEVEMENT_ID_SCORE_3000", 100.0f, (bool success) =>
            {
            });
        }
        


		// The fire rate comes from this wait: with delay 0.1 the gate reopens after 0.1 s,
		// allowing about 10 shots per second.
		yield return new WaitForSeconds (delay);
		fired = false;
	}

	void OnCollisionEnter(Collision collision) {

		// Plays the hit sound on the owner's copy when an Enemy-tagged collider hits this object.
		if (collision.collider.tag == "Enemy" && photonView.isMine) {
			hitSound.Play ();
		}
	}

	void GetHitmarker() {
		
		StartCoroutine ("showHitmarker");
		// The static flag shows a hitmarker, and showHitmarker clears it 0.3 s later.
		activeHitmarker = true;

		StartCoroutine ("showHitmarker");
	}

	public IEnumerator showHitmarker() {
		
		yield return new WaitForSeconds(0.3f);
		activeHitmarker = false;

	}

	void ShootBullet()
	{
		// The bullet, smoke and muzzle flash are network-instantiated, so every client sees them.
		GameObject currentBullet = PhotonNetwork.Instantiate(this.bulletPrefabName, bulletEmitter.transform.position, bulletEmitter.transform.rotation, 0);


		Rigidbody rb = currentBullet.GetComponent<Rigidbody>();
		// The bullet model is turned 90 degrees about y, but the push below still follows the
		// gun's forward axis, scaled by bulletForce.
		currentBullet.transform.Rotate(new Vector3(0, 90, 0));

        rb.AddForce(transform.forward * bulletForce);

		GameObject currentSmoke = PhotonNetwork.Instantiate (this.smokePrefabName, bulletEmitter.transform.position, Quaternion.identity, 0);


		// The flash sits 0.07 below the emitter, and parenting it to the main camera makes it
		// follow the view.
		GameObject currentMuzzle = PhotonNetwork.Instantiate (this.muzzlePrefabName, new Vector3(bulletEmitter.transform.position.x, bulletEmitter.transform.position.y - 0.07f, bulletEmitter.transform.position.z), Quaternion.identity, 0);

        currentMuzzle.transform.parent = mainCamera.transform;
        currentMuzzle.transform.rotation = this.transform.rotation;


        currentMuzzle.SetActive (true);

        // Lifetimes: smoke 0.65 s, flash 0.1 s, bullet 1 s. They are network objects, so they are
        // removed for every client.
        StartCoroutine(DestroyForAll(currentSmoke, 0.65f));
		StartCoroutine(DestroyForAll(currentMuzzle, 0.1f));
		StartCoroutine(DestroyForAll(currentBullet, 1.0f));
	}

	IEnumerator DestroyForAll(GameObject networkObject, float lifetime) {
		// Waits out the lifetime, then destroys the object for all clients.
		yield return new WaitForSeconds(lifetime);
		PhotonNetwork.Destroy(networkObject);
	}

}
