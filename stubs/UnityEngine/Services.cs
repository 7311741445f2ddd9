// Stand-in for the Unity engine (UnityEngine): time, input, screen, logging, saved preferences,
// scene loading, XR, audio, animation, camera and rendering components.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale = 1f;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public class Gyroscope
    {
        public bool enabled;
        public Quaternion attitude = Quaternion.identity;
    }

    /// <summary>Input state that the host sets: buttons by name, touches, acceleration, gyro.</summary>
    public static class Input
    {
        public static readonly HashSet<string> buttonsHeld = new HashSet<string>();
        public static readonly List<Touch> touches = new List<Touch>();
        public static Vector3 acceleration { get; set; }
        public static Gyroscope gyro { get; private set; } = new Gyroscope();
        public static bool compensateSensors { get; set; }
        public static int touchCount { get { return touches.Count; } }

        public static bool GetButton(string buttonName) { return buttonsHeld.Contains(buttonName); }
        public static Touch GetTouch(int index) { return touches[index]; }

        internal static void Reset()
        {
            buttonsHeld.Clear(); touches.Clear();
            acceleration = Vector3.zero; gyro = new Gyroscope(); compensateSensors = false;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    /// <summary>Prints each line; a line logged again on the very next frame is collapsed, as the Console's Collapse does.</summary>
    public static class Debug
    {
        static readonly Dictionary<string, int> lastFrame = new Dictionary<string, int>();

        public static void Log(object message) { Print(message + string.Empty); }
        public static void LogWarning(object message) { Print("Warning: " + message); }
        public static void LogError(object message) { Print("Error: " + message); }

        static void Print(string line)
        {
            // Unity prints every call; this stub drops a line last logged on the frame just
            // before, so a line logged every frame prints once, while repeats within one frame all
            // print.
            bool repeated = lastFrame.TryGetValue(line, out int frame) && frame >= Engine.frameCount - 1 && frame != Engine.frameCount;
            lastFrame[line] = Engine.frameCount;
            if (!repeated) Console.WriteLine(line);
        }
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = ".";
    }

    /// <summary>Preferences kept in a file under Application.persistentDataPath; a missing key reads 0, 0 or "".</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values()
        {
            if (loadedFrom != FilePath)
            {
                loadedFrom = FilePath;
                values = File.Exists(FilePath)
                    ? File.ReadAllLines(FilePath).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1])
                    : new Dictionary<string, string>();
            }
            return values;
        }

        static void Set(string key, string value)
        {
            Values()[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, values.Select(p => p.Key + "\t" + p.Value));
        }

        static string Get(string key) { return Values().TryGetValue(key, out string v) ? v : null; }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        /// <summary>
        /// Unity keeps a string as given; here tabs and line breaks come back as spaces.
        /// </summary>
        public static void SetString(string key, string value) { Set(key, value.Replace("\t", " ").Replace("\n", " ")); }
        public static int GetInt(string key) { int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v); return v; }
        public static float GetFloat(string key) { float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out float v); return v; }
        public static string GetString(string key) { return Get(key) ?? string.Empty; }
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class Camera : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        /// <summary>
        /// The delay is ignored and play starts at once; Unity waits the given seconds first.
        /// </summary>
        public void PlayDelayed(float delay) { Play(); }
        public void Stop() { isPlaying = false; }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Unlike Unity, this always returns true and isPlaying never turns false again, since
        /// nothing ends the clip.
        /// </summary>
        public bool Play() { isPlaying = true; return true; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
    }
}

namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled { get; set; }
    }
}
