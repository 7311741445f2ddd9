/*
 * Holds string constants that serve as key names for stored player data: nickname, offline best
 * score, play and combat statistics, audio and vibration settings, language, money and item
 * counts. The class declares only const fields, so callers reach them through the type name and
 * need no component instance.
 */
using UnityEngine;

public class Constants : MonoBehaviour 
{
	public const string PLAYER_NICKNAME = "playerNickname";

	public const string TEAMMATES_KILLED_TOTAL = "tm8skills";

	public const string BEST_SCORE_OFFLINE = "userBestScoreOffline";
	public const string TOTAL_PLAYTIME = "totalPlayerPlayTime";
	public const string TOTAL_KILLS = "totalKills";
	public const string LONGEST_MATCH_TIME = "longestMatchTime";
	public const string MUSIC_VOLUME = "musicVol";
	public const string SHOTS_VOLUME = "shotsVol";
	public const string VIBRATION = "enableVib";
	public const string TOTAL_DEATHS = "totalDeaths";
	public const string BULLETS_FIRED = "bulletsFired";
	public const string BULLETS_HIT = "bulletsHit";
	
	public const string HAS_USER_MODIFIED_SETTINGS = "modifiedByUser";
	public const string DAY_NIGHT_CYCLE = "daynightCycle";
	public const string USER_LANGUAGE = "usersSelectedLanguage";

	public const string USER_MONEY = "usersMoney";

	#region ItemInventoryConstants
	/// <summary>
	/// Each key names the stored quantity of one inventory item type.
	/// </summary>
	public const string ITEM_NUKE_QUANTITY = "numOfNukes";
	public const string ITEM_DOUBLEDAMAGE_QUANTITY = "numOfDD";
	public const string ITEM_REVIVE_QUANTITY = "numOfRevives";
	#endregion 
}
