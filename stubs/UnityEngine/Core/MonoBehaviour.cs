// Stand-in for UnityEngine.MonoBehaviour, coroutines and yield instructions (Unity engine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's MonoBehaviour, this one has no StopAllCoroutines, InvokeRepeating,
    /// CancelInvoke or StartCoroutine taking only a name, and StopCoroutine takes only a Coroutine,
    /// not a name or an IEnumerator.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Runtime.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Runtime.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = m.Invoke(this, value == null ? null : new[] { value }) as IEnumerator;
            return Runtime.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(Coroutine routine) => Runtime.StopCoroutines(this, c => c == routine);

        public void Invoke(string methodName, float time) => Runtime.AddInvoke(this, methodName, time, -1f);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_Method;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal object m_Wait;
        internal int m_WaitFrame;
        internal float m_WaitUntil;
        internal Coroutine(MonoBehaviour owner, IEnumerator root, string method) { m_Owner = owner; m_Root = root; m_Method = method; m_Stack.Push(root); }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal float m_Progress;
        internal Func<bool> m_DoneCheck;
        internal Func<float> m_ProgressCheck;

        public bool isDone => m_DoneCheck != null ? m_DoneCheck() : m_Done;
        public float progress => isDone ? 1f : m_ProgressCheck != null ? m_ProgressCheck() : m_Progress;

        internal void Finish() { m_Done = true; m_Progress = 1f; }
    }
}
