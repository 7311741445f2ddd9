using System;
using System.IO;
using System.Text;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using Xunit;

// The engine is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example afresh with its own data folder, and plays typed commands.</summary>
public abstract class Play
{
    protected readonly string data = Path.Combine(Path.GetTempPath(), "lmg-tests", Guid.NewGuid().ToString("N"));

    protected Play()
    {
        // The game's statics start as in a new process.
        FireButton.isPressed = false;
        GunScript.speedBonus = 0;
        GunScript.gyroActive = GunScriptMP.gyroActive = false;
        GunScript.isAlive = GunScriptMP.isAlive = OpenScene.isVrActive = false;
        GunScriptMP.numOfGames = 0;
        GunScriptMP.hasGameStarted = RoomHandler.isAllTeamDead = false;
        Array.Clear(RoomHandler.teamAlive);
        Host.Start(data);
    }

    protected static void Do(params string[] lines)
    {
        foreach (string line in lines) Host.Do(line);
    }

    protected static T Find<T>(string name) where T : Component
    {
        return Array.Find(UnityEngine.Object.FindObjectsOfType<T>(), c => c.name == name);
    }

    /// <summary>Plays frames until the condition holds, for at most the given seconds.</summary>
    protected static void Until(Func<bool> condition, float seconds = 30)
    {
        for (float t = 0; t < seconds && !condition(); t += 0.1f) Do("wait 0.1");
    }

    /// <summary>A save that another device left in the player's cloud slot.</summary>
    protected static void SaveToCloud(string saved)
    {
        ISavedGameClient cloud = PlayGamesPlatform.Instance.SavedGame;
        cloud.OpenWithAutomaticConflictResolution("userBestScore", DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseOriginal,
            (status, file) => cloud.CommitUpdate(file, new SavedGameMetadataUpdate.Builder().Build(), Encoding.UTF8.GetBytes(saved), (written, _) => { }));
    }

    /// <summary>What the player's cloud slot holds.</summary>
    protected static string ReadCloud()
    {
        string saved = null;
        ISavedGameClient cloud = PlayGamesPlatform.Instance.SavedGame;
        cloud.OpenWithAutomaticConflictResolution("userBestScore", DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseOriginal,
            (status, file) => cloud.ReadBinaryData(file, (read, bytes) => saved = Encoding.UTF8.GetString(bytes)));
        return saved;
    }

    protected static string Label(string name) { return Find<UnityEngine.UI.Text>(name).text; }

    protected static Enemy[] Characters { get { return UnityEngine.Object.FindObjectsOfType<Enemy>(); } }

    /// <summary>The main menu opens the game; the seed fixes who spawns where. The first character is out after 1 s.</summary>
    protected static GunScript OpenGame(int seed, string button = "OpenGame")
    {
        GunScript.gyroActive = false;
        Do("seed " + seed, "wait 0.1", "call OpenScene." + button, "wait 1.1");
        return UnityEngine.Object.FindObjectsOfType<GunScript>()[0];
    }

    /// <summary>From the lobby into a room: the player's own rig is there on the next frame.</summary>
    protected static void EnterRoom(string nickname, string room, string how = "CreateRoom")
    {
        Do("wait 0.1", "call ButtonActions.GoToScene Lobby", "wait 0.1", "set nickname " + nickname, "set roomName " + room, "call LobbyHandler." + how, "wait 0.1");
    }

    /// <summary>The (pitch, yaw) that points the gun's camera, at (0, 1, 0), at a point.</summary>
    protected static Vector2 Angles(Vector3 target)
    {
        Vector3 d = target - new Vector3(0, 1, 0);
        return new Vector2((float)(-Math.Atan2(d.y, Math.Sqrt(d.x * d.x + d.z * d.z)) * 180 / Math.PI), (float)(Math.Atan2(d.x, d.z) * 180 / Math.PI));
    }

    /// <summary>Aims by tilt (one g turns the gun 180 degrees), in gyro mode, a little above the centre when `up` is given.</summary>
    protected static void Aim(Component target, float up = 0)
    {
        if (!GunScript.gyroActive && !GunScriptMP.gyroActive)
            Do(UnityEngine.Object.FindObjectsOfType<GunScript>().Length > 0 ? "call GunScript.changeControls" : "call GunScriptMP.changeControls");
        Vector2 a = Angles(target.transform.position + new Vector3(0, up, 0));
        Host.Do(FormattableString.Invariant($"tilt {a.x / 180} {-a.y / 180} 0"));
        Do("wait 0.02");
    }

    /// <summary>Holds the fire button for n shots, re-aiming before each.</summary>
    protected static void Shoot(Component target, int shots, float up = 0)
    {
        for (int i = 0; i < shots && target != null; i++)
        {
            Aim(target, up);
            Do("press FireButton", "wait 0.02", "release FireButton", "wait 0.1");
        }
    }
}
