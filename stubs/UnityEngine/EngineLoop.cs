// Stand-in for the UnityEngine engine's player loop, Time and coroutines (not the engine itself): the host and the tests drive frames through EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        internal sealed class Invocation { internal MonoBehaviour owner; internal string method; internal float due; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();

        public static event Action OnFrame;
        public static event Action OnReset;
        public static bool QuitRequested;
        public static readonly List<string> OpenedUrls = new List<string>();
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static void Frame(float deltaTime)
        {
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.started && b.isActiveAndEnabled) b.DoStart();
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && b.msgs.Update != null && b.isActiveAndEnabled) Call(b, b.msgs.Update);
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.due > Time.time || !invokes.Remove(i) || i.owner.destroyed) continue;
                MethodInfo m = Msgs.Find(i.owner.GetType(), i.method, 0);
                if (m != null) Call(i.owner, m);
                else Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
            }
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.Ready(false)) c.Advance();
            try { OnFrame?.Invoke(); } catch (Exception e) { Report(e); }
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.Ready(true)) c.Advance();
            coroutines.RemoveAll(c => c.done);
            List<KeyValuePair<Object, float>> due = destroys.FindAll(d => d.Value <= Time.time);
            destroys.RemoveAll(d => d.Value <= Time.time);
            foreach (KeyValuePair<Object, float> d in due) DestroyNow(d.Key);
            Input.EndFrame();
        }

        public static void SendApplicationPause(bool paused)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.msgs.OnApplicationPause != null && b.awoken && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, b.msgs.OnApplicationPause, paused);
        }

        public static void Quit()
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.msgs.OnApplicationQuit != null && b.awoken && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, b.msgs.OnApplicationQuit);
            PlayerPrefs.Save();
            QuitRequested = true;
        }

        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            OpenedUrls.Clear();
            Exceptions.Clear();
            QuitRequested = false;
            Time.time = Time.deltaTime = 0;
            Time.frameCount = 0;
            Input.Reset();
            PlayerPrefs.Drop();
            Resources.cache.Clear();
            OnReset?.Invoke();
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static object Call(object target, MethodInfo m, params object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
            catch (Exception e) { Report(e); }
            return null;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == (object)owner && (match == null || match(c))) c.done = true;
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.Dead(o)) return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) Kill(c);
                go.transform.parentT?.children.Remove(go.transform);
                go.transform.parentT = null;
            }
            else if (o is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            else if (o is Component c) { Kill(c); c.gameObject.components.Remove(c); }
            o.destroyed = true;
        }

        static void Kill(Component c)
        {
            if (c is MonoBehaviour b)
            {
                StopCoroutines(b, null);
                invokes.RemoveAll(i => i.owner == b);
            }
            // A destroyed behaviour gets no OnDestroy message here, unlike Unity, which sends
            // OnDestroy to a behaviour that was awoken.
            c.destroyed = true;
        }
    }

    public static partial class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public partial class YieldInstruction { }

    public sealed partial class WaitForEndOfFrame : YieldInstruction { }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract partial class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public partial class AsyncOperation : YieldInstruction
    {
        internal volatile bool done;
        public bool isDone => done;
    }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        int waitFrame;
        float resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.methodName = methodName;
            stack.Push(routine);
        }

        // Every wait but WaitForEndOfFrame is checked after the Updates of a later frame.
        internal bool Ready(bool endOfFrame)
        {
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= waitFrame) return false;
            switch (wait)
            {
                case WaitForSeconds _: return Time.time >= resumeAt;
                case Coroutine c: return c.done;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case AsyncOperation a: return a.isDone;
                default: return true;
            }
        }

        internal void Advance()
        {
            while (stack.Count > 0 && !done)
            {
                bool more;
                try { more = stack.Peek().MoveNext(); }
                catch (Exception e) { EngineLoop.Report(e); done = true; return; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                object y = stack.Peek().Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                wait = y;
                waitFrame = Time.frameCount;
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                return;
            }
            done = true;
            // A coroutine waiting for this one goes on at once, as the engine does.
            foreach (Coroutine c in EngineLoop.coroutines.ToArray())
                if (c.wait == this && !c.done) c.Advance();
        }
    }
}
