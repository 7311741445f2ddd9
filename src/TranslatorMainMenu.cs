/*
 * On start, records Hebrew as the selected language and replaces the three menu labels' text with
 * their Hebrew lookups.
 */
using UnityEngine;
using UnityEngine.UI;

public class TranslatorMainMenu : MonoBehaviour
{
    public Text mountLMG, vr, mp;
    // Start is called before the first frame update
    void Start()
    {
        PlayerPrefs.SetString("usersSelectedLanguage", "Hebrew");
        // Each label's text must match a case in Translations.Hebrew, or it is blanked.
        this.mountLMG.text = Translations.Hebrew(this.mountLMG.text);
        this.vr.text = Translations.Hebrew(this.vr.text);
        this.mp.text = Translations.Hebrew(this.mp.text);
    }
}
