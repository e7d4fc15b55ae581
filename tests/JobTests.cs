/*
 * Runs one short test per job of the Camera Freedom mod, each driving the example host with text
 * commands and checking the game objects, mod fields, console output or config file it leaves
 * behind. A static constructor loads the mod once into a fresh working directory, capturing its
 * load output. Every test then goes through Run, which captures only that call's console lines.
 * State carries over between tests, so most tests begin with "lock" and end by setting back what
 * they changed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Atlyss.CameraFreedom.Example;
using HarmonyLib;
using Nessie.ATLYSS.EasySettings;
using UnityEngine;
using Xunit;

namespace Atlyss.CameraFreedom.Tests;

// One short test a job of JOBS.md, through the mod as the example host loads and runs it.
// BepInEx loads a plug-in once, so the tests share one host and each sets the state it needs.
public class JobTests
{
	private const string ConfigPath = "BepInEx/config/ATLYSS.CameraFreedom.cfg";

	private static readonly Host host;

	private static readonly string loadOutput;

	static JobTests()
	{
		// The plug-in base builds its config path relative to the working directory, so a fresh
		// temporary directory keeps every run's config file separate.
		Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
		Directory.CreateDirectory("BepInEx/config");
		// Seeding one value before the host loads lets the load test check that values already in
		// the file are read back rather than overwritten by defaults.
		File.WriteAllText(ConfigPath, "[General]\nMatch NPC Height = true\n");
		StringWriter output = new();
		// Console output is redirected before the host is built so the plug-in's start-up lines
		// land in loadOutput.
		Console.SetOut(output);
		host = new Host(true);
		loadOutput = output.ToString();
	}

	private static Mod Mod => host.Mod;

	private static CameraFunction Function => CameraFunction._current;

	private static Transform CameraTransform => Function._mainCamera.transform;

	private static Vector3 Look => CameraTransform.rotation * Vector3.forward;

	private static Transform PlayerTransform => Player._mainPlayer.transform;

	/// <summary>
	/// Swaps in a new writer on each call, so the returned text holds only what these lines
	/// printed. Console.SetOut is process-wide, so this relies on the tests not running in
	/// parallel.
	/// </summary>
	private static string Run(params string[] lines)
	{
		StringWriter output = new();
		Console.SetOut(output);
		foreach (string line in lines) host.Run(line);
		return output.ToString();
	}

	/// <summary>
	/// Compares vectors within 0.01 in length, allowing for float error in rotations and per-frame
	/// movement.
	/// </summary>
	private static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.01f, $"expected {expected}, got {actual}");

	[Fact]
	public void Load_BindsAndSavesConfig_ReadsBackFileValues_AppliesPatches()
	{
		Assert.Contains("Starting Camera Freedom", loadOutput);
		Assert.Contains("Camera Freedom: Patching...", loadOutput);
		Assert.Contains("Camera Freedom: Active!", loadOutput);
		Assert.True(Mod.MatchNPCHeight.Value);
		Assert.Contains("Left Free Camera Input = LeftArrow", File.ReadAllText(ConfigPath));
		Assert.Equal(10, Harmony.GetAllPatchedMethods().Count());
	}

	[Fact]
	public void SettingsTab_HoldsAwakesElementsInOrder_ApplySavesChanges()
	{
		SettingsTab tab = Host.Tab;
		Assert.Equal(24, tab.Elements.Count);
		Assert.Equal(("Header", "Camera Freedom"), (tab.Elements[0].Kind, tab.Elements[0].Label));
		Assert.Equal(("Slider", "Render Distance"), (tab.Elements[6].Kind, tab.Elements[6].Label));
		Assert.Equal(("KeyButton", "Left Free Camera Input"), (tab.Elements[23].Kind, tab.Elements[23].Label));
		Assert.Empty(Settings.ModTab.Elements);

		// Setting an entry alone does not yet change the file; only "apply" writes it, which the
		// next two asserts show. The last line sets the entry back.
		Run("set Disable Player in Free Cam = false");
		Assert.Contains("Disable Player in Free Cam = True", File.ReadAllText(ConfigPath));
		Run("apply");
		Assert.Contains("Disable Player in Free Cam = False", File.ReadAllText(ConfigPath));
		Run("set Disable Player in Free Cam = true", "apply");
	}

	[Fact]
	public void WithoutEasySettings_LoadsAndRunsWithNoTab()
	{
		// A second process runs the example assembly with --no-easysettings. The shared host
		// already loaded with the settings tab, and a plug-in loads only once. Its own working
		// directory keeps its config away from ConfigPath.
		ProcessStartInfo start = new("dotnet", $"\"{typeof(Host).Assembly.Location}\" --no-easysettings")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			WorkingDirectory = Directory.CreateTempSubdirectory().FullName,
		};
		using Process example = Process.Start(start);
		// Closing standard input ends the command stream, so the child process can exit and
		// ReadToEnd returns.
		example.StandardInput.Write("tab\npress RightBracket\n");
		example.StandardInput.Close();
		string output = example.StandardOutput.ReadToEnd();
		example.WaitForExit();

		Assert.Contains("Camera Freedom: Active!", output);
		Assert.Contains("(no Camera Freedom tab)", output);
		Assert.Contains("CF - Increased Camera Adjustment Sensitivity...", output);
	}

	[Fact]
	public void SensitivityKeys_DoubleAndHalveSteps_NotWhileTyping()
	{
		float step = Mod.changeValue, zoomStep = Mod.zoomChangeValue;
		Assert.Contains("CF - Increased Camera Adjustment Sensitivity...", Run("press RightBracket"));
		Assert.Equal(step * 2f, Mod.changeValue);
		Assert.Equal(zoomStep * 2f, Mod.zoomChangeValue);

		// While chat is on, the bracket key gives no "CF -" message and does not change the step.
		Assert.DoesNotContain("CF -", Run("chat on press LeftBracket", "chat off"));
		Assert.Contains("CF - Decreased Camera Adjustment Sensitivity...", Run("press LeftBracket"));
		Assert.Equal(step, Mod.changeValue);
	}

	[Fact]
	public void ShowPlayerKey_KeepsModelShownUpClose()
	{
		// The expected values read each scroll unit as a tenth of the wheel axis. Scroll 20 drives
		// maxDistance down to its minimum of 1, below the 1.5 at which the game hides the model.
		Run("lock", "scroll 20");
		Assert.True(Player._mainPlayer._pVisual._modelHidden);
		Assert.Contains("CF - Always Show Player Enabled...", Run("press Comma"));
		Assert.False(Player._mainPlayer._pVisual._modelHidden);
		Assert.Contains("CF - Always Show Player Disabled...", Run("press Comma"));
		Assert.True(Player._mainPlayer._pVisual._modelHidden);
		Run("scroll -5");
	}

	[Fact]
	public void ShowHeadKey_CullsHeadOnEquipDisplay_ShownFullHelmKeepsGamesDisplay()
	{
		PlayerRaceModel model = Player._mainPlayer.GetComponentInParent<PlayerRaceModel>();
		// With no helm of either kind, the game's own rule would not cull the head. The cull and
		// hidden ears after "equip" therefore come from the head key.
		Assert.Contains("CF - No Longer Displaying Player's Head...", Run("helm none vanityhelm none press Period"));
		Run("equip");
		Assert.True(model._headCulled && model._hideEars);

		Assert.Contains("CF - Displaying Player's Head...", Run("press Period"));
		Run("vanityhelm full equip");
		// A shown full vanity helm still culls the head through the game's rule after the key is
		// turned back.
		Assert.True(model._headCulled);
		Run("vanityhelm none equip");
		Assert.False(model._headCulled || model._hideEars);
	}

	[Fact]
	public void FreeCamera_LeavesPlayer_MovesAndTurnsByInput_ThenReturnsBehindPlayer()
	{
		Run("lock");
		Assert.Contains("CF - Enabling Free Camera Mode...", Run("press C"));
		Assert.Equal(MovementLockType.LOCK_ALL, Player._mainPlayer._pMove._movementLockType);

		Vector3 player = PlayerTransform.position, camera = CameraTransform.position, look = Look;
		Run("hold UpArrow move 0 1");
		// Up arrow moves the camera along its look direction while the player stays put, even with
		// movement input given, since free camera locks the player.
		Near(camera + look * 0.5f, CameraTransform.position);
		Near(player, PlayerTransform.position);

		Run("mouse 90 0");
		Near(Quaternion.Euler(0f, 90f, 0f) * look, Look);

		camera = CameraTransform.position;
		// In player-input mode the held arrow key is not read: move 0 -1 sets the vertical input
		// to -1, so the camera backs away from where it looks.
		Run("set Use Player Input for Free Cam = true", "hold UpArrow", "move 0 -1");
		Near(camera - Look * 0.5f, CameraTransform.position);
		Run("set Use Player Input for Free Cam = false");

		Assert.Contains("CF - Disabling Free Camera Mode...", Run("press C"));
		Assert.Equal(MovementLockType.FREE, Player._mainPlayer._pMove._movementLockType);
		// After free camera ends, the player faces along the camera's yaw.
		Near(PlayerTransform.rotation * Vector3.forward, Quaternion.Euler(0f, Function._RotY, 0f) * Vector3.forward);
	}

	[Fact]
	public void RotationMode_TogglesOnlyInUnlockedView()
	{
		Assert.Contains("CF - Camera must be in a locked state to turn on Rotation Mode", Run("lock press N"));
		Assert.Contains("CF - Rotation Mode Enabled...", Run("unlock press N"));
		Assert.Contains("CF - Rotation Mode Disable...", Run("press N"));
		Run("lock");
	}

	[Fact]
	public void ModifierScroll_InNormalView_MovesPositionAdjust_NotZoom()
	{
		// Scroll -20 clamps maxDistance to 15; scroll 5 then takes 5 × 0.1 × 10 = 5 off, leaving
		// 10. The check below shows modifier scrolls leave it there.
		Run("lock", "scroll -20", "scroll 5");
		Vector3 adjust = Function.positionAdjust;
		Run("hold LeftShift scroll 1", "hold LeftControl scroll 1");
		// Shift moves the offset up by one step and Control moves it sideways by one step.
		Near(adjust + new Vector3(Mod.changeValue, Mod.changeValue, 0f), Function.positionAdjust);
		Assert.Equal(10f, CameraCollision._current.maxDistance);
	}

	[Fact]
	public void ModifierScroll_InUnlockedView_MovesCamera_OrTurnsItInRotationMode()
	{
		Run("unlock");
		Vector3 camera = CameraTransform.position;
		Run("hold LeftShift scroll 1");
		Near(camera + new Vector3(0f, Mod.changeValue, 0f), CameraTransform.position);

		Vector3 turn = Mod.rotationAdjust + new Vector3(Mod.changeValue, 0f, 0f);
		Run("press N", "hold LeftControl scroll 1");
		Near(turn, Mod.rotationAdjust);
		// The camera's final rotation is the game's rotation from _RotX and _RotY, turned further
		// by rotationAdjust as the postfix applies it.
		Near(Quaternion.Euler(Function._RotX, Function._RotY, 0f) * Quaternion.Euler(turn) * Vector3.forward, Look);
		Run("press N", "lock");
	}

	[Fact]
	public void UnlockedView_ScrollAndDpadSetFieldOfView_RotationModeRolls()
	{
		float zoom = Mod.zoomLockedValue;
		Run("unlock scroll -1", "dpad down");
		// Scroll -1 lowers the field of view by 0.1 × zoomChangeValue, and the d-pad raises it by
		// its step times one frame's deltaTime. The postfix then writes that value to the camera.
		Assert.Equal(zoom - 0.1f * Mod.zoomChangeValue + Mod.zoomChangeValueDPad * Time.deltaTime, Mod.zoomLockedValue, 3);
		Assert.Equal(Mod.zoomLockedValue, Function._mainCamera.fieldOfView);

		float roll = Mod.rotationAdjust.z;
		Run("press N", "scroll 1");
		Assert.Equal(roll + 0.1f * Mod.changeValue, Mod.rotationAdjust.z, 3);
		Run("press N", "lock");
		// Once locked again, the game's LateUpdate sets its fixed 60.
		Assert.Equal(60f, Function._mainCamera.fieldOfView);
	}

	[Fact]
	public void MatchPlayerHeight_FollowsHeadHeightAndWeight_PlusOwnAdjust()
	{
		Run("lock", "set Match Player Height = true", "height 1");
		Assert.Equal(1.6f, Function.positionAdjust.y, 2);
		Run("height 0.5");
		Assert.Equal(0.3f, Function.positionAdjust.y, 2);
		Run("hold LeftShift scroll 1");
		Assert.Equal(0.3f + Mod.changeValue, Function.positionAdjust.y, 2);
		Run("hold LeftShift scroll -1", "height 1", "set Match Player Height = false");
	}

	[Fact]
	public void MatchNpcHeight_FollowsVisualScale_WarnsWithoutVisual_ClearsWithoutNpc()
	{
		Run("talk npc");
		// The expected numbers are written from the NPC's scale, first 1.5 and then 2: scale × 2 +
		// 30 for the field of view, and 1.5 plus (scale − 1) × 2 for the focus height.
		Assert.Equal(1.5f * 2f + 30f, Mod.zoomLockedValue, 3);
		Assert.Equal(1.5f + 0.5f * 2f, Function._overridePosition.y, 3);
		Run("npcscale 2");
		Assert.Equal(1.5f + 1f * 2f, Function._overridePosition.y, 3);
		Assert.Equal(2f * 2f + 30f, Mod.zoomLockedValue, 3);

		Run("npcscale 1.5", "talk sign");
		Assert.Null(Mod.dialogNPCTransform);
		// Talking to an NPC without a "_visual" skeleton is expected to log the warning and an
		// exception line, both caught in this output.
		string output = Run("talk plain", "lock");
		Assert.Contains("NPC lacks a \"_visual\" skeleton. NPC height won't be matched", output);
		Assert.Contains("NullReferenceException", output);
	}

	[Fact]
	public void RenderDistance_ReachesBothCameras_OnCameraParametersAndOnChange()
	{
		Run("camparams");
		Assert.Equal(Mod.RenderDistance.Value, Function._mainCamera.farClipPlane);
		Run("set Render Distance = 2500");
		Assert.Equal(2500f, Function._mainCamera.farClipPlane);
		Assert.Equal(2500f, Function._UICamera.farClipPlane);
	}

	[Fact]
	public void FirstPerson_PlayerFacesCamera_FurtherOutTheGameTurns()
	{
		Run("lock", "mouse 30 0", "scroll 20", "move 1 0");
		// Pulled all the way in, a sideways move still leaves the player facing the camera's yaw.
		// After "height 0.5", or once zoomed back out, the game turns the player toward its
		// movement, which is camera-right.
		Near(Quaternion.Euler(0f, Function._RotY, 0f) * Vector3.forward, PlayerTransform.rotation * Vector3.forward);
		Run("height 0.5", "move 1 0");
		Near(Quaternion.Euler(0f, Function._RotY, 0f) * Vector3.right, PlayerTransform.rotation * Vector3.forward);
		Run("height 1", "scroll -5", "move 1 0");
		Near(Quaternion.Euler(0f, Function._RotY, 0f) * Vector3.right, PlayerTransform.rotation * Vector3.forward);
	}

	[Fact]
	public void TargetRelease_KeepsPositionAdjust()
	{
		// The game's Client_EndTarget zeroes positionAdjust; the test expects the scrolled offset
		// to survive the release.
		Run("lock", "hold LeftShift scroll 1", "target");
		Vector3 adjust = Function.positionAdjust;
		Run("release");
		Near(adjust, Function.positionAdjust);
		Assert.Null(Player._mainPlayer._pMove._pTargeting._targetedEntity);
	}

	[Fact]
	public void NegativeZoom_ScrollsPastFirstPerson_OffKeepsGamesBound()
	{
		Run("lock", "scroll 20");
		Assert.Equal(1f, CameraCollision._current.maxDistance);
		Run("set Allows Negative Zoom Value = true", "scroll 3");
		// Scroll 3 takes 3 × 0.1 × 10 = 3 off the minimum of 1, giving -2. Turning the option off
		// clamps back to the game's bound.
		Assert.Equal(-2f, CameraCollision._current.maxDistance);
		Run("set Allows Negative Zoom Value = false");
		Assert.Equal(1f, CameraCollision._current.maxDistance);
		Run("scroll -5");
	}

	[Fact]
	public void StiffCamera_FollowsPlayerWithoutSmoothing()
	{
		Run("lock", "set Stiff Camera = false", "move 0 1");
		// The game's Follow_Target only lerps toward the player, so after one move the pivot lags
		// behind.
		Assert.True((PlayerTransform.position - Function.transform.position).magnitude > 0.1f);
		Run("set Stiff Camera = true", "move 0 1");
		Near(PlayerTransform.position, Function.transform.position);
		Run("set Stiff Camera = false");
	}

	[Fact]
	public void IgnoreCollision_WallDoesNotPullCameraIn()
	{
		Run("lock", "scroll -20", "wall on");
		Assert.True(CameraCollision._current.distance < 3f);
		Run("set Camera Ignores Collision = true");
		// Ignoring the wall, distance equals maxDistance, which scroll -20 clamped to the game's
		// largest zoom of 15.
		Assert.Equal(15f, CameraCollision._current.distance);
		Run("set Camera Ignores Collision = false", "wall off");
	}
}
