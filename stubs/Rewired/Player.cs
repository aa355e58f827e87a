// Stand-in for Rewired: a player, its controllers and maps, conflict checking and save data. An
// action's value is read through the player's enabled maps from its controllers' elements, so a
// key or button pressed in the engine's Input reaches the action bound to it.
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

namespace Rewired
{
	public sealed class Player
	{
		internal readonly List<Controller> assigned = new List<Controller>();
		internal readonly List<ControllerMap> maps = new List<ControllerMap>();
		/// <summary>The player's default maps from the input data, loaded for a controller when it is assigned.</summary>
		readonly List<XElement> defaultMaps;

		internal Player(int id, List<XElement> defaultMaps)
		{
			this.id = id;
			this.defaultMaps = defaultMaps;
			controllers = new ControllerHelper(this);
		}

		public int id { get; private set; }
		public ControllerHelper controllers { get; private set; }

		public bool GetButton(string actionName)
		{
			InputAction action = ReInput.FindAction(actionName);
			float value;
			return action != null && Evaluate(action, false, out value);
		}

		public bool GetButtonDown(string actionName)
		{
			InputAction action = ReInput.FindAction(actionName);
			float value;
			return action != null && Evaluate(action, false, out value) && !Evaluate(action, true, out value);
		}

		public bool GetButtonUp(string actionName)
		{
			InputAction action = ReInput.FindAction(actionName);
			float value;
			return action != null && !Evaluate(action, false, out value) && Evaluate(action, true, out value);
		}

		/// <summary>-1..1: what every enabled binding of the action gives, added up.</summary>
		public float GetAxis(string actionName)
		{
			InputAction action = ReInput.FindAction(actionName);
			float value = 0f;
			if (action != null) Evaluate(action, false, out value);
			return value;
		}

		/// <summary>Whether a button of any of the player's controllers went down this frame, bound or not.</summary>
		public bool GetAnyButtonDown()
		{
			ReInput.Tick();
			foreach (Controller c in assigned)
				if (c.AnyButtonDown()) return true;
			return false;
		}

		/// <summary>A copy of the player's joystick maps as they are now. Every map here is one the
		/// user may change.</summary>
		public PlayerSaveData GetSaveData(bool userAssignableMapsOnly)
		{
			var list = new List<JoystickMapSaveData>();
			foreach (ControllerMap m in maps)
				if (m.controller.type == ControllerType.Joystick)
					list.Add(new JoystickMapSaveData(ControllerMap.FromXml(m.ToXml(), m.controller)));
			return new PlayerSaveData(list.ToArray());
		}

		/// <summary>Returns whether the action is pressed (a button action: one binding at or past the
		/// threshold; an axis action: the sum), now or in the frame before.</summary>
		bool Evaluate(InputAction action, bool previous, out float value)
		{
			ReInput.Tick();
			float sum = 0f, strongest = 0f;
			foreach (ControllerMap map in maps)
			{
				if (!map.enabled) continue;
				foreach (ActionElementMap m in map.elementMaps)
				{
					if (m.actionId != action.id) continue;
					float raw = previous ? map.controller.GetPreviousValue(m.elementIdentifierId) : map.controller.GetValue(m.elementIdentifierId);
					float v = m.Contribution(raw);
					sum += v;
					strongest = Math.Max(strongest, Math.Abs(v));
				}
			}
			value = Mathf.Clamp(sum, -1f, 1f);
			return (action.type == InputActionType.Button ? strongest : Math.Abs(value)) >= Controller.pressThreshold;
		}

		void LoadDefaultMaps(Controller controller)
		{
			foreach (XElement x in defaultMaps)
			{
				ControllerMap map = ControllerMap.FromXml(x, controller);
				if (map != null) maps.Add(map);
			}
		}

		public sealed class ControllerHelper
		{
			readonly Player player;

			internal ControllerHelper(Player player)
			{
				this.player = player;
				maps = new MapHelper(player);
				conflictChecking = new ConflictCheckingHelper(player);
			}

			public MapHelper maps { get; private set; }
			public ConflictCheckingHelper conflictChecking { get; private set; }

			public int joystickCount { get { return player.assigned.FindAll(c => c.type == ControllerType.Joystick).Count; } }

			public IList<Joystick> Joysticks
			{
				get
				{
					var list = new List<Joystick>();
					foreach (Controller c in player.assigned)
						if (c is Joystick) list.Add((Joystick)c);
					return list;
				}
			}

			/// <summary>Assigns a connected controller and loads the player's default maps for it.</summary>
			public void AddController(Controller controller, bool removeFromOtherPlayers)
			{
				if (controller == null || !controller.connected || player.assigned.Contains(controller)) return;
				if (removeFromOtherPlayers)
					foreach (Player other in ReInput.playerList)
						if (other != player) other.controllers.RemoveController(controller);
				player.assigned.Add(controller);
				player.LoadDefaultMaps(controller);
			}

			public void AddController(ControllerType controllerType, int controllerId, bool removeFromOtherPlayers)
			{
				AddController(ReInput.FindController(controllerType, controllerId), removeFromOtherPlayers);
			}

			/// <summary>Unassigns the controller; its maps go with it.</summary>
			public void RemoveController(Controller controller)
			{
				if (controller == null || !player.assigned.Remove(controller)) return;
				player.maps.RemoveAll(m => m.controller == controller);
			}

			public void ClearAllControllers()
			{
				foreach (Controller c in player.assigned.ToArray()) RemoveController(c);
			}

			public Controller GetController(ControllerType controllerType, int controllerId)
			{
				return player.assigned.Find(c => c.type == controllerType && c.id == controllerId);
			}

			/// <summary>The player's controller of that type with the latest input; null while none has had any.</summary>
			public Controller GetLastActiveController(ControllerType controllerType)
			{
				ReInput.Tick();
				Controller last = null;
				foreach (Controller c in player.assigned)
					if (c.type == controllerType && c.lastActiveFrame >= 0 && (last == null || c.lastActiveFrame > last.lastActiveFrame)) last = c;
				return last;
			}

			public sealed class MapHelper
			{
				readonly Player player;

				internal MapHelper(Player player) { this.player = player; }

				public ActionElementMap GetFirstElementMapWithAction(string actionName, bool skipDisabledMaps)
				{
					InputAction action = ReInput.FindAction(actionName);
					if (action == null) return null;
					foreach (ControllerMap map in player.maps)
					{
						if (skipDisabledMaps && !map.enabled) continue;
						ActionElementMap m = map.elementMaps.Find(e => e.actionId == action.id);
						if (m != null) return m;
					}
					return null;
				}

				public ControllerMap GetMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId)
				{
					return player.maps.Find(m => m.controller.type == controllerType && m.controller.id == controllerId && m.categoryId == categoryId && m.layoutId == layoutId);
				}

				public ControllerMap GetMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName)
				{
					int categoryId, layoutId;
					if (!ReInput.categoryIds.TryGetValue(categoryName, out categoryId) || !ReInput.layoutIds.TryGetValue(layoutName, out layoutId)) return null;
					return GetMap(controllerType, controllerId, categoryId, layoutId);
				}

				public ControllerMap GetFirstMapInCategory(ControllerType controllerType, int controllerId, int categoryId)
				{
					return player.maps.Find(m => m.controller.type == controllerType && m.controller.id == controllerId && m.categoryId == categoryId);
				}

				public void SetAllMapsEnabled(bool state)
				{
					foreach (ControllerMap m in player.maps) m.enabled = state;
				}

				/// <summary>Adds a map written by ControllerMap.ToXmlString for one of the player's
				/// controllers, in place of its map of the same category and layout. False when the
				/// controller isn't the player's or the XML isn't a map for it.</summary>
				public bool AddMapFromXml(ControllerType controllerType, int controllerId, string xml)
				{
					Controller controller = player.controllers.GetController(controllerType, controllerId);
					if (controller == null || string.IsNullOrEmpty(xml)) return false;
					ControllerMap map;
					try { map = ControllerMap.FromXml(XElement.Parse(xml), controller); }
					catch (Exception e) when (e is XmlException || e is FormatException)
					{
						Debug.LogError("Rewired: the map XML can't be read: " + e.Message);
						return false;
					}
					if (map == null) return false;
					int i = player.maps.FindIndex(m => m.controller == controller && m.categoryId == map.categoryId && m.layoutId == map.layoutId);
					if (i >= 0) player.maps[i] = map;
					else player.maps.Add(map);
					return true;
				}

				/// <summary>Removes the player's maps for controllers of that type. Every map here is one
				/// the user may change.</summary>
				public void ClearMaps(ControllerType controllerType, bool userAssignableOnly)
				{
					player.maps.RemoveAll(m => m.controller.type == controllerType);
				}
			}

			public sealed class ConflictCheckingHelper
			{
				readonly Player player;

				internal ConflictCheckingHelper(Player player) { this.player = player; }

				/// <summary>The element maps, in all of the player's maps for the checked controller
				/// (disabled ones too), that already use the element; the element map being replaced
				/// is not one.</summary>
				public IEnumerable<ElementAssignmentConflictInfo> ElementAssignmentConflicts(ElementAssignmentConflictCheck conflictCheck)
				{
					var found = new List<ElementAssignmentConflictInfo>();
					foreach (ControllerMap map in player.maps)
					{
						if (map.controller.type != conflictCheck.controllerType || map.controller.id != conflictCheck.controllerId) continue;
						foreach (ActionElementMap m in map.elementMaps)
							if (conflictCheck.ConflictsWith(m)) found.Add(new ElementAssignmentConflictInfo(m.id));
					}
					return found;
				}
			}
		}
	}

	public sealed class PlayerSaveData
	{
		internal PlayerSaveData(JoystickMapSaveData[] joystickMapSaveData) { this.joystickMapSaveData = joystickMapSaveData; }

		public JoystickMapSaveData[] joystickMapSaveData { get; private set; }
		public int joystickMapCount { get { return joystickMapSaveData.Length; } }
	}

	public sealed class JoystickMapSaveData
	{
		internal JoystickMapSaveData(ControllerMap map) { this.map = map; }

		public ControllerMap map { get; private set; }
	}
}
