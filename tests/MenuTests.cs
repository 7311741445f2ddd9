/*
 * Drives the main menu, the settings scene and the multiplayer death and pause menus through Do
 * command strings, then checks on-screen labels, Time.timeScale, PlayerPrefs and objects in the
 * loaded scene. The settings test makes two passes, one to change values and one after Host.Start
 * to see them read back.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Play
{
    [Fact]
    public void TheMainMenuSpeaksHebrewAndItsButtonsOpenScenes()
    {
        Do("wait 0.02");
        Assert.Equal("היירי תנוכמ בכרה", Label("mountLMG"));
        Assert.Equal("המודמ תואיצמ", Label("vr"));
        Assert.Equal("םיפתתשמ הבורמ", Label("mp"));
        Assert.Equal("Hebrew", PlayerPrefs.GetString("usersSelectedLanguage"));
        Do("call OpenScene.OpenGame", "wait 0.02", "call GunScript.PauseGame");
        Assert.False(UnityEngine.XR.XRSettings.enabled);
        // Pausing the single-player game stops time; the later GoToScene sets it back to 1.
        Assert.Equal(0, Time.timeScale);
        Do("call ButtonActions.GoToScene Main Menu");
        Assert.Equal(1, Time.timeScale);
        Assert.NotNull(Find<OpenScene>("OpenScene"));
    }

    [Fact]
    public void SettingsAreShownSavedAndReadByTheGame()
    {
        Do("call ButtonActions.GoToScene Settings", "wait 0.02");
        Assert.True(Find<Toggle>("enableVibration").isOn);
        Assert.Equal("0.00", Label("musicVolumeText"));
        Do("set enableVibration off", "set musicVolume 0.756", "set shotsVolume 0.5", "set language Russian");
        Assert.Equal(-4, PlayerPrefs.GetInt("enableVib"));
        Assert.Equal("0.76", Label("musicVolumeText"));
        // The slider alone saves nothing; musicVol is only written once ApplyChanges runs below.
        Assert.Equal(0, PlayerPrefs.GetFloat("musicVol"));
        Do("call UserAudioPrefs.ApplyChanges", "call GameplaySettings.ChangeLanguage");
        Assert.Equal(3, PlayerPrefs.GetInt("modifiedByUser"));
        // From here the test checks that the saved choices reach a freshly opened settings screen
        // and the game itself.
        Host.Start(data);
        Do("call ButtonActions.GoToScene Settings", "wait 0.02");
        Assert.False(Find<Toggle>("enableVibration").isOn);
        Assert.Equal("0.76", Label("musicVolumeText"));
        Assert.Equal("0.50", Label("shotsVolumeText"));
        Assert.Equal("Russian", Label("language"));
        Do("call ButtonActions.GoToScene Main Menu");
        GunScript gun = OpenGame(3);
        // The label rounds to two places ("0.76"), but the volume keeps the slider's 0.756,
        // compared here to three places.
        Assert.Equal(0.756f, gun.music.volume, 3);
        Assert.Equal(0.5f, gun.shot.volume, 3);
        Do("press FireButton", "wait 0.2", "release FireButton");
        Assert.True(gun.shot.isPlaying);
        // Vibration was switched off, so firing must not vibrate at all.
        Assert.Equal(0, VibrationControl.count);
    }

    [Fact]
    public void ReturnToLobbyLeavesTheRoomAndClearsTheMenus()
    {
        EnterRoom("alice", "r1");
        Do("call RoomHandler.StartGame", "wait 0.1", "call GunScriptMP.PauseGame");
        // Set by hand so that the test can see ReturnToLobby clear it.
        GunScriptMP.showDeathMenu = true;
        Do("call ButtonActions.ReturnToLobby", "wait 0.02");
        Assert.False(PhotonNetwork.inRoom);
        Assert.NotNull(Find<LobbyHandler>("LobbyHandler"));
        Assert.False(GunScriptMP.showPauseMenu);
        Assert.False(GunScriptMP.showDeathMenu);
    }
}
