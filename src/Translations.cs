/*
 * Maps English UI phrases to Hebrew display strings by case-insensitive lookup, while English
 * returns its input unchanged.
 */
using UnityEngine;

public class Translations : MonoBehaviour
{
    public static string Hebrew(string phrase)
    {
        switch(phrase.ToLower())
        {
            case "mount lmg!":
                return "היירי תנוכמ בכרה";
            case "vr lmg":
                return "המודמ תואיצמ";
            case "multiplayer":
                return "םיפתתשמ הבורמ";

            // Any phrase not listed yields an empty string, so callers blank that label.
            default:
                return string.Empty;
        }
    }
    public static string English(string phrase)
    {
        return phrase;
    }
}
