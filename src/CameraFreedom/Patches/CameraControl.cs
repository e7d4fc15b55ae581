using HarmonyLib;
using UnityEngine;

namespace Atlyss.CameraFreedom.Patches;

[HarmonyPatch(typeof(CameraFunction), nameof(CameraFunction.LateUpdate))]
internal static class CameraFunction__LateUpdate
{
	//Free camera leaves the player: moved by its keys (or the player's input) and turned by the mouse.
	[HarmonyPrefix]
	internal static bool FreeCameraControl(CameraFunction __instance)
	{
		Mod mod = Mod.Instance;
		if (!mod.FreeCamera)
		{
			//The free camera starts from the game's view
			mod.eulerFreeCam = new Vector2(__instance._RotY, __instance._RotX);
			return true;
		}

		mod.eulerFreeCam.x += Input.GetAxis("Mouse X");
		mod.eulerFreeCam.y -= Input.GetAxis("Mouse Y");
		Transform camera = __instance._mainCamera.transform;
		camera.rotation = Quaternion.Euler(mod.eulerFreeCam.y, mod.eulerFreeCam.x, 0f);

		float forward, right;
		if (Mod.UsePlayerInput.Value)
		{
			forward = InputControlManager.current._vert_input;
			right = InputControlManager.current._horiz_input;
		}
		else
		{
			forward = (Input.GetKey(Mod.UpFreeCamHotkey.Value) ? 1f : 0f) - (Input.GetKey(Mod.DownFreeCamHotkey.Value) ? 1f : 0f);
			right = (Input.GetKey(Mod.RightFreeCamHotkey.Value) ? 1f : 0f) - (Input.GetKey(Mod.LeftFreeCamHotkey.Value) ? 1f : 0f);
		}
		camera.position += camera.rotation * new Vector3(right, 0f, forward) * (10f * Time.deltaTime);
		return false;
	}

	//Unlocked (dialog) camera: moved, turned and zoomed by the adjustments made in Mod.Update.
	[HarmonyPostfix]
	internal static void UnlockedCameraAdjust(CameraFunction __instance)
	{
		if (Mod.Instance.FreeCamera || !__instance._unlockedCamera) return;

		Transform camera = __instance._mainCamera.transform;
		camera.position += Mod.Instance.overridePositionAdjust;
		camera.rotation *= Quaternion.Euler(Mod.Instance.rotationAdjust);
		__instance._mainCamera.fieldOfView = Mod.Instance.zoomLockedValue;
	}
}
