// Stand-in for the Unity engine (UnityEngine): a plain scene of game objects and the few
// maths, input and physics members that the mod and the game stand-ins call. The host drives
// Input and Time each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class Object
{
	public string name;

	/// <summary>
	/// Only null is false here; in Unity a destroyed object also tests false.
	/// </summary>
	public static implicit operator bool(Object o) => !ReferenceEquals(o, null);
}

public class GameObject : Object
{
	internal readonly List<Component> components = new();

	public readonly Transform transform;

	public GameObject(string name)
	{
		this.name = name;
		transform = AddComponent<Transform>();
	}

	/// <summary>
	/// The component is only constructed: unlike in Unity, no Awake or OnEnable is called.
	/// </summary>
	public T AddComponent<T>() where T : Component, new()
	{
		T component = new T { gameObject = this };
		components.Add(component);
		return component;
	}
}

public class Component : Object
{
	public GameObject gameObject;

	public Transform transform => gameObject.transform;

	public T GetComponentInParent<T>() where T : Component
	{
		for (Transform t = transform; t; t = t.parent)
			foreach (Component c in t.gameObject.components)
				if (c is T found) return found;
		return null;
	}
}

public class Transform : Component
{
	private readonly List<Transform> children = new();

	private Transform _parent;

	/// <summary>
	/// position and rotation are plain world values: setting a parent or moving one leaves children
	/// where they are, unlike in Unity.
	/// </summary>
	public Vector3 position;

	public Quaternion rotation = Quaternion.identity;

	public Vector3 localScale = Vector3.one;

	public Transform parent
	{
		get => _parent;
		set { _parent?.children.Remove(this); _parent = value; value?.children.Add(this); }
	}

	/// <summary>
	/// This matches only a direct child's name; Unity's Find also takes paths with '/'.
	/// </summary>
	public Transform Find(string n) => children.Find(c => c.gameObject.name == n);
}

public class MonoBehaviour : Component { }

public class Camera : Component
{
	public float farClipPlane = 1000f;

	public float fieldOfView = 60f;
}

public class BoxCollider : Component
{
	internal static readonly List<BoxCollider> all = new();

	public bool enabled = true;

	public BoxCollider() => all.Add(this);
}

public struct RaycastHit
{
	public float distance;
}

public static class Physics
{
	// Hits the enabled box colliders, each the size of its localScale around its position.
	public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
	{
		hitInfo = new RaycastHit { distance = float.MaxValue };
		Vector3 dir = end - start;
		foreach (BoxCollider box in BoxCollider.all)
		{
			if (!box.enabled) continue;
			// A start inside a box gives a hit at distance 0, whereas Unity's Linecast does not
			// hit a collider it starts in; boxes here also ignore rotation.
			float near = 0f, far = 1f;
			for (int i = 0; i < 3; i++)
			{
				float min = box.transform.position[i] - box.transform.localScale[i] / 2f;
				float max = min + box.transform.localScale[i];
				if (dir[i] == 0f) { if (start[i] < min || start[i] > max) far = -1f; continue; }
				float t1 = (min - start[i]) / dir[i], t2 = (max - start[i]) / dir[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			if (near <= far) hitInfo.distance = Math.Min(hitInfo.distance, near * dir.magnitude);
		}
		return hitInfo.distance != float.MaxValue;
	}
}

public struct Vector2
{
	public float x, y;

	public static Vector2 zero => new Vector2(0f, 0f);

	public Vector2(float x, float y) { this.x = x; this.y = y; }
}

public struct Vector3
{
	public float x, y, z;

	public static Vector3 zero => new Vector3(0f, 0f, 0f);
	public static Vector3 one => new Vector3(1f, 1f, 1f);
	public static Vector3 forward => new Vector3(0f, 0f, 1f);
	public static Vector3 right => new Vector3(1f, 0f, 0f);

	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

	public float this[int i] => i == 0 ? x : i == 1 ? y : z;

	public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

	public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp(t, 0f, 1f);

	public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
	public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
	public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

	public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
}

public struct Quaternion
{
	public float x, y, z, w;

	public static Quaternion identity => new Quaternion { w = 1f };

	// Unity's order: z first, then x, then y.
	public static Quaternion Euler(float x, float y, float z) => Axis(new Vector3(0f, 1f, 0f), y) * Axis(Vector3.right, x) * Axis(Vector3.forward, z);

	public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

	public static Quaternion LookRotation(Vector3 forward)
	{
		if (forward == Vector3.zero) return identity;
		double flat = Math.Sqrt(forward.x * forward.x + forward.z * forward.z);
		return Euler((float)(-Math.Atan2(forward.y, flat) * 180 / Math.PI), (float)(Math.Atan2(forward.x, forward.z) * 180 / Math.PI), 0f);
	}

	private static Quaternion Axis(Vector3 axis, float degrees)
	{
		double half = degrees * Math.PI / 360;
		float s = (float)Math.Sin(half);
		return new Quaternion { x = axis.x * s, y = axis.y * s, z = axis.z * s, w = (float)Math.Cos(half) };
	}

	public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion
	{
		x = a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
		y = a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
		z = a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
		w = a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z,
	};

	public static Vector3 operator *(Quaternion q, Vector3 v)
	{
		Vector3 u = new Vector3(q.x, q.y, q.z);
		Vector3 t = Cross(u, v) * 2f;
		return v + t * q.w + Cross(u, t);
	}

	private static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
}

public static class Mathf
{
	public static float Abs(float f) => Math.Abs(f);

	public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));
}

public enum KeyCode { None, C, N, Comma, Period, LeftBracket, RightBracket, LeftShift, LeftControl, UpArrow, DownArrow, RightArrow, LeftArrow }

// The host fills these before each frame.
public static class Input
{
	public static readonly HashSet<KeyCode> held = new(), pressed = new();

	public static readonly Dictionary<string, float> axes = new();

	public static Vector2 mouseScrollDelta;

	public static bool GetKey(KeyCode key) => held.Contains(key) || pressed.Contains(key);

	public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

	public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;
}

public static class Time
{
	/// <summary>
	/// This is a fixed step, whereas Unity measures each frame.
	/// </summary>
	public static float deltaTime = 0.05f;
}

public class WaitForSeconds
{
	public WaitForSeconds(float seconds) { }
}
