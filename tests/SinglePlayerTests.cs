/*
 * Tests of the single-player game, each built on Play: the constructor resets the game's statics
 * and starts the host on a fresh data folder, then OpenGame picks a seed that fixes who spawns
 * where. Each test drives frames with typed commands such as wait, tilt, touch, press and call. It
 * then asserts on scene objects, PlayerPrefs and the values reported to the Play Games platform.
 * Tests run one at a time because the engine's state is static.
 */
using System;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SinglePlayerTests : Play
{
    [Fact]
    public void CharactersSpawnFromTheEdgesAndMoveTowardTheGun()
    {
        // Seed 3 makes Hibana, an enemy, the only character after OpenGame's 1.1 s wait.
        OpenGame(3);
        Enemy first = Characters.Single();
        Vector3 start = first.transform.position;
        // A spawn lies at least 15 units out on x or z, so it starts at the edge of the play area.
        Assert.True(start.x >= 15 || start.z >= 15);
        Assert.Equal("Hibana", first.name);
        Assert.Equal("Enemy", first.tag);
        Assert.Equal("materials12", first.GetComponent<Renderer>().material.name);
        Assert.Equal(new Color32(255, 0, 0, 255), (Color32)first.healthBar.color);
        Do("wait 1");
        // A second later the character must be over 1.5 units closer to the origin, where the gun
        // stands.
        Assert.True(first.transform.position.magnitude < start.magnitude - 1.5f);
    }

    [Fact]
    public void SpawnIntervalAndSpeedFollowTheScoreTier()
    {
        GunScript gun = OpenGame(3);
        // userScore is private, so reflection sets it to 1600 to reach a higher score tier without
        // playing up to it.
        typeof(GunScript).GetField("userScore", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(gun, 1600);
        Do("wait 4");
        Assert.InRange(gun.Timer, 2.0f, 2.4f);
        Assert.Equal(50, GunScript.speedBonus);
        // Worked speed: (100 + speedBonus 50) × 0.02 = 3.0, compared to 2 decimal places.
        Assert.Equal((100 + 50) * 0.02f, Characters.Last().GetComponent<Rigidbody>().velocity.magnitude, 2);
    }

    [Fact]
    public void TwoBodyShotsKillAnEnemyForAHundred()
    {
        GunScript gun = OpenGame(3);
        Enemy hibana = Characters.Single();
        Shoot(hibana, 1);
        // Health goes from 2 to 1 on one body shot, so a second shot kills.
        Assert.Equal(1, hibana.health);
        Assert.Equal("enemy", gun.rightHitmarker.name);
        Shoot(hibana, 1);
        // The comparison to null holds once the enemy object has been destroyed.
        Assert.True(hibana == null);
        Assert.Equal("Score: 100", gun.score.text);
        Assert.Equal("+100", gun.scoreDetails.text);
        Assert.Equal("Kill", gun.scoreDetailsText.text);
        Assert.StartsWith("ЛОРД   killed   Hibana\n", gun.killfeed.text);
        Assert.Equal("kill", gun.leftHitmarker.name);
        Assert.Equal("hitmarkers3", gun.rightHitmarker.GetComponent<Image>().material.name);
        Assert.Equal(2, VibrationControl.count);
        Assert.Equal(1, PlayerPrefs.GetInt("totalKills"));
        // No exception was recorded by the engine during the round.
        Assert.Equal(0, Engine.Exceptions);
    }

    [Fact]
    public void KillingAFriendCostsAHundredAndEveryHitFive()
    {
        // Seed 2 spawns Smoke, tagged Friend with a green health bar.
        GunScript gun = OpenGame(2);
        Enemy smoke = Characters.Single();
        Assert.Equal("Friend", smoke.tag);
        Assert.Equal(new Color32(26, 255, 0, 255), (Color32)smoke.healthBar.color);
        Shoot(smoke, 1);
        Assert.Equal("Score: -5", gun.score.text);
        Assert.Equal("friend", gun.rightHitmarker.name);
        Assert.Equal("hitmarkers0", gun.rightHitmarker.GetComponent<Image>().material.name);
        Shoot(smoke, 1);
        // Worked score: −5 for the first hit, −5 for the second, and −100 for the kill, giving
        // −110.
        Assert.Equal("Score: -110", gun.score.text);
        Assert.Equal("Friendly Fire", gun.scoreDetailsText.text);
        Assert.StartsWith("ЛОРД   killed   Smoke", gun.killfeed.text);
    }

    [Fact]
    public void AHeadshotKillsOutrightButMontagneOnlyLosesOne()
    {
        OpenGame(3);
        Enemy hibana = Characters.Single();
        // An offset of 0.9 above the centre aims at the head.
        Shoot(hibana, 1, 0.9f);
        Assert.True(hibana == null);
        // Restarting the host on the same data folder gives a new scene for seed 15 within one
        // test.
        Host.Start(data);
        OpenGame(15);
        Enemy montagne = Characters.Single();
        Assert.Equal(4, montagne.health);
        Shoot(montagne, 1, 0.9f);
        Assert.Equal(3, montagne.health);
    }

    [Fact]
    public void AnEnemyReachingTheGunEndsTheRoundAndSavesTheStats()
    {
        // Signing in makes the round's end report to the leaderboards and the cloud slot.
        Do("account alice");
        GunScript gun = OpenGame(16);
        Shoot(Characters.Single(), 2);
        Until(() => !GunScript.isAlive);
        // One more frame lets the death menu appear after isAlive turns false.
        Do("wait 0.02");
        Assert.True(gun.deathMenu.activeSelf);
        Assert.False(gun.helmetImage.activeSelf);
        Assert.All(UnityEngine.Object.FindObjectsOfType<Rigidbody>(), rb => Assert.Equal(0, rb.velocity.magnitude));
        Assert.Equal("You earned 100 руб", gun.earnedMoney.text);
        Assert.Equal(100, PlayerPrefs.GetInt("usersMoney"));
        Assert.Equal(100, PlayerPrefs.GetInt("userBestScoreOffline"));
        Assert.Equal(1, PlayerPrefs.GetInt("totalDeaths"));
        Assert.Equal(2, PlayerPrefs.GetInt("bulletsFired"));
        Assert.Equal(2, PlayerPrefs.GetInt("bulletsHit"));
        Assert.True(PlayerPrefs.GetFloat("longestMatchTime") > 10);
        Assert.Equal(100, PlayGamesPlatform.Instance.reported["YOUR_LEADERBOARD_ID_BEST_SCORE"]);
        // The cloud slot holds two comma-separated numbers; the first matches the best score of
        // 100.
        Assert.Equal("100,0", ReadCloud());
        Assert.Equal(0, PlayGamesPlatform.Instance.reported["YOUR_LEADERBOARD_ID_TEAM_KILLS"]);
        Assert.Equal(1, GoogleMobileAds.Api.InterstitialAd.shown);
    }

    [Fact]
    public void AFriendReachingTheGunIsOnlyRemoved()
    {
        OpenGame(2);
        // 12.5 s gives Smoke time to walk from the edge to the gun.
        Do("wait 12.5");
        Assert.DoesNotContain(Characters, c => c.name == "Smoke");
        Assert.True(GunScript.isAlive);
    }

    [Fact]
    public void RestartPauseResumeCenterAndControls()
    {
        GunScript gun = OpenGame(16);
        Until(() => !GunScript.isAlive);
        // StartOver revives the player and clears every character from the scene.
        Do("call GunScript.StartOver", "wait 0.02");
        Assert.True(GunScript.isAlive);
        Assert.False(gun.deathMenu.activeSelf);
        Assert.Empty(Characters);
        Do("call GunScript.PauseGame");
        Assert.Equal(0, Time.timeScale);
        Assert.True(gun.pauseMenu.activeSelf);
        Do("call GunScript.ResumeGame");
        Assert.Equal(1, Time.timeScale);
        Assert.False(gun.pauseMenu.activeSelf);
        // Worked turn: the tilt's y of −0.25 g, negated as in Aim and scaled by 180, is a yaw of
        // 45°, and sin 45° ≈ 0.71.
        Do("call GunScript.changeControls", "tilt 0 -0.25 0", "wait 0.02");
        Assert.Equal(0.71, gun.mainCamera.transform.forward.x, 2);
        // Switching back to touch and centring leaves the camera facing +z.
        Do("call GunScript.changeControls", "call GunScript.CenterCamera");
        Assert.False(GunScript.gyroActive);
        Assert.Equal(1, gun.mainCamera.transform.forward.z, 3);
    }

    [Fact]
    public void ItemsComeFromTheSavedInventory()
    {
        // The counts are stored before OpenGame so the inventory loads with the game.
        PlayerPrefs.SetInt("numOfNukes", 1);
        PlayerPrefs.SetInt("numOfDD", 1);
        PlayerPrefs.SetInt("numOfRevives", 1);
        GunScript gun = OpenGame(16);
        Assert.True(gun.reviveBtn.enabled);
        Do("call GunScript.UseItem nuke", "call GunScript.UseItem dd");
        Assert.Equal("Nukes: 0", gun.numOfNukes.text);
        Assert.False(gun.nukeBtn.GetComponent<Button>().enabled);
        Assert.NotNull(Find<Transform>("nukeBomb(Clone)"));
        Shoot(Characters.Single(), 1);
        Assert.Equal("Score: 100", gun.score.text);
        Until(() => !GunScript.isAlive);
        // Revive restores the player while keeping the score of 100.
        Do("call GunScript.UseItem revive");
        Assert.True(GunScript.isAlive);
        Assert.Equal("Score: 100", gun.score.text);
        Assert.Equal(0, PlayerPrefs.GetInt("numOfRevives"));
        Assert.False(gun.reviveBtn.enabled);
        // Up to 60 s for the second death, whose round end pays the money.
        Until(() => !GunScript.isAlive, 60);
        Assert.Equal(100, PlayerPrefs.GetInt("usersMoney"));
        Do("call GunScript.ShowUserItems");
        Assert.False(gun.ddBtn.activeSelf);
    }

    [Fact]
    public void ADragTurnsTheGunAndNothingTurnsItWhileDead()
    {
        GunScript gun = OpenGame(16);
        // Worked drag: 480 pixels sideways turns the camera 90°, so forward.x becomes 1.
        Do("touch began 100 500", "wait 0.02", "touch moved 580 500", "wait 0.02", "touch ended 580 500");
        Assert.Equal(1, gun.mainCamera.transform.forward.x, 3);
        Until(() => !GunScript.isAlive);
        // A 960-pixel drag while dead must leave the camera where it was.
        Do("touch began 100 500", "wait 0.02", "touch moved 1060 500", "wait 0.02");
        Assert.False(GunScript.isAlive);
        Assert.Equal(1, gun.mainCamera.transform.forward.x, 3);
    }

    [Fact]
    public void PlayGamesNamesThePlayerReportsAndMergesTheCloudSave()
    {
        Do("account alice");
        GunScript gun = OpenGame(3);
        Assert.True(OpenScene.isSignedToGP);
        Assert.Equal(100, PlayGamesPlatform.Instance.reported["YOUR_ACHIEVEMENT_ID_FIRE"]);
        Shoot(Characters.Single(), 2);
        Assert.StartsWith("alice   killed   Hibana", gun.killfeed.text);
        Do("call GunScript.ShowLeaderboard");
        Assert.Equal(1, PlayGamesPlatform.Instance.leaderboardShown);
        // An empty cloud save is loaded first; the later check of zero exceptions covers it.
        SaveToCloud("");
        Do("call GunScript.LoadFromCloud1");
        SaveToCloud("1200,7");
        Do("call GunScript.LoadFromCloud1");
        Until(() => !GunScript.isAlive);
        // After the round ends, the cloud slot still holds "1200,7", and its second number is
        // loaded into tm8skills.
        Assert.Equal("1200,7", ReadCloud());
        Assert.Equal(7, PlayerPrefs.GetInt("tm8skills"));
        Assert.Equal(0, Engine.Exceptions);
        // Quitting signs the player out, while the stored stats stay.
        Do("quit");
        Assert.False(Social.localUser.authenticated);
        Assert.Equal(2, PlayerPrefs.GetInt("bulletsHit"));
    }

    [Fact]
    public void TheSunOrbitsTheOriginFacingIt()
    {
        OpenGame(3);
        Transform sun = Find<DayAndNightHandler>("Sun").transform;
        Vector3 before = sun.position;
        Do("wait 9");
        // A dot product near zero after 9 s means the sun turned a quarter orbit.
        Assert.Equal(0, Vector3.Dot(before, sun.position), 0);
        Assert.Equal(50, sun.position.magnitude, 2);
        // A dot of −1 means the sun's forward points straight at the origin.
        Assert.Equal(-1, Vector3.Dot(sun.forward, sun.position.normalized), 3);
    }

    [Fact]
    public void VrFiresWithFire1AndTheGunWorksTheInWorldMenu()
    {
        GunScript gun = OpenGame(3, "OpenVR");
        Assert.True(UnityEngine.XR.XRSettings.enabled);
        // The head is aimed at the in-world pause control at (0, 4, 3), and Fire1 clicks it.
        Vector2 ui = Angles(new Vector3(0, 4, 3));
        Host.Do(FormattableString.Invariant($"head {ui.x} {ui.y}"));
        Do("wait 0.02", "button Fire1 on", "wait 0.05", "button Fire1 off", "wait 0.1");
        Assert.True(gun.pauseMenu.activeSelf);
        Assert.False(gun.pauseButton.activeSelf);
        // (1.5, 2.5, 3) is where the restart control sits; clicking it clears the characters.
        Vector2 restart = Angles(new Vector3(1.5f, 2.5f, 3));
        Host.Do(FormattableString.Invariant($"head {restart.x} {restart.y}"));
        Do("wait 0.02", "button Fire1 on", "wait 0.05", "button Fire1 off", "wait 0.1");
        Assert.False(gun.pauseMenu.activeSelf);
        Assert.Empty(Characters);
        Do("head 0 0");
        Until(() => !GunScript.isAlive);
        // In VR the round's end shows the VR death menu, not the flat one.
        Assert.True(gun.vrDeathMenu.activeSelf);
        Assert.False(gun.deathMenu.activeSelf);
    }
}
