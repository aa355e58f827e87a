// Stand-in for Rewired: actions, controller maps and their element maps (which element of a
// controller drives which action), element assignments and conflict checks. A map is written to
// and read from XML (ToXmlString, and Player.controllers.maps.AddMapFromXml); the default maps in
// DefaultMaps.xml are in the same form.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

namespace Rewired
{
	public sealed class InputAction
	{
		internal InputAction(int id, string name, InputActionType type)
		{
			this.id = id;
			this.name = name;
			this.type = type;
		}

		public int id { get; private set; }
		public string name { get; private set; }
		public InputActionType type { get; private set; }
	}

	/// <summary>Binds one element of the map's controller to an action.</summary>
	public sealed class ActionElementMap
	{
		internal ControllerMap controllerMap;
		public AxisRange axisRange { get; internal set; }

		internal ActionElementMap(int id) { this.id = id; }

		public int id { get; private set; }
		public int actionId { get; internal set; }
		public ControllerElementType elementType { get; internal set; }
		public int elementIdentifierId { get; internal set; }
		/// <summary>For an action axis driven by a button or a half axis: the sign it gives.</summary>
		public Pole axisContribution { get; internal set; }
		public bool invert { get; set; }
		/// <summary>The key of a keyboard binding; KeyCode.None for other controllers.</summary>
		public KeyCode keyCode { get; internal set; }

		/// <summary>The element's name; a half axis gets " +" or " -" after it, as "Left Stick X +".</summary>
		public string elementIdentifierName
		{
			get
			{
				ControllerElement e = controllerMap.controller.GetElement(elementIdentifierId);
				if (e == null) return "Unknown";
				if (e.type != ControllerElementType.Axis || axisRange == AxisRange.Full) return e.name;
				return e.name + (axisRange == AxisRange.Positive ? " +" : " -");
			}
		}

		/// <summary>What this binding gives the action for an element value: a Full axis its value,
		/// a half axis or a button its size signed by axisContribution; invert flips the sign.</summary>
		internal float Contribution(float raw)
		{
			float v;
			if (elementType == ControllerElementType.Axis && axisRange == AxisRange.Full) v = raw;
			else
			{
				if (elementType == ControllerElementType.Axis)
					v = axisRange == AxisRange.Positive ? Math.Max(raw, 0f) : Math.Max(-raw, 0f);
				else v = raw;
				if (axisContribution == Pole.Negative) v = -v;
			}
			return invert ? -v : v;
		}

		internal void Set(ElementAssignment a)
		{
			actionId = a.actionId;
			elementType = a.elementType;
			axisRange = a.axisRange;
			axisContribution = a.axisContribution;
			invert = a.invert;
			if (controllerMap.controller.type == ControllerType.Keyboard && a.keyboardKey != KeyCode.None)
			{
				keyCode = a.keyboardKey;
				elementIdentifierId = (int)a.keyboardKey;
			}
			else
			{
				keyCode = controllerMap.controller.type == ControllerType.Keyboard ? (KeyCode)a.elementIdentifierId : KeyCode.None;
				elementIdentifierId = a.elementIdentifierId;
			}
		}
	}

	/// <summary>The element maps of one controller for one map category and layout.</summary>
	public class ControllerMap
	{
		internal readonly List<ActionElementMap> elementMaps = new List<ActionElementMap>();
		internal Controller controller;
		internal int categoryId, layoutId;
		internal bool enabled = true;

		internal ControllerMap(Controller controller, int categoryId, int layoutId)
		{
			id = ReInput.NewMapId();
			this.controller = controller;
			this.categoryId = categoryId;
			this.layoutId = layoutId;
		}

		public int id { get; private set; }

		public ActionElementMap GetElementMap(int elementMapId)
		{
			return elementMaps.Find(m => m.id == elementMapId);
		}

		public IEnumerable<ActionElementMap> GetElementMapsWithAction(int actionId)
		{
			return elementMaps.FindAll(m => m.actionId == actionId);
		}

		/// <summary>Returns whether any element map was deleted.</summary>
		public bool DeleteElementMapsWithAction(string actionName)
		{
			InputAction action = ReInput.FindAction(actionName);
			return action != null && elementMaps.RemoveAll(m => m.actionId == action.id) > 0;
		}

		/// <summary>Changes the element map the assignment names by id, or adds a new one when it names
		/// none of this map's. Refused (false) for another controller type, an unknown action or
		/// element.</summary>
		public bool ReplaceOrCreateElementMap(ElementAssignment elementAssignment)
		{
			ElementAssignment a = elementAssignment;
			if (a.controllerType != controller.type || ReInput.FindAction(a.actionId) == null) return false;
			int elementId = controller.type == ControllerType.Keyboard && a.keyboardKey != KeyCode.None ? (int)a.keyboardKey : a.elementIdentifierId;
			if (controller.GetElement(elementId) == null) return false;
			ActionElementMap aem = a.elementMapId >= 0 ? GetElementMap(a.elementMapId) : null;
			if (aem == null)
			{
				aem = new ActionElementMap(ReInput.NewElementMapId()) { controllerMap = this };
				elementMaps.Add(aem);
			}
			aem.Set(a);
			return true;
		}

		public string ToXmlString()
		{
			return ToXml().ToString(SaveOptions.DisableFormatting);
		}

		internal XElement ToXml()
		{
			var x = new XElement("ControllerMap",
				new XAttribute("controllerType", controller.type),
				new XAttribute("categoryId", categoryId),
				new XAttribute("layoutId", layoutId),
				new XAttribute("enabled", enabled));
			foreach (ActionElementMap m in elementMaps)
			{
				var e = new XElement("ActionElementMap",
					new XAttribute("action", ReInput.FindAction(m.actionId).name),
					new XAttribute("elementType", m.elementType));
				if (controller.type == ControllerType.Keyboard) e.Add(new XAttribute("keyCode", m.keyCode));
				else e.Add(new XAttribute("elementIdentifierId", m.elementIdentifierId));
				e.Add(new XAttribute("axisRange", m.axisRange),
					new XAttribute("axisContribution", m.axisContribution),
					new XAttribute("invert", m.invert));
				x.Add(e);
			}
			return x;
		}

		/// <summary>A new map for the controller from its XML; null when the XML is for another kind of
		/// controller. Element maps naming an unknown action or element are left out with a warning.</summary>
		internal static ControllerMap FromXml(XElement x, Controller controller)
		{
			if (x.Name != "ControllerMap" || Parse(x, "controllerType", (ControllerType)(-1)) != controller.type) return null;
			var map = new ControllerMap(controller, (int?)x.Attribute("categoryId") ?? 0, (int?)x.Attribute("layoutId") ?? 0);
			map.enabled = (bool?)x.Attribute("enabled") ?? true;
			foreach (XElement e in x.Elements("ActionElementMap"))
			{
				string actionName = (string)e.Attribute("action");
				InputAction action = ReInput.FindAction(actionName);
				KeyCode key = Parse(e, "keyCode", KeyCode.None);
				int elementId = controller.type == ControllerType.Keyboard ? (int)key : (int?)e.Attribute("elementIdentifierId") ?? -1;
				if (action == null || controller.GetElement(elementId) == null)
				{
					Debug.LogWarning("Rewired: a " + controller.type + " map binds " + (action == null ? "unknown action '" + actionName + "'" : "unknown element " + elementId) + "; left out.");
					continue;
				}
				var aem = new ActionElementMap(ReInput.NewElementMapId()) { controllerMap = map };
				aem.Set(new ElementAssignment(controller.type, Parse(e, "elementType", ControllerElementType.Button), elementId,
					Parse(e, "axisRange", AxisRange.Full), key, ModifierKeyFlags.None, action.id,
					Parse(e, "axisContribution", Pole.Positive), (bool?)e.Attribute("invert") ?? false));
				map.elementMaps.Add(aem);
			}
			return map;
		}

		static T Parse<T>(XElement x, string attribute, T fallback) where T : struct
		{
			string s = (string)x.Attribute(attribute);
			T value;
			if (s == null) return fallback;
			if (!Enum.TryParse(s, false, out value)) throw new FormatException("'" + s + "' is not a " + typeof(T).Name);
			return value;
		}
	}

	/// <summary>A binding to write into a map with ControllerMap.ReplaceOrCreateElementMap.</summary>
	public struct ElementAssignment
	{
		internal readonly ControllerType controllerType;
		internal readonly ControllerElementType elementType;
		internal readonly int elementIdentifierId;
		internal readonly AxisRange axisRange;
		internal readonly KeyCode keyboardKey;
		internal readonly int actionId;
		internal readonly Pole axisContribution;
		internal readonly bool invert;
		internal readonly int elementMapId;

		/// <summary>A new element map.</summary>
		public ElementAssignment(ControllerType controllerType, ControllerElementType elementType, int elementIdentifierId, AxisRange axisRange,
			KeyCode keyboardKey, ModifierKeyFlags modifierKeyFlags, int actionId, Pole axisContribution, bool invert)
			: this(controllerType, elementType, elementIdentifierId, axisRange, keyboardKey, modifierKeyFlags, actionId, axisContribution, invert, -1) { }

		/// <summary>Replaces the element map with the id elementMapId.</summary>
		public ElementAssignment(ControllerType controllerType, ControllerElementType elementType, int elementIdentifierId, AxisRange axisRange,
			KeyCode keyboardKey, ModifierKeyFlags modifierKeyFlags, int actionId, Pole axisContribution, bool invert, int elementMapId)
		{
			this.controllerType = controllerType;
			this.elementType = elementType;
			this.elementIdentifierId = elementIdentifierId;
			this.axisRange = axisRange;
			this.keyboardKey = keyboardKey;
			this.actionId = actionId;
			this.axisContribution = axisContribution;
			this.invert = invert;
			this.elementMapId = elementMapId;
		}
	}

	/// <summary>A binding to test against a player's maps before it is made.</summary>
	public struct ElementAssignmentConflictCheck
	{
		internal readonly int playerId;
		internal readonly ControllerType controllerType;
		internal readonly int controllerId;
		internal readonly int controllerMapId;
		internal readonly ControllerElementType elementType;
		internal readonly int elementIdentifierId;
		internal readonly AxisRange axisRange;
		internal readonly KeyCode keyboardKey;
		internal readonly int actionId;
		internal readonly Pole axisContribution;
		internal readonly bool invert;
		internal readonly int elementMapId;

		public ElementAssignmentConflictCheck(int playerId, ControllerType controllerType, int controllerId, int controllerMapId,
			ControllerElementType elementType, int elementIdentifierId, AxisRange axisRange, KeyCode keyboardKey,
			ModifierKeyFlags modifierKeyFlags, int actionId, Pole axisContribution, bool invert, int elementMapId)
		{
			this.playerId = playerId;
			this.controllerType = controllerType;
			this.controllerId = controllerId;
			this.controllerMapId = controllerMapId;
			this.elementType = elementType;
			this.elementIdentifierId = elementIdentifierId;
			this.axisRange = axisRange;
			this.keyboardKey = keyboardKey;
			this.actionId = actionId;
			this.axisContribution = axisContribution;
			this.invert = invert;
			this.elementMapId = elementMapId;
		}

		/// <summary>Whether the element map uses the same element, on an overlapping part of an axis.</summary>
		internal bool ConflictsWith(ActionElementMap m)
		{
			if (m.id == elementMapId) return false;
			if (controllerType == ControllerType.Keyboard && keyboardKey != KeyCode.None)
				return m.keyCode == keyboardKey;
			if (m.elementType != elementType || m.elementIdentifierId != elementIdentifierId) return false;
			if (elementType == ControllerElementType.Button) return true;
			return m.axisRange == AxisRange.Full || axisRange == AxisRange.Full || m.axisRange == axisRange;
		}
	}

	public struct ElementAssignmentConflictInfo
	{
		internal ElementAssignmentConflictInfo(int elementMapId) : this() { this.elementMapId = elementMapId; }

		/// <summary>The id of the element map already using the element.</summary>
		public int elementMapId { get; private set; }
	}
}
