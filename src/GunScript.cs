/*
 * Runs one match of a stationary-gun shooter: each frame advances the clocks, ends the life when
 * an Enemy or blitz object comes within one unit of the gun, starts a shot on button input, and
 * spawns targets on a countdown that shortens as the score rises. A shot runs the FireAuto
 * coroutine, which spawns a visual bullet and casts a ray to apply damage, score, killfeed,
 * hitmarkers and Google Play achievements. Lifetime stats and item counts persist through
 * PlayerPrefs. The best score and team kills go to a Google Play saved game through an
 * open-then-commit or open-then-read callback chain chosen by m_saving. At death, score, money and
 * time are snapshotted so a revive can restore them after StartOver.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using System;

using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using GoogleMobileAds.Api;
using UnityEngine.XR;

public class GunScript : MonoBehaviour {

    public Transform barrel;
    public GameObject bulletEmitter;
    public GameObject bullet;
    public GameObject enemyPrefab;
    public Material[] materials = new Material[26];
    /// <summary>
    /// DeployEnemy spawns while currentEnemies is at most this value, so up to maxEnemies + 1
    /// targets can come from that path.
    /// </summary>
    public int maxEnemies;
    /// <summary>
    /// Force applied to the visual bullet along the gun's forward axis. Hits are decided by
    /// FireAuto's raycast, not by this bullet.
    /// </summary>
    public float bulletForce;
    /// <summary>
    /// Maximum distance of the raycast that decides what a shot hits.
    /// </summary>
    public float range;
    /// <summary>
    /// Seconds FireAuto waits before clearing fired, so it sets the minimum interval between shots.
    /// </summary>
    public float delay;
    public float enemySpeed;

    public Text killfeed;
    public Text score;
    public Text scoreDetails;
    public GameObject deathMenu;
    public GameObject blitzShield;
    public GameObject mainCamera;

    public GameObject rightHitmarker;
    public GameObject leftHitmarker;

    public AudioSource shot;
    public AudioSource remoteShield;
    public AudioSource lmgMounted;
    public GameObject muzzle;
    public AudioSource hitSound;
    /// <summary>
    /// Death picks index 0 or 1, so this array needs at least two entries.
    /// </summary>
    public AudioSource[] deathSounds;
    public AudioSource music;
    /// <summary>
    /// Index 0 is the one played by DropNuke and by the spawn countdown.
    /// </summary>
    public AudioSource[] underPressure;
    public AudioSource nukeAlarm;

    /// <summary>
    /// Set when a shot starts and cleared at the end of FireAuto after delay, so only one FireAuto
    /// runs at a time.
    /// </summary>
    private bool fired = false;
    public GameObject helmetImage;
    public GameObject smoke;
    public GameObject pauseMenu;
    public GameObject inflateMenu;
    public GameObject pauseButton;

    /// <summary>
    /// Spawn countdown. Update lowers it every frame, dead or alive, and refills it from the score
    /// tiers after each spawn.
    /// </summary>
    public float Timer;
    /// <summary>
    /// Lowered every frame and never refilled here; the 30-kills achievement is only reported while
    /// it stays above zero.
    /// </summary>
    public float TimerForAch = 60.0f;

    public int speedOfEnemy;
    /// <summary>
    /// Set by the spawn score tiers; being static, it is shared by every instance and readable
    /// without a reference to this component.
    /// </summary>
    public static int speedBonus;
    int count;

    /// <summary>
    /// Flipped by changeControls.
    /// </summary>
    public static bool gyroActive;
    public GameObject nukeBomb;
    private int newMoney;
    /// <summary>
    /// Fixed start points that DeployEnemy takes in order through count.
    /// </summary>
    private Vector3[] spawns =
    {
        new Vector3(6.0f, 1.0f, 8.0f),
        new Vector3(10.0f, 1.0f, 4.0f)
    }; 

    public Button fire;
    public Text matchTimerText;
    public Text scoreDetailsText;
    public Text earnedMoney;
    public Text numOfNukes;
    public Text numOfDD;
    public Text numOfRevives;

    /// <summary>
    /// Counts enemy kills for the 30-kills achievement and is not reset by StartOver.
    /// </summary>
    private int killsForAch;
    private Vector3 StartPos;

    public GameObject vrDeathMenu;
    public GameObject killfeedPanel;
    // useful items
    public GameObject nukeBtn;
    public GameObject ddBtn;
    public Button reviveBtn;

    void Start()
    {
        // The VR choice made in OpenScene switches XR rendering on or off for this scene.
        XRSettings.enabled = OpenScene.isVrActive;
        pressureSounds = new bool[2] {false, false};
        isAlive = true;
        count = 0;
        userScore = 0;
        activeEnemies = 0;
        currentEnemies = 0;

        // Kept so CenterCamera can put the camera back to its starting orientation.
        startRotation = mainCamera.transform.rotation;
        leftHitmarkerImage = leftHitmarker.GetComponent<Image>();
        rightHitmarkerImage = rightHitmarker.GetComponent<Image>();
        // The mount sound plays after 1.5 s and the music after 4 s, so they do not overlap at
        // scene start.
        lmgMounted.PlayDelayed(1.5f);
        music.PlayDelayed(4.0f);
        // GetFloat returns 0 for a missing key, so music and shots start muted until a volume
        // has been saved.
        music.volume = PlayerPrefs.GetFloat("musicVol");
        shot.volume = PlayerPrefs.GetFloat("shotsVol");
        // Item counts and their buttons load only outside VR; in VR the quantities stay at their
        // default of 0.
        if(!OpenScene.isVrActive){
            LoadUserItems();
        }

        if(OpenScene.isSignedToGP){
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_FIRE", 100.0, delegate(bool success){ });
        }

        // Lifetime totals are read once here, added to during play, and written back at each death
        // and on quit.
        teammatesKilled = PlayerPrefs.GetInt("tm8skills");
        // Compared at each death to decide whether a new offline best, leaderboard score and cloud
        // save are due.
        usersHighScore = PlayerPrefs.GetInt("userBestScoreOffline");
        totalPlayTime = PlayerPrefs.GetFloat("totalPlayerPlayTime");
        totalUserKills = PlayerPrefs.GetInt("totalKills");
        longestMatchTime = PlayerPrefs.GetFloat("longestMatchTime");
        bulletsFiredInLife = PlayerPrefs.GetInt("bulletsFired");
        bulletsHitInLife = PlayerPrefs.GetInt("bulletsHit");

        // An interstitial is preloaded at start; ShowInterstitial destroys and replaces it at each
        // death.
        string adId = "YOUR_AD_UNIT_ID";
        interstitial = new InterstitialAd(adId);
        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
        GetUsername();
    }

    //my variable for user's name, other solutions required others ways to get name
    string userNickname = string.Empty;

    /// <summary>
    /// The explicit cast needs Social.localUser to belong to the Google Play Games platform, or it
    /// throws. An empty name falls back to a fixed default used in the killfeed.
    /// </summary>
    internal void GetUsername(){
        userNickname = ((GooglePlayGames.PlayGamesLocalUser)Social.localUser).userName;
        if(userNickname == string.Empty){
            userNickname = "ЛОРД";
        }
    }
    
    /// <summary>
    /// Posts the session's best death score, not the current score; the success flag is ignored.
    /// </summary>
    public void PostToLeaderBoard()
    {
        Social.ReportScore(userMaxSessionScore, "YOUR_LEADERBOARD_ID_BEST_SCORE", delegate(bool success){ });
    }

    /// <summary>
    /// Loads the three item counts, shows them, and disables the Button component of any item at
    /// zero, which leaves the button visible but not clickable. Nothing here enables a button
    /// again.
    /// </summary>
    public void LoadUserItems()
    {
        nukeQuantity = PlayerPrefs.GetInt("numOfNukes");
        ddQuantity = PlayerPrefs.GetInt("numOfDD");
        reviveQuantity = PlayerPrefs.GetInt("numOfRevives");

        numOfDD.text = "Double Damage: " + ddQuantity;
        numOfNukes.text = "Nukes: " + nukeQuantity;
        numOfRevives.text = "Revive: " + reviveQuantity;
        if(ddQuantity == 0 ) ddBtn.GetComponent<Button>().enabled = false;
        if(reviveQuantity == 0 ) reviveBtn.enabled = false;
        if(nukeQuantity == 0) nukeBtn.GetComponent<Button>().enabled = false;
    }

    /// <summary>
    /// Item names are matched exactly; any other string does nothing. No count is checked here, so
    /// this relies on the buttons being disabled at zero.
    /// </summary>
    public void UseItem(string item){
        if(item == "nuke"){
            // RefreshQuantities is called after each decrement so the stored count and the label
            // match the new value.
            nukeQuantity--;
            RefreshQuantities();
            DropNuke();
        }
        if(item == "dd"){
            // Doubles FireAuto's damage per hit until the next death clears it.
            ddActive = true;
            ddQuantity--;
            RefreshQuantities();
        }
        if(item == "revive"){
            // StartOver sets userScore to 0, so the snapshot values have to be restored after it,
            // not before. The money earned before death was added to the stored total at death, so
            // it is not restored.
            reviveQuantity--;
            StartOver();
            // The death branch zeroed matchTime, so this puts the match clock back where it
            // stopped.
            matchTime = timeForRevive;
            userScore = lastScoreForRevive;
            score.text = "Score: " + userScore;
            RefreshQuantities();
        }
    }

    /// <summary>
    /// The nuke is spawned at the prefab's own position and rotation, not relative to the gun; the
    /// alarm follows 2 s after the warning sound.
    /// </summary>
    void DropNuke(){
        Instantiate(nukeBomb, nukeBomb.transform.position, nukeBomb.transform.rotation);
        underPressure[0].Play();
        nukeAlarm.PlayDelayed(2.0f);
    }

    /// <summary>
    /// Mirrors all three counts into their labels and into PlayerPrefs, then disables any button
    /// whose count reached zero.
    /// </summary>
    public void RefreshQuantities()
    {
        numOfDD.text = "Double Damage: " + ddQuantity;
        numOfNukes.text = "Nukes: " + nukeQuantity;
        numOfRevives.text = "Revive: " + reviveQuantity;

        PlayerPrefs.SetInt("numOfRevives", reviveQuantity);
        PlayerPrefs.SetInt("numOfNukes", nukeQuantity);
        PlayerPrefs.SetInt("numOfDD", ddQuantity);

        if(nukeQuantity == 0) nukeBtn.GetComponent<Button>().enabled = false;
        if(ddQuantity == 0) ddBtn.GetComponent<Button>().enabled = false;
        if(reviveQuantity == 0) reviveBtn.enabled = false;

    }

    public void PauseGame(){
        helmetImage.SetActive(false);
        pauseMenu.SetActive(true);
        // Time.deltaTime drops to 0, so Update's clocks and spawn countdown stop, and FireAuto's
        // WaitForSeconds does not finish while paused.
        Time.timeScale = 0;
    }

    public void ResumeGame(){
        helmetImage.SetActive(true);
        pauseMenu.SetActive(false);
        Time.timeScale = 1;
    }

    /// <summary>
    /// Destroys the last ad, builds a fresh request and shows the ad only once it has loaded.
    /// </summary>
    public void ShowInterstitial(){
        // The previous ad object is released before the field is overwritten by a new one.
        interstitial.Destroy();
        string adId = "YOUR_AD_UNIT_ID";
        interstitial = new InterstitialAd(adId);
        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
        // The ad is shown from the OnAdLoaded callback, not immediately, because it is not ready
        // until loading completes.
        interstitial.OnAdLoaded += ShowInter;
    }

    /// <summary>
    /// Has the ad event-handler signature so it can be attached to OnAdLoaded.
    /// </summary>
    public void ShowInter(System.Object sender, EventArgs args){
        interstitial.Show();
    }

    /// <summary>
    /// Same loading steps as Start, with an event-handler signature so it can be attached to an ad
    /// event.
    /// </summary>
    public void LoadInterstitial(System.Object sender, EventArgs args){
        string adId = "YOUR_AD_UNIT_ID";
        interstitial = new InterstitialAd(adId);
        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }



    /// <summary>
    /// Spawns one target at the next fixed start point, resampled if needed, turned to face the
    /// gun.
    /// </summary>
    void DeployEnemy()
    {
        if (currentEnemies <= maxEnemies)
        {
            Vector3 pos = spawns[count];
            count++;
            // A point is replaced until x or z is at most 3. Both fixed points, (6, 8) and (10,
            // 4), have x and z above 3, so each is always replaced by a random point in the square
            // from -5 to 5.
            while (pos.x > 3 && pos.z > 3)
            {
                pos = new Vector3(UnityEngine.Random.Range(-5.0f, 5.0f), 1.0f, UnityEngine.Random.Range(-5.0f, 5.0f));
            }
            Vector3 direction = transform.position - pos;
            // Flattening the direction keeps the target upright while it faces the gun.
            direction.y = 0.0f;

            Quaternion rotation = Quaternion.LookRotation(direction);

            Instantiate(enemyPrefab, pos, rotation);
            currentEnemies++;
        }
    }

    void FixedUpdate() { }

    /// <summary>
    /// The pause menu is shown only when the button's animation reports it is playing, so a button
    /// without a playable clip leaves the menu hidden.
    /// </summary>
    void InflatePauseMenu(GameObject button)
    {
        Debug.Log("trying to play animation");
        Animation animation = button.GetComponent<Animation>();

        animation.Play();
        if (animation.isPlaying) pauseMenu.SetActive(true);

    }

    void SetMatchTimer()
    {
        if (isAlive)
        {
            int sec = 0;
            int min = 0;
            string matchTimerSecText = string.Empty;
            string matchTimerMinText = string.Empty;

            // The cast applies before the division, so this is integer division. Example:
            // matchTime 125.7 gives 125, so min 2 and sec 5, shown as "02 : 05". Above 99 minutes
            // the minute part prints three digits.
            min = (int)matchTime / 60;
            sec = (int)matchTime % 60;

            if (min < 10) matchTimerMinText = "0" + min;
            else matchTimerMinText = string.Empty + min;
            if (sec < 10) matchTimerSecText = "0" + sec;
            else matchTimerSecText = string.Empty + sec;
            matchTimerText.text = matchTimerMinText + " : " + matchTimerSecText;
        }
        else
        {
            // While dead the display is fixed at zero; the death branch also resets matchTime.
            matchTimerText.text = "00 : 00";
        }

    }

    /// <summary>
    /// Adds this life's earned money to the stored total and zeroes the counter, so the same money
    /// cannot be added twice.
    /// </summary>
    void SaveNewMoney()
    {
        // Without braces, only the label update is skipped in VR; the money is saved in both
        // modes.
        if(!OpenScene.isVrActive)
        earnedMoney.text = "You earned " + newMoney + " руб";

        int currUserMoney = PlayerPrefs.GetInt("usersMoney");
        currUserMoney += newMoney;

        PlayerPrefs.SetInt("usersMoney", currUserMoney);

        newMoney = 0;
    }

    void Update()
    {
        if(!OpenScene.isVrActive) SetMatchTimer();

        if (isAlive)
        {
            // Time.deltaTime is scaled, so these totals stop growing while timeScale is 0.
            totalPlayTime += Time.deltaTime;
            matchTime += Time.deltaTime;

            // Everything within one unit of the gun is checked each frame while alive.
            Collider[] hits = Physics.OverlapSphere(transform.position, 1f);

            for (int i = 0; i < hits.Length; i++)
            {
                // Any Enemy or blitz object inside a 1-unit sphere around the gun ends the match,
                // once, however many reach it in the same frame.
                if (isAlive && (hits[i].transform.tag == "Enemy" || hits[i].transform.tag == "blitz"))
                {
                    isAlive = false;
                    // Double damage lasts only one life.
                    ddActive = false;

                    // for revive feature
                        lastScoreForRevive = userScore;
                        // The snapshot has to be taken before SaveNewMoney zeroes newMoney and
                        // before matchTime is reset below.
                        moneyForRevive = newMoney;
                        timeForRevive = matchTime;

                    ShowInterstitial();
                    SaveNewMoney();

                    Social.ReportScore(teammatesKilled , "YOUR_LEADERBOARD_ID_TEAM_KILLS", delegate(bool success){ });
                    // The cast applies before the multiplication, so fractional seconds are
                    // dropped: 12.9 s becomes 12, reported as 12000.
                    Social.ReportScore((long)totalPlayTime *1000, "YOUR_LEADERBOARD_ID_PLAY_TIME", delegate(bool success) {});

                    if (OpenScene.isVrActive) vrDeathMenu.SetActive(true);

                    PlayerPrefs.SetInt("tm8skills", teammatesKilled);
                    PlayerPrefs.SetFloat("totalPlayerPlayTime", totalPlayTime);
                    // Deaths are counted straight from PlayerPrefs, with no in-memory copy.
                    int totalDeaths = PlayerPrefs.GetInt("totalDeaths") + 1;
                    PlayerPrefs.SetInt("totalDeaths", totalDeaths);
                    
                    PlayerPrefs.SetInt("bulletsHit", bulletsHitInLife);
                    PlayerPrefs.SetInt("bulletsFired", bulletsFiredInLife);
                    // The session longest is only written to PlayerPrefs when this death set it
                    // and it beats the loaded record. Example: record 90 s, death at 120 s saves
                    // 120; a later death at 100 s leaves the session value at 120 and saves
                    // nothing.
                    if(longestSessionMatchTime == 0) longestSessionMatchTime = matchTime;
                    if(matchTime > longestSessionMatchTime) longestSessionMatchTime = matchTime;
                    if(matchTime == longestSessionMatchTime && matchTime > longestMatchTime)
                    {
                        PlayerPrefs.SetFloat("longestMatchTime", longestSessionMatchTime);
                        Social.ReportScore((long)longestSessionMatchTime *1000, "YOUR_LEADERBOARD_ID_LONGEST_MATCH", delegate(bool success) {});
                    }
                    matchTime = 0;

                    // Same scheme for score: the offline best, the leaderboard and the cloud save
                    // are updated only when this death's score is the session maximum and beats the
                    // best loaded at Start; the cloud save also needs it to beat the cloud's score.
                    if(userMaxSessionScore == 0) userMaxSessionScore = userScore;
                    else if(userScore > userMaxSessionScore) userMaxSessionScore = userScore;

                    if(userScore == userMaxSessionScore && userScore > usersHighScore)
                    {
                        PlayerPrefs.SetInt("userBestScoreOffline", userScore);
                        PostToLeaderBoard();
                        // scoreFromCloud stays 0 until MergeWith sets it from a cloud read, so
                        // before any load every new best is saved.
                        if (userScore > scoreFromCloud) SaveToCloud1();
                    }

                    // The integer overload excludes the upper bound, so this picks 0 or 1.
                    int soundToPlay = UnityEngine.Random.Range(0, 2);
                    deathSounds[soundToPlay].Play();
                    music.Stop();
                    if(!OpenScene.isVrActive) helmetImage.SetActive(false);
                    if(!OpenScene.isVrActive) deathMenu.SetActive(true);
                    // Every Rigidbody in the scene, including bullets and targets, is stopped at
                    // death.
                    GameObject[] gameObjects = FindObjectsOfType<GameObject>();
                    for (int j = 0; j < gameObjects.Length; j++)
                    {
                        Rigidbody rb = gameObjects[j].GetComponent<Rigidbody>();
                        if (rb != null)
                            rb.velocity = new Vector3(0, 0, 0);
                    }
                }
                // Friend objects that reach the gun are removed without ending the match; this
                // only runs while alive.
                if (hits[i].transform.tag == "Friend")
                {
                    Destroy(hits[i].gameObject);
                }
            }
        }

        // Music is restarted whenever it stops during a life; after the death branch stops it, it
        // stays off until isAlive is set again.
        if (!music.isPlaying && isAlive) music.Play();

        if(!OpenScene.isVrActive){
             if (FireButton.isPressed && !fired && isAlive)
            {
                fired = true;
                bulletsFiredInLife++;
                StartCoroutine("FireAuto");
                shot.Play();
                // Vibration stays on unless the stored setting is exactly -4; a missing key reads
                // as 0, so it is on by default.
                if(PlayerPrefs.GetInt("enableVib") != -4){
                    VibrationControl.Vibrate(150); // VIBRATE
                }
                
                if(OpenScene.isSignedToGP){
                    Social.ReportProgress("YOUR_ACHIEVEMENT_ID_FIRE", 100.0, delegate(bool success){ });
                }
            }
        } else{

            // The VR path neither counts bullets fired nor vibrates.
            if (Input.GetButton("Fire1") && !fired)
            {
                fired = true;
                StartCoroutine("FireAuto");
                shot.Play();
            }   
        }

        // The countdown keeps falling while dead, so after a restart or revive the first spawn
        // comes on the next frame.
        Timer -= Time.deltaTime;
        if (Timer <= 0 && isAlive)
        {
            // Plays whenever activeEnemies is a multiple of 8, zero included. The integer range
            // (0, 1) always yields 0.
            if(activeEnemies % 8 == 0)
                {
                    int soundToPlay = UnityEngine.Random.Range(0, 1);
                    underPressure[soundToPlay].Play();
                }

            Vector3 spawnVector = new Vector3(UnityEngine.Random.Range(-20.0f, 20.0f), 1.0f, UnityEngine.Random.Range(-20.0f, 20.0f));
            // A point is kept only when x or z is at least 15, so spawns fall in strips along the
            // positive x and z edges. Example: (-18, 16) is kept because z is 16; (14, -19) is
            // redrawn.
            while(spawnVector.x < 15 && spawnVector.z < 15)
            {
                spawnVector = new Vector3(UnityEngine.Random.Range(-20.0f, 20.0f), 1.0f, UnityEngine.Random.Range(-20.0f, 20.0f));
            }
            Vector3 direction = transform.position - spawnVector;
            direction.y = 0.0f;

            Quaternion rotation = Quaternion.LookRotation(direction);

            // Values 0 to 24, so a blitz shield spawns with a 1 in 25 chance.
            int shield = UnityEngine.Random.Range(0, 25);

            if (shield == 3)
            {
                GameObject blitzClone = Instantiate(blitzShield, spawnVector, transform.rotation);
                // The clone is created with the gun's rotation, then turned toward the gun with
                // LookAt.
                blitzClone.transform.LookAt(transform);

                currentEnemies++;
                // activeEnemies only grows when the spawned prefab is tagged Enemy or blitz.
                if (blitzClone.transform.tag == "Enemy" || blitzClone.transform.tag == "blitz")
                     activeEnemies++;
            }
            else
            {
                GameObject enemyClone = Instantiate(enemyPrefab, spawnVector, transform.rotation);
                enemyClone.transform.LookAt(transform);

                currentEnemies++;
                if (enemyClone.transform.tag == "Enemy" || enemyClone.transform.tag == "blitz")
                    activeEnemies++;
            }
            
            // Tiers are checked in rising order and each overrides the last, so the highest passed
            // wins. Example: score 1200 passes 500 and 1000, giving Timer 2.8 and speedBonus 40.
            // At 500 or less only Timer is set; speedBonus keeps its last value.
            Timer = 4.00f;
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
                Timer = 2.0f;
                speedBonus = 70;
            }
            if (userScore > 3000)
            {
                Timer = 1.5f;
                speedBonus = 80;
            }
        }

        TimerForAch -= Time.deltaTime;
        if (TimerForAch > 0 && isAlive)
        {
            // Once reached, the achievement is reported on every frame while the window lasts.
            if(killsForAch >= 30 && OpenScene.isSignedToGP)
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_30_KILLS", 100.0, delegate(bool success){ });
        }
    }

    /// <summary>
    /// Persists the running counters so they survive a quit that happens mid-life.
    /// </summary>
    void OnApplicationQuit(){

        PlayerPrefs.SetInt("bulletsHit", bulletsHitInLife);
        PlayerPrefs.SetInt("bulletsFired", bulletsFiredInLife);
        PlayerPrefs.SetInt("tm8skills", teammatesKilled);
        PlayerPrefs.SetFloat("totalPlayerPlayTime", totalPlayTime);
        PlayGamesPlatform.Instance.SignOut();
    }


    public void ShowLeaderboard(){
        Social.ShowLeaderboardUI();
    }

    /// <summary>
    /// Opens the named save with the same conflict policy as the cloud save path, but its callback
    /// does nothing with the result.
    /// </summary>
    void OpenSavedGame (string fname)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        savedGameClient.OpenWithAutomaticConflictResolution (fname, DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseOriginal, OnSavedGameOpened);
    }

    public void OnSavedGameOpened (SavedGameRequestStatus status, ISavedGameMetadata game) {
    }
    /// <summary>
    /// Highest score at any death this session; it is what the leaderboard and the cloud save
    /// receive.
    /// </summary>
    int userMaxSessionScore;
    int scoreFromCloud;
    string filename = "userBestScore";
    /// <summary>
    /// Tells SavedGameOpened whether to write or read. It must be set before the open call, because
    /// the callback reads it later.
    /// </summary>
    bool m_saving;
    /// <summary>
    /// Reads authentication from whichever social platform is active.
    /// </summary>
    public bool Authenticated
    {
        get { return Social.Active.localUser.authenticated; }
    }

    void SaveGame (ISavedGameMetadata game, byte[] savedData )
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

        SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder ();
        builder = builder
            .WithUpdatedDescription ("Saved game at " + DateTime.Now);

        byte[] pngData = System.BitConverter.GetBytes(userScore);
    }


    /// <summary>
    /// Saves only when signed in. The write itself happens in SavedGameOpened once the save file is
    /// open.
    /// </summary>
    void SaveToCloud1()
    {
        if (Authenticated)
        {
             Debug.Log("Saving to cloud.. filename: "+filename);
             m_saving = true;
             ((GooglePlayGames.PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(filename, GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork,GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseOriginal,SavedGameOpened);
        }
    }

    /// <summary>
    /// Opens the same save file with m_saving false, so SavedGameOpened reads it and the data ends
    /// in MergeWith.
    /// </summary>
    public void LoadFromCloud1 () {
        Debug.Log("Loading game progress from the cloud.");
        m_saving = false;

        ((GooglePlayGames.PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(filename,
            GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork, GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseOriginal, SavedGameOpened);
    }

    void SavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            if (m_saving)
            {
                // Example payload: best score 1200 and team kill counts 5 and 2 give "1200,7", the
                // format MergeWith parses back.
                byte[] bytes = ToBytes(userMaxSessionScore + "," + (teammatesKilled + cloudTeammatesKilled));
                GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate.Builder builder = new GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate.Builder();
                // The metadata update is built with no changes, so the save's description is left
                // as it was.
                GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate updatedMetadata = builder.Build();
                ((GooglePlayGames.PlayGamesPlatform)Social.Active).SavedGame.CommitUpdate(game, updatedMetadata, bytes, SavedGameWritten);
            }
            else
            {
                // reading saved game
                ((GooglePlayGames.PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(game,SavedGameLoaded);
            }
        }
        else
        {
            Debug.LogWarning("Error opening game: " + status);
        }
    }

    void SavedGameLoaded(SavedGameRequestStatus status, byte[] data)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            Debug.Log("SaveGameLoaded, success=" + status);
            // Only a successful read reaches the merge; a failure only logs.
            ProcessCloudData(data);
        }
        else
        {
            Debug.LogWarning("Error reading game: " + status);
        }
    }

    void SavedGameWritten(SavedGameRequestStatus status ,ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            Debug.Log("Game " + game.Description + " written");
        }
        else
        {
            Debug.LogWarning("Error saving game: " + status);
        }
    }

    /// <summary>
    /// A null payload leaves scoreFromCloud unchanged. An empty array decodes to an empty string,
    /// which MergeWith treats as score 0.
    /// </summary>
    void ProcessCloudData(byte[] cloudData)
    {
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

    /// <summary>
    /// UTF-8 is used in both directions, so ToBytes and FromBytes round-trip the payload string.
    /// </summary>
    byte[] ToBytes(string saveString)
    {
        return System.Text.Encoding.UTF8.GetBytes (saveString);
    }


    string FromBytes(byte[] bytes)
    {
        return System.Text.Encoding.UTF8.GetString (bytes);
    }

    void MergeWith (string other) {
        if (other != string.Empty )
        {
            // The cloud payload is "score,teamKills", for example "1200,7". A string without a
            // comma makes IndexOf return -1 and Substring throw. A non-numeric part makes
            // int.Parse throw. The team kills keep the larger of the local and the cloud count.
            scoreFromCloud = int.Parse(other.Substring(0, other.IndexOf(",")));

            teammatesKilled = Math.Max(teammatesKilled, int.Parse(other.Substring(other.IndexOf(",") + 1)));
        }
        else
        {
            // An empty save reads as no cloud score, so the next session best is saved.
            scoreFromCloud = 0;
            Debug.Log("Loaded save string doesn't have any content");
        }
    }



    /// <summary>
    /// Static, so other scripts can read it without a reference; Start sets it to true and each
    /// death clears it.
    /// </summary>
    public static bool isAlive = false;
    bool[] pressureSounds;
    /// <summary>
    /// Restores the rotation saved in Start.
    /// </summary>
    public void CenterCamera() { mainCamera.transform.rotation = startRotation; }
    Quaternion startRotation;
    InterstitialAd interstitial;

    /// <summary>
    /// In-memory item counts that RefreshQuantities mirrors into PlayerPrefs.
    /// </summary>
    int nukeQuantity;
    int ddQuantity;
    int reviveQuantity;

    private bool ddActive = false;
    private float totalPlayTime;
    private float matchTime;
    private int teammatesKilled;
    private int cloudTeammatesKilled;
    private float longestMatchTime;
    /// <summary>
    /// Longest life this session; together with longestMatchTime it gates the stored record.
    /// </summary>
    private float longestSessionMatchTime;
    private int bulletsFiredInLife;
    private int bulletsHitInLife;

    /// <summary>
    /// Death snapshot read back by the revive item.
    /// </summary>
    private float timeForRevive;
    private int lastScoreForRevive;
    private int moneyForRevive;

    public void changeControls() { gyroActive = !gyroActive; Debug.Log("is gyro active: " + gyroActive);
    }

    /// <summary>
    /// Toggles the double-damage button and plays its animation each time it becomes visible.
    /// </summary>
    public void ShowUserItems()
    {
        ddBtn.SetActive(!ddBtn.activeSelf);
        if (ddBtn.activeSelf)
        {
            ddBtn.GetComponent<Animation>().Play();
        }
    }

    /// <summary>
    /// Restarts the life: restores time scale, clears tagged objects, resets score and menus.
    /// matchTime, activeEnemies and the spawn countdown are not reset here.
    /// </summary>
    public void StartOver()
    {

        // Needed when restarting from the pause menu, where timeScale is 0.
        Time.timeScale = 1;
        RemoveAllPlayers();
        isAlive = true;

        score.text = "Score: 0";
        userScore = 0; 
        scoreDetails.text = string.Empty;
        killfeed.text = string.Empty;

        deathMenu.SetActive(false);
        pauseMenu.SetActive(false);
        if(OpenScene.isVrActive) vrDeathMenu.SetActive(false);
        helmetImage.SetActive(true);
        currentEnemies = 0;

        if(!lmgMounted.isPlaying)
            lmgMounted.Play();
    }

    /// <summary>
    /// Destroys every found object tagged Enemy, Friend, blitz or shield. Destroy takes effect at
    /// the end of the frame.
    /// </summary>
    private void RemoveAllPlayers()
    {
        GameObject[] gameObjects = FindObjectsOfType<GameObject>();

        for (int i = 0; i < gameObjects.Length; i++)
        {
            if (gameObjects[i].transform.tag == "Enemy" || gameObjects[i].transform.tag == "Friend" || gameObjects[i].transform.tag == "blitz" || gameObjects[i].transform.tag == "shield")
            {
                Destroy(gameObjects[i]);
            }
        }
    }

    private int usersHighScore;
    private int userScore;
    private int activeEnemies;
    private int currentEnemies;
    private int totalUserKills;

    /// <summary>
    /// Colours for the score popup: the first for kills, the second for team kills and friendly
    /// fire.
    /// </summary>
    private Color32 enemyDmg = new Color32(255, 227, 84, 255);
    private Color32 friendlyDmg = new Color32(255, 0, 0, 255);

    private Image rightHitmarkerImage;
    private Image leftHitmarkerImage;

    IEnumerator FireAuto()
    {
        // The ray starts at the barrel and follows the gun's forward axis; it alone decides what
        // the shot hits.
        Ray ray = new Ray(barrel.position, transform.forward);

        ShootBullet();
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit, range))
        {
            Debug.Log("collider name: " + hit.collider.gameObject.name);
            // A UI-tagged hit opens the pause menu, so menus can be worked by shooting at them.
            if(hit.collider.gameObject.tag == "UI"){
                Debug.Log("hit a ui element");
                pauseMenu.SetActive(true);
                pauseButton.SetActive(false);
            }
            // Menu buttons are matched by object name; "Resume" only hides the menu again.
            if(hit.collider.gameObject.name == "Resume" || hit.collider.gameObject.name == "mainmenu" || hit.collider.gameObject.name == "restart")
            {
                pauseMenu.SetActive(false);
                pauseButton.SetActive(true);

                switch(hit.collider.gameObject.name){
                    case "Resume" : Debug.Log("resume"); break;
                    case "mainmenu" : {SceneManager.LoadScene("Main Menu"); Debug.Log("main menu"); break;}
                    case "restart" : {StartOver(); Debug.Log("restart");break;}
                }
            }

            bool isHeadshot = false;
            // Head colliders are children of their target, so the Enemy script and the Friend or
            // Enemy tag are read from the parent.
            if(hit.collider.tag == "head")
            {
                isHeadshot = true;
                Debug.Log("headshot");
            }
            if (hit.collider.tag == "Enemy" || hit.collider.tag == "Friend" || hit.collider.tag == "blitz" || hit.collider.tag == "head")
            {

                if (isAlive)
                {
                    hitSound.Play();
                    bulletsHitInLife++;

                    Enemy enemyScript;
                    if(isHeadshot) enemyScript = hit.collider.transform.parent.GetComponent<Enemy>();
                    else enemyScript = hit.collider.GetComponent<Enemy>();

                    // One point of damage per hit, two with double damage.
                    if(!ddActive) enemyScript.health = enemyScript.health - 1;
                    else enemyScript.health = enemyScript.health - 2;

                    // A headshot kills outright unless the parent is named "Montagne".
                    if(isHeadshot && hit.collider.transform.parent.name != "Montagne") enemyScript.health = 0;

                    if(hit.collider.tag == "shield" || hit.collider.name == "Montagne") remoteShield.Play();
                    string killerName;
                    if (enemyScript.health <= 0)
                    {
                        if (isHeadshot)
                            killerName = hit.collider.transform.parent.name;
                        else
                            killerName = hit.collider.name;
                        // New kills are put at the top of the killfeed.
                        killfeed.text = userNickname + "   killed   " + killerName + "\n" + killfeed.text;
                        // КИЛЛ
                        if (hit.collider.tag == "Enemy")
                        {
                            newMoney += 100;
                            if(!OpenScene.isVrActive){
                            scoreDetails.text = "+100";
                            scoreDetailsText.text = "Kill";
                            scoreDetails.color = enemyDmg; scoreDetailsText.color = enemyDmg;
                            killfeedPanel.GetComponent<Animation>().Play();}
                            userScore += 100;
                            totalUserKills++;
                            killsForAch++;
                            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_KILL", 100.0, delegate(bool success){ });
                            PlayerPrefs.SetInt("totalKills", totalUserKills);
                            Social.ReportScore(totalUserKills , "YOUR_LEADERBOARD_ID_TOTAL_KILLS", delegate(bool success){ });
                        }
                        // ТИМ КИЛЛ
                        if (hit.collider.tag == "Friend")
                        {
                            if(!OpenScene.isVrActive){
                            scoreDetails.text = "-100";
                            scoreDetailsText.text = "Team Kill";
                            scoreDetails.color = friendlyDmg; scoreDetailsText.color = friendlyDmg;
                            killfeedPanel.GetComponent<Animation>().Play();}
                            userScore -= 100;
                            teammatesKilled++;
                            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_TEAM_KILL", 100.0, delegate(bool success){ });
                            if(hit.collider.name.Contains("Jager") || hit.collider.name.Contains("Bandit"))
                                Social.ReportProgress("YOUR_ACHIEVEMENT_ID_SPECIAL_TEAM_KILL", 100.0, delegate(bool success){ });                          
                        }
                        // if enemy was killed with headshot
                        // Если убил с помощью headshot
                        if (hit.collider.tag == "head")
                        {
                            // collider here is a head object; its parent (the target's body) is a friend - team kill
                            if (hit.collider.transform.parent.tag == "Friend")
                            {
                                if(!OpenScene.isVrActive){
                                scoreDetails.text = "-100";
                                scoreDetailsText.text = "Team Kill";
                                scoreDetails.color = friendlyDmg; scoreDetailsText.color = friendlyDmg;
                                killfeedPanel.GetComponent<Animation>().Play();}
                                userScore -= 100;
                                teammatesKilled++;
                                Social.ReportProgress("YOUR_ACHIEVEMENT_ID_TEAM_KILL", 100.0, delegate(bool success){ });
                                if(hit.collider.name.Contains("Jager") || hit.collider.name.Contains("Bandit")) 
                                    Social.ReportProgress("YOUR_ACHIEVEMENT_ID_SPECIAL_TEAM_KILL", 100.0, delegate(bool success){ });                                
                            }
                            // а вот и противник
                            if (hit.collider.transform.parent.tag == "Enemy")
                            {
                                newMoney += 100;
                                if(!OpenScene.isVrActive){
                                scoreDetails.text = "+100";
                                scoreDetailsText.text = "Kill";
                                scoreDetails.color = enemyDmg; scoreDetailsText.color = enemyDmg;
                                killfeedPanel.GetComponent<Animation>().Play();}
                                userScore += 100;
                                totalUserKills++;
                                killsForAch++;
                                Social.ReportProgress("YOUR_ACHIEVEMENT_ID_KILL", 100.0, delegate(bool success){ });
                                PlayerPrefs.SetInt("totalKills", totalUserKills);
                            	Social.ReportScore(totalUserKills , "YOUR_LEADERBOARD_ID_TOTAL_KILLS", delegate(bool success){ });
                            }
                        }
                        // Lowered for every kill, team kills included.
                        activeEnemies--;
                    }
                }


            }

            if (hit.collider.tag == "Enemy" || hit.collider.tag == "Friend" || hit.collider.tag == "blitz" || hit.collider.tag == "shield")
            {
                GetHitmarker();
                if (hit.collider.tag == "Friend")
                    { leftHitmarker.name = "friend"; rightHitmarker.name = "friend"; }
                else if (hit.collider.tag == "Enemy" || hit.collider.tag == "blitz")
                    { leftHitmarker.name = "enemy"; rightHitmarker.name = "enemy"; }
                else if (hit.collider.tag == "shield" || hit.collider.gameObject.name == "Montagne")
                    { leftHitmarker.name = "shield"; rightHitmarker.name = "shield"; }

                // Read from the collider itself, so for body hits this is the same component
                // damaged above.
                Enemy enemy = hit.collider.GetComponent<Enemy>();

                // "kill" overrides the earlier label when the target's health is gone.
                if (enemy.health <= 0)
                { leftHitmarker.name = "kill"; rightHitmarker.name = "kill"; }
            }
            if (hit.collider.tag == "Friend")
            {
                // Applies to every friend hit, even after death. A body-shot team kill costs 100
                // above plus these 5, so 105 in total.
                userScore -= 5;
                if(!OpenScene.isVrActive){
                scoreDetails.text = "-5";
                scoreDetailsText.text = "Friendly Fire";
                scoreDetails.color = friendlyDmg; scoreDetailsText.color = friendlyDmg;
                killfeedPanel.GetComponent<Animation>().Play();}
            }


        }
        // Score and score achievements are refreshed after every shot, hit or miss.
        score.text = "Score: " + userScore;
        if(userScore >= 500)
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_SCORE_500", 100.0, delegate(bool success){ });
        if(userScore >= 1500)
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_SCORE_1500", 100.0, delegate(bool success){ });
        if(userScore >= 3000)
            Social.ReportProgress("YOUR_ACHIEVEMENT_ID_SCORE_3000", 100.0, delegate(bool success){ });
        // Real time only passes here while timeScale is above 0, so fired stays set during a
        // pause.
        yield return new WaitForSeconds(delay);
        fired = false;
    }

    /// <summary>
    /// Plays the hit sound when an Enemy-tagged collider strikes this object.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.tag == "Enemy")
        {
            hitSound.Play();
        }
    }

    

    /// <summary>
    /// Shows both hitmarker images; every running showHitmarker hides them when its own 0.3 s
    /// elapse, whichever hit started it.
    /// </summary>
    void GetHitmarker()
    {
        StartCoroutine("showHitmarker");

        leftHitmarkerImage.enabled = true;
        rightHitmarkerImage.enabled = true;
        StartCoroutine("showHitmarker");
    }
    /// <summary>
    /// Started by name, so the string passed to StartCoroutine must match this method name exactly.
    /// </summary>
    public IEnumerator showHitmarker()
    {

        yield return new WaitForSeconds(0.3f);
        leftHitmarkerImage.enabled = false;
        rightHitmarkerImage.enabled = false;
    }
    void ShootBullet()
    {
        // The bullet is only visual; it flies on physics force while the raycast decides the hit.
        GameObject bulletClone = Instantiate(bullet, bulletEmitter.transform.position, bulletEmitter.transform.rotation);
        Rigidbody bulletCloneRB = bulletClone.GetComponent<Rigidbody>();
        bulletClone.transform.Rotate(new Vector3(0.0f, 90.0f, 0.0f));
        bulletCloneRB.AddForce(transform.forward * bulletForce);
        GameObject smokeClone = Instantiate(smoke, bulletEmitter.transform.position, Quaternion.identity);

        // The flash is placed 0.07 below the emitter and parented to the camera, so it moves with
        // the view.
        GameObject muzzleClone = Instantiate(muzzle, new Vector3(bulletEmitter.transform.position.x, bulletEmitter.transform.position.y - 0.07f, bulletEmitter.transform.position.z), Quaternion.identity);
        muzzleClone.transform.parent = mainCamera.transform;
        muzzleClone.transform.rotation = transform.rotation;
        muzzleClone.SetActive(true);

        // Smoke lasts 0.65 s, the flash 0.1 s and the bullet 1 s.
        Destroy(smokeClone, 0.65f);
        Destroy(muzzleClone, 0.1f);
        Destroy(bulletClone, 1.00f);
            
    }
}
