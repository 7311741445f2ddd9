using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The start: registers the scenes, loads "Main Menu" and plays the typed commands, one a line,
/// as the player and the other players would act.
/// </summary>
public static class Host
{
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : "data");
        string line;
        bool more = true;
        while (more && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            // A mistyped command prints its error, and the next one runs.
            Engine.Try(() => more = Do(line));
        }
    }

    /// <summary>Empties the engine, keeps saved data under dataPath, and opens the main menu.</summary>
    public static void Start(string dataPath)
    {
        Engine.Reset(dataPath);
        Scenes.Register();
        Engine.LoadScene("Main Menu");
    }

    /// <summary>Plays one command; false after quit.</summary>
    public static bool Do(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return true;
        switch (w[0])
        {
            case "wait": Engine.Run(Number(w[1])); break;
            case "call": Call(w[1], w.Length > 2 ? string.Join(" ", w.Skip(2)) : null); break;
            case "press": Pointer(w[1], true); break;
            case "release": Pointer(w[1], false); break;
            case "button": if (w[2] == "on") Input.buttonsHeld.Add(w[1]); else Input.buttonsHeld.Remove(w[1]); break;
            case "touch":
                Input.touches.Clear();
                if (w[1] != "ended")
                    Input.touches.Add(new Touch { phase = w[1] == "began" ? TouchPhase.Began : TouchPhase.Moved, position = new Vector2(Number(w[2]), Number(w[3])) });
                break;
            case "tilt": Input.acceleration = new Vector3(Number(w[1]), Number(w[2]), Number(w[3])); break;
            case "head": Input.gyro.attitude = Quaternion.Euler(Number(w[1]), Number(w[2]), 0); break;
            case "set": Set(w[1], string.Join(" ", w.Skip(2))); break;
            case "show": Show(); break;
            case "seed": UnityEngine.Random.InitState(int.Parse(w[1])); break;
            case "account": GooglePlayGames.PlayGamesPlatform.deviceAccount = w.Length > 1 ? w[1] : string.Empty; break;
            case "remote": Remote(w); break;
            case "pause": Engine.Broadcast("OnApplicationPause", true); break;
            case "quit": Engine.Broadcast("OnApplicationQuit"); return false;
            default: Console.WriteLine("unknown command: " + w[0]); break;
        }
        return true;
    }

    static float Number(string text) { return float.Parse(text, Invariant); }

    static GameObject Find(string name)
    {
        GameObject found = UnityEngine.Object.FindObjectsOfType<GameObject>().FirstOrDefault(g => g.name == name);
        if (found == null) Console.WriteLine("no active object named " + name);
        return found;
    }

    /// <summary>What a button's click listener does: the script's method, with its one argument if any.</summary>
    static void Call(string target, string argument)
    {
        string[] parts = target.Split('.');
        MonoBehaviour script = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(b => b.GetType().Name == parts[0]);
        MethodInfo method = script?.GetType().GetMethod(parts[1]);
        if (method == null) { Console.WriteLine("no active " + target); return; }
        ParameterInfo[] parameters = method.GetParameters();
        object[] args = parameters.Length == 0 ? null : new[] { Convert.ChangeType(argument, parameters[0].ParameterType, Invariant) };
        Engine.Try(() => method.Invoke(script, args));
    }

    static void Pointer(string name, bool down)
    {
        GameObject target = Find(name);
        if (target == null) return;
        foreach (Component c in target.GetComponents<Component>())
        {
            if (down && c is IPointerDownHandler d) d.OnPointerDown(new PointerEventData());
            if (!down && c is IPointerUpHandler u) u.OnPointerUp(new PointerEventData());
        }
    }

    static void Set(string name, string value)
    {
        GameObject target = Find(name);
        if (target == null) return;
        if (target.GetComponent<Slider>() != null) target.GetComponent<Slider>().value = Number(value);
        else if (target.GetComponent<Toggle>() != null) target.GetComponent<Toggle>().isOn = value == "on" || value == "true";
        else if (target.GetComponent<InputField>() != null) target.GetComponent<InputField>().text = value;
        else if (target.GetComponent<Text>() != null) target.GetComponent<Text>().text = value;
    }

    /// <summary>
    /// Every active label as name: text, the toggles, the characters on the field, the guns with their
    /// players, where they are and where they face, the sun, the sounds playing, and the menus,
    /// panels and screens that are open.
    /// </summary>
    static void Show()
    {
        foreach (Text label in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled))
            Console.WriteLine(label.name + ": " + label.text.Replace("\n", " | "));
        foreach (Toggle toggle in UnityEngine.Object.FindObjectsOfType<Toggle>())
            Console.WriteLine(toggle.name + ": " + (toggle.isOn ? "on" : "off"));
        foreach (Enemy character in UnityEngine.Object.FindObjectsOfType<Enemy>())
            Console.WriteLine("character " + character.name + " (" + character.tag + ") at " + character.transform.position + ", health " + character.health);
        foreach (MonoBehaviour gun in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(b => b is GunScript || b is GunScriptMP))
        {
            PhotonView view = gun.GetComponent<PhotonView>();
            string player = view == null ? string.Empty : " of " + PhotonPlayer.Find(view.ownerId)?.NickName;
            Console.WriteLine("gun" + player + " at " + gun.transform.position + " facing " + gun.transform.forward);
        }
        foreach (DayAndNightHandler sun in UnityEngine.Object.FindObjectsOfType<DayAndNightHandler>())
            Console.WriteLine("sun at " + sun.transform.position);
        foreach (AudioSource sound in UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying))
            Console.WriteLine("sound " + sound.name + " playing at volume " + sound.volume.ToString("0.00", Invariant));
        string[] kinds = { "menu", "panel", "screen", "hud" };
        var open = UnityEngine.Object.FindObjectsOfType<GameObject>()
            .Where(g => g.GetComponent<MonoBehaviour>() == null && kinds.Any(k => g.name.ToLowerInvariant().Contains(k))).Select(g => g.name);
        Console.WriteLine("open: " + string.Join(", ", open));
    }

    /// <summary>
    /// The other players, through the server: create|join NICK ROOM, leave NICK, event NICK CODE [TEXT],
    /// spawn NICK PREFAB X Y Z, pose NICK X Y Z YAW, score NICK N, kick NICK (as master), events,
    /// objects (the network objects that the other players still hold).
    /// </summary>
    static void Remote(string[] w)
    {
        switch (w[1])
        {
            case "create":
            case "join": PhotonServer.Join(w[2], w[3]); break;
            case "leave": PhotonServer.Leave(w[2]); break;
            case "event": PhotonServer.RaiseEvent(w[2], byte.Parse(w[3]), string.Join(" ", w.Skip(4))); break;
            case "spawn": PhotonServer.Instantiate(w[2], w[3], new Vector3(Number(w[4]), Number(w[5]), Number(w[6])), Quaternion.identity); break;
            case "pose":
                PhotonPlayer owner = PhotonServer.Player(w[2]);
                PhotonView view = UnityEngine.Object.FindObjectsOfType<PhotonView>().First(v => v.ownerId == owner.ID && v.observed != null);
                PhotonServer.SendView(view.viewID, new Vector3(Number(w[3]), Number(w[4]), Number(w[5])), Quaternion.Euler(0, Number(w[6]), 0));
                break;
            case "score": PhotonServer.Player(w[2]).SetScore(int.Parse(w[3])); break;
            case "kick": Console.WriteLine(PhotonServer.Kick(w[2]) ? "kicked" : "not the master"); break;
            case "events":
                foreach (PhotonServer.Event e in PhotonServer.sent) Console.WriteLine("event " + e.code + " from #" + e.senderId + ": " + e.content);
                break;
            case "objects":
                foreach (GameObject o in PhotonServer.instantiated) Console.WriteLine("network object " + o.name);
                break;
        }
    }
}
