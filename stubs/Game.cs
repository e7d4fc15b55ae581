// Stand-in for the game ATLYSS's own classes (global namespace, as in the game): only the members
// that the mod reads or writes, with the few lines of plain game behaviour that its patches hook
// or change. Patched methods are kept from inlining so that Harmony's patches run.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public enum GameCondition { NONE, IN_GAME }

public enum MovementLockType { FREE, LOCK_ALL }

public enum MovementAction { Idle, Falling, KnockBack }

public enum PlayerAction { Idle, Attacking }

public enum WeaponSheatheCondition { Sheathed, CombatStance }

public enum GamepadButton { }

public static class GamepadInput
{
	public static bool GetButton(GamepadButton button) => false; // no gamepad here
}

public class Player : MonoBehaviour
{
	public static Player _mainPlayer;

	public GameCondition _currentGameCondition;

	public bool _inChat, _bufferingStatus;

	public PlayerAction _currentPlayerAction;

	public PlayerMove _pMove;

	public PlayerVisual _pVisual;

	public PlayerProfession _pProfession;
}

public struct PlayerAppearanceStruct
{
	public float _heightWeight;
}

public class PlayerVisual : MonoBehaviour
{
	public PlayerAppearanceStruct _playerAppearanceStruct;

	public Vector3 _headPos;

	public bool _modelHidden;

	public void Update() => Handle_ModelVisibility();

	// The player's model is hidden when the camera comes close to it.
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Handle_ModelVisibility() => _modelHidden = CameraCollision._current.distance < 1.5f;
}

public class PlayerProfession : MonoBehaviour
{
	public bool _isProfessionAction;
}

public class PlayerMove : MonoBehaviour
{
	public Player _player;

	public PlayerTargeting _pTargeting;

	public PlayerCombat _pCombat;

	public PlayerCasting _pCasting;

	public MovementLockType _movementLockType;

	public MovementAction _currentMovementAction;

	public bool _lockControl, _lockControlMidair, _strafeToggle, _strafeToggleWasOn, _castStrafeLock;

	public float _disableStrafeBuffer, _attackForce;

	public Vector3 _attackForceInput, _worldSpaceInput;

	public void Update() => Handle_MovementControl();

	// The player moves by its input, turned by the camera, and faces where it moves.
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void Handle_MovementControl()
	{
		if (_movementLockType != MovementLockType.FREE) return;
		_worldSpaceInput = Quaternion.Euler(0f, CameraFunction._current._RotY, 0f) * new Vector3(InputControlManager.current._horiz_input, 0f, InputControlManager.current._vert_input);
		transform.position += _worldSpaceInput * (5f * Time.deltaTime);
		if (_worldSpaceInput != Vector3.zero) transform.rotation = Quaternion.LookRotation(_worldSpaceInput);
	}
}

public class PlayerCombat : MonoBehaviour
{
	public WeaponSheatheCondition _currentSheathCondition;

	public bool _isChargingWeapon;
}

public class PlayerCasting : MonoBehaviour
{
	public ScriptableSkill _currentCastSkill;
}

public class ScriptableSkill : UnityEngine.Object
{
	public bool _strafeDirection;
}

public class StatusEntity : MonoBehaviour { }

public class PlayerTargeting : MonoBehaviour
{
	public StatusEntity _targetedEntity;

	// Ending a target sets the camera back to its default offset.
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Client_EndTarget()
	{
		_targetedEntity = null;
		CameraFunction._current.positionAdjust = Vector3.zero;
	}
}

public class PlayerInteract : MonoBehaviour
{
	// A dialog trigger opens its dialog, the camera unlocked at the trigger's focus point.
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void InteractQueue_DialogTrigger(DialogTrigger _foundDialogTrigger)
	{
		DialogManager._current._isDialogEnabled = true;
		CameraFunction._current._unlockedCamera = true;
		CameraFunction._current._overridePosition = _foundDialogTrigger._cameraFocusTransform.position;
	}
}

public class DialogTrigger : MonoBehaviour
{
	public Transform _cameraFocusTransform;
}

public class NetNPC : MonoBehaviour { }

public class DialogManager : MonoBehaviour
{
	public static DialogManager _current;

	public bool _isDialogEnabled;
}

public class ChatBehaviour : MonoBehaviour
{
	public static ChatBehaviour _current;

	public void Init_GameLogicMessage(string _message) => Console.WriteLine("[Chat] " + _message);
}

public class TabMenu : MonoBehaviour
{
	public static TabMenu _current;

	public bool _isOpen;
}

public class InputControlManager : MonoBehaviour
{
	public static InputControlManager current;

	public bool isLockDirectionToggled, IsInteractionInput, _dpadUp, _dpadDown;

	public KeyCode _lockDirection;

	public float _horiz_input, _vert_input;

	public bool DpadUp() => _dpadUp;

	public bool DpadDown() => _dpadDown;
}

public class SettingsManager : MonoBehaviour
{
	public static SettingsManager _current;

	public Toggle _inputStrafeWhileHoldingWeapon = new(), _inputStrafeWhileCastingOffensiveSkill = new(), _inputStrafeWhileMoveAttack = new();

	// The game's own render distance.
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Apply_CameraParameters() => CameraFunction._current._mainCamera.farClipPlane = CameraFunction._current._UICamera.farClipPlane = 500f;
}

public class RaceModelEquipDisplay : MonoBehaviour
{
	public Player _player;

	public PlayerEquipment _pEquip;

	public PlayerRaceModel _playerRaceModel;

	public bool _hideHelmVisual, _hideVanityHelm;

	// A shown full helm hides the head and the ears; else both are shown.
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Apply_EquipmentVisualDisplay()
	{
		EquipSlot helm = _pEquip._equips["Helm"];
		bool fullHelm = helm._scriptableEquip is ScriptableHelm { _isFullHelm: true } && !_hideHelmVisual || helm._vanityEquip is ScriptableHelm { _isFullHelm: true } && !_hideVanityHelm;
		_playerRaceModel.Init_CullHead(fullHelm);
		_playerRaceModel._hideEars = fullHelm;
		_playerRaceModel.Apply_CharacterDisplay();
	}
}

public class PlayerEquipment : MonoBehaviour
{
	public readonly Dictionary<string, EquipSlot> _equips = new() { ["Helm"] = new EquipSlot() };
}

public class EquipSlot
{
	public ScriptableEquipment _scriptableEquip, _vanityEquip;
}

public class ScriptableEquipment : UnityEngine.Object { }

public class ScriptableHelm : ScriptableEquipment
{
	public bool _isFullHelm;
}

public class PlayerRaceModel : MonoBehaviour
{
	public bool _headCulled, _hideEars;

	public void Init_CullHead(bool _cull) => _headCulled = _cull;

	public void Apply_CharacterDisplay() { } // the game redraws the model; nothing is drawn here
}

public class CameraCollision : MonoBehaviour
{
	public static CameraCollision _current;

	public float maxDistance = 6f, distance = 6f, minDistance = 1f, _maxZoom = 15f;

	public void Update()
	{
		Handle_Zoom();
		Handle_Collision();
	}

	// Scrolling zooms between the game's bounds.
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Handle_Zoom() => maxDistance = Mathf.Clamp(maxDistance - Input.GetAxis("Mouse ScrollWheel") * 10f, minDistance, _maxZoom);

	// An obstacle between the camera's pivot and the camera pulls the camera in before it.
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Handle_Collision()
	{
		Vector3 pivot = CameraFunction._current.transform.position;
		Vector3 behind = pivot - CameraFunction._current._mainCamera.transform.rotation * Vector3.forward * maxDistance;
		distance = Physics.Linecast(pivot, behind, out RaycastHit hit) ? hit.distance * 0.9f : maxDistance;
	}
}

public class CameraFunction : MonoBehaviour
{
	public static CameraFunction _current;

	public Camera _mainCamera, _UICamera;

	public Vector3 positionAdjust, _overridePosition;

	public bool _unlockedCamera, _isLerpingReset;

	public float _RotX = 20f, _RotY;

	// Each frame the mouse turns the camera, which sits behind its pivot at the collision's distance,
	// offset by positionAdjust; unlocked, it sits at _overridePosition.
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void LateUpdate()
	{
		Follow_Target();
		if (!_unlockedCamera)
		{
			_RotY += Input.GetAxis("Mouse X");
			_RotX -= Input.GetAxis("Mouse Y");
		}
		Transform cam = _mainCamera.transform;
		cam.rotation = Quaternion.Euler(_RotX, _RotY, 0f);
		cam.position = _unlockedCamera ? _overridePosition : transform.position + Quaternion.Euler(0f, _RotY, 0f) * positionAdjust - cam.rotation * Vector3.forward * CameraCollision._current.distance;
		_mainCamera.fieldOfView = 60f;
	}

	// The pivot follows the player smoothly.
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Follow_Target() => transform.position = Vector3.Lerp(transform.position, Player._mainPlayer.transform.position, 5f * Time.deltaTime);

	// Turns the camera back behind the player.
	public void CameraReset_Lerp()
	{
		Vector3 facing = Player._mainPlayer.transform.rotation * Vector3.forward;
		_RotY = (float)(Math.Atan2(facing.x, facing.z) * 180 / Math.PI);
	}
}
