// Stand-in for FMOD Studio (namespace FMOD.Studio): event instances, their parameters, VCAs and
// the studio system. Nothing is heard, but every handle keeps its state and answers from it:
// an instance is STARTING in the frame of start() and PLAYING after, STOPPED after stop(), its
// timeline runs on the mixer clock while playing and not paused, and a released handle answers
// ERR_INVALID_HANDLE. Bank data is not here, so an event answers any parameter name it is asked
// for (new parameters start at 0) and has no length of its own: it plays until it is stopped.
using global::System.Collections.Generic;
using UnityEngine;

namespace FMOD.Studio
{
	public enum PLAYBACK_STATE { PLAYING, STARTING, STOPPED }

	public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

	public struct PARAMETER_DESCRIPTION
	{
		public string name;
		public float minimum, maximum;
	}

	public struct BUFFER_INFO
	{
		public int currentUsage, peakUsage, capacity, stallCount;
		public float stallTime;
	}

	public struct BUFFER_USAGE
	{
		public BUFFER_INFO studioHandle;
	}

	public struct CPU_USAGE
	{
		public float dspUsage, streamUsage, geometryUsage, updateUsage, studioUsage;
	}

	public static class Util
	{
		/// <summary>Reads a GUID written as 32 hex digits, with or without dashes and braces.</summary>
		public static RESULT ParseID(string idString, out global::System.Guid id)
		{
			if (idString != null && global::System.Guid.TryParse(idString.Trim(), out id)) return RESULT.OK;
			id = global::System.Guid.Empty;
			return RESULT.ERR_INVALID_PARAM;
		}
	}

	public class EventInstance
	{
		readonly string path;
		readonly List<ParameterInstance> parameters = new List<ParameterInstance>();
		bool released, paused, playing;
		int startFrame;
		float positionSeconds, runningSince;
		ATTRIBUTES_3D attributes;

		internal EventInstance(string path) { this.path = path; }

		internal string eventPath { get { return path; } }

		static float clock { get { return FMODUnity.RuntimeManager.LowlevelSystem.mixerClock; } }
		bool running { get { return playing && !paused; } }

		public bool isValid() { return !released; }

		public RESULT start()
		{
			if (released) return RESULT.ERR_INVALID_HANDLE;
			playing = true;
			startFrame = Time.frameCount;
			positionSeconds = 0f;
			runningSince = clock;
			return RESULT.OK;
		}

		/// <summary>Without bank data there is no fade to wait for, so both modes stop at once.</summary>
		public RESULT stop(STOP_MODE mode)
		{
			if (released) return RESULT.ERR_INVALID_HANDLE;
			playing = false;
			positionSeconds = 0f;
			return RESULT.OK;
		}

		public RESULT release()
		{
			if (released) return RESULT.ERR_INVALID_HANDLE;
			released = true;
			playing = false;
			return RESULT.OK;
		}

		public RESULT getPlaybackState(out PLAYBACK_STATE state)
		{
			state = PLAYBACK_STATE.STOPPED;
			if (released) return RESULT.ERR_INVALID_HANDLE;
			if (playing) state = Time.frameCount == startFrame ? PLAYBACK_STATE.STARTING : PLAYBACK_STATE.PLAYING;
			return RESULT.OK;
		}

		public RESULT setPaused(bool value)
		{
			if (released) return RESULT.ERR_INVALID_HANDLE;
			if (value == paused) return RESULT.OK;
			if (value && playing) positionSeconds += clock - runningSince;
			paused = value;
			if (!value) runningSince = clock;
			return RESULT.OK;
		}

		public RESULT getPaused(out bool value)
		{
			value = paused;
			return released ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}

		/// <summary>Milliseconds played since start(), pauses and mixer suspensions left out.</summary>
		public RESULT getTimelinePosition(out int position)
		{
			position = 0;
			if (released) return RESULT.ERR_INVALID_HANDLE;
			if (playing) position = (int)((positionSeconds + (running ? clock - runningSince : 0f)) * 1000f);
			return RESULT.OK;
		}

		public RESULT set3DAttributes(ATTRIBUTES_3D value)
		{
			if (released) return RESULT.ERR_INVALID_HANDLE;
			attributes = value;
			return RESULT.OK;
		}

		public RESULT getParameter(string name, out ParameterInstance instance)
		{
			instance = null;
			if (released) return RESULT.ERR_INVALID_HANDLE;
			if (string.IsNullOrEmpty(name)) return RESULT.ERR_INVALID_PARAM;
			instance = FindParameter(name);
			if (instance == null)
			{
				instance = new ParameterInstance(this, name);
				parameters.Add(instance);
			}
			return RESULT.OK;
		}

		public RESULT setParameterValue(string name, float value)
		{
			ParameterInstance p;
			RESULT r = getParameter(name, out p);
			return r == RESULT.OK ? p.setValue(value) : r;
		}

		public RESULT getParameterCount(out int count)
		{
			count = released ? 0 : parameters.Count;
			return released ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}

		public RESULT getParameterByIndex(int index, out ParameterInstance instance)
		{
			instance = null;
			if (released) return RESULT.ERR_INVALID_HANDLE;
			if (index < 0 || index >= parameters.Count) return RESULT.ERR_INVALID_PARAM;
			instance = parameters[index];
			return RESULT.OK;
		}

		ParameterInstance FindParameter(string name)
		{
			foreach (ParameterInstance p in parameters)
				if (string.Equals(p.name, name, global::System.StringComparison.OrdinalIgnoreCase)) return p;
			return null;
		}
	}

	/// <summary>A parameter of one event instance. The range is not known without bank data, so it is left open.</summary>
	public class ParameterInstance
	{
		readonly EventInstance owner;
		internal readonly string name;
		float value;

		internal ParameterInstance(EventInstance owner, string name)
		{
			this.owner = owner;
			this.name = name;
		}

		public bool isValid() { return owner.isValid(); }

		public RESULT getValue(out float value)
		{
			value = this.value;
			return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
		}

		public RESULT setValue(float value)
		{
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			this.value = value;
			return RESULT.OK;
		}

		public RESULT getDescription(out PARAMETER_DESCRIPTION description)
		{
			description = new PARAMETER_DESCRIPTION { name = name, minimum = float.MinValue, maximum = float.MaxValue };
			return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
		}
	}

	public class VCA
	{
		float faderLevel = 1f;

		public RESULT setFaderLevel(float level)
		{
			faderLevel = Mathf.Max(0f, level);
			return RESULT.OK;
		}

		public RESULT getFaderLevel(out float level)
		{
			level = faderLevel;
			return RESULT.OK;
		}
	}

	/// <summary>The studio system. VCAs are made on first lookup, by path ("vca:/...") or by id, and kept.</summary>
	public class System
	{
		readonly Dictionary<string, VCA> vcasByPath = new Dictionary<string, VCA>();
		readonly Dictionary<global::System.Guid, VCA> vcasById = new Dictionary<global::System.Guid, VCA>();

		public RESULT getVCA(string path, out VCA vca)
		{
			vca = null;
			if (path == null || !path.StartsWith("vca:/")) return RESULT.ERR_EVENT_NOTFOUND;
			if (!vcasByPath.TryGetValue(path, out vca)) vcasByPath[path] = vca = new VCA();
			return RESULT.OK;
		}

		public RESULT getVCAByID(global::System.Guid id, out VCA vca)
		{
			vca = null;
			if (id == global::System.Guid.Empty) return RESULT.ERR_EVENT_NOTFOUND;
			if (!vcasById.TryGetValue(id, out vca)) vcasById[id] = vca = new VCA();
			return RESULT.OK;
		}

		/// <summary>No command buffer is used here: usage is zero.</summary>
		public RESULT getBufferUsage(out BUFFER_USAGE usage)
		{
			usage = new BUFFER_USAGE();
			return RESULT.OK;
		}

		/// <summary>No mixing is done here: CPU use is zero.</summary>
		public RESULT getCPUUsage(out CPU_USAGE usage)
		{
			usage = new CPU_USAGE();
			return RESULT.OK;
		}
	}
}
