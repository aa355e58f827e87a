// Stand-in for the engine (UnityEngine): the frame loop that the engine runs. It keeps every live
// object, sends Start, FixedUpdate, Update, LateUpdate and OnGUI, runs coroutines and Invokes, loads
// scenes and destroys what was marked. Time is virtual: each frame lasts frameTime seconds, so a
// run is the same on every machine. The start program and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineLoop
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();

		/// <summary>Length of one frame in unscaled seconds.</summary>
		public static float frameTime = 1f / 60f;
		/// <summary>Set by Application.Quit; ends Run.</summary>
		public static bool quitRequested;
		/// <summary>What the engine would load for a scene: the start program and tests build its objects here.</summary>
		public static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static void Unregister(GameObject go) { objects.Remove(go); }
		internal static void Register(MonoBehaviour mb) { behaviours.Add(mb); }
		internal static void QueueStart(MonoBehaviour mb) { startQueue.Add(mb); }
		internal static IEnumerable<GameObject> AllGameObjects() { return objects.ToArray(); }

		/// <summary>Forgets every object, coroutine and setting: a fresh engine for the next run or test.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) go.DestroyNow();
			objects.Clear(); behaviours.Clear(); startQueue.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
			sceneBuilders.Clear();
			Resources.assets.Clear();
			quitRequested = false;
			Time.Reset();
			PlayerPrefs.Reload();
			SceneManagement.SceneManager.Reset();
			Application.ResetEvents();
			Input.Reset();
			Physics.Reset();
			Screen.Reset();
			QualitySettings.Reset();
			Rewired.ReInput.Reset();
			Random.InitState(Random.DefaultSeed);
		}

		/// <summary>Runs frames until Application.Quit or until maxFrames have run. Returns the frames run.</summary>
		public static int Run(int maxFrames)
		{
			int n = 0;
			while (!quitRequested && n < maxFrames) { Step(); n++; }
			return n;
		}

		/// <summary>Runs frames for the given unscaled seconds.</summary>
		public static void RunFor(float seconds)
		{
			float end = Time.unscaledTime + seconds;
			while (!quitRequested && Time.unscaledTime < end - 1e-5f) Step();
		}

		/// <summary>One frame, in the engine's order.</summary>
		public static void Step()
		{
			Time.Advance(frameTime);
			Input.BeginFrame();
			RunStarts();
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time && Time.timeScale > 0f)
			{
				Time.BeginFixed();
				foreach (MonoBehaviour mb in Live()) Call(mb, "FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				Resume(Phase.Fixed);
				Time.EndFixed();
			}
			foreach (MonoBehaviour mb in Live()) Call(mb, "Update");
			Resume(Phase.Update);
			RunInvokes();
			foreach (MonoBehaviour mb in Live()) Call(mb, "LateUpdate");
			foreach (MonoBehaviour mb in Live()) Call(mb, "OnGUI");
			Resume(Phase.EndOfFrame);
			RunDestroys();
			SceneManagement.SceneManager.ProcessPendingLoad();
		}

		static void RunStarts()
		{
			while (startQueue.Count > 0)
			{
				MonoBehaviour[] queue = startQueue.ToArray();
				startQueue.Clear();
				foreach (MonoBehaviour mb in queue)
				{
					if (mb.destroyed || mb.started) continue;
					if (!mb.isActiveAndEnabled) { startQueue.Add(mb); continue; }
					mb.started = true;
					mb.CallMessage("Start");
				}
				if (Array.TrueForAll(startQueue.ToArray(), m => !m.isActiveAndEnabled || m.started)) break;
			}
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) yield return mb;
			behaviours.RemoveAll(b => b.destroyed);
		}

		static void Call(MonoBehaviour mb, string message)
		{
			if (!mb.destroyed && mb.isActiveAndEnabled) mb.CallMessage(message);
		}

		/// <summary>Sends a message with no argument to every live behaviour (OnApplicationQuit, OnLevelWasLoaded, ...).</summary>
		public static void Broadcast(string message, params object[] args)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.isActiveAndEnabled) mb.CallMessage(message, args);
		}

		// Coroutines

		internal enum Phase { Update, Fixed, EndOfFrame }

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine(owner, routine, methodName);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner == (object)owner && match(c)) Finish(c);
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
			if (c.child != null) Finish(c.child);
		}

		static void Advance(Coroutine c)
		{
			if (c.done) return;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e)
			{
				Debug.LogException(e, c.owner);
				more = false;
			}
			if (c.done) return;
			if (!more) { Finish(c); return; }
			object y = c.routine.Current;
			c.Wait(y);
			// Coroutines waiting for the same moment resume in the order they yielded.
			coroutines.Remove(c);
			coroutines.Add(c);
			IEnumerator nested = y as IEnumerator;
			if (nested != null)
			{
				Coroutine child = new Coroutine(c.owner, nested, null);
				c.child = child;
				c.waitFor = child;
				coroutines.Add(child);
				Advance(child);
			}
		}

		static void Resume(Phase phase)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done || c.owner.destroyed) { if (!c.done) Finish(c); continue; }
				if (c.Ready(phase)) Advance(c);
			}
		}

		// Invoke / InvokeRepeating

		class InvokeEntry { public MonoBehaviour owner; public string method; public float at; public float repeat; }

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + time, repeat = repeat });
		}
		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
		}
		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return invokes.Exists(e => e.owner == (object)owner && (method == null || e.method == method));
		}
		static void RunInvokes()
		{
			foreach (InvokeEntry e in invokes.ToArray())
			{
				if (!invokes.Contains(e)) continue;
				if (e.owner.destroyed) { invokes.Remove(e); continue; }
				if (e.at > Time.time + 1e-6f) continue;
				if (e.repeat > 0f) e.at += e.repeat; else invokes.Remove(e);
				if (e.owner.gameObject.activeInHierarchy) e.owner.CallMessage(e.method);
			}
		}

		// Destroy

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Mathf.Max(0f, delay)));
		}
		static void RunDestroys()
		{
			foreach (var pair in destroyQueue.ToArray())
			{
				if (pair.Value > Time.time + 1e-6f) continue;
				destroyQueue.Remove(pair);
				if (pair.Key) pair.Key.DestroyNow();
			}
		}

		/// <summary>Destroys every root object that is not kept across loads (a single-mode scene load).</summary>
		internal static void UnloadScene()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad) go.DestroyNow();
		}
	}
}
