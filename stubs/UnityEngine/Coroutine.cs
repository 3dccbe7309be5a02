// A plain stand-in for the Unity engine, not the real one: coroutines and what they can wait for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>The stand-in's loads finish when it says so (scene loads at the end of the frame, resource loads at once).</summary>
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	/// <summary>
	/// An IEnumerator stepped by the host: `null`, a number or anything else waits a frame; WaitForSeconds waits game time;
	/// WaitForEndOfFrame waits for the end of the frame; an AsyncOperation waits until it is done; a Coroutine waits until it ends.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		readonly IEnumerator routine;
		readonly MonoBehaviour owner;
		readonly List<Coroutine> waiters = new List<Coroutine>();
		object waitingFor;
		float resumeTime;
		int steppedFrame;
		bool finished;

		Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		internal static bool AnyRunning(MonoBehaviour owner) { return running.Any(c => ReferenceEquals(c.owner, owner)); }

		/// <summary>Runs the routine to its first yield at once.</summary>
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var coroutine = new Coroutine(owner, routine);
			running.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		/// <summary>Ends the owner's coroutines; one waiting on a stopped coroutine keeps waiting, as in Unity.</summary>
		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in running.Where(c => ReferenceEquals(c.owner, owner)).ToArray()) c.End();
		}

		internal static void StopEverything()
		{
			foreach (Coroutine c in running.ToArray()) c.End();
		}

		/// <summary>Resumes what waits for this point of the frame: after Update, or at the end of the frame.</summary>
		internal static void ResumeAll(bool endOfFrame)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.finished) continue;
				if (c.owner == null)
				{
					c.End();
					continue;
				}
				object w = c.waitingFor;
				bool ready;
				if (endOfFrame) ready = w is WaitForEndOfFrame;
				else if (w is WaitForEndOfFrame || w is Coroutine) ready = false;
				else if (c.steppedFrame == Time.frameCount) ready = false;
				else if (w is WaitForSeconds) ready = Time.time >= c.resumeTime;
				else if (w is AsyncOperation) ready = ((AsyncOperation)w).isDone;
				else ready = true;
				if (ready) c.Step();
			}
		}

		void Step()
		{
			steppedFrame = Time.frameCount;
			bool more;
			try
			{
				more = routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e, owner);
				more = false;
			}
			if (finished) return;
			if (!more)
			{
				End();
				foreach (Coroutine waiter in waiters)
				{
					if (!waiter.finished) waiter.Step();
				}
				return;
			}
			waitingFor = routine.Current;
			WaitForSeconds wait = waitingFor as WaitForSeconds;
			if (wait != null) resumeTime = Time.time + wait.seconds;
			Coroutine inner = waitingFor as Coroutine;
			if (inner != null)
			{
				if (inner.finished) waitingFor = null;
				else inner.waiters.Add(this);
			}
		}

		void End()
		{
			finished = true;
			running.Remove(this);
		}
	}
}
