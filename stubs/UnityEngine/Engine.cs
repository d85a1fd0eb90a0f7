// A stand-in for the Unity engine, which can't run here: the frame loop that the host drives, the
// scene loads, and the renderer's stand-in that prints what the scene shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// One frame is 0.02 s of game time: Start where it is due, FixedUpdate and the physics step,
    /// Update, the coroutines whose wait is over, a pending scene load, the deferred Destroys (those
    /// from the load's Awake too), and then the screen is printed when it changed.
    /// </summary>
    public static class Engine
    {
        internal const float FrameTime = 0.02f;
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> Doomed = new List<Object>();
        internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        internal static string PendingScene;
        private static readonly List<(MonoBehaviour Owner, IEnumerator Routine, double ResumeAt)> Waiting =
            new List<(MonoBehaviour Owner, IEnumerator Routine, double ResumeAt)>();
        private static int _frame;
        private static string _shown;

        /// <summary>
        /// False once Application.Quit is called.
        /// </summary>
        public static bool IsRunning { get; internal set; }

        /// <summary>
        /// Registers what builds the named scene, as the build's scene list does.
        /// </summary>
        public static void RegisterScene(string name, Action build)
        {
            Scenes[name] = build;
        }

        /// <summary>
        /// Starts afresh with the named scene, as launching the game does: every object goes, kept
        /// ones too.
        /// </summary>
        public static void Start(string sceneName)
        {
            Objects.ToList().ForEach(Remove);
            Waiting.Clear();
            Doomed.Clear();
            PendingScene = null;
            _frame = 0;
            _shown = null;
            IsRunning = true;
            Load(sceneName);
            Render();
        }

        /// <summary>
        /// Runs one frame in which the given keys are pressed down.
        /// </summary>
        public static void RunFrame(IEnumerable<KeyCode> keys)
        {
            _frame += 1;
            Input.Pressed = new HashSet<KeyCode>(keys);
            foreach (var behaviour in Live().Where(b => !b.Started))
            {
                behaviour.Started = true;
                Call(behaviour, "Start");
            }
            foreach (var behaviour in Live())
            {
                Call(behaviour, "FixedUpdate");
            }
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                body.Step();
            }
            foreach (var behaviour in Live())
            {
                Call(behaviour, "Update");
            }
            foreach (var waiting in Waiting.Where(w => w.ResumeAt <= Time + 1e-6).ToList())
            {
                Waiting.Remove(waiting);
                if (!waiting.Owner.Destroyed)
                {
                    Resume(waiting.Owner, waiting.Routine);
                }
            }
            if (PendingScene != null)
            {
                var sceneName = PendingScene;
                PendingScene = null;
                Load(sceneName);
            }
            Doomed.ForEach(Remove);
            Doomed.Clear();
            Render();
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                Waiting.Add((owner, routine, Time + ((WaitForSeconds)routine.Current).Seconds));
            }
        }

        private static double Time
        {
            get { return _frame * (double)FrameTime; }
        }

        private static IEnumerable<MonoBehaviour> Live()
        {
            return Behaviours.ToList().Where(b => !b.Destroyed && b.gameObject.activeInHierarchy);
        }

        private static void Call(MonoBehaviour behaviour, string method)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            behaviour.GetType().GetMethod(method, flags)?.Invoke(behaviour, null);
        }

        /// <summary>
        /// Destroys every object that DontDestroyOnLoad did not keep, builds the scene, then wakes its
        /// scripts.
        /// </summary>
        private static void Load(string sceneName)
        {
            Objects.Where(o => !IsKept(o)).ToList().ForEach(Remove);
            int built = Behaviours.Count;
            Scenes[sceneName]();
            foreach (var behaviour in Behaviours.Skip(built).ToList())
            {
                Call(behaviour, "Awake");
            }
        }

        private static bool IsKept(GameObject gameObject)
        {
            for (var t = gameObject.transform; !(t is null); t = t.parent)
            {
                if (t.gameObject.KeptOnLoad)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A destroyed game object keeps its components, so a late coroutine that touches it still
        /// runs, as it would on a live one.
        /// </summary>
        private static void Remove(Object target)
        {
            target.Destroyed = true;
            if (target is Component component)
            {
                component.gameObject.Components.Remove(component);
            }
            else
            {
                var gameObject = (GameObject)target;
                gameObject.transform.Children.ToList().ForEach(child => Remove(child.gameObject));
                gameObject.transform.parent = null;
                Objects.Remove(gameObject);
                gameObject.Components.ForEach(c => c.Destroyed = true);
            }
            Behaviours.RemoveAll(b => b.Destroyed);
        }

        /// <summary>
        /// The renderer's stand-in: a line for each object active in the hierarchy that shows
        /// something, printed when the screen differs from what it last printed.
        /// </summary>
        private static void Render()
        {
            var lines = Objects.Where(o => o.activeInHierarchy).Select(Describe).Where(line => line != null);
            var screen = string.Join(Environment.NewLine, lines);
            if (screen != _shown)
            {
                _shown = screen;
                Console.WriteLine("-- frame " + _frame + " --");
                Console.WriteLine(screen);
            }
        }

        private static string Describe(GameObject gameObject)
        {
            var shown = gameObject.Components.Select(c => c.Shows()).Where(s => s != null).ToList();
            var position = gameObject.transform.position;
            return shown.Count == 0
                ? null
                : gameObject.name + " (" + Number(position.x) + ", " + Number(position.y) + ") " + string.Join(" ", shown);
        }

        /// <summary>
        /// One decimal, and no sign on a value that rounds to zero.
        /// </summary>
        internal static string Number(float value)
        {
            return (MathF.Round(value, 1) + 0f).ToString("0.#", CultureInfo.InvariantCulture);
        }
    }
}
