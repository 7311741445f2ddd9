/*
 * Loads and saves two player preferences through PlayerPrefs: vibration on or off, and a language
 * string shown in a Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameplaySettings : MonoBehaviour {

    public Toggle enableVibration;
    public Text language;

    public int vib;


    // Use this for initialization
    void Start () {

        // GetInt returns 0 for a missing key, so vibration counts as on unless -4 was stored;
        // ChangeVibration writes either 4 or -4.
        if (PlayerPrefs.GetInt("enableVib") != -4)
        {
            enableVibration.isOn = true;
        }
        else
        {
            enableVibration.isOn = false;
        }

        // An unset language key reads as empty, so the Text keeps whatever value it already had.
        if(PlayerPrefs.GetString("usersSelectedLanguage") != string.Empty)
        {
            language.text = PlayerPrefs.GetString("usersSelectedLanguage");
        }
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void ChangeLanguage()
    {
        PlayerPrefs.SetString("usersSelectedLanguage", language.text);
    }

    public void ChangeVibration()
    {
        if (enableVibration.isOn)
        {
            PlayerPrefs.SetInt("enableVib", 4);
            vib = 4;
        }
        else
        {
            PlayerPrefs.SetInt("enableVib", -4);
            vib = -4;
        }
    }
}
