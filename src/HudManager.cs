/*
 * Mirrors static state held on GunScriptMP into HUD widgets every frame: score, killfeed, menus,
 * helmet image, death camera, match summary, timer and hitmarker. The public setters and show
 * methods write the same widgets directly, but Update overwrites most of them on the next frame
 * from the static fields. The hitmarker can also be shown through a coroutine that hides it 0.3
 * seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HudManager : MonoBehaviour
{

    public Text killfeed;
    public Text score;
    public Text scoreAdd;
    public GameObject deathMenu;
    public GameObject hitmarker;
    public Image helmetImage;
    public GameObject pauseMenu;
    public GameObject pauseButton;
    public Text matchTimer;
    public Text controlText;
    public Camera deathCamera;
    public GameObject globalDeathPanel;
    public Text matchSummary;

    private Image hitmarkerImage;

    // Use this for initialization
    void Start()
    {
        // Cached once so Update and the hitmarker coroutine can toggle the image without repeated
        // lookups; the hitmarker object must carry an Image.
        hitmarkerImage = hitmarker.GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        score.text = "Score: " + GunScriptMP.userScore;
        scoreAdd.text = GunScriptMP.scoreDetailed;
        killfeed.text = GunScriptMP.killfeedText;
        deathMenu.SetActive(GunScriptMP.showDeathMenu);
        helmetImage.enabled = GunScriptMP.showHelmetImage;
        pauseMenu.SetActive(GunScriptMP.showPauseMenu);
        deathCamera.enabled = GunScriptMP.enableDeathCam;
        globalDeathPanel.SetActive(GunScriptMP.globalDeathMenuPanel);
        matchSummary.text = GunScriptMP.matchSummaryString;
        matchTimer.text = ConvertToTimer();

        hitmarker.name = GunScriptMP.hitmarkerName;
        hitmarkerImage.enabled = GunScriptMP.activeHitmarker;

    }

    /// <summary>
    /// Splits GunScriptMP.matchTime into whole minutes and seconds and zero-pads each value below
    /// 10, e.g. 125.7 gives 2 and 5, shown as "02 : 05"; 100 minutes or more show three digits.
    /// </summary>
    public static string ConvertToTimer()
    {

        int minutes = 0;
        int seconds = 0;

        minutes = (int)(GunScriptMP.matchTime / 60);
        seconds = (int)(GunScriptMP.matchTime % 60);

        string minutesString = minutes.ToString();
        string secondsString = seconds.ToString();

        if (minutes < 10)
        {
            minutesString = "0" + minutesString;
        }

        if (seconds < 10)
        {
            secondsString = "0" + secondsString;
        }

        return minutesString + " : " + secondsString;


    }

    public void setScore(int m_Score)
    {

        score.text = "Score: " + m_Score;
    }

    public void setAddScore(string addS)
    {

        scoreAdd.text = addS;
    }

    public void showDeathMenu(bool show)
    {
        deathMenu.SetActive(show);
    }

    public void addToKillFeed(string killToAdd)
    {
        // Appends with no separator; Update replaces killfeed.text from GunScriptMP.killfeedText
        // on the next frame.
        killfeed.text = killfeed.text + killToAdd;
    }

    public void showHitmarker(string name)
    {
        GetHitmarker();
        hitmarker.name = name;
    }

    private void GetHitmarker()
    {
        // The coroutine started by name waits 0.3 seconds and then hides the image again.
        StartCoroutine("showHitmarker");
        hitmarkerImage.enabled = true;
        StartCoroutine("showHitmarker");
    }

    public IEnumerator showHitmarker()
    {

        yield return new WaitForSeconds(0.3f);
        hitmarkerImage.enabled = false;
    }

    public void showHelmetImage(bool show)
    {

        helmetImage.enabled = show;

    }

    public void showPauseMenu(bool show)
    {
        pauseMenu.SetActive(show);
    }
}
