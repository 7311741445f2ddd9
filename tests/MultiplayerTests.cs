/*
 * Plays a networked match between a local player and scripted remote players, all through Do
 * command strings, and checks what the lobby, room screen, HUD and match state show as well as
 * what reaches PhotonServer. StartMatch puts alice in room r1 as master with bob joined and the
 * match started; Mine, Fire and Sent serve as shared helpers. Tests that need alice as a client
 * instead have bob create r2 remotely before she joins it. Seeds fix which hostile appears, so
 * names such as Ash and Blackbeard are asserted outright.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MultiplayerTests : Play
{
    /// <summary>alice creates the room, bob joins (and does what is given), the refresh lists him and alice starts the match.</summary>
    static RoomHandler StartMatch(int seed, params string[] bob)
    {
        Do("seed " + seed);
        EnterRoom("alice", "r1");
        Do("remote join bob r1");
        Do(bob);
        Do("wait 3.1", "call RoomHandler.StartGame", "wait 0.1");
        return Find<RoomHandler>("RoomHandler");
    }

    /// <summary>
    /// Picks the local player's gun script; First throws if none of them is owned locally.
    /// </summary>
    static GunScriptMP Mine { get { return UnityEngine.Object.FindObjectsOfType<GunScriptMP>().First(g => g.photonView.isMine); } }

    static void Fire(Component target, int shots)
    {
        // Stops early once the target is null, so no shots are fired after it is gone.
        for (int i = 0; i < shots && target != null; i++)
        {
            Aim(target);
            Do("button Fire1 on", "wait 0.02", "button Fire1 off", "wait 0.1");
        }
    }

    /// <summary>
    /// Gives the content, as text, of every event PhotonServer recorded with this code; tests below
    /// use 5 for the start, 7 for a killfeed line, 4 for a death carrying the player's name and 8
    /// for a restart.
    /// </summary>
    static string[] Sent(byte code) { return PhotonServer.sent.Where(e => e.code == code).Select(e => e.content.ToString()).ToArray(); }

    [Fact]
    public void TheLobbyCreatesARoomOrJoinsOneThatAnotherPlayerMade()
    {
        EnterRoom("alice", "r1");
        Assert.True(LobbyHandler.hasCreatedTheRoom);
        Assert.True(PhotonNetwork.player.IsMasterClient);
        Assert.Equal("r1", Label("roomNameTitle"));
        // Assert.Single yields the one gun script, which must belong to alice.
        Assert.True(Assert.Single(UnityEngine.Object.FindObjectsOfType<GunScriptMP>()).photonView.isMine);
        Host.Start(data);
        // Joining a room that does not exist must leave alice in the lobby with her nickname kept.
        Do("wait 0.1", "call ButtonActions.GoToScene Lobby", "wait 0.1", "set roomName nowhere", "call LobbyHandler.JoinRoom", "wait 0.1");
        Assert.Equal("alice", Find<InputField>("nickname").text);
        Assert.NotNull(Find<LobbyHandler>("LobbyHandler"));
        Do("remote create bob r2");
        // carol only joins bob's room, so she is neither its creator nor the master, and the room
        // holds 2 players.
        EnterRoom("carol", "r2", "JoinRoom");
        Assert.False(LobbyHandler.hasCreatedTheRoom);
        Assert.False(PhotonNetwork.player.IsMasterClient);
        Assert.Equal("Players: 2/4", Label("playersCountTitle"));
    }

    [Fact]
    public void TheRoomScreenListsThePlayersInTheirSlots()
    {
        Do("wait 0.1", "call ButtonActions.GoToScene Multiplayer", "wait 0.1");
        Assert.Equal(0, Engine.Exceptions);
        EnterRoom("alice", "r1");
        RoomHandler room = Find<RoomHandler>("RoomHandler");
        Assert.Equal("Players: 1/4", Label("playersCountTitle"));
        // Alice's own slot, index 0, is tinted grey (156, 156, 156).
        Assert.Equal(new Color32(156, 156, 156, 255), (Color32)room.playerSlots[0].image.color);
        Do("remote join bob r1", "wait 2.5");
        // 2.5 s after bob joins, his slot still shows its placeholder; by 3.1 s it shows his name.
        Assert.Equal("Slot #2", Label("slotText2"));
        Do("wait 0.6");
        Assert.Equal("Players: 2/4", Label("playersCountTitle"));
        Assert.Equal("bob", Label("slotText2"));
        // ClickSlotButton counts from 0 while slot labels count from 1; clicking the empty third
        // slot (index 2) closes the options menu instead of opening it.
        Do("call RoomHandler.ClickSlotButton 0");
        Assert.True(room.optionsMenu.activeSelf);
        Assert.Equal("alice (You)", room.optionsMenuTitle.text);
        Do("call RoomHandler.ClickSlotButton 1");
        Assert.Equal("bob", room.optionsMenuTitle.text);
        Do("call RoomHandler.ClickSlotButton 2");
        Assert.False(room.optionsMenu.activeSelf);
        Assert.Equal("Slot #3", Label("slotText3"));
    }

    [Fact]
    public void ARoomTakesFourPlayers()
    {
        EnterRoom("alice", "r1");
        Do("remote join bob r1", "remote join carol r1", "remote join dave r1", "remote join erin r1", "wait 3.1");
        // The fifth player to join is refused, so the room stays at 4/4.
        Assert.Null(PhotonServer.Player("erin"));
        Assert.Equal("Players: 4/4", Label("playersCountTitle"));
        Assert.Equal(0, Engine.Exceptions);
    }

    [Fact]
    public void TheMasterKicksLeavesWithAHandOffAndAKickedPlayerIsBackInTheLobby()
    {
        EnterRoom("alice", "r1");
        // Index 2 selects carol, the third to enter, and kicking her drops the room to two
        // players.
        Do("remote join bob r1", "remote join carol r1", "wait 3.1", "call RoomHandler.ClickSlotButton 2", "call RoomHandler.KickPlayer", "wait 3.1");
        Assert.Equal("Players: 2/4", Label("playersCountTitle"));
        Do("call RoomHandler.LeaveRoom", "wait 0.1");
        Assert.NotNull(Find<LobbyHandler>("LobbyHandler"));
        EnterRoom("alice", "r1", "JoinRoom");
        // After alice leaves, bob takes over as master, and she rejoins as a plain client.
        Assert.Equal("bob", PhotonNetwork.playerList.Single(p => p.IsMasterClient).NickName);
        Do("remote event bob 7 bob killed Doc", "wait 0.02");
        // The line must appear exactly once in the killfeed, not once per copy of the event.
        Assert.Single(GunScriptMP.killfeedText.Split('\n'), line => line == "bob killed Doc");
        Do("remote kick bob", "wait 0.1");
        Assert.True(RoomHandler.gotKicked);
        Assert.NotNull(Find<LobbyHandler>("LobbyHandler"));
    }

    [Fact]
    public void TheMasterStartsTheMatchAndSpawnsTheHostiles()
    {
        RoomHandler room = StartMatch(4, "remote spawn bob Player 3 0 0");
        // Exactly one start event goes out, and only the master sends it.
        Assert.Single(Sent(5));
        Assert.True(room.hud1.activeSelf);
        Assert.False(room.roomOpeningScreen.activeSelf);
        Assert.Equal("bob", Label("otherPlayer2"));
        Assert.True(GunScriptMP.isAlive);
        Until(() => Characters.Length > 0, 5);
        Do("wait 0.5");
        Assert.Equal("Blackbeard", Characters.Single().name);
    }

    [Fact]
    public void AClientStartsOnEvent5AndSpawnsNothing()
    {
        Do("remote create bob r2");
        EnterRoom("carol", "r2", "JoinRoom");
        // carol is a client, so the start reaches her only through bob's event 5.
        Do("wait 3.1", "remote event bob 5", "wait 0.1");
        RoomHandler room = Find<RoomHandler>("RoomHandler");
        Assert.True(room.hud1.activeSelf);
        Assert.Equal("carol", Label("otherPlayer2"));
        Assert.True(GunScriptMP.isAlive);
        Do("wait 5");
        // Five seconds pass without any hostile appearing, since the client spawns none itself.
        Assert.Empty(Characters);
        Assert.Equal(0, Engine.Exceptions);
    }

    [Fact]
    public void KillsScoreForTheTeamAndReachTheOtherPlayers()
    {
        StartMatch(4);
        Until(() => Characters.Length > 0, 5);
        Enemy ash = Characters.Single();
        Aim(ash);
        Do("button Fire1 on", "wait 0.02", "button Fire1 off");
        Assert.NotNull(Find<Transform>("bullet(Clone)"));
        Assert.NotNull(Find<Transform>("smoke(Clone)"));
        Assert.NotNull(Find<Transform>("muzzle(Clone)"));
        Do("wait 0.1");
        Fire(ash, 1);
        Do("wait 1");
        // A second after the shots, no bullet, smoke or muzzle effect is left among PhotonServer's
        // instantiated objects.
        Assert.DoesNotContain(PhotonServer.instantiated, o => new[] { "bullet(Clone)", "smoke(Clone)", "muzzle(Clone)" }.Contains(o.name));
        // The kill goes out as one event 7 whose text uses three spaces around "killed".
        Assert.Equal(new[] { "alice   killed   Ash" }, Sent(7));
        Assert.StartsWith("alice   killed   Ash\n", GunScriptMP.killfeedText);
        Assert.Equal(100, PhotonNetwork.player.GetScore());
        Do("remote score bob 50", "wait 0.02");
        // The team score adds bob's 50 to alice's 100 for the kill, giving 150.
        Assert.Equal("Team Score: 150", Label("teamScoreView"));
        Do("remote event bob 7 bob killed Glaz", "wait 0.02");
        // A new line goes on top of the killfeed.
        Assert.StartsWith("bob killed Glaz\nalice", GunScriptMP.killfeedText);
    }

    [Fact]
    public void TheMatchEndsWhenTheWholeTeamIsDeadAndTheMasterRestarts()
    {
        RoomHandler room = StartMatch(4);
        Until(() => !GunScriptMP.isAlive);
        // Alice's death goes out as event 4 carrying her name.
        Assert.Equal("alice", Sent(4)[0]);
        Assert.Equal(2, RoomHandler.teamAlive[0]);
        Do("wait 0.02");
        HudManager hud = Find<HudManager>("HudManager");
        Assert.True(hud.deathMenu.activeSelf);
        Assert.True(hud.deathCamera.enabled);
        // bob's own death event leaves nobody alive, so the match ends and the HUD gives way to
        // the global death panel.
        Do("remote event bob 4 bob", "wait 0.1");
        Assert.True(RoomHandler.isAllTeamDead);
        Assert.False(room.hud1.activeSelf);
        Assert.True(hud.globalDeathPanel.activeSelf);
        // The summary names the best player, then one "name - score" line each.
        Assert.Contains("Best Lord: alice\nalice - 0\nbob - 0\n", hud.matchSummary.text);
        Assert.Equal("Mount LMG", Label("restartText"));
        Do("call GunScriptMP.StartOver", "wait 0.1");
        // The master's restart sends exactly one event 8 to the others.
        Assert.Single(Sent(8));
        Assert.True(GunScriptMP.isAlive);
        Assert.False(hud.globalDeathPanel.activeSelf);
        Assert.True(room.hud1.activeSelf);
    }

    [Fact]
    public void AClientWaitsForTheRoomAdminAndRestartsOnEvent8()
    {
        Do("remote create bob r2");
        EnterRoom("carol", "r2", "JoinRoom");
        Do("wait 3.1", "remote event bob 5", "wait 0.1", "remote event bob 4 bob", "remote spawn bob blitz 0 1 -2", "wait 3");
        Assert.True(RoomHandler.isAllTeamDead);
        Assert.Equal("Waiting for room admin", Label("restartText"));
        // A client cannot restart; it waits for the master's event 8, sent next.
        Assert.False(Find<Button>("restartButton").interactable);
        Do("remote event bob 8 restart game", "wait 0.1");
        Assert.True(GunScriptMP.isAlive);
    }

    [Fact]
    public void TheHudMirrorsTheMatch()
    {
        StartMatch(4);
        Until(() => Characters.Length > 0, 5);
        Fire(Characters.Single(), 1);
        HudManager hud = Find<HudManager>("HudManager");
        Assert.Equal("enemy", hud.hitmarker.name);
        Assert.True(hud.hitmarker.GetComponent<Image>().enabled);
        Do("wait 0.3");
        Assert.False(hud.hitmarker.GetComponent<Image>().enabled);
        Fire(Characters.Single(), 1);
        Assert.Equal("Score: 100", hud.score.text);
        Assert.Equal("+100\nKill", hud.scoreAdd.text);
        Assert.StartsWith("alice   killed   Ash", hud.killfeed.text);
        // Builds the expected timer from matchTime, which holds only while fewer than 10 seconds
        // have passed, e.g. 7.4 s gives "00 : 07".
        Assert.Equal("00 : 0" + (int)GunScriptMP.matchTime, hud.matchTimer.text);
        Do("call RoomHandler.PauseGame", "wait 0.02");
        Assert.True(hud.pauseMenu.activeSelf);
        Assert.False(hud.helmetImage.enabled);
        Do("call RoomHandler.ResumeGame", "wait 0.02");
        Assert.False(hud.pauseMenu.activeSelf);
    }

    [Fact]
    public void TheOwnersPoseIsSentAndARemoteRigMovesTowardItsPose()
    {
        StartMatch(4);
        Do("call GunScriptMP.changeControls", "tilt 0 -0.5 0", "wait 0.1");
        // Reads the last pose alice's view sent: a position of (0, 1, 0) and a rotation whose
        // forward points along +x after the tilt.
        object[] sent = PhotonServer.views[Mine.photonView.viewID];
        Assert.Equal(new Vector3(0, 1, 0), (Vector3)sent[0]);
        Assert.Equal(1, (((Quaternion)sent[1]) * Vector3.forward).x, 3);
        // bob's rig is told to stand at x = 3 and face 90 degrees around the vertical axis.
        Do("remote spawn bob Player 0 0 0", "remote pose bob 3 1 0 90", "wait 0.2");
        GunScriptMP bobs = UnityEngine.Object.FindObjectsOfType<GunScriptMP>().Single(g => !g.photonView.isMine);
        // The remote rig's camera stays off so that only the local player renders.
        Assert.False(bobs.transform.parent.GetComponent<Camera>().enabled);
        float halfway = bobs.transform.position.x;
        // After 0.2 s the rig has moved part way toward x = 3, and after another second further on
        // but not past it, turned to face +x.
        Assert.InRange(halfway, 0.5f, 2.9f);
        Do("wait 1");
        Assert.InRange(bobs.transform.position.x, halfway, 3f);
        Assert.Equal(1, bobs.transform.forward.x, 1);
    }

    [Fact]
    public void PauseControlsAndTheHighScoreKeptBySaveLoadAndTheCloud()
    {
        Do("account alice", "wait 0.1");
        // The cloud starts with a high score of 0; after the kill it must read "100,3", with the
        // second field kept.
        SaveToCloud("0,3");
        StartMatch(4);
        Do("call GunScriptMP.changeControls");
        Assert.Equal("Gyro", Label("controlsText"));
        Do("call GunScriptMP.PauseGame");
        Assert.True(GunScriptMP.showPauseMenu);
        Do("call GunScriptMP.ResumeGame", "tilt 0 -0.5 0", "wait 0.02", "call GunScriptMP.changeControls", "call GunScriptMP.CenterCamera");
        Assert.Equal("Touch", Label("controlsText"));
        // CenterCamera turns the local player's forward back to +z after the tilt.
        Assert.Equal(1, Mine.transform.forward.z, 3);
        Until(() => Characters.Length > 0, 5);
        Fire(Characters.Single(), 2);
        Do("wait 4", "pause");
        // The high score saved through SaveLoad is 100, the points for one kill.
        Assert.Equal(100, SaveLoad.LoadUserScore().userHighScore);
        Until(() => !GunScriptMP.isAlive);
        Assert.Equal("100,3", ReadCloud());
        Do("call RoomHandler.HideDeathMenu");
        Assert.False(GunScriptMP.showDeathMenu);
    }
}
