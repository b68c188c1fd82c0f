// Stand-in for UnityEngine's Coroutine and yield instructions: what a coroutine waits for before it resumes.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	/// <summary>
	/// Here this is a sealed YieldInstruction that Ready times against realtimeSinceStartup,
	/// whereas Unity derives WaitForSecondsRealtime from CustomYieldInstruction.
	/// </summary>
	public sealed class WaitForSecondsRealtime : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSecondsRealtime(float time) { m_Seconds = time; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	/// <summary>
	/// Unlike Unity's AsyncOperation, this one has no isDone or completed event, and Ready reads
	/// only the internal done flag.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		internal string scene;
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal bool done;
		object wait;
		float until;
		int frame;

		// phase 0: after Update, 1: after a physics step, 2: end of frame
		internal bool Ready(int phase)
		{
			if (phase == 0 && frame == StandIn.Frame)
				return false; // yielded this frame: resumes next frame
			switch (wait)
			{
				case WaitForFixedUpdate _: return phase == 1;
				case WaitForEndOfFrame _: return phase == 2;
				case WaitForSeconds _: return phase == 0 && Time.time >= until;
				case WaitForSecondsRealtime _: return phase == 0 && Time.realtimeSinceStartup >= until;
				case Coroutine c: return phase == 0 && c.done;
				case AsyncOperation a: return phase == 0 && a.done;
				default: return phase == 0;
			}
		}

		// runs to the next yield
		internal void Step()
		{
			frame = StandIn.Frame;
			try
			{
				if (!routine.MoveNext())
				{
					done = true;
					return;
				}
			}
			catch (Exception e)
			{
				done = true;
				Debug.LogError(e);
				return;
			}
			wait = routine.Current;
			if (wait is IEnumerator nested)
				wait = StandIn.Run(owner, nested, null);
			else if (wait is WaitForSeconds ws)
				until = Time.time + ws.m_Seconds;
			else if (wait is WaitForSecondsRealtime wr)
				until = Time.realtimeSinceStartup + wr.m_Seconds;
		}
	}
}
