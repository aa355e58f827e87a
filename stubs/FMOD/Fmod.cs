// Stand-in for FMOD (low level, namespace FMOD): result codes and their texts, the 3D attribute
// structs and the low level system, whose mixer suspend and resume keep a flag. Nothing is heard.
using UnityEngine;

namespace FMOD
{
	public enum RESULT { OK, ERR_INVALID_HANDLE, ERR_INVALID_PARAM, ERR_EVENT_NOTFOUND }

	public static class Error
	{
		public static string String(RESULT result)
		{
			switch (result)
			{
				case RESULT.OK: return "No errors.";
				case RESULT.ERR_INVALID_HANDLE: return "An invalid object handle was used.";
				case RESULT.ERR_INVALID_PARAM: return "An invalid parameter was passed to this function.";
				case RESULT.ERR_EVENT_NOTFOUND: return "The requested event, parameter, bus or vca could not be found.";
				default: return "Unknown error.";
			}
		}
	}

	public struct VECTOR
	{
		public float x, y, z;
	}

	public struct ATTRIBUTES_3D
	{
		public VECTOR position, velocity, forward, up;
	}

	/// <summary>The low level system. Time spent with the mixer suspended is left out of the audio clock.</summary>
	public class System
	{
		bool suspended;
		float suspendedSince, suspendedTotal;

		public RESULT mixerSuspend()
		{
			if (!suspended)
			{
				suspended = true;
				suspendedSince = Time.unscaledTime;
			}
			return RESULT.OK;
		}

		public RESULT mixerResume()
		{
			if (suspended)
			{
				suspended = false;
				suspendedTotal += Time.unscaledTime - suspendedSince;
			}
			return RESULT.OK;
		}

		internal bool isSuspended { get { return suspended; } }

		/// <summary>Seconds of unscaled time during which the mixer ran.</summary>
		internal float mixerClock
		{
			get { return Time.unscaledTime - suspendedTotal - (suspended ? Time.unscaledTime - suspendedSince : 0f); }
		}
	}
}
