// Stand-in for the Unity engine (UnityEngine), which is not rebuilt here: the frame loop on a simulated clock,
// coroutines, and the engine services the game calls (Time, Debug, Application, PlayerPrefs, SceneManager).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's handle on the engine: start, frames, application pause, and a reset for tests.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<Object> s_destroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Errors logged since the start or the last reset.
        /// </summary>
        public static int ErrorCount { get; internal set; }

        public static IEnumerable<GameObject> RootObjects => s_objects.Where(o => o.transform.parent == null).ToList();

        /// <summary>
        /// Invokes every static method of the game marked [RuntimeInitializeOnLoadMethod].
        /// </summary>
        public static void Start(Assembly game)
        {
            foreach (MethodInfo method in game.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
            {
                if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)))
                {
                    method.Invoke(null, null);
                }
            }
        }

        /// <summary>
        /// Runs one frame: Start for new scripts, Update, coroutines, then the destroys of the frame.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            List<Component> live = ActiveComponents();
            foreach (Component component in live.Where(c => !c.m_started))
            {
                if (Alive(component))
                {
                    component.m_started = true;
                    Send(component, "Start");
                }
            }
            foreach (Component component in live.Where(c => c.m_started))
            {
                if (Alive(component))
                {
                    // Only Update is sent each frame. Unlike Unity, this stub calls no FixedUpdate
                    // or LateUpdate, so code in those methods never runs here.
                    Send(component, "Update");
                }
            }
            foreach (Coroutine coroutine in s_coroutines.ToList())
            {
                coroutine.Step();
            }
            s_coroutines.RemoveAll(c => c.m_stopped);
            while (s_destroyQueue.Count > 0)
            {
                Object obj = s_destroyQueue[0];
                s_destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        /// <summary>
        /// Runs frames of 1/30 s for the given time.
        /// </summary>
        public static void Wait(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 30); i > 0; i--)
            {
                Frame(1f / 30f);
            }
        }

        /// <summary>
        /// Sends OnApplicationPause to every active script.
        /// </summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (Component component in ActiveComponents())
            {
                Send(component, "OnApplicationPause", paused);
            }
        }

        /// <summary>
        /// Drops every object, the clock, the stored preferences and the device state, for the next test.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject obj in s_objects)
            {
                obj.m_destroyed = true;
                obj.m_components.ForEach(c => c.m_destroyed = true);
            }
            s_objects.Clear();
            s_coroutines.Clear();
            s_destroyQueue.Clear();
            ErrorCount = 0;
            Time.Reset();
            PlayerPrefs.s_values.Clear();
            SceneManagement.SceneManager.LoadScene("");
            Application.platform = RuntimePlatform.Android;
            Application.targetFrameRate = -1;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        internal static List<Component> ActiveComponents()
        {
            return s_objects.Where(o => o.activeInHierarchy).SelectMany(o => o.m_components).ToList();
        }

        private static bool Alive(Component component)
        {
            return component && component.gameObject.activeInHierarchy;
        }

        internal static void Wake(Component component)
        {
            if (!component.m_awoken)
            {
                component.m_awoken = true;
                Send(component, "Awake");
            }
            if (Alive(component))
            {
                Send(component, "OnEnable");
            }
        }

        internal static void Propagate(GameObject obj, bool active)
        {
            foreach (Component component in obj.m_components.ToList())
            {
                if (obj.activeInHierarchy != active)
                {
                    return;
                }
                if (active)
                {
                    Wake(component);
                }
                else if (component.m_awoken)
                {
                    Send(component, "OnDisable");
                    StopCoroutines(component);
                }
            }
            foreach (Transform child in obj.transform.m_children.ToList())
            {
                if (child.gameObject.activeSelf)
                {
                    Propagate(child.gameObject, active);
                }
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj)
            {
                s_destroyQueue.Add(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject gameObject)
            {
                foreach (Transform child in gameObject.transform.m_children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component component in gameObject.m_components.ToList())
                {
                    DestroyNow(component);
                }
                gameObject.transform.SetParent(null);
                s_objects.Remove(gameObject);
                gameObject.m_destroyed = true;
                return;
            }

            Component destroyed = (Component)obj;
            if (destroyed.m_awoken)
            {
                if (destroyed.gameObject.activeInHierarchy)
                {
                    Send(destroyed, "OnDisable");
                }
                Send(destroyed, "OnDestroy");
            }
            StopCoroutines(destroyed);
            destroyed.gameObject.m_components.Remove(destroyed);
            destroyed.m_destroyed = true;
        }

        private static void StopCoroutines(Component owner)
        {
            s_coroutines.Where(c => c.m_owner == owner).ToList().ForEach(c => c.m_stopped = true);
        }

        /// <summary>
        /// Calls a message method found by name on the script's runtime type, private ones too, the most
        /// derived one only. An exception is logged as an error and the frame goes on, as in Unity.
        /// </summary>
        internal static void Send(Component component, string methodName, params object[] args)
        {
            Type type = component.GetType();
            if (!s_messages.TryGetValue((type, methodName), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == methodName);
                }
                s_messages[(type, methodName)] = method;
            }
            if (method != null && method.GetParameters().Length == args.Length)
            {
                try
                {
                    method.Invoke(component, args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogError(e.InnerException);
                }
            }
        }
    }

    /// <summary>
    /// A running coroutine: a stack of routines, the top one waiting on its last yield.
    /// </summary>
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_root;
        internal bool m_stopped;
        private readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        private Func<bool> m_ready;

        internal Coroutine(MonoBehaviour owner, IEnumerator root)
        {
            m_owner = owner;
            m_root = root;
            m_stack.Push(root);
        }

        internal void Step()
        {
            if (m_stopped || (m_ready != null && !m_ready()))
            {
                return;
            }
            try
            {
                while (m_stack.Count > 0)
                {
                    IEnumerator top = m_stack.Peek();
                    bool more = top.MoveNext();
                    if (m_stopped)
                    {
                        return;
                    }
                    if (!more)
                    {
                        m_stack.Pop();
                    }
                    else if (top.Current is IEnumerator nested)
                    {
                        m_stack.Push(nested);
                    }
                    else
                    {
                        m_ready = Ready(top.Current);
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            m_stopped = true;
        }

        private static Func<bool> Ready(object instruction)
        {
            switch (instruction)
            {
                case WaitForSeconds wait:
                    float end = Time.time + wait.m_seconds - 1e-4f;
                    return () => Time.time >= end;
                case WaitForSecondsRealtime wait:
                    float realEnd = Time.realtimeSinceStartup + wait.m_seconds - 1e-4f;
                    return () => Time.realtimeSinceStartup >= realEnd;
                case WaitWhile wait:
                    return () => !wait.m_predicate();
                case Coroutine other:
                    return () => other.m_stopped;
                default:
                    int frame = Time.frameCount;
                    return () => Time.frameCount > frame;
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float m_seconds;

        public WaitForSecondsRealtime(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public class WaitWhile
    {
        internal readonly Func<bool> m_predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_predicate = predicate;
        }
    }

    /// <summary>
    /// The simulated clock: every time follows the frames the host runs.
    /// </summary>
    public static class Time
    {
        private static double s_time;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// Real time is the same simulated game clock here. In Unity, realtimeSinceStartup counts
        /// wall-clock seconds apart from frames and time scale. So in this stub,
        /// WaitForSecondsRealtime waits exactly as WaitForSeconds does.
        /// </summary>
        public static float realtimeSinceStartup => time;
        public static int frameCount { get; private set; }

        internal static void Advance(float seconds)
        {
            s_time += seconds;
            time = (float)s_time;
            deltaTime = seconds;
            frameCount++;
        }

        internal static void Reset()
        {
            s_time = time = deltaTime = frameCount = 0;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Engine.ErrorCount++;
            Console.WriteLine("Error: " + message);
        }
    }

    public enum RuntimePlatform
    {
        IPhonePlayer,
        Android
    }

    /// <summary>
    /// Unity also has ReachableViaCarrierDataNetwork, but this stub has only these two values.
    /// </summary>
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    /// <summary>
    /// The device's state; this build runs as on an Android device with a network.
    /// </summary>
    public static class Application
    {
        /// <summary>
        /// In Unity, platform and internetReachability have only getters. Here all three properties
        /// have setters, which Reset uses to restore the Android state with a network.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// This stub only writes the URL to the log, while Unity hands it to the device to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("[url] " + url);
        }
    }

    /// <summary>
    /// Preferences kept in memory for the run.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue)
        {
            return s_values.TryGetValue(key, out object value) ? (int)value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            s_values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            s_values[key] = value;
        }
    }

    public static class Mathf
    {
        public static float Round(float f)
        {
            return (float)Math.Round(f);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>
    /// Level scenes are engine scenes that are not written: loading one records its name.
    /// </summary>
    public static class SceneManager
    {
        private static string s_activeScene = "";

        public static void LoadScene(string sceneName)
        {
            // Only the recorded name changes, and no object is destroyed or created. In Unity, a
            // single-mode load replaces the current scene's objects when the next frame comes.
            // Reset passes an empty name.
            s_activeScene = sceneName;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = s_activeScene };
        }
    }
}
