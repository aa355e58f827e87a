using System;
using UnityEngine;

public static class SystemInfoUtil
{
	/// <summary>
	/// The iOS version as major.minor (8.1), or 0 on any other platform.
	/// </summary>
	public static float IOSVersion {
		get {
			if (Application.platform != RuntimePlatform.IPhonePlayer)
				return 0f;
			Version version = Environment.OSVersion.Version;
			return version.Major + version.Minor / 10f;
		}
	}
}
