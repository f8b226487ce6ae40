// A plain stand-in for the Unity engine, not Unity itself: only the members that the game's scripts call,
// and the host's part of a frame (Host), which the Unity player plays. There is no renderer and no sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3(0f, 0f, 0f);

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	}

	public class GameObject : Object
	{
		readonly List<Component> components = new List<Component>();

		public GameObject()
		{
			AddComponent<Transform>();
		}

		public bool activeSelf { get; private set; } = true;

		public Transform transform => GetComponent<Transform>();

		/// <summary>
		/// Only the flag changes here; Unity also calls OnEnable or OnDisable on the object's
		/// behaviours and affects its children.
		/// </summary>
		public void SetActive(bool value) => activeSelf = value;

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add(component);
			if(component is MonoBehaviour behaviour)
				Host.behaviours.Add(behaviour);
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;

		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	// Objects here have no parents, so an object's position is its local position.
	public class Transform : Component
	{
		public Vector3 position;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);

		public Vector3 localPosition
		{
			get => position;
			set => position = value;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public void StartCoroutine(IEnumerator routine) => Host.StartCoroutine(routine);
	}

	public class Camera : Behaviour
	{
	}

	public class Canvas : Behaviour
	{
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
	}

	public class Material : Object
	{
		public Vector2 mainTextureScale = new Vector2(1f, 1f);
		public Vector2 mainTextureOffset;
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		// No sound device here: it plays nothing.
		public void PlayOneShot(AudioClip clip)
		{
		}
	}

	public static class Mathf
	{
		public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;

		public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
	}

	public static class Time
	{
		public static float timeScale = 1f;

		/// <summary>
		/// A fixed 0.02 seconds per frame times the time scale, whereas Unity measures the real
		/// time since the last frame.
		/// </summary>
		public static float deltaTime => Host.frameTime * timeScale;
	}

	// The host sets the buttons held and the axes' values before each frame.
	public static class Input
	{
		public static readonly HashSet<string> held = new HashSet<string>();
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static HashSet<string> heldBefore = new HashSet<string>();
		static HashSet<string> heldNow = new HashSet<string>();

		internal static void NextFrame()
		{
			heldBefore = heldNow;
			heldNow = new HashSet<string>(held);
		}

		public static bool GetButtonDown(string buttonName) => heldNow.Contains(buttonName) && !heldBefore.Contains(buttonName);

		public static bool GetButtonUp(string buttonName) => !heldNow.Contains(buttonName) && heldBefore.Contains(buttonName);

		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;

		/// <summary>
		/// Clears only the axis values here and leaves held buttons as they are; Unity also resets
		/// the buttons for that frame.
		/// </summary>
		public static void ResetInputAxes() => axes.Clear();
	}

	// Kept in memory; Save writes them to a file in persistentDataPath, read back at their first use there.
	public static class PlayerPrefs
	{
		internal static Dictionary<string, int> values;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

		static Dictionary<string, int> Values => values ??= File.Exists(FilePath)
			? File.ReadAllLines(FilePath).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
			: new Dictionary<string, int>();

		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int value) ? value : defaultValue;

		public static void SetInt(string key, int value) => Values[key] = value;

		public static void Save() => File.WriteAllLines(FilePath, Values.Select(pair => pair.Key + "=" + pair.Value));
	}

	public static class Application
	{
		static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CalneLin");

		// Settable here, so that tests can point it at a folder of their own; PlayerPrefs are then read from there.
		public static string persistentDataPath
		{
			get => Directory.CreateDirectory(dataPath).FullName;
			set
			{
				dataPath = value;
				PlayerPrefs.values = null;
			}
		}

		public static void Quit() => Host.quit = true;
	}

	public static class Random
	{
		static readonly System.Random generator = new System.Random();

		public static int Range(int minInclusive, int maxExclusive) => generator.Next(minInclusive, maxExclusive);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);

		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
	}

	public class WaitForSeconds
	{
		public readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	// The Unity player's part: it loads scenes through its builder and runs their frames.
	public static class Host
	{
		public static float frameTime = 0.02f;
		public static Action<string> sceneBuilder;
		public static bool quit;
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Routine> routines = new List<Routine>();
		static int frame;
		static double time;
		static string sceneToLoad;

		class Routine
		{
			public IEnumerator steps;
			public int frame;
			public double until;
		}

		// Drops every object and coroutine, then builds the scene.
		public static void Load(string sceneName)
		{
			behaviours.Clear();
			routines.Clear();
			sceneBuilder(sceneName);
		}

		internal static void LoadAtFrameEnd(string sceneName) => sceneToLoad = sceneName;

		internal static void StartCoroutine(IEnumerator steps)
		{
			Routine routine = new Routine { steps = steps };
			routines.Add(routine);
			Resume(routine);
		}

		static void Resume(Routine routine)
		{
			if(!routine.steps.MoveNext())
			{
				routines.Remove(routine);
				return;
			}
			routine.frame = frame;
			routine.until = routine.steps.Current is WaitForSeconds wait ? time + wait.seconds : time;
		}

		public static void Frame()
		{
			frame++;
			Input.NextFrame();
			foreach(MonoBehaviour behaviour in behaviours.ToArray())
			{
				// Awake waits for the next frame here; Unity calls it inside AddComponent when the
				// object is active.
				if(!behaviour.awoken && behaviour.gameObject.activeSelf)
				{
					behaviour.awoken = true;
					Call(behaviour, "Awake");
				}
			}
			foreach(MonoBehaviour behaviour in behaviours.ToArray())
			{
				if(behaviour.awoken && !behaviour.started && behaviour.enabled && behaviour.gameObject.activeSelf)
				{
					behaviour.started = true;
					if(Call(behaviour, "Start") is IEnumerator steps)
						StartCoroutine(steps);
				}
			}
			foreach(MonoBehaviour behaviour in behaviours.ToArray())
			{
				if(behaviour.started && behaviour.enabled && behaviour.gameObject.activeSelf)
					Call(behaviour, "Update");
			}
			foreach(Routine routine in routines.ToArray())
			{
				if(routine.frame < frame && time >= routine.until)
					Resume(routine);
			}
			time += Time.deltaTime;
			if(sceneToLoad != null)
			{
				string sceneName = sceneToLoad;
				sceneToLoad = null;
				Load(sceneName);
			}
		}

		static object Call(MonoBehaviour behaviour, string methodName)
		{
			MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}
}
