// Stand-in for the Unity engine (Unity can't be had here): the frame loop and the lifecycle calls that the
// host (example/ and tests/) drives, plus input, scenes, the application, the log and saved preferences.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.Networking;

namespace UnityEngine
{
    /// <summary>The host's side of the stand-in: runs frames, keeps prefabs aside, loads scenes, presses keys.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        internal static string sceneToLoad;

        /// <summary>Set by Application.Quit().</summary>
        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Keeps an object and its children out of the scene: no lifecycle calls, Find does not see it.</summary>
        public static void Prefab(GameObject go) => go.prefab = true;

        /// <summary>The key reads as down during the next frame.</summary>
        public static void Press(KeyCode key) => pressed.Add(key);

        /// <summary>One frame: network messages, Start for new behaviours, FixedUpdate, Update, then a scene load.</summary>
        public static void Frame()
        {
            down.UnionWith(pressed);
            pressed.Clear();
            NetworkClient.Dispatch();
            behaviours.RemoveAll(b => b.destroyed);
            objects.RemoveAll(o => o.destroyed);
            List<MonoBehaviour> live = behaviours.FindAll(Runs);
            foreach (MonoBehaviour b in live)
                if (!b.started && Runs(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            foreach (MonoBehaviour b in live)
                if (Runs(b))
                    Call(b, "FixedUpdate");
            foreach (MonoBehaviour b in live)
                if (Runs(b))
                    Call(b, "Update");
            down.Clear();
            PlayerPrefs.Flush();
            if (sceneToLoad != null)
            {
                string scene = sceneToLoad;
                sceneToLoad = null;
                Clear();
                scenes[scene]();
            }
        }

        /// <summary>Destroys every object and closes every network client, for a fresh start.</summary>
        public static void Reset()
        {
            Clear();
            NetworkClient.CloseAll();
            pressed.Clear();
            sceneToLoad = null;
            QuitRequested = false;
        }

        static void Clear()
        {
            foreach (GameObject o in objects.ToArray())
                o.Kill();
            objects.Clear();
            behaviours.Clear();
        }

        static bool Runs(MonoBehaviour b) => !b.destroyed && b.gameObject.InScene && b.gameObject.activeInHierarchy;

        internal static void Awake(MonoBehaviour b)
        {
            if (b.awoken)
                return;
            b.awoken = true;
            Call(b, "Awake");
        }

        /// <summary>Awake for every behaviour of an active object in the scene and its active children.</summary>
        internal static void Awaken(GameObject go)
        {
            if (!go.InScene || !go.activeInHierarchy)
                return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b)
                    Awake(b);
            foreach (Transform child in go.transform.children.ToArray())
                Awaken(child.gameObject);
        }

        // Lifecycle methods are found by name, private ones too; an exception is logged and the frame goes on.
        static void Call(MonoBehaviour b, string name)
        {
            var key = (b.GetType(), name);
            if (!methods.TryGetValue(key, out MethodInfo method))
                methods[key] = method = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                method?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.down.Contains(key);
    }

    public static class Application
    {
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class Time
    {
        public static float deltaTime => 1f / 60;
    }

    /// <summary>The log goes to standard error, as Unity writes its log, not to the screen.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    /// <summary>Ints and strings by key, kept in a file in the working directory.</summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static Dictionary<string, object> prefs;
        static bool dirty;

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs == null)
                {
                    prefs = new Dictionary<string, object>();
                    if (File.Exists(FileName))
                        foreach (string line in File.ReadAllLines(FileName))
                        {
                            string[] p = line.Split('\t', 3);
                            if (p.Length == 3)
                                prefs[p[1]] = p[0] == "i" ? int.Parse(p[2]) : p[2];
                        }
                }
                return prefs;
            }
        }

        public static int GetInt(string key, int defaultValue) => Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static string GetString(string key, string defaultValue) => Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);

        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteAll()
        {
            Prefs.Clear();
            dirty = true;
        }

        static void Set(string key, object value)
        {
            Prefs[key] = value;
            dirty = true;
        }

        internal static void Flush()
        {
            if (!dirty)
                return;
            var lines = new List<string>();
            foreach (var pair in prefs)
                lines.Add((pair.Value is int ? "i\t" : "s\t") + pair.Key + "\t" + pair.Value);
            File.WriteAllLines(FileName, lines);
            dirty = false;
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>From min up to, not including, max.</summary>
        public static int Range(int min, int max) => random.Next(min, max);

        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public class Camera : Component
    {
        public Color backgroundColor;

        public static Camera main
        {
            get
            {
                foreach (GameObject o in Engine.objects)
                    if (o.InScene && o.GetComponent<Camera>() is Camera camera)
                        return camera;
                return null;
            }
        }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color;
        public int sortingOrder;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame every object is destroyed and the scene's builder builds it again.</summary>
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = string.Empty;
        public Color color;
    }

    public class Image : Component
    {
        public Color color;
        public Sprite sprite;
        public bool raycastTarget = true;
    }

    public class Button : Component
    {
        public bool interactable = true;
        public Action onClick;
    }

    public class InputField : Component
    {
        public string text = string.Empty;
        public bool interactable = true;
        public Action onValueChanged;
    }

    public class ScrollRect : Component
    {
        public Vector2 velocity;
        public RectTransform content;
    }
}
