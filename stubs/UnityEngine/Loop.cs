// Stands in for the Unity engine: the player loop, messages, coroutines and yield instructions, Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Host API (what the Unity player does around the scripts):
    //   Application.persistentDataPath = dir;  Resources.root = dir;   (folders; defaults: <app>/persistent, <app>/Resources)
    //   PlayerLoop.Step()       runs one frame: Start, Update, coroutines, LateUpdate, end of frame, destroys;
    //                           Time advances by PlayerLoop.deltaTime (seconds, default 1/30).
    //   PlayerLoop.Focus(bool)  sends OnApplicationFocus(bool) and OnApplicationPause(!bool).
    //   PlayerLoop.Quit()       sends OnApplicationQuit, destroys every object (OnDisable, OnDestroy), saves PlayerPrefs.
    //   PlayerLoop.quitRequested is set once a script called Application.Quit().
    public static class PlayerLoop
    {
        public static float deltaTime = 1f / 30f;
        public static bool quitRequested;

        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();

        public static void Step()
        {
            Time.frameCount++;
            // Time moves by the fixed PlayerLoop.deltaTime times timeScale, not by measured time
            // as in Unity: with 1/30 and timeScale 0.5, each Step adds about 0.0167 to Time.time,
            // so 60 Steps make one second.
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;

            var live = behaviours.ToArray();
            foreach (var mb in live)
                if (mb.onEnabled && !mb.started) { mb.started = true; Send(mb, "Start"); }
            foreach (var mb in live)
                if (mb.onEnabled && mb.started) Send(mb, "Update");
            RunCoroutines(false);
            foreach (var mb in behaviours.ToArray())
                if (mb.onEnabled && mb.started) Send(mb, "LateUpdate");
            RunCoroutines(true);

            var doomed = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (var obj in doomed) DestroyNow(obj);
        }

        public static void Focus(bool focus)
        {
            foreach (var mb in behaviours.ToArray()) if (mb.awoken) Send(mb, "OnApplicationFocus", focus);
            foreach (var mb in behaviours.ToArray()) if (mb.awoken) Send(mb, "OnApplicationPause", !focus);
        }

        public static void Quit()
        {
            foreach (var mb in behaviours.ToArray()) if (mb.awoken) Send(mb, "OnApplicationQuit");
            foreach (var go in GameObject.all.ToArray()) if (go.transform.parentT == null) DestroyNow(go);
            PlayerPrefs.Save();
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var mb in behaviours.ToArray())
                foreach (var co in mb.coroutines.ToArray())
                    if (!co.done && co.Ready(endOfFrame)) co.MoveNext();
        }

        internal static void ScheduleDestroy(Object obj)
        {
            pendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.go);
                foreach (var c in go.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
                go.transform.parentT?.children.Remove(go.transform);
                go.transform.destroyed = true;
                GameObject.all.Remove(go);
            }
            else if (obj is MonoBehaviour mb)
            {
                if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
                mb.StopAllCoroutines();
                if (mb.awoken) Send(mb, "OnDestroy");
                behaviours.Remove(mb);
                mb.go.components.Remove(mb);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            else if (obj is Component c)
                c.go.components.Remove(c);
            obj.destroyed = true;
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb) Refresh(mb);
            foreach (var child in go.transform.children.ToArray()) RefreshTree(child.go);
        }

        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.go == null) return;
            bool active = mb.go.activeInHierarchy;
            if (active && !mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
            active = !mb.destroyed && mb.go.activeInHierarchy;
            bool enable = active && mb.enabled;
            if (enable && !mb.onEnabled) { mb.onEnabled = true; Send(mb, "OnEnable"); }
            else if (!enable && mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
            if (!active) mb.StopAllCoroutines();
        }

        internal static MethodInfo FindMessage(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            lock (messages)
            {
                if (messages.TryGetValue(key, out var found)) return found;
                for (var t = type; t != null && found == null; t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length == argc) { found = m; break; }
                messages[key] = found;
                return found;
            }
        }

        internal static bool Send(MonoBehaviour mb, string name, params object[] args)
        {
            var m = FindMessage(mb.GetType(), name, args.Length);
            if (m == null) return false;
            try
            {
                var result = m.Invoke(mb, args.Length == 0 ? null : args);
                // Any message returning an IEnumerator, Update included, is started as a coroutine
                // here, whereas Unity accepts this for Start but logs an error for an Update
                // coroutine.
                if (result is IEnumerator routine && mb.go != null && mb.go.activeInHierarchy) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }
    }

    public class YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Step sends no FixedUpdate, unlike Unity's fixed-timestep loop; a yielded WaitForFixedUpdate
    /// meets Ready's last case and resumes on the next frame.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waitFor;
        int waitFrame;
        float waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (waitFor is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (waitFor is WaitForSeconds) return Time.frameCount > waitFrame && Time.time >= waitUntil;
            if (waitFor is Coroutine c) return c.done;
            if (waitFor is IEnumerator e) return !e.MoveNext();
            return Time.frameCount > waitFrame;
        }

        internal void MoveNext()
        {
            waitFor = null;
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
                waitFor = y;
                waitFrame = Time.frameCount;
                if (y is WaitForSeconds w) waitUntil = Time.time + w.seconds;
                return;
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }
}
