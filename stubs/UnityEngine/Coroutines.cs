// Stand-in for the Unity engine's coroutines and Invoke (not the real engine): YieldInstruction, WaitForSeconds, Coroutine; nested IEnumerators run to the end before the outer one goes on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		// Float clocks drift: a wait counts as over this close to its end.
		internal const double Slack = 1e-5;
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		internal readonly string methodName;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		double resumeTime;
		int resumeFrame;
		Coroutine waitFor;
		bool running;

		internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
		{
			this.owner = owner;
			this.root = root;
			this.methodName = methodName;
			stack.Push(root);
		}

		internal bool IsDue()
		{
			if ((object)waitFor != null) return waitFor.done;
			return Time.frames >= resumeFrame && Time.now >= resumeTime - Slack;
		}

		// Runs steps until the routine yields something to wait for or ends; an exception ends it.
		internal void Advance()
		{
			if (running || done) return;
			running = true;
			waitFor = null;
			try
			{
				while (!done)
				{
					if (stack.Count == 0)
					{
						Finish();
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
					Coroutine other = yielded as Coroutine;
					if ((object)other != null)
					{
						if (other.done) continue;
						waitFor = other;
						return;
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

		void Finish()
		{
			done = true;
			foreach (Coroutine c in Scene.coroutines.ToArray())
			{
				if ((object)c.waitFor == this && !c.done && c.owner && c.owner.gameObject.activeInHierarchy) c.Advance();
			}
		}
	}

	// One pending Invoke or InvokeRepeating.
	internal sealed class Invocation
	{
		internal readonly MonoBehaviour owner;
		internal readonly string methodName;
		internal double due;
		internal readonly float repeatRate;
		internal bool cancelled;

		internal Invocation(MonoBehaviour owner, string methodName, double due, float repeatRate)
		{
			this.owner = owner;
			this.methodName = methodName;
			this.due = due;
			this.repeatRate = repeatRate;
		}

		internal void Run()
		{
			for (int n = 0; n < 100 && !cancelled && Time.now >= due - Coroutine.Slack; n++)
			{
				if (repeatRate <= 0f) cancelled = true;
				else due += repeatRate;
				Messages.Send(owner, methodName);
				if (!owner || !owner.gameObject.activeInHierarchy) cancelled = true;
			}
		}
	}
}
