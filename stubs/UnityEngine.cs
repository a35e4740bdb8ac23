// Stand-in for the Unity engine: only the types and members that the game's scripts call. The host
// program plays the engine's part: it builds the scene, sends the messages and sets the time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		// The scene: every live component, in creation order.
		internal static List<Component> Live = new List<Component>();

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Live.OfType<T>().ToArray();
		}

		/// <summary>
		/// Unlike Unity, copies only the object's own components, member by member, not its
		/// children, and sends the clone no Awake or OnEnable, which Unity would.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Component
		{
			GameObject copy = new GameObject { name = original.gameObject.name };
			foreach(Component component in original.gameObject.Components)
			{
				copy.Add((Component)component.MemberwiseClone());
			}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return (T)copy.Components[original.gameObject.Components.IndexOf(original)];
		}

		/// <summary>
		/// Unlike Unity, which waits for the frame's end and also destroys children, this removes
		/// the object at once, leaves children live and accepts only a GameObject.
		/// </summary>
		public static void Destroy(Object obj)
		{
			GameObject gameObject = (GameObject)obj;
			Live.RemoveAll(c => c.gameObject == gameObject);
			gameObject.SendMessage("OnDestroy");
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class GameObject : Object
	{
		public Transform transform;
		internal List<Component> Components = new List<Component>();

		internal GameObject()
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			AddComponent<Transform>();
		}

		/// <summary>
		/// Unity runs Awake and OnEnable as a component joins an active object; here the host must
		/// send them.
		/// </summary>
		public T AddComponent<T>() where T : Component, new()
		{
			return (T)Add(new T());
		}

		internal Component Add(Component component)
		{
			component.gameObject = this;
			Components.Add(component);
			Live.Add(component);
			if(component is Transform)
			{
				transform = (Transform)component;
			}
			return component;
		}

		public T GetComponent<T>()
		{
			return Components.OfType<T>().FirstOrDefault();
		}

		// How the host sends Awake, Start, Update...: public or private, on each component that has it.
		public void SendMessage(string methodName)
		{
			// Unlike Unity, whose default logs an error when no component has the method, a
			// missing receiver is skipped silently.
			foreach(Component component in Components.ToArray())
			{
				MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if(method != null)
				{
					method.Invoke(component, null);
				}
			}
		}
	}

	public class Transform : Component
	{
		public Transform parent;
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
	}

	public class MonoBehaviour : Component
	{
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new()
		{
			return new T();
		}
	}

	public class Collider : Component
	{
	}

	public class Terrain : Component
	{
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class MeshRenderer : Component
	{
		public Material sharedMaterial;
	}

	public class Material : Object
	{
		internal static Material Pass;

		public void SetPass(int pass)
		{
			Pass = this;
		}
	}

	public class Mesh : Object
	{
	}

	public class Sprite : Object
	{
	}

	public class Texture2D : Object
	{
		public Texture2D(int width, int height)
		{
		}
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying;

		public void Play()
		{
			isPlaying = true;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class PlayerPrefs
	{
		private static Dictionary<string, object> _prefs = new Dictionary<string, object>();

		public static bool HasKey(string key)
		{
			return _prefs.ContainsKey(key);
		}

		public static string GetString(string key)
		{
			return _prefs.GetValueOrDefault(key) as string ?? "";
		}

		public static void SetString(string key, string value)
		{
			_prefs[key] = value;
		}

		public static int GetInt(string key, int defaultValue)
		{
			return _prefs.GetValueOrDefault(key) as int? ?? defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			_prefs[key] = value;
		}

		public static void DeleteAll()
		{
			_prefs.Clear();
		}
	}

	public static class Random
	{
		private static System.Random _random = new System.Random();

		/// <summary>
		/// Unity's float Range can return max; this one stays below it, giving min when both bounds
		/// are equal.
		/// </summary>
		public static float Range(float min, float max)
		{
			return min + (float)_random.NextDouble() * (max - min);
		}
	}

	public static class Mathf
	{
		public static float MoveTowards(float current, float target, float maxDelta)
		{
			return Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
		}
	}

	public static class Time
	{
		public static float deltaTime;
	}

	public static class Application
	{
		public static bool isPlaying;
	}

	public record struct Vector3(float x, float y, float z)
	{
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }

		public static Vector3 operator *(Vector3 v, float d)
		{
			return new Vector3(v.x * d, v.y * d, v.z * d);
		}

		public void Scale(Vector3 scale)
		{
			x *= scale.x;
			y *= scale.y;
			z *= scale.z;
		}
	}

	public record struct Quaternion(float x, float y, float z, float w)
	{
		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		// Turns about z, then x, then y, as the engine does.
		public static Quaternion Euler(Vector3 degrees)
		{
			return Turn(new Vector3(0f, 1f, 0f), degrees.y) * Turn(new Vector3(1f, 0f, 0f), degrees.x) * Turn(new Vector3(0f, 0f, 1f), degrees.z);
		}

		private static Quaternion Turn(Vector3 axis, float degrees)
		{
			float half = degrees * (float)Math.PI / 360f;
			Vector3 v = axis * (float)Math.Sin(half);
			return new Quaternion(v.x, v.y, v.z, (float)Math.Cos(half));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
	}

	public struct Matrix4x4
	{
		private Vector3 _position;
		private Quaternion _rotation;
		private Vector3 _scale;

		public void SetTRS(Vector3 position, Quaternion rotation, Vector3 scale)
		{
			_position = position;
			_rotation = rotation;
			_scale = scale;
		}

		public override string ToString()
		{
			return "at " + _position + ", " + _rotation + ", scale " + _scale;
		}
	}

	public record struct Color(float r, float g, float b);

	// Renderer stand-in: each draw prints what is drawn and where.
	public static class Gizmos
	{
		public static Color color;
		public static Matrix4x4 matrix;

		public static void DrawCube(Vector3 center, Vector3 size)
		{
			Debug.Log("gizmo cube " + color + " at " + center + ", size " + size + ", " + matrix);
		}
	}

	public static class Graphics
	{
		public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix)
		{
			Debug.Log("mesh " + mesh.name + " drawn with " + Material.Pass.name + " " + matrix);
		}
	}
}
