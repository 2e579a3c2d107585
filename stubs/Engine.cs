// Plain stand-in for the Unity engine (namespace UnityEngine): the members that src/ and the
// example call, plus Engine.Step, the frame that the example and the tests drive.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.Networking;

namespace UnityEngine {

	public class GameObject {

		public string name;
		public bool activeSelf = true;
		internal List<Component> components = new List<Component> ();

		public GameObject (string name) {
			this.name = name;
			AddComponent<RectTransform> ();
			Engine.Objects.Add (this);
		}

		public T AddComponent<T> () where T : Component, new() {
			T component = new T ();
			component.gameObject = this;
			components.Add (component);
			return component;
		}

		public T GetComponent<T> () where T : Component {
			foreach (Component component in components) {
				if (component is T found) {
					return found;
				}
			}
			return null;
		}

		public void SetActive (bool value) {
			activeSelf = value;
		}

		public static GameObject Find (string name) {
			return Engine.Objects.Find (o => o.activeSelf && o.name == name);
		}

	}

	public class Component {

		public GameObject gameObject { get; internal set; }

		public T GetComponent<T> () where T : Component {
			return gameObject.GetComponent<T> ();
		}

	}

	public class MonoBehaviour : Component {

		internal bool started;

	}

	public class RectTransform : Component {

		public Vector2 sizeDelta;
		public Vector3 localPosition;

	}

	public struct Vector2 {

		public float x, y;

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}

		public override string ToString () {
			return "(" + x + ", " + y + ")";
		}

	}

	public struct Vector3 {

		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public override string ToString () {
			return "(" + x + ", " + y + ", " + z + ")";
		}

	}

	public struct Color32 {

		public byte r, g, b, a;

		public Color32 (byte r, byte g, byte b, byte a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public override string ToString () {
			return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
		}

	}

	public static class Debug {

		public static void Log (object message) {
			Console.WriteLine (message);
		}

	}

	public static class Application {

		static string dataPath;
		public static bool isQuitting;

		/// <summary>
		/// A folder that exists: by default one in the user's local application data.
		/// </summary>
		public static string persistentDataPath {
			get { return dataPath ?? (persistentDataPath = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), "Captions")); }
			set { dataPath = Directory.CreateDirectory (value).FullName; }
		}

		/// <summary>
		/// The platform handler is the host's: the stand-in prints the address.
		/// </summary>
		public static void OpenURL (string url) {
			Console.WriteLine ("Opening URL " + url);
		}

		public static void Quit () {
			isQuitting = true;
		}

	}

	/// <summary>
	/// The engine's part: the objects of the scene and the frame that runs them.
	/// </summary>
	public static class Engine {

		public static List<GameObject> Objects = new List<GameObject> ();

		/// <summary>
		/// Drops every object and closes the network, for a fresh scene.
		/// </summary>
		public static void Reset () {
			Objects.Clear ();
			NetworkServer.Shutdown ();
			NetworkClient.ShutdownAll ();
		}

		/// <summary>
		/// One frame: Start on each behaviour not yet started, Update on each behaviour of each
		/// active object, then the network traffic that has arrived.
		/// </summary>
		public static void Step () {
			foreach (MonoBehaviour behaviour in Behaviours ()) {
				if (!behaviour.started) {
					behaviour.started = true;
					Call (behaviour, "Start");
				}
			}
			foreach (MonoBehaviour behaviour in Behaviours ()) {
				Call (behaviour, "Update");
			}
			NetworkServer.Pump ();
			NetworkClient.PumpAll ();
		}

		static List<MonoBehaviour> Behaviours () {
			List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
			foreach (GameObject o in Objects.ToArray ()) {
				if (o.activeSelf) {
					behaviours.AddRange (o.components.FindAll (c => c is MonoBehaviour).ConvertAll (c => (MonoBehaviour)c));
				}
			}
			return behaviours;
		}

		/// <summary>
		/// Like the engine, an exception from a script is logged and the frame goes on.
		/// </summary>
		static void Call (MonoBehaviour behaviour, string method) {
			MethodInfo info = behaviour.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			try {
				info?.Invoke (behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
			catch (Exception e) {
				Debug.Log (e);
			}
		}

	}

}
