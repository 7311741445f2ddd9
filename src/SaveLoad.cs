using System.IO;
using UnityEngine;

/// <summary>
/// The saved multiplayer high score.
/// </summary>
[System.Serializable]
public class SaveData {
    public int userHighScore;
}

/// <summary>
/// Keeps the multiplayer high score in a file under Application.persistentDataPath.
/// </summary>
public static class SaveLoad {

    static string SavePath { get { return Path.Combine(Application.persistentDataPath, "userHighScore.dat"); } }

    public static void Save(int score)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(SavePath, score.ToString());
    }

    /// <summary>
    /// Gives a SaveData with 0 when nothing has been saved yet.
    /// </summary>
    public static SaveData LoadUserScore()
    {
        SaveData data = new SaveData();
        if (File.Exists(SavePath))
        {
            int.TryParse(File.ReadAllText(SavePath), out data.userHighScore);
        }
        return data;
    }
}
