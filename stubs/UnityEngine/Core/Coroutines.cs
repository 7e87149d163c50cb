// Stands in for Unity's coroutine types: Coroutine, YieldInstruction and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Fixed, EndOfFrame }
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal string methodName;
        internal bool done;
        internal Wait wait;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        int frame, fixedStep;
        float until = float.NegativeInfinity;
        object waitOn;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; root = routine; stack.Push(routine); }
        internal void Stop() { done = true; stack.Clear(); }

        internal bool Ready()
        {
            if (owner.destroyed) { Stop(); return false; }
            if (wait == Wait.Fixed) return StubEngine.fixedSteps > fixedStep;
            if (wait == Wait.EndOfFrame) return true;
            if (frame >= Time.frameCount) return false;
            if (waitOn is Coroutine c) return c.done;
            if (waitOn is AsyncOperation op) return op.isDone;
            return Time.time >= until;
        }

        internal void Resume()
        {
            while (!done && stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { StubEngine.Log(ex); Stop(); break; }
                if (done) break;
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator e) { stack.Push(e); continue; }
                wait = Wait.Frame; frame = Time.frameCount; waitOn = y; until = float.NegativeInfinity;
                if (y is WaitForSeconds w) until = Time.time + w.seconds;
                else if (y is WaitForFixedUpdate) { wait = Wait.Fixed; fixedStep = StubEngine.fixedSteps; }
                else if (y is WaitForEndOfFrame) wait = Wait.EndOfFrame;
                else if (y is Coroutine c && c.done || y is AsyncOperation op && op.isDone) continue;
                return;
            }
            done = true;
            foreach (var w in StubEngine.coroutines.ToArray()) if (!w.done && w.waitOn == this && !w.owner.destroyed) w.Resume();
        }
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal float prog;
        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : prog; } }
        /// <summary>
        /// This flag is only stored in this stub and has no effect on isDone or progress, whereas
        /// Unity keeps a scene load at progress 0.9, with isDone false, while the flag is false.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        internal void Finish() { done = true; }
    }
}
