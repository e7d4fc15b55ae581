using HarmonyLib;
using Mirror;
using System;
using UnityEngine;

namespace Atlyss.CameraFreedom.Patches;


[HarmonyPatch(typeof(PlayerInteract), nameof(PlayerInteract.InteractQueue_DialogTrigger))]
internal static class PlayerInteract__InteractQueue_DialogTrigger
{
	//Obtain NPC Transform and determine new height for matching NPC.
	[HarmonyPostfix]
	internal static void ObtainNPCTransform(PlayerInteract __instance, DialogTrigger _foundDialogTrigger)
	{
		// Only a client with height matching enabled, on real interaction input, gets adjusted.
		if (!NetworkClient.active) return;
		if (!Mod.MatchNPCHeight.Value) return;
		if (!InputControlManager.current.IsInteractionInput) return;

		//Obtains NPC's _visual transform, where its bones are.
		if (_foundDialogTrigger.GetComponentInParent<NetNPC>())
			try
			{
				//Obtain NPC transform and focus point
				Mod.Instance.dialogNPCTransform = _foundDialogTrigger.GetComponentInParent<NetNPC>().transform.Find("_visual");
				Mod.Instance.dialogOverridePosition = _foundDialogTrigger._cameraFocusTransform.position;

				//Determine desired camera height
				Mod.Instance.prevNPCHeightScale = Mod.Instance.dialogNPCTransform.localScale.y;
				// Zoom lock scales with NPC height: a localScale.y of 1.5 gives 1.5 * 2 + 30 = 33.
				Mod.Instance.zoomLockedValue = Mod.Instance.dialogNPCTransform.localScale.y * 2f + 30f;
			}
			catch (Exception e)
			{
				// Reached when Find returns null and the scale read throws; the focus position
				// above is already stored by then.
				Mod.Log.LogWarning("NPC lacks a \"_visual\" skeleton. NPC height won't be matched");
				Mod.Log.LogWarning(e.ToString());
			}
		else
			Mod.Instance.dialogNPCTransform = null;
	}
}
