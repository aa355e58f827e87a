// Stand-in for the engine (UnityEngine): coroutines and the instructions they wait on.
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// Coroutine records what a routine last yielded through Wait, and Ready reports whether that
	/// wait is over in the given loop phase; the yield classes carry the data it checks.
	/// </summary>
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly string methodName;
		internal bool done;
		internal Coroutine child;
		internal Coroutine waitFor;
		object waitingOn;
		float resumeAt;
		EngineLoop.Phase phase;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
		}

		internal void Wait(object y)
		{
			waitingOn = y;
			waitFor = y as Coroutine;
			child = null;
			phase = EngineLoop.Phase.Update;
			if (y is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)y).seconds;
			else if (y is WaitForSecondsRealtime) resumeAt = Time.realtimeSinceStartup + ((WaitForSecondsRealtime)y).waitTime;
			else if (y is WaitForEndOfFrame) phase = EngineLoop.Phase.EndOfFrame;
			else if (y is WaitForFixedUpdate) phase = EngineLoop.Phase.Fixed;
		}

		internal bool Ready(EngineLoop.Phase now)
		{
			if (now != phase) return false;
			if (waitFor != null) return waitFor.done;
			if (waitingOn is WaitForSeconds) return Time.time >= resumeAt - 1e-5f;
			if (waitingOn is WaitForSecondsRealtime) return Time.realtimeSinceStartup >= resumeAt - 1e-5f;
			if (waitingOn is AsyncOperation) return ((AsyncOperation)waitingOn).isDone;
			return true;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float end = -1f;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (end < 0f) end = Time.realtimeSinceStartup + waitTime;
				if (Time.realtimeSinceStartup < end - 1e-5f) return true;
				end = -1f;
				return false;
			}
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly System.Func<bool> predicate;
		public WaitUntil(System.Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly System.Func<bool> predicate;
		public WaitWhile(System.Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool isDone { get { return done; } }
		/// <summary>
		/// Progress is only 0 or 1 here, whereas Unity reports intermediate values while loading.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public bool allowSceneActivation { get; set; }
		public int priority { get; set; }
		public event System.Action<AsyncOperation> completed;
		internal void Complete() { done = true; if (completed != null) completed(this); }
	}
}
