// Stand-in for the Unity engine's coroutines and Invoke (not the real engine): WaitForSeconds, Coroutine; nested IEnumerators run to the end before the outer one goes on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine
	{
		// Float clocks drift: a wait counts as over this close to its end.
		internal const double Slack = 1e-5;
		internal readonly MonoBehaviour owner;
		internal readonly string methodName;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		double resumeTime;
		int resumeFrame;
		bool running;

		internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
		{
			this.owner = owner;
			this.methodName = methodName;
			stack.Push(root);
		}

		internal bool IsDue()
		{
			return Time.frames >= resumeFrame && Time.now >= resumeTime - Slack;
		}

		// Runs steps until the routine yields something to wait for or ends; an exception ends it.
		internal void Advance()
		{
			if (running || done) return;
			running = true;
			try
			{
				while (!done)
				{
					if (stack.Count == 0)
					{
						done = true;
						return;
					}
					IEnumerator top = stack.Peek();
					bool moved;
					try
					{
						moved = top.MoveNext();
					}
					catch (Exception e)
					{
						Debug.LogError(e.ToString());
						done = true;
						return;
					}
					if (done) return;
					if (!moved)
					{
						stack.Pop();
						continue;
					}
					object yielded = top.Current;
					IEnumerator nested = yielded as IEnumerator;
					if (nested != null)
					{
						stack.Push(nested);
						continue;
					}
					WaitForSeconds wait = yielded as WaitForSeconds;
					resumeTime = wait != null ? Time.now + wait.seconds : 0;
					resumeFrame = Time.frames + 1;
					return;
				}
			}
			finally
			{
				running = false;
			}
		}
	}

	// One pending Invoke.
	internal sealed class Invocation
	{
		internal readonly MonoBehaviour owner;
		readonly string methodName;
		readonly double due;
		internal bool cancelled;

		internal Invocation(MonoBehaviour owner, string methodName, double due)
		{
			this.owner = owner;
			this.methodName = methodName;
			this.due = due;
		}

		internal void Run()
		{
			if (Time.now < due - Coroutine.Slack) return;
			cancelled = true;
			Messages.Send(owner, methodName);
		}
	}
}
