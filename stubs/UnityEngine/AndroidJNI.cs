// Stand-in for the engine (UnityEngine): AndroidJNI. The program does not run on Android, so there
// is no Java VM: as on the engine's other platforms, lookups give a null handle and reads give 0.
using System;

namespace UnityEngine
{
	public static class AndroidJNI
	{
		public static IntPtr FindClass(string name) { return IntPtr.Zero; }
		public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) { return IntPtr.Zero; }
		public static int GetStaticIntField(IntPtr clazz, IntPtr fieldID) { return 0; }
	}
}
