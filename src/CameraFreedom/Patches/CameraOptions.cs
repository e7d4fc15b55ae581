/*
 * Harmony patches that change the game's camera and player visibility from Mod's config entries
 * and state. Zoom is blocked while the mod controls the camera and may go below zero. Collision
 * can be ignored, the pivot can sit on the player, and the player model can be kept visible.
 */
using HarmonyLib;

namespace Atlyss.CameraFreedom.Patches;

[HarmonyPatch(typeof(CameraCollision), nameof(CameraCollision.Handle_Zoom))]
internal static class CameraCollision__Handle_Zoom
{
	//No zoom while a modifier is held; negative zoom lowers the game's lower bound for this zoom.
	[HarmonyPrefix]
	internal static bool ZoomControl(CameraCollision __instance, out float __state)
	{
		// __state saves the game's lower bound, and the postfix puts it back; Harmony runs that
		// postfix even when this prefix skips the original. With _maxZoom 10, the bound is -10
		// only during this call.
		__state = __instance.minDistance;
		if (Mod.AllowNegativeZoom.Value) __instance.minDistance = -__instance._maxZoom;
		return !Mod.Instance.ControllingCamera;
	}

	[HarmonyPostfix]
	internal static void RestoreLowerBound(CameraCollision __instance, float __state)
	{
		__instance.minDistance = __state;
	}
}

[HarmonyPatch(typeof(CameraCollision), nameof(CameraCollision.Handle_Collision))]
internal static class CameraCollision__Handle_Collision
{
	[HarmonyPrefix]
	internal static bool IgnoreCollision(CameraCollision __instance)
	{
		if (!Mod.IgnoreCollision.Value) return true;

		// Skipping the collision check and setting distance to maxDistance keeps the camera at
		// full zoom through walls.
		__instance.distance = __instance.maxDistance;
		return false;
	}
}

[HarmonyPatch(typeof(CameraFunction), nameof(CameraFunction.Follow_Target))]
internal static class CameraFunction__Follow_Target
{
	//Stiff camera: the pivot sits on the player instead of following it smoothly.
	[HarmonyPostfix]
	internal static void StiffFollow(CameraFunction __instance)
	{
		if (Mod.StiffCamera.Value) __instance.transform.position = Player._mainPlayer.transform.position;
	}
}

[HarmonyPatch(typeof(PlayerVisual), nameof(PlayerVisual.Handle_ModelVisibility))]
internal static class PlayerVisual__Handle_ModelVisibility
{
	[HarmonyPostfix]
	internal static void AlwaysShowPlayer(PlayerVisual __instance)
	{
		// This runs after the game decides visibility, so it undoes any hiding.
		if (Mod.Instance.AlwaysShowPlayer) __instance._modelHidden = false;
	}
}
