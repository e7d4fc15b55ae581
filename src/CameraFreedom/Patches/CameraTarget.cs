/*
 * Keeps the camera's position adjustment unchanged when a target ends: the prefix saves it before
 * Client_EndTarget runs and the postfix writes it back afterward.
 */
using HarmonyLib;
using UnityEngine;

namespace Atlyss.CameraFreedom.Patches;

[HarmonyPatch(typeof(PlayerTargeting), nameof(PlayerTargeting.Client_EndTarget))]
internal static class PlayerTargeting__Client_EndTarget
{
	[HarmonyPrefix]
	internal static void SaveAdjustedPosition()
	{
		Mod.Instance.prevPositionAdjust = CameraFunction._current.positionAdjust;
	}

	[HarmonyPostfix]
	internal static void SetAdjustedPosition()
	{
		CameraFunction._current.positionAdjust = Mod.Instance.prevPositionAdjust;
	}
}
