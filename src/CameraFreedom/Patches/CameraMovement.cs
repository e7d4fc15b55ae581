/*
 * Re-decides the player's facing after the game's movement update. The prefix stores the rotation
 * from before the original runs. The postfix rebuilds the strafe flag from keys, gamepad, camera
 * distance and the strafe settings, then either restores that stored rotation, faces the camera's
 * yaw, or faces the attack or movement direction.
 */
using HarmonyLib;
using UnityEngine;
using UnityEngine.UI;

namespace Atlyss.CameraFreedom.Patches;

[HarmonyPatch(typeof(PlayerMove), "Handle_MovementControl")]
internal static class PlayerMove__Handle_MovementControl
{
    [HarmonyPrefix]
    internal static void PreviousRotation(PlayerMove __instance)
    {
        // Saved so the postfix can undo whatever turn the original method applied when strafing is
        // off.
        Mod.Instance.prevRotation = __instance.transform.rotation;
    }

    [HarmonyPostfix]
    internal static void FirstPersonAdjustments(PlayerMove __instance)
    {
        // Leave the original's result untouched while chatting, buffering, targeting, doing a
        // profession action, under any movement lock, or with the tab menu open.
        if (!(!__instance._player._inChat && !__instance._player._bufferingStatus && !__instance._pTargeting._targetedEntity && !__instance._player._pProfession._isProfessionAction && __instance._movementLockType == MovementLockType.FREE && !__instance._lockControl) || TabMenu._current._isOpen)
        {
            return;
        }

        //See PlayerMove.Handle_MovementControl for reference code
        if (__instance._currentMovementAction != MovementAction.Falling || __instance._currentMovementAction != MovementAction.KnockBack)
        {
            float heightScale = 1f;
            if (Mod.Instance.heightScale < 1f) heightScale = Mod.Instance.heightScale;

            if (!InputControlManager.current.isLockDirectionToggled)
            {
                __instance._strafeToggle = Input.GetKey(InputControlManager.current._lockDirection);
            }
            else if (Input.GetKeyDown(InputControlManager.current._lockDirection))
            {
                // In toggle mode each press flips strafing and remembers the new state for the
                // checks below.
                __instance._strafeToggle = !__instance._strafeToggle;
                __instance._strafeToggleWasOn = __instance._strafeToggle;
            }

            if (GamepadInput.GetButton((GamepadButton)9) || GamepadInput.GetButton((GamepadButton)12))
            {
                __instance._strafeToggle = true;
            }

            // A camera pulled in to 1.2 units or less counts as first person and forces strafing
            // unless free camera is on. The threshold is scaled by the clamped height scale, so it
            // is 0.6 at scale 0.5 and never above 1.2. Otherwise a non-strafing player gets back
            // the rotation saved before the original ran.
            if (CameraCollision._current.maxDistance <= 1.2f * heightScale && !Mod.Instance.FreeCamera) __instance._strafeToggle = true;
            else if (!__instance._strafeToggle)
                __instance.transform.rotation = Mod.Instance.prevRotation;


            //Change rotation options to always strafe toggle
            if (SettingsManager._current._inputStrafeWhileHoldingWeapon.isOn)
            {
                // This setting replaces every earlier decision, so strafing holds exactly while in
                // combat stance.
                __instance._strafeToggle = __instance._pCombat._currentSheathCondition == WeaponSheatheCondition.CombatStance;
            }

            if (SettingsManager._current._inputStrafeWhileCastingOffensiveSkill.isOn)
            {
                if (__instance._pCasting._currentCastSkill && __instance._pCasting._currentCastSkill._strafeDirection)
                {
                    __instance._strafeToggle = true;
                }
                if (__instance._castStrafeLock)
                {
                    __instance._strafeToggle = true;
                }
            }

            bool moveAttackStrafe = SettingsManager._current._inputStrafeWhileMoveAttack.isOn && (InputControlManager.current._horiz_input != 0.0 || InputControlManager.current._vert_input != 0.0);
            if ((__instance._player._currentPlayerAction == PlayerAction.Attacking || __instance._pCombat._isChargingWeapon) && moveAttackStrafe)
            {
                __instance._strafeToggle = true;
            }
            else if (__instance._strafeToggleWasOn)
            {
                // Otherwise a remembered toggle is cleared here, and toggle mode may put it back
                // just below.
                __instance._strafeToggle = false;
            }
            // An active strafe-disable buffer wins over everything else.
            if (__instance._disableStrafeBuffer > 0.0)
            {
                __instance._strafeToggle = false;
            }
            else if (InputControlManager.current.isLockDirectionToggled && __instance._strafeToggleWasOn && !__instance._strafeToggle)
            {
                __instance._strafeToggle = true;
            }
            if (__instance._lockControlMidair)
            {
                return;
            }

            // A pending attack push with a direction turns the body that way unless strafing,
            // which faces the camera instead.
            if (__instance._attackForce > 0.0 && __instance._attackForceInput != Vector3.zero)
            {
                if (!__instance._strafeToggle)
                {
                    __instance.transform.rotation = Quaternion.LookRotation(__instance._attackForceInput);
                }
                else
                    ChangeDirectionToFace();
            }
            else if (__instance._strafeToggle)
            {
                ChangeDirectionToFace();
            }
            else
            {
                // With no movement input, keep the current facing instead of looking along a zero
                // vector.
                if (__instance._worldSpaceInput == Vector3.zero) return;
                __instance.transform.rotation = Quaternion.LookRotation(__instance._worldSpaceInput);
            }
        }

        void ChangeDirectionToFace()
        {
            __instance.transform.rotation = Quaternion.Euler(0f, CameraFunction._current._RotY, 0f);
        }
    }
}
