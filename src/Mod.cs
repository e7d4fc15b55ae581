/*
 * Binds the camera settings to BepInEx config entries, shows them in an EasySettings tab when that
 * soft dependency is present, applies every Harmony patch in the assembly, and then turns hotkeys
 * and scroll input into camera offsets, rotation, zoom and height matching on each frame. Awake
 * must run first, because it sets the static Instance and creates every ConfigEntry that Update
 * and SettingChanged read. Update works only in game: it returns early when there is no main
 * player, when the game condition is not IN_GAME, or, after the hotkey toggles, when there is no
 * current CameraFunction. When CameraFunction._current._unlockedCamera is true, input changes this
 * class's own overridePositionAdjust, rotationAdjust and zoomLockedValue. Otherwise it writes
 * CameraFunction._current.positionAdjust directly, and height matching then recomputes the y
 * offset after input.
 */
using System;
using System.Collections;
using HarmonyLib;
using BepInEx;
using BepInEx.Logging;
using BepInEx.Configuration;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

using Atlyss.CameraFreedom.SoftDependencies;
using Nessie.ATLYSS.EasySettings;

namespace Atlyss.CameraFreedom;

/// <summary>
/// As a soft dependency, EasySettings does not have to be installed for the plugin to load;
/// EasySettingsCompatibility.enabled decides in Awake whether the settings UI is built.
/// </summary>
[BepInDependency("EasySettings", BepInDependency.DependencyFlags.SoftDependency)]
[BepInPlugin(modGUID, modName, modVersion)]
public sealed class Mod : BaseUnityPlugin
{
	/// <summary>
	/// Serves as the plugin GUID, the Harmony instance ID and the name of the log source created in
	/// Awake.
	/// </summary>
	private const string modGUID = "ATLYSS.CameraFreedom";

	private const string modName = "Camera Freedom";

	private const string modVersion = "3.2.3";

	private static readonly Harmony harmony = new Harmony(modGUID);

	/// <summary>
	/// Each key string is both the config entry name bound in Awake and the label shown in the
	/// EasySettings tab, so renaming one also renames the config key, and a value saved under the
	/// old key is no longer read.
	/// </summary>
	public static string HeightScrollKey = "Height Modifier";

	public static string HorizKey = "Horizontal Modifier";

	public static string IncreaseModifierKey = "Increase Adjustment Sensitivity";

	public static string DecreaseModifierKey = "Decrease Adjustment Sensitivity";

	public static string RotationKey = "Rotation Mode";

	public static string ShowPlayerKey = "Show Player";

    public static string MatchHeightKey = "Match Player Height";

    public static string MatchNPCKey = "Match NPC Height";

    public static string AllowNegativeKey = "Allows Negative Zoom Value";

    public static string IgnoreCollisionKey = "Camera Ignores Collision";

    public static string StiffKey = "Stiff Camera";

    public static string ShowHeadKey = "Show Head";

    // Free Camera keys and variables
    public static string EnableFreeCamKey = "Enable Free Camera";

    public static string UpFreeCamKey = "Up Free Camera Input";

    public static string DownFreeCamKey = "Down Free Camera Input";

    public static string RightFreeCamKey = "Right Free Camera Input";

    public static string LeftFreeCamKey = "Left Free Camera Input";

    public static string DisablePlayerControlKey = "Disable Player in Free Cam";

    public static string UsePlayerInputKey = "Use Player Input for Free Cam";

    public static string RenderDistanceKey = "Render Distance";
	
	/// <summary>
	/// Awake replaces this with a source created through BepInEx's Logger.
	/// </summary>
	public static ManualLogSource Log = new ManualLogSource("Camera Freedom");

	public Vector2 eulerFreeCam = Vector2.zero;

	public static BepInEx.Configuration.ConfigEntry<KeyCode> HeightScrollModifier { get; set; }

	public static BepInEx.Configuration.ConfigEntry<KeyCode> HorizontalModifier { get; set; }

	public static BepInEx.Configuration.ConfigEntry<KeyCode> IncreaseModifier { get; set; }

	public static BepInEx.Configuration.ConfigEntry<KeyCode> DecreaseModifier { get; set; }
	
	public static BepInEx.Configuration.ConfigEntry<KeyCode> RotationHotkey { get; set; }

	public static BepInEx.Configuration.ConfigEntry<KeyCode> ShowPlayerHotkey { get; set; }

	public static BepInEx.Configuration.ConfigEntry<bool> MatchPlayerHeight { get; set; }

    public static BepInEx.Configuration.ConfigEntry<bool> MatchNPCHeight { get; set; }

    public static BepInEx.Configuration.ConfigEntry<bool> AllowNegativeZoom { get; set; }

    public static BepInEx.Configuration.ConfigEntry<bool> StiffCamera { get; set; }

    public static BepInEx.Configuration.ConfigEntry<KeyCode> ShowHeadHotkey { get; set; }

    public static BepInEx.Configuration.ConfigEntry<bool> IgnoreCollision { get; set; }

	public static BepInEx.Configuration.ConfigEntry<KeyCode> EnableFreeCamHotkey { get; set; }

	public static BepInEx.Configuration.ConfigEntry<KeyCode> UpFreeCamHotkey { get; set; }

	public static BepInEx.Configuration.ConfigEntry<KeyCode> DownFreeCamHotkey { get; set; }

	public static BepInEx.Configuration.ConfigEntry<KeyCode> RightFreeCamHotkey { get; set; }

	public static BepInEx.Configuration.ConfigEntry<KeyCode> LeftFreeCamHotkey { get; set; }

	public static BepInEx.Configuration.ConfigEntry<bool> DisablePlayerControl { get; set; }

	public static BepInEx.Configuration.ConfigEntry<bool> UsePlayerInput { get; set; }
	
	public static BepInEx.Configuration.ConfigEntry<float> RenderDistance { get; set; }

	/// <summary>
	/// Holds the first Mod whose Awake runs; any later instance leaves it unchanged.
	/// </summary>
	public static Mod Instance;

	public Vector3 prevPositionAdjust { get; set; }

	/// <summary>
	/// Position offset changed by scrolling while _unlockedCamera is true: x with the horizontal
	/// modifier and y with the height modifier, one changeValue per frame in which the wheel moves.
	/// </summary>
	public Vector3 overridePositionAdjust = Vector3.zero;

	public Quaternion prevRotation { get; set; }

	/// <summary>
	/// Changed instead of overridePositionAdjust while rotation mode is on: x and y through the
	/// modifiers, z through the plain wheel and the D-pad.
	/// </summary>
	public Vector3 rotationAdjust = Vector3.zero;

	/// <summary>
	/// When set and a dialog is open with NPC matching on, this transform's y scale drives the zoom
	/// and override-height adjustment in Update.
	/// </summary>
	public Transform dialogNPCTransform { get; set; }

	/// <summary>
	/// Base y for the dialog camera override; Update adds (NPC scale y - 1) * 2 to it.
	/// </summary>
	public Vector3 dialogOverridePosition { get; set; } = Vector3.one;

	/// <summary>
	/// Player height weight from the previous frame, used only to detect a change that moves
	/// scaleAdjustMultiplier.
	/// </summary>
	private float prevHeightScale;

	public float cachedDistance { get; set; }

	public float cachedDialogueDistance { get; set; }

	/// <summary>
	/// Copy of positionAdjust.y taken after the height modifier is used while the camera is not
	/// unlocked.
	/// </summary>
	public float currentHeight { get; set; }

	public float currentHoriz { get; set; }

	/// <summary>
	/// Set to 1 in Awake and then refreshed on each in-game frame from the player's appearance
	/// height weight.
	/// </summary>
	public float heightScale { get; set; }

	public float prevNPCHeightScale { get; set; }

	/// <summary>
	/// Step for offsets and rotation per wheel movement; the sensitivity keys double or halve it
	/// with no bound, e.g. 3.2 -&gt; 6.4 -&gt; 12.8.
	/// </summary>
	public float changeValue = 3.2f;

	/// <summary>
	/// Manual height offset kept while Match Player Height is on, so it survives the recomputation
	/// of positionAdjust.y on every frame.
	/// </summary>
	public float matchHeightAdjust = 0f;

	public float npcHeightAdjust = 0f;

	public float prevDistanceHeightScale = 1f;

	/// <summary>
	/// Scales the scroll wheel axis value: an axis reading of 0.1 times 35.5 adds 3.55 to
	/// zoomLockedValue.
	/// </summary>
	public float zoomChangeValue = 35.5f;

	/// <summary>
	/// Zoom rate per second while a D-pad direction is held; it is multiplied by Time.deltaTime, so
	/// at 60 frames a second each frame moves about 1.09.
	/// </summary>
	public float zoomChangeValueDPad = 65.5f;

	/// <summary>
	/// Zoom changed by the plain wheel and the D-pad while _unlockedCamera is true, and by NPC
	/// scale changes during dialog; nothing here clamps it.
	/// </summary>
	public float zoomLockedValue { get; set; } = 30f;
	
	public bool displayHead = true;
	
	/// <summary>
	/// Reset to false on each frame and set true while a height or horizontal modifier is held,
	/// which keeps that frame's scroll from also zooming.
	/// </summary>
	public bool ControllingCamera { get; set; }

	public bool AlwaysShowPlayer { get; set; } = false;

    public bool FreeCamera { get; set; } = false;

    public bool LockCamera { get; set; } = false;

	private bool AdjustingRotation = false;

	/// <summary>
	/// Moves by 0.0005 on each frame in which the height weight changed by more than 0.001; Update
	/// limits its effect on scaleDiff rather than the value itself.
	/// </summary>
	private float scaleAdjustMultiplier = 0f;
	
	/// <summary>
	/// Runs once at plugin load: it binds every config entry and registers the UI listeners before
	/// harmony.PatchAll, so the entries already exist once the patches are applied.
	/// </summary>
	public void Awake()
	{
		if (Instance == null) {
			Instance = this;
		}

		// Replaces the static placeholder with a log source created through BepInEx's Logger under
		// the plugin GUID.
		Log = BepInEx.Logging.Logger.CreateLogSource(modGUID);

		Log.LogInfo($"Starting {modName}");

		MatchPlayerHeight = base.Config.Bind("General", MatchHeightKey, false, new ConfigDescription("Whether or not the camera tries to match the height of the player."));
		MatchNPCHeight = base.Config.Bind("General", MatchNPCKey, false, new ConfigDescription("Whether or not the camera tries to match the height of an NPC you're having dialog with"));
		AllowNegativeZoom = base.Config.Bind("General", AllowNegativeKey, false, new ConfigDescription("Allows the camera to have negative zoom values. This lets you scroll past the \"First Person\" view"));
		StiffCamera = base.Config.Bind("General", StiffKey, false, new ConfigDescription("Toggles Stiff Camera Mode. The stiff camera follows the player without smooth movement"));
		IgnoreCollision = base.Config.Bind("General", IgnoreCollisionKey, false, new ConfigDescription("Toggles whether the camera collides with the environment"));
		// The acceptable range keeps the value between 0 and 8000; the handler added next pushes
		// each change to the cameras while the game runs.
		RenderDistance = base.Config.Bind("General", RenderDistanceKey, 1000f, new ConfigDescription("Directly control the render distance", new BepInEx.Configuration.AcceptableValueRange<float>(0f, 8000f)));
		// Only RenderDistance gets a change handler; the other entries used in Update are read on
		// every frame instead.
		RenderDistance.SettingChanged += SettingChanged;
		HeightScrollModifier = base.Config.Bind("General", HeightScrollKey, KeyCode.LeftShift, new ConfigDescription("The key to hold in order to change height while scrolling"));
		HorizontalModifier = base.Config.Bind("General", HorizKey, KeyCode.LeftControl, new ConfigDescription("The key to hold in order to change horizontal offset while scrolling"));
		IncreaseModifier = base.Config.Bind("General", IncreaseModifierKey, KeyCode.RightBracket, new ConfigDescription("The key to increase strength of sensitivity"));
		DecreaseModifier = base.Config.Bind("General", DecreaseModifierKey, KeyCode.LeftBracket, new ConfigDescription("The key to decrease strength of sensitivity"));
		RotationHotkey = base.Config.Bind("General", RotationKey, KeyCode.N, new ConfigDescription("Press this key to switch position adjust into rotation adjust"));
		ShowPlayerHotkey = base.Config.Bind("General", ShowPlayerKey, KeyCode.Comma, new ConfigDescription("This key toggles whether the player model is always visible or not"));
		ShowHeadHotkey = base.Config.Bind("General", ShowHeadKey, KeyCode.Period, new ConfigDescription("This key toggles whether the player's head is visible."));
		EnableFreeCamHotkey = base.Config.Bind("Free Camera", EnableFreeCamKey, KeyCode.C, new ConfigDescription("Press this key to toggle free camera"));
		UpFreeCamHotkey = base.Config.Bind("Free Camera", UpFreeCamKey, KeyCode.UpArrow, new ConfigDescription("This key will move the free camera up"));
		DownFreeCamHotkey = base.Config.Bind("Free Camera", DownFreeCamKey, KeyCode.DownArrow, new ConfigDescription("This key will move the free camera down"));
		RightFreeCamHotkey = base.Config.Bind("Free Camera", RightFreeCamKey, KeyCode.RightArrow, new ConfigDescription("This key will move the free camera right"));
		LeftFreeCamHotkey = base.Config.Bind("Free Camera", LeftFreeCamKey, KeyCode.LeftArrow, new ConfigDescription("This key will move the free camera left"));
		DisablePlayerControl = base.Config.Bind("Free Camera", DisablePlayerControlKey, true, new ConfigDescription("Toggle whether you can control the player while the free camera is active"));
		UsePlayerInput = base.Config.Bind("Free Camera", UsePlayerInputKey, false, new ConfigDescription("If enabled, the free camera will use your player's vanilla movement inputs instead of the inputs set by CameraFreedom"));

		// The listeners are added only when EasySettings was found; otherwise no settings UI is
		// built here.
		if (EasySettingsCompatibility.enabled)
		{
			// The UI is built when EasySettings signals initialization, not during Awake.
			EasySettingsCompatibility.OnInitialized.AddListener(() => {

				SettingsTab settingsTab = EasySettingsCompatibility.GetOrAddCustomTab(modName);

				// When no custom tab is returned, the same entries in the same order go through
				// the general helpers instead, so a new setting has to be added to both lists.
				if (settingsTab != null)
				{
					settingsTab.AddHeader(modName);
					settingsTab.AddToggle(MatchHeightKey, MatchPlayerHeight);
					settingsTab.AddToggle(MatchNPCKey, MatchNPCHeight);
					settingsTab.AddToggle(AllowNegativeKey, AllowNegativeZoom);
					settingsTab.AddToggle(IgnoreCollisionKey, IgnoreCollision);
					settingsTab.AddToggle(StiffKey, StiffCamera);
					settingsTab.AddAdvancedSlider(RenderDistanceKey, RenderDistance, false);
					settingsTab.AddSpace();
					settingsTab.AddKeyButton(IncreaseModifierKey, IncreaseModifier);
					settingsTab.AddKeyButton(DecreaseModifierKey, DecreaseModifier);
					settingsTab.AddKeyButton(HeightScrollKey, HeightScrollModifier);
					settingsTab.AddKeyButton(HorizKey, HorizontalModifier);
					settingsTab.AddKeyButton(RotationKey, RotationHotkey);
					settingsTab.AddKeyButton(ShowPlayerKey, ShowPlayerHotkey);
					settingsTab.AddKeyButton(ShowHeadKey, ShowHeadHotkey);
					settingsTab.AddHeader("Camera Freedom (Free Camera)");
					settingsTab.AddToggle(DisablePlayerControlKey, DisablePlayerControl);
					settingsTab.AddToggle(UsePlayerInputKey, UsePlayerInput);
					settingsTab.AddSpace();
					settingsTab.AddKeyButton(EnableFreeCamKey, EnableFreeCamHotkey);
					settingsTab.AddKeyButton(UpFreeCamKey, UpFreeCamHotkey);
					settingsTab.AddKeyButton(DownFreeCamKey, DownFreeCamHotkey);
					settingsTab.AddKeyButton(RightFreeCamKey, RightFreeCamHotkey);
					settingsTab.AddKeyButton(LeftFreeCamKey, LeftFreeCamHotkey);
				}
				else
				{
					EasySettingsCompatibility.AddHeader(modName);
					EasySettingsCompatibility.AddToggle(MatchHeightKey, MatchPlayerHeight);
					EasySettingsCompatibility.AddToggle(MatchNPCKey, MatchNPCHeight);
					EasySettingsCompatibility.AddToggle(AllowNegativeKey, AllowNegativeZoom);
					EasySettingsCompatibility.AddToggle(IgnoreCollisionKey, IgnoreCollision);
					EasySettingsCompatibility.AddToggle(StiffKey, StiffCamera);
					EasySettingsCompatibility.AddAdvancedSlider(RenderDistanceKey, RenderDistance, false);
					EasySettingsCompatibility.AddSpace();
					EasySettingsCompatibility.AddKeyButton(IncreaseModifierKey, IncreaseModifier);
					EasySettingsCompatibility.AddKeyButton(DecreaseModifierKey, DecreaseModifier);
					EasySettingsCompatibility.AddKeyButton(HeightScrollKey, HeightScrollModifier);
					EasySettingsCompatibility.AddKeyButton(HorizKey, HorizontalModifier);
					EasySettingsCompatibility.AddKeyButton(RotationKey, RotationHotkey);
					EasySettingsCompatibility.AddKeyButton(ShowPlayerKey, ShowPlayerHotkey);
					EasySettingsCompatibility.AddKeyButton(ShowHeadKey, ShowHeadHotkey);
					EasySettingsCompatibility.AddHeader("Camera Freedom (Free Camera)");
					EasySettingsCompatibility.AddToggle(DisablePlayerControlKey, DisablePlayerControl);
					EasySettingsCompatibility.AddToggle(UsePlayerInputKey, UsePlayerInput);
					EasySettingsCompatibility.AddSpace();
					EasySettingsCompatibility.AddKeyButton(EnableFreeCamKey, EnableFreeCamHotkey);
					EasySettingsCompatibility.AddKeyButton(UpFreeCamKey, UpFreeCamHotkey);
					EasySettingsCompatibility.AddKeyButton(DownFreeCamKey, DownFreeCamHotkey);
					EasySettingsCompatibility.AddKeyButton(RightFreeCamKey, RightFreeCamHotkey);
					EasySettingsCompatibility.AddKeyButton(LeftFreeCamKey, LeftFreeCamHotkey);
				}
			});

			// Saves the config file when settings are applied in the menu, so the choices persist.
			EasySettingsCompatibility.OnApplySettings.AddListener(() => {
				Config.Save();
			});
		}

		// Starts at 1 so height matching has a neutral scale before the first in-game frame reads
		// the player's height weight.
		heightScale = 1f;
		Log.LogInfo("Camera Freedom: Patching...");
		harmony.PatchAll();
		Log.LogInfo("Camera Freedom: Active!");
	}

    /// <summary>
    /// Ignores events without SettingChangedEventArgs and every sender except RenderDistance. Both
    /// the main and UI cameras get the new far clip plane; with no current CameraFunction the
    /// change is not applied at that moment.
    /// </summary>
    private void SettingChanged(object sender, System.EventArgs e)
    {
	    if (e is not SettingChangedEventArgs)
		    return;

	    if (sender == RenderDistance)
	    {
		    if (CameraFunction._current == null) return;
			    
		    CameraFunction._current._mainCamera.farClipPlane = RenderDistance.Value;
		    CameraFunction._current._UICamera.farClipPlane = RenderDistance.Value;
	    }
    }

    /// <summary>
    /// Per-frame handling in a fixed order: sensitivity, visibility and free-camera toggles, then
    /// the camera check, rotation mode, scroll and D-pad input, and finally height matching.
    /// </summary>
    public void Update()
	{
		if (Player._mainPlayer == null) return; // Early return if the player is null, indicating that we are likely not in game
		if (Player._mainPlayer._currentGameCondition != GameCondition.IN_GAME) return; // Early return if we are not in the correct game condition. We don't want to run these Update functions if we're in character creation, a menu, etc.

		// Each hotkey is ignored while chat is open, so typing does not trigger it.
		if (Input.GetKeyDown(IncreaseModifier.Value) && !Player._mainPlayer._inChat)
		{
			// All three sensitivities scale together; pressing decrease three times from 3.2 gives
			// 0.4.
			changeValue *= 2f;
			zoomChangeValue *= 2f;
			zoomChangeValueDPad *= 2f;
			ChatBehaviour._current.Init_GameLogicMessage("CF - Increased Camera Adjustment Sensitivity...");
		}

		if (Input.GetKeyDown(DecreaseModifier.Value) && !Player._mainPlayer._inChat)
		{
			changeValue /= 2f;
			zoomChangeValue /= 2f;
			zoomChangeValueDPad /= 2f;
			ChatBehaviour._current.Init_GameLogicMessage("CF - Decreased Camera Adjustment Sensitivity...");
		}
		
		if (Input.GetKeyDown(ShowPlayerHotkey.Value) && !Player._mainPlayer._inChat)
		{
			AlwaysShowPlayer = !AlwaysShowPlayer;

			if (AlwaysShowPlayer) ChatBehaviour._current.Init_GameLogicMessage("CF - Always Show Player Enabled...");
			else ChatBehaviour._current.Init_GameLogicMessage("CF - Always Show Player Disabled...");
		}

		if (Input.GetKeyDown(ShowHeadHotkey.Value) && !Player._mainPlayer._inChat)
		{
			displayHead = !displayHead;

			if (displayHead) ChatBehaviour._current.Init_GameLogicMessage("CF - Displaying Player's Head...");
			else ChatBehaviour._current.Init_GameLogicMessage("CF - No Longer Displaying Player's Head...");
		}
		
		if (Input.GetKeyDown(EnableFreeCamHotkey.Value) && !Player._mainPlayer._inChat)
		{
			FreeCamera = !FreeCamera;
			
			// Movement is locked only on entering free camera with the option on; leaving free
			// camera always sets movement to FREE and lerps the camera back.
			if (FreeCamera && DisablePlayerControl.Value)
			{
				Player._mainPlayer._pMove._movementLockType = MovementLockType.LOCK_ALL;
			}
			if (!FreeCamera)
			{
				Player._mainPlayer._pMove._movementLockType = MovementLockType.FREE;
				CameraFunction._current.CameraReset_Lerp();
			}
			
			if (FreeCamera) ChatBehaviour._current.Init_GameLogicMessage("CF - Enabling Free Camera Mode...");
			else ChatBehaviour._current.Init_GameLogicMessage("CF - Disabling Free Camera Mode...");
		}

		if (CameraFunction._current == null) return; // Early return if camera function is null. We're likely just not in-game!

		if (Input.GetKeyDown(RotationHotkey.Value) && !Player._mainPlayer._inChat)
		{
			// The mode toggles only while _unlockedCamera is true; otherwise AdjustingRotation
			// keeps its value and a message is shown.
			if (CameraFunction._current._unlockedCamera) {
				AdjustingRotation = !AdjustingRotation;

				if (AdjustingRotation) ChatBehaviour._current.Init_GameLogicMessage("CF - Rotation Mode Enabled...");
				else ChatBehaviour._current.Init_GameLogicMessage("CF - Rotation Mode Disable...");
			} else {
				ChatBehaviour._current.Init_GameLogicMessage("CF - Camera must be in a locked state to turn on Rotation Mode");
			}
		}

		// Read on every frame so height matching follows appearance changes.
		heightScale = Player._mainPlayer._pVisual._playerAppearanceStruct._heightWeight;
		ControllingCamera = false;
		if (CameraFunction._current._unlockedCamera)
		{
			// Both modifiers can be held at once, and then one wheel movement changes both axes;
			// only the sign of mouseScrollDelta is used, so each step is exactly changeValue.
			if (Input.GetKey(HeightScrollModifier.Value))
			{
				ControllingCamera = true;
				if (Input.mouseScrollDelta.y > 0f)
				{
					if (AdjustingRotation) rotationAdjust.y += changeValue;
					else overridePositionAdjust.y += changeValue;
				}
				else if (Input.mouseScrollDelta.y < 0f)
				{
					if (AdjustingRotation) rotationAdjust.y -= changeValue;
					else overridePositionAdjust.y -= changeValue;
				}
			}
			if (Input.GetKey(HorizontalModifier.Value))
			{
				ControllingCamera = true;
				if (Input.mouseScrollDelta.y > 0f)
				{
					if (AdjustingRotation) rotationAdjust.x += changeValue;
					else overridePositionAdjust.x += changeValue;
				}
				else if (Input.mouseScrollDelta.y < 0f)
				{
					if (AdjustingRotation) rotationAdjust.x -= changeValue;
					else overridePositionAdjust.x -= changeValue;
				}
			}

			// Plain zoom applies only when no modifier is held. The wheel adds its axis value
			// times the step, while the D-pad uses a rate per second: holding D-pad up for one
			// second at changeValue 3.2 lowers rotationAdjust.z by 3.2.
			if (!ControllingCamera)
			    {
				float zoomAdjust = Input.GetAxis("Mouse ScrollWheel");
				if (AdjustingRotation)
				{
					if(zoomAdjust != 0) rotationAdjust.z += zoomAdjust * changeValue;

					if (InputControlManager.current.DpadUp()) {
						rotationAdjust.z -= changeValue * Time.deltaTime;
					}

					if (InputControlManager.current.DpadDown()) {
						rotationAdjust.z += changeValue * Time.deltaTime;
					}
				}
				else
				{
					// D-pad up lowers zoomLockedValue and D-pad down raises it, while a positive
					// wheel axis raises it.
					if(zoomAdjust != 0) {
						zoomLockedValue += zoomAdjust * zoomChangeValue;
					}

					if (InputControlManager.current.DpadUp()) {
						zoomLockedValue -= zoomChangeValueDPad * Time.deltaTime;
					}

					if (InputControlManager.current.DpadDown()) {
						zoomLockedValue += zoomChangeValueDPad * Time.deltaTime;
					}
				}
			}
		}
		else
		{
			// In this branch the offsets go straight into CameraFunction._current.positionAdjust;
			// matchHeightAdjust records the same y step so the height matching below keeps it.
			if (Input.GetKey(HeightScrollModifier.Value))
			{
				ControllingCamera = true;
				if (Input.mouseScrollDelta.y > 0f) {
					CameraFunction._current.positionAdjust.y += changeValue;
					if (MatchPlayerHeight.Value) matchHeightAdjust += changeValue;
				} else if (Input.mouseScrollDelta.y < 0f) {
					CameraFunction._current.positionAdjust.y -= changeValue;
					if (MatchPlayerHeight.Value) matchHeightAdjust -= changeValue;
				}
				currentHeight = CameraFunction._current.positionAdjust.y;
			}
			if (Input.GetKey(HorizontalModifier.Value))
			{
				ControllingCamera = true;
				if (Input.mouseScrollDelta.y > 0f) {
					CameraFunction._current.positionAdjust.x += changeValue;
				} else if (Input.mouseScrollDelta.y < 0f) {
					CameraFunction._current.positionAdjust.x -= changeValue;
				}
				currentHoriz = CameraFunction._current.positionAdjust.x;
			}
		}

		// Runs after input on every frame and overwrites positionAdjust.y, so a manual height
		// change survives only through matchHeightAdjust.
		if (MatchPlayerHeight.Value) {
			// Compares this frame's height weight with the previous one; a weight moving from 1.0
			// to 1.01 raises scaleAdjustMultiplier by 0.0005, and a steady weight leaves it alone.
			float scaleDist = heightScale - prevHeightScale;

			if (Mathf.Abs(scaleDist) > 0.001f) {
				if (scaleDist > 0) {
					scaleAdjustMultiplier += 0.0005f;
				} else if (scaleDist < 0) {
					scaleAdjustMultiplier -= 0.0005f;
				}
			}
			prevHeightScale = heightScale;

			// The weight times the multiplier, forced to 0 for a negative multiplier and to the
			// full weight above 1; a weight below 1 overrides both, e.g. 0.8 gives -0.2.
			float scaleDiff = (heightScale * scaleAdjustMultiplier);
			if (scaleAdjustMultiplier < 0) scaleDiff = 0f;
			if (scaleAdjustMultiplier > 1) scaleDiff = heightScale;
			if (heightScale < 1) scaleDiff = -(1 - heightScale);

			// During dialog with NPC matching on, this replaces player height matching for the
			// frame. A change of NPC y scale from 1.0 to 1.2 adds 0.4 to zoomLockedValue once, and
			// the override y becomes dialogOverridePosition.y + 0.4.
			if (dialogNPCTransform != null && DialogManager._current._isDialogEnabled && MatchNPCHeight.Value) {

				float dist = dialogNPCTransform.localScale.y - prevNPCHeightScale;

				if (Mathf.Abs(dist) > 0.0001f) {
					zoomLockedValue += dist * 2;
				}

				CameraFunction._current._overridePosition.y = dialogOverridePosition.y + (dialogNPCTransform.localScale.y - 1) * 2;
				prevNPCHeightScale = dialogNPCTransform.localScale.y;
			} else {
				// Head y times weight plus scaleDiff plus the manual offset: head y 1.5, weight
				// 1.2 and multiplier 0.5 give 1.8 + 0.6 = 2.4 before matchHeightAdjust.
				CameraFunction._current.positionAdjust.y = Player._mainPlayer._pVisual._headPos.y * heightScale + scaleDiff + matchHeightAdjust;
			}
		} else {
			// Without player matching, only the NPC adjustment runs, and positionAdjust.y keeps
			// whatever the user scrolled.
			if (dialogNPCTransform != null && DialogManager._current._isDialogEnabled && MatchNPCHeight.Value) {

				float dist = dialogNPCTransform.localScale.y - prevNPCHeightScale;

				if (Mathf.Abs(dist) > 0.0001f) {
					zoomLockedValue += dist * 2;
				}

				CameraFunction._current._overridePosition.y = dialogOverridePosition.y + (dialogNPCTransform.localScale.y - 1) * 2;
				prevNPCHeightScale = dialogNPCTransform.localScale.y;
			}
		}
	}

	/// <summary>
	/// A coroutine, so it only takes effect when started through StartCoroutine; it raises
	/// _isLerpingReset for 0.45 seconds and then clears it, and CameraFunction._current must exist
	/// both before and after the wait.
	/// </summary>
	public static IEnumerator FreeCameraReset()
	{
		CameraFunction._current._isLerpingReset = true;
		yield return new WaitForSeconds(0.45f);
		CameraFunction._current._isLerpingReset = false;
	}
}
