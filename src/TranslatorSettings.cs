using UnityEngine;
using UnityEngine.UI;

public class TranslatorSettings : MonoBehaviour
{
    /// <summary>
    /// Text labels of the settings and stats screen, assigned in the Inspector.
    /// </summary>
    public Text accuracy, deaths, itemLabel, kd, kills, label, longestRound, musicVolumeText, playtime, shotsFired, shotsHit, shotsVolumeText, teammatesKilled, settingsHeadline, 
    applyChanges, musicVolume, shotsVolume, statsText, audioSettingsText,  gameplaySettingsText, vibrationText, language;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
