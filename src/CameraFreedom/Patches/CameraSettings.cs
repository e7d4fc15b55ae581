/*
 * Two postfixes. One reapplies head and ear culling for the local player's model after equipment
 * visuals are applied. The other sets the main and UI cameras' far clip plane to the configured
 * render distance after the game applies camera settings.
 */
using HarmonyLib;
using UnityEngine;

namespace Atlyss.CameraFreedom.Patches;

//Display head toggle
[HarmonyPatch(typeof(RaceModelEquipDisplay), "Apply_EquipmentVisualDisplay")]
internal static class RaceModelEquipDisplay__Apply_EquipmentVisualDisplay
{
    [HarmonyPostfix]
    internal static void HeadDisplay(RaceModelEquipDisplay __instance)
    {
        // Exit if player does not exist
        if (Player._mainPlayer == null) return;

        if (Player._mainPlayer._currentGameCondition != GameCondition.IN_GAME) return;

        // Other players' models are left to the game.
        if (__instance._player == Player._mainPlayer)
        {

            // A visible full helm, regular or vanity, means no change, so the game's own head
            // handling stays.
            if (__instance._pEquip._equips["Helm"]._scriptableEquip)
            {
                var helm = (ScriptableHelm)__instance._pEquip._equips["Helm"]._scriptableEquip;
                if (helm._isFullHelm && !__instance._hideHelmVisual)
                    return;
            }
            if (__instance._pEquip._equips["Helm"]._vanityEquip)
            {
                var vanityHelm = (ScriptableHelm)__instance._pEquip._equips["Helm"]._vanityEquip;
                if (vanityHelm._isFullHelm && !__instance._hideVanityHelm)
                    return;
            }

            // All conditions are met to toggle appropriately
            __instance._playerRaceModel.Init_CullHead(!Mod.Instance.displayHead);
            
            __instance._playerRaceModel._hideEars = !Mod.Instance.displayHead;
            // Ears follow the same setting, and the display is rebuilt so the change shows.
            __instance._playerRaceModel.Apply_CharacterDisplay();
        }
    }
}

[HarmonyPatch(typeof(SettingsManager), "Apply_CameraParameters")]
internal static class SettingsManager__Apply_CameraParameters
{
    [HarmonyPostfix]
    internal static void RenderDistancePostfix(SettingsManager __instance)
    {
        // Skip when no camera controller exists yet.
        if (!CameraFunction._current) return;

        CameraFunction._current._mainCamera.farClipPlane = Mod.RenderDistance.Value;
        CameraFunction._current._UICamera.farClipPlane = Mod.RenderDistance.Value;
    }
}
