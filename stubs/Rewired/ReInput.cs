// Stand-in for Rewired: ReInput, the input manager. At first use it reads the input data
// (DefaultMaps.xml, built into the Stubs assembly): map categories and layouts, actions,
// controller elements and the players with their default maps. It keeps the connected
// controllers (a keyboard, a mouse and the joysticks plugged in with ConnectJoystick) and samples
// them once a frame of the engine stand-in (Time.frameCount).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

namespace Rewired
{
	public static class ReInput
	{
		static bool initialized;
		static int sampledFrame = -1;
		static int nextJoystickId, nextMapId, nextElementMapId;
		static readonly PlayerHelper playerHelper = new PlayerHelper();
		static readonly MappingHelper mappingHelper = new MappingHelper();
		static readonly ControllerHelper controllerHelper = new ControllerHelper();

		internal static readonly List<Player> playerList = new List<Player>();
		static readonly List<InputAction> actions = new List<InputAction>();
		static readonly Dictionary<string, InputAction> actionsByName = new Dictionary<string, InputAction>();
		static readonly HashSet<string> unknownActionsWarned = new HashSet<string>();
		internal static readonly Dictionary<string, int> categoryIds = new Dictionary<string, int>();
		internal static readonly Dictionary<string, int> layoutIds = new Dictionary<string, int>();
		static ControllerElement[] joystickElements = new ControllerElement[0];
		static Controller keyboard, mouse;
		static readonly List<Joystick> joysticks = new List<Joystick>();

		public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
		public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;
		public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

		public static PlayerHelper players { get { Init(); return playerHelper; } }
		public static MappingHelper mapping { get { Init(); return mappingHelper; } }
		public static ControllerHelper controllers { get { Init(); return controllerHelper; } }

		static void Init()
		{
			if (initialized) return;
			initialized = true;
			XElement root;
			using (Stream s = typeof(ReInput).Assembly.GetManifestResourceStream("Rewired.DefaultMaps.xml"))
				root = XElement.Load(s);
			foreach (XElement x in root.Elements("Category")) categoryIds[(string)x.Attribute("name")] = (int)x.Attribute("id");
			foreach (XElement x in root.Elements("Layout")) layoutIds[(string)x.Attribute("name")] = (int)x.Attribute("id");
			foreach (XElement x in root.Elements("Action"))
			{
				var action = new InputAction((int)x.Attribute("id"), (string)x.Attribute("name"), ParseEnum<InputActionType>((string)x.Attribute("type")));
				actions.Add(action);
				actionsByName[action.name] = action;
			}
			ControllerElement[] mouseElements = new ControllerElement[0];
			foreach (XElement x in root.Elements("Controller"))
			{
				var elements = new List<ControllerElement>();
				foreach (XElement e in x.Elements("Element"))
				{
					var element = new ControllerElement { id = (int)e.Attribute("id"), name = (string)e.Attribute("name"), type = ParseEnum<ControllerElementType>((string)e.Attribute("type")) };
					if (element.type == ControllerElementType.Button) element.key = ParseEnum<KeyCode>((string)e.Attribute("key"));
					else element.axis = (string)e.Attribute("axis");
					elements.Add(element);
				}
				if (ParseEnum<ControllerType>((string)x.Attribute("type")) == ControllerType.Mouse) mouseElements = elements.ToArray();
				else joystickElements = elements.ToArray();
			}
			keyboard = new Controller(ControllerType.Keyboard, 0, "Keyboard", "Keyboard", KeyboardElements());
			mouse = new Controller(ControllerType.Mouse, 0, "Mouse", "Mouse", mouseElements);
			foreach (XElement x in root.Elements("Player"))
			{
				var player = new Player((int)x.Attribute("id"), new List<XElement>(x.Elements("ControllerMap")));
				playerList.Add(player);
				if ((bool?)x.Attribute("keyboard") ?? false) player.controllers.AddController(keyboard, false);
				if ((bool?)x.Attribute("mouse") ?? false) player.controllers.AddController(mouse, false);
			}
		}

		/// <summary>Forgets the input data, the controllers, the players and the event handlers, as a
		/// new start of the program does (EngineLoop.Reset calls it).</summary>
		internal static void Reset()
		{
			initialized = false;
			sampledFrame = -1;
			nextJoystickId = nextMapId = nextElementMapId = 0;
			playerList.Clear(); actions.Clear(); actionsByName.Clear(); unknownActionsWarned.Clear();
			categoryIds.Clear(); layoutIds.Clear(); joysticks.Clear();
			ControllerConnectedEvent = ControllerPreDisconnectEvent = ControllerDisconnectedEvent = null;
		}

		/// <summary>One button per key of KeyCode, its id the key's number.</summary>
		static ControllerElement[] KeyboardElements()
		{
			var elements = new List<ControllerElement>();
			var ids = new HashSet<int>();
			foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
			{
				string name = key.ToString();
				if (key == KeyCode.None || name.StartsWith("Mouse") || name.StartsWith("Joystick") || !ids.Add((int)key)) continue;
				elements.Add(new ControllerElement { id = (int)key, name = name, type = ControllerElementType.Button, key = key });
			}
			return elements.ToArray();
		}

		static T ParseEnum<T>(string s) where T : struct
		{
			return (T)Enum.Parse(typeof(T), s);
		}

		/// <summary>Samples every connected controller once a frame, before the frame's first read.</summary>
		internal static void Tick()
		{
			Init();
			int frame = Time.frameCount;
			if (frame == sampledFrame) return;
			sampledFrame = frame;
			keyboard.Sample(frame);
			mouse.Sample(frame);
			foreach (Joystick j in joysticks) j.Sample(frame);
		}

		/// <summary>The action of that name (case counts); null when there is none, with one warning
		/// per name unless the name is empty.</summary>
		internal static InputAction FindAction(string name)
		{
			Init();
			InputAction action;
			if (string.IsNullOrEmpty(name)) return null;
			if (actionsByName.TryGetValue(name, out action)) return action;
			if (unknownActionsWarned.Add(name)) Debug.LogWarning("Rewired: no action is named '" + name + "'.");
			return null;
		}

		internal static InputAction FindAction(int id)
		{
			Init();
			return actions.Find(a => a.id == id);
		}

		internal static Controller FindController(ControllerType type, int id)
		{
			Init();
			if (type == ControllerType.Keyboard) return id == 0 ? keyboard : null;
			if (type == ControllerType.Mouse) return id == 0 ? mouse : null;
			return joysticks.Find(j => j.id == id);
		}

		internal static int NewMapId() { return nextMapId++; }
		internal static int NewElementMapId() { return nextElementMapId++; }

		public sealed class PlayerHelper
		{
			internal PlayerHelper() { }

			/// <summary>The player with that id; null when there is none.</summary>
			public Player GetPlayer(int playerId)
			{
				return playerList.Find(p => p.id == playerId);
			}
		}

		public sealed class MappingHelper
		{
			internal MappingHelper() { }

			public InputAction GetAction(string actionName)
			{
				return FindAction(actionName);
			}
		}

		public sealed class ControllerHelper
		{
			internal ControllerHelper() { polling = new PollingHelper(); }

			public PollingHelper polling { get; private set; }

			public int joystickCount { get { return joysticks.Count; } }

			/// <summary>The connected joysticks.</summary>
			public IList<Joystick> Joysticks { get { return joysticks.AsReadOnly(); } }

			public bool IsJoystickAssignedToPlayer(int joystickId, int playerId)
			{
				Player player = playerHelper.GetPlayer(playerId);
				return player != null && player.controllers.GetController(ControllerType.Joystick, joystickId) != null;
			}

			/// <summary>The stand-in's own: a joystick is plugged in (a test or the start program
			/// calls it). It gets the next joystick id, is assigned to no player, and
			/// ControllerConnectedEvent is raised.</summary>
			public Joystick ConnectJoystick(string name, string hardwareName)
			{
				var joystick = new Joystick(nextJoystickId++, name, hardwareName, joystickElements);
				joysticks.Add(joystick);
				Action<ControllerStatusChangedEventArgs> handler = ControllerConnectedEvent;
				if (handler != null) handler(new ControllerStatusChangedEventArgs(ControllerType.Joystick, joystick.id));
				return joystick;
			}

			/// <summary>The stand-in's own: a joystick is unplugged. ControllerPreDisconnectEvent is
			/// raised while it is still there, then it leaves every player and
			/// ControllerDisconnectedEvent is raised. False when no joystick has that id.</summary>
			public bool DisconnectJoystick(int joystickId)
			{
				Joystick joystick = joysticks.Find(j => j.id == joystickId);
				if (joystick == null) return false;
				var args = new ControllerStatusChangedEventArgs(ControllerType.Joystick, joystickId);
				Action<ControllerStatusChangedEventArgs> handler = ControllerPreDisconnectEvent;
				if (handler != null) handler(args);
				foreach (Player p in playerList) p.controllers.RemoveController(joystick);
				joysticks.Remove(joystick);
				joystick.connected = false;
				handler = ControllerDisconnectedEvent;
				if (handler != null) handler(args);
				return true;
			}

			public sealed class PollingHelper
			{
				internal PollingHelper() { }

				/// <summary>The first element of the controller that went down this frame; success is
				/// false when none did or the controller isn't connected.</summary>
				public ControllerPollingInfo PollControllerForFirstElementDown(ControllerType controllerType, int controllerId)
				{
					Tick();
					Controller controller = FindController(controllerType, controllerId);
					return controller == null ? new ControllerPollingInfo() : controller.PollFirstElementDown();
				}
			}
		}
	}
}
