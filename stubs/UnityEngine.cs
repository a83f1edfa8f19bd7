// Stand-in for the Unity engine, not this project's code: only the members the game calls, doing their
// work in plain C#, and Application.RunFrame, with which the start in host/ plays the part of the player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class HideInInspector : Attribute
	{
	}

	public enum KeyCode { A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

	public struct Vector3
	{
		public float x, y, z;
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class Time
	{
		public static float time;
	}

	public class WaitForSeconds
	{
		public readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class WaitForEndOfFrame
	{
	}

	public static class Input
	{
		/// <summary>
		/// The keys the start marks as down for this frame.
		/// </summary>
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key)
		{
			return keysDown.Contains(key);
		}
	}

	/// <summary>
	/// Kept as "key=value" lines in a file in the working directory, so the values outlast a run.
	/// </summary>
	public static class PlayerPrefs
	{
		const string FILE = "PlayerPrefs.txt";

		static Dictionary<string, int> Read()
		{
			if(!File.Exists(FILE)) return new Dictionary<string, int>();
			return File.ReadLines(FILE).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]));
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Read().TryGetValue(key, out int value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Dictionary<string, int> values = Read();
			values[key] = value;
			File.WriteAllLines(FILE, values.Select(pair => pair.Key + "=" + pair.Value));
		}
	}

	public class GameObject
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal readonly List<MonoBehaviour> components = new List<MonoBehaviour>();
		public string name;
		public readonly Transform transform;
		public bool activeSelf { get; private set; } = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			scene.Add(this);
		}

		public bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
		}

		public T GetComponent<T>() where T : class
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T AddComponent<T>() where T : MonoBehaviour, new()
		{
			T component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		/// <summary>
		/// Like Unity's, finds only objects active in the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			return scene.Find(o => o.name == name && o.activeInHierarchy);
		}
	}

	public class Transform
	{
		Transform parentTransform;
		readonly List<Transform> children = new List<Transform>();
		public GameObject gameObject { get; internal set; }
		public Vector3 localPosition;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if(parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if(value != null) value.children.Add(this);
			}
		}

		/// <summary>
		/// Looks among the children, active or not.
		/// </summary>
		public Transform FindChild(string name)
		{
			return children.Find(child => child.gameObject.name == name);
		}

		public T GetComponent<T>() where T : class
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class MonoBehaviour
	{
		public GameObject gameObject { get; internal set; }
		internal bool started;

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public void Invoke(string methodName, float time)
		{
			InvokeRepeating(methodName, time, 0f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Application.invokes.Add(new Application.Invocation { owner = this, methodName = methodName, due = Time.time + time, repeatRate = repeatRate });
		}

		public void StartCoroutine(string methodName)
		{
			StartCoroutine((IEnumerator)Call(methodName));
		}

		/// <summary>
		/// Runs the routine up to its first yield at once, as Unity does.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			Application.Step(routine);
		}

		public static void Destroy(GameObject gameObject)
		{
			GameObject.scene.Remove(gameObject);
			gameObject.transform.parent = null;
		}

		internal object Call(string methodName)
		{
			MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return method == null ? null : method.Invoke(this, null);
		}
	}

	public static class Application
	{
		internal class Invocation
		{
			public MonoBehaviour owner;
			public string methodName;
			public float due;
			public float repeatRate;
		}

		class Coroutine
		{
			public IEnumerator routine;
			public float resumeAt;
			public int frame;
		}

		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static int frame;
		static string levelToLoad;

		/// <summary>
		/// The level the scripts loaded in the last frame, for the start to act on; null if none.
		/// </summary>
		public static string loadedLevelName;

		public static void LoadLevel(string name)
		{
			levelToLoad = name;
		}

		/// <summary>
		/// Runs the routine to its next yield. null and WaitForEndOfFrame wait for the next frame.
		/// </summary>
		internal static void Step(IEnumerator routine)
		{
			if(!routine.MoveNext()) return;
			WaitForSeconds wait = routine.Current as WaitForSeconds;
			coroutines.Add(new Coroutine { routine = routine, resumeAt = Time.time + (wait == null ? 0f : wait.seconds), frame = frame });
		}

		/// <summary>
		/// Empties the scene with its invokes and coroutines.
		/// </summary>
		public static void Clear()
		{
			GameObject.scene.Clear();
			invokes.Clear();
			coroutines.Clear();
			levelToLoad = loadedLevelName = null;
		}

		/// <summary>
		/// Runs one frame of deltaTime seconds: Start once, then Update, on every behaviour active in the
		/// hierarchy, then the invokes and coroutine steps that are due; a level loaded during the frame
		/// clears the scene at its end.
		/// </summary>
		public static void RunFrame(float deltaTime)
		{
			frame++;
			Time.time += deltaTime;
			List<MonoBehaviour> active = GameObject.scene.Where(o => o.activeInHierarchy).SelectMany(o => o.components).ToList();
			foreach(MonoBehaviour behaviour in active.Where(b => !b.started))
			{
				behaviour.started = true;
				behaviour.Call("Start");
			}
			foreach(MonoBehaviour behaviour in active)
			{
				behaviour.Call("Update");
			}
			foreach(Invocation invocation in invokes.Where(i => i.due <= Time.time).ToList())
			{
				if(invocation.repeatRate > 0f) invocation.due += invocation.repeatRate;
				else invokes.Remove(invocation);
				invocation.owner.Call(invocation.methodName);
			}
			foreach(Coroutine coroutine in coroutines.Where(c => c.frame < frame && c.resumeAt <= Time.time).ToList())
			{
				coroutines.Remove(coroutine);
				Step(coroutine.routine);
			}
			if(levelToLoad != null)
			{
				string level = levelToLoad;
				Clear();
				loadedLevelName = level;
			}
		}
	}
}
