// A stand-in for the Unity engine: its frame, clock, keyboard, log and scene loading. Engine is the
// stand-in's own: the start registers a builder for each scene and passes each frame's keys.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static readonly List<GameObject> objects = new List<GameObject>();

        /// <summary>
        /// Awake for every new component, Start for each enabled one not yet started, Update for
        /// each enabled one, in the order made; then the coroutines step. A scene load asked for
        /// during the frame happens after it.
        /// </summary>
        public static void RunFrame(IEnumerable<KeyCode> keys, float deltaTime)
        {
            SceneManagement.SceneManager.loadPending();
            Input.press(keys);
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            foreach (MonoBehaviour behaviour in behaviours())
            {
                if (!behaviour.awoken && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.awoken = true;
                    behaviour.send("Awake");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours())
            {
                if (behaviour.awoken && !behaviour.started && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.started = true;
                    behaviour.send("Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours())
            {
                if (behaviour.started && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.send("Update");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours())
            {
                if (behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.stepRoutines();
                }
            }
            SceneManagement.SceneManager.loadPending();
        }

        private static MonoBehaviour[] behaviours()
        {
            return objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None, Space, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, RightShift, LeftShift, LeftControl
    }

    public static class Input
    {
        private static HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>
        /// A key is down in the first frame that holds it.
        /// </summary>
        internal static void press(IEnumerable<KeyCode> keys)
        {
            HashSet<KeyCode> now = new HashSet<KeyCode>(keys);
            down = new HashSet<KeyCode>(now.Except(held));
            held = now;
        }

        public static bool anyKeyDown
        {
            get { return down.Count > 0; }
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// A line on standard output behind the frame's time.
        /// </summary>
        public static void Log(object message)
        {
            Console.WriteLine(Time.time.ToString("0.00") + " " + message);
        }
    }

    public static class Application
    {
        /// <summary>
        /// The stand-in's own: set by Quit, read by the start, which then ends.
        /// </summary>
        public static bool hasQuit;

        public static void Quit()
        {
            hasQuit = true;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public enum LoadSceneMode
    {
        Single
    }

    public static class SceneManager
    {
        private static string pending;
        private static Scene active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName)
        {
            pending = sceneName;
        }

        public static Scene GetActiveScene()
        {
            return active;
        }

        /// <summary>
        /// Replaces every object with those of the registered builder.
        /// </summary>
        internal static void loadPending()
        {
            if (pending == null)
            {
                return;
            }
            active = new Scene { name = pending };
            pending = null;
            Engine.objects.Clear();
            Engine.scenes[active.name]();
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
