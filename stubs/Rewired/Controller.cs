// Stand-in for Rewired: the controllers (the keyboard, the mouse and the joysticks), what polling
// one finds, and the connect event's arguments. An element reads the engine's Input: a button
// Input.GetKey(key), an axis Input.GetAxisRaw(axis).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	/// <summary>One button or axis of a controller and the engine input it reads.</summary>
	internal sealed class ControllerElement
	{
		public int id;
		public string name;
		public ControllerElementType type;
		public KeyCode key;
		public string axis;
		/// <summary>Set when the engine doesn't know the axis: it then reads 0.</summary>
		public bool axisMissing;
	}

	public class Controller
	{
		/// <summary>An element at or past this value is pressed (an axis: pushed).</summary>
		internal const float pressThreshold = 0.5f;

		readonly ControllerElement[] elements;
		readonly Dictionary<int, int> indexById = new Dictionary<int, int>();
		readonly float[] axisNow, axisPrev;
		/// <summary>The last frame in which a button was held or an axis pushed; -1 before any.</summary>
		internal int lastActiveFrame = -1;
		internal bool connected = true;

		internal Controller(ControllerType type, int id, string name, string hardwareName, ControllerElement[] elements)
		{
			this.type = type;
			this.id = id;
			this.name = name;
			this.hardwareName = hardwareName;
			this.elements = elements;
			for (int i = 0; i < elements.Length; i++) indexById[elements[i].id] = i;
			axisNow = new float[elements.Length];
			axisPrev = new float[elements.Length];
		}

		public int id { get; private set; }
		public ControllerType type { get; private set; }
		public string name { get; private set; }
		public string hardwareName { get; private set; }

		internal ControllerElement GetElement(int elementId)
		{
			int i;
			return indexById.TryGetValue(elementId, out i) ? elements[i] : null;
		}

		/// <summary>The element's value now: 0 or 1 for a button, the engine's raw value for an axis
		/// (kept as the axis's value of this frame).</summary>
		internal float GetValue(int elementId)
		{
			int i;
			if (!indexById.TryGetValue(elementId, out i)) return 0f;
			ControllerElement e = elements[i];
			if (e.type == ControllerElementType.Button) return Input.GetKey(e.key) ? 1f : 0f;
			return axisNow[i] = ReadAxis(e);
		}

		/// <summary>The element's value in the frame before: a button's comes from the engine's
		/// key-down and key-up of this frame, an axis's is the last value read in an earlier frame.</summary>
		internal float GetPreviousValue(int elementId)
		{
			int i;
			if (!indexById.TryGetValue(elementId, out i)) return 0f;
			ControllerElement e = elements[i];
			if (e.type == ControllerElementType.Axis) return axisPrev[i];
			bool held = Input.GetKey(e.key);
			return (held ? !Input.GetKeyDown(e.key) : Input.GetKeyUp(e.key)) ? 1f : 0f;
		}

		/// <summary>Once a frame (ReInput.Tick): keeps the axes' last values and notes activity.</summary>
		internal void Sample(int frame)
		{
			bool active = false;
			for (int i = 0; i < elements.Length; i++)
			{
				ControllerElement e = elements[i];
				if (e.type == ControllerElementType.Axis)
				{
					axisPrev[i] = axisNow[i];
					axisNow[i] = ReadAxis(e);
					if (Math.Abs(axisNow[i]) >= pressThreshold) active = true;
				}
				else if (Input.GetKey(e.key)) active = true;
			}
			if (active) lastActiveFrame = frame;
		}

		internal bool AnyButtonDown()
		{
			foreach (ControllerElement e in elements)
				if (e.type == ControllerElementType.Button && Input.GetKeyDown(e.key)) return true;
			return false;
		}

		/// <summary>The first element, in element order, that went down this frame: a button pressed,
		/// or an axis pushed past the threshold from below it.</summary>
		internal ControllerPollingInfo PollFirstElementDown()
		{
			for (int i = 0; i < elements.Length; i++)
			{
				ControllerElement e = elements[i];
				KeyCode key = type == ControllerType.Keyboard ? e.key : KeyCode.None;
				if (e.type == ControllerElementType.Button)
				{
					if (Input.GetKeyDown(e.key)) return new ControllerPollingInfo(true, e.type, e.id, key, Pole.Positive);
					continue;
				}
				float now = axisNow[i] = ReadAxis(e);
				if (Math.Abs(now) >= pressThreshold && Math.Abs(axisPrev[i]) < pressThreshold)
					return new ControllerPollingInfo(true, e.type, e.id, key, now > 0f ? Pole.Positive : Pole.Negative);
			}
			return new ControllerPollingInfo();
		}

		static float ReadAxis(ControllerElement e)
		{
			if (e.axisMissing) return 0f;
			try { return Input.GetAxisRaw(e.axis); }
			catch (ArgumentException)
			{
				e.axisMissing = true;
				Debug.LogWarning("Rewired: the engine has no input axis '" + e.axis + "'; element '" + e.name + "' reads 0.");
				return 0f;
			}
		}
	}

	public sealed class Joystick : Controller
	{
		internal Joystick(int id, string name, string hardwareName, ControllerElement[] elements)
			: base(ControllerType.Joystick, id, name, hardwareName, elements) { }
	}

	/// <summary>What a poll found: the element that went down, and for an axis the pole it was pushed to.</summary>
	public struct ControllerPollingInfo
	{
		internal ControllerPollingInfo(bool success, ControllerElementType elementType, int elementIdentifierId, KeyCode keyboardKey, Pole axisPole)
			: this()
		{
			this.success = success;
			this.elementType = elementType;
			this.elementIdentifierId = elementIdentifierId;
			this.keyboardKey = keyboardKey;
			this.axisPole = axisPole;
		}

		public bool success { get; private set; }
		public ControllerElementType elementType { get; private set; }
		public int elementIdentifierId { get; private set; }
		/// <summary>The key, when the keyboard was polled; KeyCode.None otherwise.</summary>
		public KeyCode keyboardKey { get; private set; }
		public Pole axisPole { get; private set; }
	}

	public sealed class ControllerStatusChangedEventArgs : EventArgs
	{
		internal ControllerStatusChangedEventArgs(ControllerType controllerType, int controllerId)
		{
			this.controllerType = controllerType;
			this.controllerId = controllerId;
		}

		public ControllerType controllerType { get; private set; }
		public int controllerId { get; private set; }
	}
}
