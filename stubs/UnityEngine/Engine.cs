// Plain stand-in for the Unity engine's player loop, scenes, time, logging and events: not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool loading;
        internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine)> routines = new List<(MonoBehaviour, IEnumerator)>();
        static MainThreadContext context;

        /// <summary>
        /// Each frame runs exactly one FixedUpdate pass and one physics step; the real engine may
        /// run several or none per frame.
        /// </summary>
        public static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.time += Time.deltaTime;
            var waiting = routines.ToArray();
            var live = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();
            foreach (var m in live.Where(m => !m.started && m.isActiveAndEnabled))
            {
                m.started = true;
                Send(m, "Start");
            }
            Each(live, "FixedUpdate");
            Physics.Simulate(Time.deltaTime);
            Each(live, "Update");
            context.Pump();
            // Only a WaitWhile holds a coroutine back. Any other yielded value, such as an
            // AsyncOperation, resumes it next frame, whereas Unity waits for that operation to
            // finish.
            foreach (var r in waiting.Where(r => routines.Contains(r) && !(r.routine.Current is WaitWhile w && w.keepWaiting)))
            {
                Step(r);
            }
            foreach (var i in invokes.Where(i => i.time <= Time.time).ToArray())
            {
                invokes.Remove(i);
                if (!i.owner.destroyed)
                {
                    Send(i.owner, i.method);
                }
            }
            Each(live, "LateUpdate");
            SceneManager.EndOfFrame();
        }

        public static void Clear()
        {
            foreach (var g in objects.ToArray())
            {
                Object.Destroy(g);
            }
            routines.Clear();
            invokes.Clear();
            SceneManager.pending = null;
            SynchronizationContext.SetSynchronizationContext(context = new MainThreadContext());
        }

        public static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError(e is TargetInvocationException t ? t.InnerException : e);
            }
        }

        internal static void Build(Action build)
        {
            int first = objects.Count;
            loading = true;
            build();
            loading = false;
            foreach (var g in objects.Skip(first).Where(g => g.activeInHierarchy).ToArray())
            {
                foreach (var m in g.components.OfType<MonoBehaviour>().Where(m => !m.awoken).ToArray())
                {
                    Enable(m);
                }
            }
        }

        internal static void Enable(MonoBehaviour m)
        {
            if (!m.awoken)
            {
                m.awoken = true;
                Send(m, "Awake");
            }
            if (m.isActiveAndEnabled)
            {
                Send(m, "OnEnable");
            }
        }

        internal static void Send(MonoBehaviour m, string message)
        {
            var method = m.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (method != null)
            {
                Run(() => method.Invoke(m, null));
            }
        }

        internal static void StartRoutine(MonoBehaviour m, IEnumerator routine)
        {
            if (!m.destroyed && m.gameObject.activeInHierarchy)
            {
                routines.Add((m, routine));
                Step((m, routine));
            }
        }

        static void Step((MonoBehaviour, IEnumerator routine) r)
        {
            bool more = false;
            Run(() => more = r.routine.MoveNext());
            if (!more)
            {
                routines.Remove(r);
            }
        }

        internal static void Stop(MonoBehaviour m) => routines.RemoveAll(r => r.owner == (object)m);

        static void Each(MonoBehaviour[] live, string message)
        {
            foreach (var m in live.Where(m => m.started && m.isActiveAndEnabled))
            {
                Send(m, message);
            }
        }

        class MainThreadContext : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (queue)
                {
                    queue.Enqueue((d, state));
                }
            }

            internal void Pump()
            {
                while (true)
                {
                    (SendOrPostCallback d, object state) item;
                    lock (queue)
                    {
                        if (queue.Count == 0)
                        {
                            return;
                        }
                        item = queue.Dequeue();
                    }
                    Run(() => item.d(item.state));
                }
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// deltaTime is fixed at 0.02 here; in Unity it is the measured length of the last frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);

        /// <summary>
        /// Draws nothing; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }

    public static class Application
    {
        public static event Action quitting;
        /// <summary>
        /// Only raises quitting, so the process keeps running; a Unity player shuts down instead.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public static class QualitySettings
    {
        static int level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = index;
        public static int GetQualityLevel() => level;
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
    }

    public static class Input
    {
        public static Vector3 mousePosition;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed, writable 1920; Unity's Screen.width is read-only and follows the actual window.
        /// </summary>
        public static int width = 1920;
    }

    public sealed class WaitWhile
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) => this.predicate = predicate;
        public bool keepWaiting => predicate();
    }

    public class AsyncOperation
    {
        internal string scene;
        /// <summary>
        /// progress reads 0.9 from the start and becomes 1 at the end of the frame that builds the
        /// scene; Unity reports progress gradually while loading.
        /// </summary>
        public float progress { get; internal set; } = 0.9f;
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static Action<string> build;
        public static string[] scenesInBuild = { };
        internal static AsyncOperation pending;

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(scenesInBuild[sceneBuildIndex]);
        public static AsyncOperation LoadSceneAsync(string sceneName) => pending = new AsyncOperation { scene = sceneName };

        internal static void EndOfFrame()
        {
            var op = pending;
            if (op == null)
            {
                return;
            }
            pending = null;
            foreach (var g in Engine.objects.Where(g => g.transform.parent == null && !g.dontDestroy).ToArray())
            {
                Object.Destroy(g);
            }
            Engine.Build(() => build(op.scene));
            op.progress = 1;
            op.isDone = true;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();

        public void Invoke()
        {
            foreach (var call in calls.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (var call in calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}
