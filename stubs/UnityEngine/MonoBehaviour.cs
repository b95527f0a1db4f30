// Stand-in for the Unity engine (UnityEngine): MonoBehaviour (coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool isDone { get { return done; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool finished, atEndOfFrame;
		internal float resumeAt;
		internal object waitFor;

		// Runs the routine until its next yield and records what it waits for.
		internal void Advance()
		{
			while (!finished)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { EngineLoop.Report(e); finished = true; return; }
				if (finished) return;
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) finished = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
				waitFor = y;
				atEndOfFrame = y is WaitForEndOfFrame;
				resumeAt = y is WaitForSeconds ? Time.time + ((WaitForSeconds)y).seconds : 0f;
				return;
			}
		}

		internal bool Ready
		{
			get
			{
				if (waitFor is WaitForSeconds) return Time.time >= resumeAt;
				if (waitFor is Coroutine) return ((Coroutine)waitFor).finished;
				if (waitFor is WWW) return ((WWW)waitFor).isDone;
				if (waitFor is AsyncOperation) return ((AsyncOperation)waitFor).isDone;
				return true;
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = EngineLoop.FindMethod(GetType(), methodName, value == null ? -1 : 1);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			object r;
			try { r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value }); }
			catch (TargetInvocationException e) { EngineLoop.Report(e.InnerException); return null; }
			return r is IEnumerator ? Begin((IEnumerator)r, methodName) : null;
		}

		Coroutine Begin(IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (go == null || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + (go == null ? "" : go.name) + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = this, methodName = name };
			co.stack.Push(routine);
			EngineLoop.coroutines.Add(co);
			co.Advance();
			return co;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in EngineLoop.coroutines)
				if (co.owner == this && co.methodName == methodName) co.finished = true;
		}
		public void StopAllCoroutines() { EngineLoop.StopCoroutines(this); }

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EngineLoop.invokes.Add(new EngineLoop.Invocation { owner = this, method = methodName, due = Time.time + time, repeat = repeatRate });
		}
		public void CancelInvoke() { EngineLoop.invokes.RemoveAll(i => i.owner == this); }
		public void CancelInvoke(string methodName) { EngineLoop.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
	}
}
