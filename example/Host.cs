using System;
using System.Globalization;
using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using Mirror;
using Nessie.ATLYSS.EasySettings;
using UnityEngine;

namespace Atlyss.CameraFreedom.Example;

// The host's part: loads Camera Freedom as BepInEx does, builds a small scene and runs one game frame a typed line.
public sealed class Host
{
	public readonly Mod Mod;

	private readonly PlayerInteract interact;

	private readonly RaceModelEquipDisplay equipDisplay;

	private readonly StatusEntity target;

	private readonly BoxCollider wall;

	private readonly DialogTrigger npcTrigger, plainNpcTrigger, signTrigger;

	public Host(bool easySettings)
	{
		// Listing a PluginInfo under "EasySettings" is what EasySettingsCompatibility.enabled
		// checks, so the mod sees the settings plug-in as loaded; this happens before the Mod is
		// created.
		if (easySettings) Chainloader.PluginInfos["EasySettings"] = new PluginInfo();
		NetworkClient.active = true;

		GameObject playerObject = new("_player");
		// Player._mainPlayer is the static player that the patches read; for example, StiffFollow
		// snaps the camera pivot to its position.
		Player player = Player._mainPlayer = playerObject.AddComponent<Player>();
		player._currentGameCondition = GameCondition.IN_GAME;
		player._pMove = playerObject.AddComponent<PlayerMove>();
		player._pMove._player = player;
		player._pMove._pTargeting = playerObject.AddComponent<PlayerTargeting>();
		player._pMove._pCombat = playerObject.AddComponent<PlayerCombat>();
		player._pMove._pCasting = playerObject.AddComponent<PlayerCasting>();
		player._pVisual = playerObject.AddComponent<PlayerVisual>();
		player._pVisual._playerAppearanceStruct._heightWeight = 1f;
		player._pVisual._headPos = new Vector3(0f, 1.6f, 0f);
		player._pProfession = playerObject.AddComponent<PlayerProfession>();
		interact = playerObject.AddComponent<PlayerInteract>();
		equipDisplay = playerObject.AddComponent<RaceModelEquipDisplay>();
		equipDisplay._player = player;
		equipDisplay._pEquip = playerObject.AddComponent<PlayerEquipment>();
		equipDisplay._playerRaceModel = playerObject.AddComponent<PlayerRaceModel>();

		GameObject pivot = new("_cameraPivot");
		// The frame loop and Print reach these objects only through the static _current fields, so
		// all of them are set before the Mod is created below.
		CameraFunction._current = pivot.AddComponent<CameraFunction>();
		CameraFunction._current._mainCamera = new GameObject("_mainCamera").AddComponent<Camera>();
		CameraFunction._current._UICamera = new GameObject("_UICamera").AddComponent<Camera>();
		CameraCollision._current = pivot.AddComponent<CameraCollision>();
		GameObject game = new("_gameManagers");
		ChatBehaviour._current = game.AddComponent<ChatBehaviour>();
		DialogManager._current = game.AddComponent<DialogManager>();
		TabMenu._current = game.AddComponent<TabMenu>();
		InputControlManager.current = game.AddComponent<InputControlManager>();
		SettingsManager._current = game.AddComponent<SettingsManager>();

		// The tall NPC gets a _visual of scale 1.5 and the plain NPC gets none, so "talk npc" and
		// "talk plain" reach a trigger under an NPC with and without a visual; each focus point is
		// 1.5 up and 2 back from its NPC, e.g. (0, 1.5, 3) for the tall one.
		npcTrigger = AddNpc("_npcTall", new Vector3(0f, 0f, 5f), 1.5f);
		plainNpcTrigger = AddNpc("_npcPlain", new Vector3(3f, 0f, 5f), 0f);
		// The sign has no NetNPC parent and focuses on its own transform.
		signTrigger = new GameObject("_sign").AddComponent<DialogTrigger>();
		signTrigger._cameraFocusTransform = signTrigger.transform;
		target = new GameObject("_creep").AddComponent<StatusEntity>();
		wall = new GameObject("_wall").AddComponent<BoxCollider>();
		// Physics.Linecast skips disabled colliders, so the wall blocks the camera only after
		// "wall on"; its scale of 2 makes it a 2-unit cube around its position.
		wall.enabled = false;
		wall.transform.localScale = new Vector3(2f, 2f, 2f);

		// BepInEx puts each plug-in on a GameObject and Unity calls its Awake; EasySettings then builds its tabs.
		Mod = new GameObject("BepInEx_Manager").AddComponent<Mod>();
		Mod.Awake();
		if (easySettings) Settings.OnInitialized.Invoke();
	}

	// An NPC with a dialog trigger and a camera focus point; visualScale 0 leaves it without a _visual.
	private static DialogTrigger AddNpc(string name, Vector3 position, float visualScale)
	{
		NetNPC npc = new GameObject(name).AddComponent<NetNPC>();
		npc.transform.position = position;
		if (visualScale > 0f)
		{
			Transform visual = new GameObject("_visual").transform;
			visual.parent = npc.transform;
			visual.localScale = Vector3.one * visualScale;
		}
		DialogTrigger trigger = new GameObject("_dialogTrigger").AddComponent<DialogTrigger>();
		trigger.transform.parent = npc.transform;
		trigger._cameraFocusTransform = new GameObject("_focus").transform;
		trigger._cameraFocusTransform.position = position + new Vector3(0f, 1.5f, -2f);
		return trigger;
	}

	/// <summary>
	/// FirstOrDefault gives null when no tab is labelled "Camera Freedom"; the "tab" word reports
	/// this, and "set" would then throw.
	/// </summary>
	public static SettingsTab Tab => Settings.Tabs.FirstOrDefault(tab => tab.Label == "Camera Freedom");

	// One line: words for this frame's input and game events, then the frame (or "repeat N" frames).
	public void Run(string line)
	{
		// Input is reset at the start of each line, not each frame, so a line's keys and axes last
		// for all the frames it runs, and a "press" makes GetKeyDown true on each of them.
		Input.pressed.Clear();
		Input.held.Clear();
		Input.axes.Clear();
		Input.mouseScrollDelta = Vector2.zero;
		InputControlManager input = InputControlManager.current;
		input._dpadUp = input._dpadDown = input.IsInteractionInput = false;
		input._horiz_input = input._vert_input = 0f;
		Player player = Player._mainPlayer;
		int frames = 1;

		if (line.StartsWith("set "))
		{
			// "set Label = value" splits on '=' and trims both sides, and text after a second '='
			// is dropped. An unknown label makes First throw, and the value goes through
			// SetSerializedValue. The line is then emptied, so the frame still runs with no input.
			string[] setting = line.Substring(4).Split('=');
			Tab.Elements.First(element => element.Label == setting[0].Trim()).Entry.SetSerializedValue(setting[1].Trim());
			line = "";
		}
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < words.Length; i++)
		{
			// next peeks at the following word for "talk" and the helm words, and is empty at the
			// end of the line; words that take an argument move i past it and throw when it is
			// missing.
			string word = words[i], next = i + 1 < words.Length ? words[i + 1] : "";
			switch (word)
			{
				// Key names are parsed ignoring case, so "press leftshift" gives
				// KeyCode.LeftShift.
				case "press": Input.pressed.Add(Enum.Parse<KeyCode>(words[++i], true)); break;
				case "hold": Input.held.Add(Enum.Parse<KeyCode>(words[++i], true)); break;
				case "scroll":
					Input.mouseScrollDelta = new Vector2(0f, Number(words[++i]));
					// The scroll-wheel axis is a tenth of the scroll delta: "scroll 2" gives 0.2.
					Input.axes["Mouse ScrollWheel"] = Input.mouseScrollDelta.y / 10f;
					break;
				case "mouse":
					Input.axes["Mouse X"] = Number(words[++i]);
					Input.axes["Mouse Y"] = Number(words[++i]);
					break;
				// Any word other than "up" presses d-pad down.
				case "dpad": if (words[++i] == "up") input._dpadUp = true; else input._dpadDown = true; break;
				case "move":
					input._horiz_input = Number(words[++i]);
					input._vert_input = Number(words[++i]);
					break;
				case "chat": player._inChat = words[++i] == "on"; break;
				case "unlock": CameraFunction._current._unlockedCamera = true; break;
				// Locking also ends the dialog by clearing _isDialogEnabled.
				case "lock": CameraFunction._current._unlockedCamera = DialogManager._current._isDialogEnabled = false; break;
				case "talk":
					input.IsInteractionInput = true;
					i++;
					// "npc" talks to the tall NPC, "plain" to the NPC without a visual, and any
					// other word to the sign.
					interact.InteractQueue_DialogTrigger(next == "npc" ? npcTrigger : next == "plain" ? plainNpcTrigger : signTrigger);
					break;
				// Only the tall NPC is rescaled, and its _visual child always exists.
				case "npcscale": npcTrigger.transform.parent.Find("_visual").localScale = Vector3.one * Number(words[++i]); break;
				case "target": player._pMove._pTargeting._targetedEntity = target; break;
				case "release": player._pMove._pTargeting.Client_EndTarget(); break;
				case "height": player._pVisual._playerAppearanceStruct._heightWeight = Number(words[++i]); break;
				case "helm":
				case "vanityhelm":
					i++;
					// "none" clears the slot, "full" sets a full helm, and any other word sets a
					// helm that is not full; "helm" fills the worn equipment and "vanityhelm"
					// fills the vanity one.
					ScriptableHelm helm = next == "none" ? null : new ScriptableHelm { _isFullHelm = next == "full" };
					if (word == "helm") equipDisplay._pEquip._equips["Helm"]._scriptableEquip = helm;
					else equipDisplay._pEquip._equips["Helm"]._vanityEquip = helm;
					break;
				case "equip": equipDisplay.Apply_EquipmentVisualDisplay(); break;
				case "camparams": SettingsManager._current.Apply_CameraParameters(); break;
				case "wall":
					wall.enabled = words[++i] == "on";
					// The wall is centred 3 units behind the pivot along the camera's view: with
					// the camera looking along +z and the pivot at (0, 0, 5), it sits at (0, 0,
					// 2).
					wall.transform.position = CameraFunction._current.transform.position - CameraFunction._current._mainCamera.transform.rotation * Vector3.forward * 3f;
					break;
				// Every frame of the repeat sees the same input.
				case "repeat": frames = int.Parse(words[++i]); break;
				case "apply": Settings.OnApplySettings.Invoke(); break;
				case "tab":
					Console.WriteLine(Tab == null ? "(no Camera Freedom tab)" : $"Tab \"{Tab.Label}\":");
					// With no tab, an empty list keeps the loop from running.
					foreach (var element in Tab?.Elements ?? new())
						Console.WriteLine($"  {element.Kind,-9} {element.Label}{(element.Entry == null ? "" : " = " + element.Entry.BoxedValue)}");
					break;
				case "config": Console.Write(File.ReadAllText(Mod.Config.ConfigFilePath)); break;
				default: Console.WriteLine($"? {word}"); break;
			}
		}

		// Mod.Update runs first in each frame so it reads this frame's input, then the game's
		// Updates run, and CameraFunction.LateUpdate runs last, as Unity runs LateUpdate after
		// every Update; the LateUpdate patches then apply what Mod.Update worked out.
		for (int frame = 0; frame < frames; frame++)
		{
			Mod.Update();
			player._pMove.Update();
			CameraCollision._current.Update();
			player._pVisual.Update();
			CameraFunction._current.LateUpdate();
		}
		Print();
	}

	private void Print()
	{
		CameraFunction function = CameraFunction._current;
		Transform camera = function._mainCamera.transform;
		Transform player = Player._mainPlayer.transform;
		// Both far clip planes are printed, the main camera's first and then the UI camera's.
		Console.WriteLine($"  camera {camera.position} looking {camera.rotation * Vector3.forward} fov {function._mainCamera.fieldOfView:0.00} far clip {function._mainCamera.farClipPlane}/{function._UICamera.farClipPlane}");
		Console.WriteLine($"  zoom {CameraCollision._current.maxDistance:0.00} distance {CameraCollision._current.distance:0.00} unlocked {function._unlockedCamera} positionAdjust {function.positionAdjust} overridePositionAdjust {Mod.overridePositionAdjust} rotationAdjust {Mod.rotationAdjust} zoomLockedValue {Mod.zoomLockedValue:0.00}");
		Console.WriteLine($"  player {player.position} facing {player.rotation * Vector3.forward} movement {Player._mainPlayer._pMove._movementLockType} model {(Player._mainPlayer._pVisual._modelHidden ? "hidden" : "shown")} head {(equipDisplay._playerRaceModel._headCulled ? "culled" : "shown")}");
	}

	/// <summary>
	/// Invariant culture keeps "0.5" meaning a half whatever the machine's locale.
	/// </summary>
	private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

	public static void Main(string[] args)
	{
		// --no-easysettings anywhere in the arguments runs without the settings plug-in
		// registered.
		Host host = new(!args.Contains("--no-easysettings"));
		// Lines are read until the end of input, and each is echoed with "> " before its output.
		for (string line; (line = Console.ReadLine()) != null;)
		{
			Console.WriteLine("> " + line);
			host.Run(line);
		}
	}
}
