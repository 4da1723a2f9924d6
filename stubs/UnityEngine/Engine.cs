// Stand-in for Unity's player loop: the frame the host runs (FixedUpdate and physics, Update, Invoke, coroutines, LateUpdate, destroys) and the lifecycle calls by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float repeat;
        }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        static double fixedAccumulator;
        static bool inFrame;
        static bool startsPending;
        internal static string pendingScene;

        // Exceptions thrown by game code during lifecycle calls; they are printed and the frame goes on, as in Unity.
        public static readonly List<Exception> Errors = new List<Exception>();

        // One frame of Time.fixedDeltaTime unscaled seconds.
        public static void Frame()
        {
            inFrame = true;
            // Each frame lasts fixedDeltaTime unscaled seconds, so at timeScale 1 there is exactly
            // one FixedUpdate per frame and at 0.5 one every other frame (0.01 added per frame
            // against a 0.02 step); Unity's frames vary in length.
            Time.BeginFrame(Time.fixedDeltaTime);
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            while (Time.timeScale > 0f && fixedAccumulator >= Time.fixedDeltaTime * 0.9999)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Phase("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            RunStarts();
            Phase("Update");
            RunInvokes();
            RunCoroutines();
            Phase("LateUpdate");
            for (int i = 0; i < pendingDestroys.Count; i++)
            {
                if (pendingDestroys[i].Value <= Time.timeAsDouble + 1e-9)
                {
                    Object target = pendingDestroys[i].Key;
                    pendingDestroys.RemoveAt(i--);
                    DestroyNow(target, true);
                }
            }
            objects.RemoveAll(go => go.destroyed);
            inFrame = false;
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                SceneManager.Load(scene);
            }
        }

        public static void Step(float seconds)
        {
            double end = Time.unscaledTimeAsDouble + seconds - 1e-6;
            while (Time.unscaledTimeAsDouble < end)
            {
                Frame();
            }
        }

        // Drops every object without callbacks and brings every engine setting back to its start.
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            pendingScene = null;
            fixedAccumulator = 0;
            Errors.Clear();
            Time.Reset();
            Physics.Reset();
            Resources.Reset();
            SceneManager.Reset();
            PlayerPrefs.Reload();
            Application.platform = RuntimePlatform.LinuxPlayer;
        }

        internal static bool InFrame { get { return inFrame; } }

        internal static void Register(GameObject go)
        {
            go.registered = true;
            objects.Add(go);
        }

        internal static List<GameObject> Objects()
        {
            return objects.FindAll(go => !go.destroyed);
        }

        static List<Behaviour> LiveBehaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in objects)
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is Behaviour b && b.isOn)
                        {
                            list.Add(b);
                        }
                    }
                }
            }
            return list;
        }

        static void RunStarts()
        {
            if (!startsPending)
            {
                return;
            }
            startsPending = false;
            foreach (Behaviour b in LiveBehaviours())
            {
                if (b.isOn && !b.started && !b.destroyed)
                {
                    b.started = true;
                    if (Call(b, "Start", null, false) is IEnumerator routine && b is MonoBehaviour mb)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
        }

        static void Phase(string method)
        {
            foreach (Behaviour b in LiveBehaviours())
            {
                if (b.isOn && b.started && !b.destroyed)
                {
                    Call(b, method, null, false);
                }
            }
        }

        // Awake when first active, then OnEnable/OnDisable as the active-and-enabled state changes.
        internal static void Sync(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                SyncComponent(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Sync(child.gameObject);
            }
        }

        internal static void SyncComponent(Component c)
        {
            if (!(c is Behaviour b) || b.destroyed)
            {
                return;
            }
            if (!b.awoken && b.gameObject.activeInHierarchy)
            {
                b.awoken = true;
                Call(b, "Awake", null, false);
            }
            bool on = b.gameObject.activeInHierarchy && b.enabled && !b.destroyed;
            if (on && !b.isOn)
            {
                b.isOn = true;
                startsPending |= !b.started;
                Call(b, "OnEnable", null, false);
            }
            else if (!on && b.isOn)
            {
                b.isOn = false;
                Call(b, "OnDisable", null, false);
            }
            if (!b.gameObject.activeInHierarchy && b is MonoBehaviour mb)
            {
                StopCoroutines(mb, co => true);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj)
            {
                pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + delay));
            }
        }

        internal static void DestroyNow(Object obj, bool callbacks)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject, callbacks);
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is Transform))
                    {
                        DestroyNow(c, callbacks);
                    }
                }
                go.transform.parent?.children.Remove(go.transform);
                go.transform.destroyed = true;
                go.destroyed = true;
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component of a GameObject is not permitted.");
                return;
            }
            if (obj is Behaviour b)
            {
                if (callbacks && b.isOn)
                {
                    b.isOn = false;
                    Call(b, "OnDisable", null, false);
                }
                if (b is MonoBehaviour mb)
                {
                    StopCoroutines(mb, co => true);
                    CancelInvoke(mb, null);
                }
                if (callbacks && b.awoken)
                {
                    Call(b, "OnDestroy", null, false);
                }
            }
            if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
        }

        // The most derived method of that name: one taking no parameter and one taking one.
        static MethodInfo[] FindMethods(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo[] found))
            {
                found = new MethodInfo[2];
                for (Type t = type; t != null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        int count = m.GetParameters().Length;
                        if (m.Name == name && count <= 1 && !m.IsGenericMethodDefinition && found[count] == null)
                        {
                            found[count] = m;
                        }
                    }
                }
                methods[(type, name)] = found;
            }
            return found;
        }

        internal static bool HasMethod(object target, string name, bool withArgument)
        {
            MethodInfo[] found = FindMethods(target.GetType(), name);
            return found[0] != null || (withArgument && found[1] != null);
        }

        // Calls the method by name (private too); exceptions are printed and kept in Errors.
        internal static object Call(object target, string name, object argument, bool withArgument)
        {
            MethodInfo[] found = FindMethods(target.GetType(), name);
            MethodInfo method = withArgument && found[1] != null ? found[1] : found[0];
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 1 ? new[] { argument } : null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Report(e);
            }
            return null;
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogException(e);
        }

        // SendMessage: every MonoBehaviour of an active object that has the method, enabled or not.
        internal static bool Send(GameObject go, string name, object argument)
        {
            bool received = false;
            if (!go.activeInHierarchy)
            {
                return false;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed && HasMethod(c, name, true))
                {
                    received = true;
                    Call(c, name, argument, true);
                }
            }
            return received;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { owner = owner, method = method, due = Time.timeAsDouble + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }

        // Due invokes, earliest first; as in Unity they run on inactive objects too.
        static void RunInvokes()
        {
            double now = Time.timeAsDouble + 1e-9;
            List<Invocation> due = invokes.Where(i => i.due <= now).OrderBy(i => i.due).ToList();
            foreach (Invocation inv in due)
            {
                if (!invokes.Contains(inv))
                {
                    continue;
                }
                if (!inv.owner)
                {
                    invokes.Remove(inv);
                    continue;
                }
                if (inv.repeat > 0f)
                {
                    inv.due += inv.repeat;
                }
                else
                {
                    invokes.Remove(inv);
                }
                // A name with no such method is skipped silently, where Unity logs that the method
                // couldn't be called.
                Call(inv.owner, inv.method, null, false);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, methodName = methodName, root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner == (object)owner && match(co))
                {
                    co.done = true;
                    coroutines.Remove(co);
                }
            }
        }

        // Runs the coroutine to its next yield; nested IEnumerators run inside it.
        static void Advance(Coroutine co)
        {
            co.steppedFrame = Time.frameCount;
            co.wait = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    co.done = true;
                    coroutines.Remove(co);
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                        coroutines.Remove(co);
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = current;
                if (current is WaitForSeconds seconds)
                {
                    co.resumeAt = Time.timeAsDouble + seconds.seconds;
                }
                else if (current is WaitForSecondsRealtime realtime)
                {
                    co.resumeAt = Time.unscaledTimeAsDouble + realtime.waitTime;
                }
                return;
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.steppedFrame == Time.frameCount)
                {
                    continue;
                }
                if (!co.owner || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    coroutines.Remove(co);
                    continue;
                }
                // Every other yielded value resumes in the next frame's coroutine pass, whatever
                // it is; Unity instead waits on an instruction's own condition, such as
                // keepWaiting or the end of the frame.
                bool ready = co.wait is WaitForSeconds ? Time.timeAsDouble + 1e-9 >= co.resumeAt
                    : co.wait is WaitForSecondsRealtime ? Time.unscaledTimeAsDouble + 1e-9 >= co.resumeAt
                    : co.wait is Coroutine other ? other.done
                    : true;
                if (ready)
                {
                    Advance(co);
                }
            }
        }
    }

    public static class Time
    {
        static double elapsed;
        static double unscaledElapsed;
        static float delta;
        static float unscaledDelta;
        internal static bool inFixedStep;

        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : delta; } }
        public static float unscaledDeltaTime { get { return unscaledDelta; } }
        /// <summary>
        /// time stays at the frame's value through every fixed step; Unity returns Time.fixedTime
        /// inside FixedUpdate.
        /// </summary>
        public static float time { get { return (float)elapsed; } }
        public static double timeAsDouble { get { return elapsed; } }
        public static double unscaledTimeAsDouble { get { return unscaledElapsed; } }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float seconds)
        {
            frameCount++;
            unscaledDelta = seconds;
            unscaledElapsed += seconds;
            delta = seconds * timeScale;
            elapsed += delta;
        }

        internal static void Reset()
        {
            elapsed = 0;
            unscaledElapsed = 0;
            delta = 0f;
            unscaledDelta = 0f;
            frameCount = 0;
            inFixedStep = false;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }
}
