// Stand-in for the Unity engine (UnityEngine): the player loop that the host drives. Scenes are
// built by builders that the host registers; messages reach behaviours by reflection, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameStep = 0.02f;
        /// <summary>Exceptions thrown by messages and coroutines since the last Reset.</summary>
        public static int Exceptions;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static List<Action> nextFrame = new List<Action>();
        static string pendingScene;
        static bool inFrame;
        internal static int frameCount;

        class Routine { public MonoBehaviour owner; public IEnumerator body; public float resumeAt; public int frame; }

        public static void Register(string scene, Action builder) { scenes[scene] = builder; }

        /// <summary>Empties the scene and every stand-in's state, and keeps saved data under dataPath.</summary>
        public static void Reset(string dataPath)
        {
            foreach (GameObject g in Objects.ToList()) DestroyNow(g);
            Objects.Clear(); routines.Clear(); destroyQueue.Clear(); touching.Clear(); nextFrame.Clear();
            pendingScene = null; Exceptions = 0;
            Time.timeScale = 1; Time.time = 0;
            Input.Reset();
            Application.persistentDataPath = dataPath;
            XR.XRSettings.enabled = false;
            Social.Active = null;
            PhotonNetwork.Reset();
            GooglePlayGames.PlayGamesPlatform.Reset();
            GoogleMobileAds.Api.InterstitialAd.shown = 0;
            VibrationControl.count = 0;
            VibrationControl.lastDuration = 0;
        }

        /// <summary>Marks a prefab (and its children) as an asset: not in the scene, only copied.</summary>
        public static GameObject MakeAsset(GameObject prefab)
        {
            prefab.asset = true;
            foreach (Transform child in prefab.transform.children) MakeAsset(child.gameObject);
            return prefab;
        }

        internal static IEnumerable<GameObject> Live() { return Objects.Where(g => !g.asset && !g.destroyed); }

        public static void LoadScene(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            // Inside a frame the load waits for the frame's end, and outside one it is immediate;
            // Unity completes it on the next frame.
            if (inFrame) { pendingScene = name; return; }
            foreach (GameObject g in Objects.ToList()) DestroyNow(g);
            Objects.Clear();
            scenes[name]();
        }

        public static void NextFrame(Action action) { nextFrame.Add(action); }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameStep); i++) Frame(FrameStep);
        }

        public static void Frame(float step)
        {
            inFrame = true;
            frameCount++;
            Time.deltaTime = step * Time.timeScale;
            Time.time += Time.deltaTime;
            List<Action> due = nextFrame;
            nextFrame = new List<Action>();
            foreach (Action action in due) Try(action);
            PhotonNetwork.Tick();
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started)) { b.started = true; Send(b, "Start"); }
            // Bodies move and collisions are sent before FixedUpdate, which runs once a frame;
            // Unity runs FixedUpdate at its fixed step, then physics, and adds LateUpdate after
            // Update.
            MoveBodies();
            foreach (MonoBehaviour b in Behaviours()) Send(b, "FixedUpdate");
            foreach (MonoBehaviour b in Behaviours()) Send(b, "Update");
            foreach (Routine r in routines.ToList())
                if (r.frame < frameCount && Time.time >= r.resumeAt) Resume(r);
            foreach (var entry in destroyQueue.ToList())
                if (entry.Value <= Time.time) { destroyQueue.Remove(entry); DestroyNow(entry.Key); }
            inFrame = false;
            if (pendingScene != null) { string scene = pendingScene; pendingScene = null; LoadScene(scene); }
        }

        /// <summary>Sends a message to every enabled behaviour of the active objects, as SendMessage does.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour b in Behaviours()) Send(b, message, args);
        }

        static List<MonoBehaviour> Behaviours()
        {
            return Live().Where(g => g.activeInHierarchy).SelectMany(g => g.Components).OfType<MonoBehaviour>().Where(b => b.enabled).ToList();
        }

        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            if (b.destroyed || b.gameObject.destroyed) return;
            MethodInfo method = b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(m => m.Name == message && (m.GetParameters().Length == args.Length || m.GetParameters().Length == 0))
                .OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
            if (method == null) return;
            Try(() =>
            {
                object result = method.Invoke(b, method.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator routine) StartCoroutine(b, routine);
            });
        }

        /// <summary>Runs the action; an exception is printed and counted, and the caller goes on, as in Unity.</summary>
        public static void Try(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Exceptions++;
                string where = (e.StackTrace ?? string.Empty).Split('\n')[0].Trim();
                Console.WriteLine(e.GetType().Name + ": " + e.Message + (where.Length > 0 ? "\n  " + where : string.Empty));
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body };
            routines.Add(r);
            Resume(r);
        }

        static void Resume(Routine r)
        {
            // Only a destroyed owner stops a routine; Unity also stops a behaviour's coroutines
            // when its object is deactivated.
            if (r.owner == null) { routines.Remove(r); return; }
            bool more = false;
            Try(() => more = r.body.MoveNext());
            if (!more) { routines.Remove(r); return; }
            r.frame = frameCount;
            // Any yield but WaitForSeconds waits one frame, so a yielded nested IEnumerator or
            // WaitForEndOfFrame isn't waited for as in Unity.
            r.resumeAt = Time.time + (r.body.Current is WaitForSeconds wait ? wait.seconds : 0f);
        }

        internal static void Destroy(Object obj, float t)
        {
            // Outside a frame (a host's call between frames) the end of the frame is now.
            if (!inFrame && t <= 0) DestroyNow(obj);
            else if (obj != null) destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        /// <summary>
        /// Unlike Unity, a destroyed component gets no OnDestroy.
        /// </summary>
        static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject g)
            {
                foreach (Transform child in g.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (MonoBehaviour b in g.Components.OfType<MonoBehaviour>()) Send(b, "OnDestroy");
                foreach (Component c in g.Components) c.destroyed = true;
                Objects.Remove(g);
            }
            else if (obj is Component c) c.gameObject.Components.Remove(c);
            obj.destroyed = true;
        }

        /// <summary>
        /// No gravity or collision response: bodies only move by velocity, each collider is a
        /// sphere of its radius, and only OnCollisionEnter is sent, carrying just the other
        /// collider.
        /// </summary>
        static void MoveBodies()
        {
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
                rb.transform.position = rb.transform.position + rb.velocity * Time.deltaTime;
            Collider[] colliders = Object.FindObjectsOfType<Collider>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    bool touches = (a.GetComponent<Rigidbody>() != null || b.GetComponent<Rigidbody>() != null)
                        && Vector3.Distance(a.transform.position, b.transform.position) <= a.radius + b.radius;
                    if (!touches) { touching.Remove((a, b)); continue; }
                    if (!touching.Add((a, b))) continue;
                    foreach (MonoBehaviour m in a.gameObject.Components.OfType<MonoBehaviour>().ToList()) Send(m, "OnCollisionEnter", new Collision { collider = b });
                    foreach (MonoBehaviour m in b.gameObject.Components.OfType<MonoBehaviour>().ToList()) Send(m, "OnCollisionEnter", new Collision { collider = a });
                }
        }

        /// <summary>Copies an object with its children and components; references inside the copy point at the copies.</summary>
        internal static GameObject Copy(GameObject original)
        {
            var map = new Dictionary<object, object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = Clone(original, null, map, pairs);
            root.name = original.name + "(Clone)";
            // Every instance field is copied, private or not, while Unity copies only serialized
            // ones; fields declared on MonoBehaviour or above, such as enabled, aren't copied, so
            // a disabled behaviour's copy is enabled, and a List field stays shared with the
            // original.
            foreach (var pair in pairs)
                for (Type t = pair.Key.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
            // Awake is sent even to inactive copies, where Unity waits for activation, and no
            // OnEnable follows.
            foreach (var pair in pairs)
                if (pair.Value is MonoBehaviour b) Send(b, "Awake");
            return root;
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, activeSelf = source.activeSelf };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.parent = parent;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            foreach (Component c in source.Components.Where(c => !(c is Transform)))
            {
                Component d = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
                map[c] = d;
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            foreach (Transform child in source.transform.children) Clone(child.gameObject, copy.transform, map, pairs);
            return copy;
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string) return value;
            if (map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            return value;
        }
    }
}
