/*
 * Loads saved music and shot volumes onto sliders and two-decimal labels, tracks slider edits in
 * fields, and writes them to PlayerPrefs only when ApplyChanges runs, so unapplied edits are lost.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserAudioPrefs : MonoBehaviour
{
    private float musicVol, shotsVol;
    private int screen_width, screen_height;
    public Slider musicVolume, shotsVolume;
    public Text musicVolumeText, shotsVolumeText;

    // Start is called before the first frame update
    void Start()
    {
        // Missing keys read as 0, so a first run shows both sliders at zero.
        this.musicVol = PlayerPrefs.GetFloat("musicVol");
        this.shotsVol = PlayerPrefs.GetFloat("shotsVol");
        this.musicVolume.value = this.musicVol;
        this.shotsVolume.value = this.shotsVol;
        // The "0.00" format shows 0.5 as "0.50".
        this.musicVolumeText.text = this.musicVolume.value.ToString("0.00");
        this.shotsVolumeText.text = this.shotsVolume.value.ToString("0.00");
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void ChangeVolume(string vol)
    {
        // Any argument other than "music" or "shots" changes nothing.
        if (vol == "music")
        {
            this.musicVolumeText.text = this.musicVolume.value.ToString("0.00");
            this.musicVol = this.musicVolume.value;
        }
        if (vol == "shots")
        {
            this.shotsVolumeText.text = this.shotsVolume.value.ToString("0.00");
            this.shotsVol = this.shotsVolume.value;
        }
    }

    public void ApplyChanges()
    {
        PlayerPrefs.SetFloat("musicVol", this.musicVol);
        PlayerPrefs.SetFloat("shotsVol", this.shotsVol);
        // Stores 3 under modifiedByUser with the volumes.
        PlayerPrefs.SetInt("modifiedByUser", 3);
    }
}
