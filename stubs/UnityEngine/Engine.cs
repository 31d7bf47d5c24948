// The engine stand-in's frame loop: messages, coroutines, simulated time, destruction and scenes (plays Unity's part).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Each Tick runs one simulated frame. It destroys what is due, calls Time.Advance with a fixed
    /// 0.02 s and starts queued behaviours. It then runs FixedUpdate and physics once for each
    /// whole fixed step owed, followed by Update, a second round of Starts, coroutines, animators,
    /// LateUpdate, end-of-frame coroutines and the destructions now due. Messages are found by name
    /// through reflection, cached per type, and take at most one parameter. A coroutine is a stack
    /// of enumerators, so a yielded enumerator runs inline until it ends. Loading a scene destroys
    /// every root not marked to persist, then runs that scene's builder.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        internal static int creatingAssets;
        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<Behaviour> _pendingStart = new List<Behaviour>();
        static readonly List<Coroutine> _routines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static float _fixedTime;
        static bool _inEndOfFrame;
        public static bool quitRequested { get; internal set; }

        public static void Reset()
        {
            foreach (GameObject go in _objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            _objects.Clear();
            _pendingStart.Clear();
            _routines.Clear();
            _destroyQueue.Clear();
            _scenes.Clear();
            quitRequested = false;
            _fixedTime = 0f;
            Physics.Reset();
            Time.Reset();
            Input.Reset();
        }

        public static void RegisterScene(string name, Action build)
        {
            _scenes[name] = build;
        }

        internal static void LoadScene(string name)
        {
            if (!_scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject go in _objects.ToArray())
            {
                if (go.transform.parent == null && !go._dontDestroy && !go._destroyed)
                {
                    DestroyNow(go);
                }
            }
            build();
        }

        internal static void Register(GameObject go)
        {
            _objects.Add(go);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return _objects.Where(g => !g._destroyed).ToArray();
        }

        public static IEnumerable<GameObject> Roots()
        {
            return _objects.Where(g => !g._destroyed && g.transform.parent == null).ToArray();
        }

        public static void Tick()
        {
            ProcessDestroyQueue();
            // Time moves by the fixed FrameTime on every tick, unlike Unity, where frame time
            // follows the real clock.
            Time.Advance(FrameTime);
            RunStarts();
            _fixedTime += Time.deltaTime;
            while (_fixedTime >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                _fixedTime -= Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Broadcast("Update");
            RunStarts();
            StepRoutines(false);
            Animator.TickAll(Time.deltaTime);
            Broadcast("LateUpdate");
            _inEndOfFrame = true;
            StepRoutines(true);
            _inEndOfFrame = false;
            ProcessDestroyQueue();
        }

        public static void RunFor(float seconds)
        {
            // The small tolerance keeps float error from nudging a whole number of frames just
            // above an integer and adding a tick: 1 s runs 50 ticks, and 0.03 s runs 2 (1.5
            // rounded up).
            int frames = Mathf.CeilToInt(seconds / FrameTime - 0.0001f);
            for (int i = 0; i < frames && !quitRequested; i++)
            {
                Tick();
            }
        }

        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            // done is checked before each tick and once more after the last one; with maxSeconds 0
            // no tick runs and done is checked once.
            int frames = Mathf.CeilToInt(maxSeconds / FrameTime);
            for (int i = 0; i < frames && !quitRequested; i++)
            {
                if (done())
                {
                    return true;
                }
                Tick();
            }
            return done();
        }

        static void Broadcast(string message)
        {
            foreach (GameObject go in _objects.ToArray())
            {
                if (go._destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go._components.ToArray())
                {
                    if (c is MonoBehaviour b && b._enabled && b._started && !b._destroyed && go.activeInHierarchy)
                    {
                        Invoke(b, message, null, false);
                    }
                }
            }
        }

        static void RunStarts()
        {
            while (_pendingStart.Count > 0)
            {
                Behaviour[] batch = _pendingStart.ToArray();
                _pendingStart.Clear();
                foreach (Behaviour b in batch)
                {
                    if (b._started || b._destroyed || !b.isActiveAndEnabled)
                    {
                        continue;
                    }
                    b._started = true;
                    Invoke(b, "Start", null, false);
                }
            }
        }

        internal static void QueueStart(Behaviour b)
        {
            if (!b._started && !_pendingStart.Contains(b))
            {
                _pendingStart.Add(b);
            }
        }

        internal static void AwakeAndEnable(Component c)
        {
            if (c is Behaviour b)
            {
                if (!b._awoken)
                {
                    b._awoken = true;
                    Invoke(b, "Awake", null, false);
                }
                if (b._enabled && !b._destroyed && b.gameObject.activeInHierarchy)
                {
                    Invoke(b, "OnEnable", null, false);
                    QueueStart(b);
                }
            }
        }

        internal static void Activate(GameObject go)
        {
            foreach (Transform t in go.transform.SelfAndDescendants().ToArray())
            {
                if (!t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in t.gameObject._components.ToArray())
                {
                    if (!c._destroyed)
                    {
                        AwakeAndEnable(c);
                    }
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Transform t in go.transform.SelfAndDescendants().ToArray())
            {
                if (!t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in t.gameObject._components.ToArray())
                {
                    if (c is Behaviour b && b._awoken && b._enabled && !b._destroyed)
                    {
                        Invoke(b, "OnDisable", null, false);
                    }
                    if (c is MonoBehaviour m)
                    {
                        StopRoutines(m, r => true);
                    }
                }
            }
        }

        internal static void OnReparented(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (!wasActive && now)
            {
                Activate(go);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            _destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        static void ProcessDestroyQueue()
        {
            var due = _destroyQueue.Where(kv => kv.Value <= Time.time).ToList();
            foreach (var kv in due)
            {
                _destroyQueue.Remove(kv);
                if (kv.Key)
                {
                    DestroyNow(kv.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                Transform[] all = go.transform.SelfAndDescendants().Reverse().ToArray();
                foreach (Transform t in all)
                {
                    bool a = t.gameObject.activeInHierarchy;
                    foreach (Component c in t.gameObject._components.ToArray())
                    {
                        DestroyComponent(c, a);
                    }
                }
                foreach (Transform t in all)
                {
                    t.gameObject._destroyed = true;
                    _objects.Remove(t.gameObject);
                }
                go.transform._parent?._children.Remove(go.transform);
                go.transform._parent = null;
            }
            else if (obj is Transform tr)
            {
                DestroyNow(tr.gameObject);
            }
            else if (obj is Component comp)
            {
                DestroyComponent(comp, comp.gameObject.activeInHierarchy);
                comp.gameObject._components.Remove(comp);
            }
            else
            {
                obj._destroyed = true;
            }
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c._destroyed)
            {
                return;
            }
            if (c is Behaviour b && b._awoken)
            {
                if (active && b._enabled)
                {
                    Invoke(b, "OnDisable", null, false);
                }
                if (c is MonoBehaviour m)
                {
                    StopRoutines(m, r => true);
                }
                Invoke(b, "OnDestroy", null, false);
            }
            c._destroyed = true;
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            if (_methods.TryGetValue(key, out MethodInfo mi))
            {
                return mi;
            }
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    .OrderByDescending(m => m.GetParameters().Length)
                    .FirstOrDefault();
                if (mi != null)
                {
                    break;
                }
            }
            _methods[key] = mi;
            return mi;
        }

        internal static bool Invoke(Component target, string name, object arg, bool withArg)
        {
            MethodInfo mi = FindMethod(target.GetType(), name);
            if (mi == null)
            {
                return false;
            }
            try
            {
                object[] args = mi.GetParameters().Length == 1 ? new[] { arg } : null;
                object result = mi.Invoke(target, args);
                // A message method that returns an enumerator, such as a Start written as a
                // coroutine, is run as a coroutine if its object is active, as Unity does for
                // Start.
                if (result is IEnumerator e && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
                {
                    StartRoutine(mb, e);
                }
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException ?? ex);
            }
            catch (ArgumentException ex)
            {
                Debug.LogException(ex);
            }
            return true;
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            _routines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopRoutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in _routines.ToArray())
            {
                if (ReferenceEquals(co.owner, owner) && match(co))
                {
                    co.done = true;
                    _routines.Remove(co);
                }
            }
        }

        static void StepRoutines(bool endOfFrame)
        {
            foreach (Coroutine co in _routines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    _routines.Remove(co);
                    continue;
                }
                if (co.Ready(endOfFrame))
                {
                    Step(co);
                }
            }
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    co.done = true;
                    _routines.Remove(co);
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                        _routines.Remove(co);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.SetWait(y, _inEndOfFrame);
                return;
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object _wait;
        int _waitFrame;
        float _until;

        internal void SetWait(object y, bool inEndOfFrame)
        {
            _wait = y;
            _waitFrame = Time.frameCount;
            if (y is WaitForSeconds ws)
            {
                _until = Time.time + ws.seconds;
            }
        }

        internal bool Ready(bool endOfFrame)
        {
            if (_wait is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            switch (_wait)
            {
                case WaitForSeconds _:
                    // Resumes on the first tick whose time reaches the target, with a small
                    // tolerance for float drift, so with 0.02 s frames a 0.1 s wait resumes five
                    // ticks later.
                    return Time.time >= _until - 0.00001f;
                case Coroutine c:
                    return c.done;
                case AsyncOperation op:
                    return op.isDone;
                case CustomYieldInstruction cy:
                    return !cy.keepWaiting;
                default:
                    return Time.frameCount > _waitFrame;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
