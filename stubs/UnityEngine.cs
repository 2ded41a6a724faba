// Stand-in for the Unity engine, which can't be had here. It holds only the types and members that src/
// calls and what a host needs to put a scene together, each doing its work in the plainest form. Engine
// plays the engine's part: its frame loop starts and updates the scripts, runs Invoke, coroutines and
// delayed Destroy, moves Rigidbodies and NavMeshAgents and sends collider contacts. No physics solver,
// renderer, sound output or navmesh.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero => new Vector3 (0f, 0f, 0f);
		public static Vector3 up => new Vector3 (0f, 1f, 0f);
		public static Vector3 right => new Vector3 (1f, 0f, 0f);
		public static Vector3 forward => new Vector3 (0f, 0f, 1f);
		public float magnitude => MathF.Sqrt (Dot (this, this));
		public Vector3 normalized => magnitude > 0f ? this / magnitude : zero;

		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => a + b * -1f;
		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);
		public static Vector3 operator / (Vector3 a, float d) => a * (1f / d);

		public static float Dot (Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 Cross (Vector3 a, Vector3 b) => new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public static float Distance (Vector3 a, Vector3 b) => (a - b).magnitude;

		/// <summary>
		/// Turns current toward target by at most maxRadiansDelta, its length toward target's by at most
		/// maxMagnitudeDelta.
		/// </summary>
		public static Vector3 RotateTowards (Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta) {
			Vector3 a = current.normalized, b = target.normalized;
			float angle = MathF.Acos (Math.Clamp (Dot (a, b), -1f, 1f));
			float length = current.magnitude + Math.Clamp (target.magnitude - current.magnitude, -maxMagnitudeDelta, maxMagnitudeDelta);
			if (angle <= maxRadiansDelta) {
				return b * length;
			}
			float t = maxRadiansDelta / angle;
			return (a * MathF.Sin ((1f - t) * angle) + b * MathF.Sin (t * angle)) * (length / MathF.Sin (angle));
		}

		public override string ToString () => $"({x:0.0}, {y:0.0}, {z:0.0})";
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity => new Quaternion (0f, 0f, 0f, 1f);

		static Quaternion AngleAxis (float angle, Vector3 axis) {
			Vector3 v = axis * MathF.Sin (angle * MathF.PI / 360f);
			return new Quaternion (v.x, v.y, v.z, MathF.Cos (angle * MathF.PI / 360f));
		}

		/// <summary>Rotates z degrees around z, then x around x, then y around y, as Unity does.</summary>
		public static Quaternion Euler (float x, float y, float z) => AngleAxis (y, Vector3.up) * AngleAxis (x, Vector3.right) * AngleAxis (z, Vector3.forward);

		public static Quaternion LookRotation (Vector3 forward) {
			Vector3 f = forward.normalized;
			return Euler (-MathF.Asin (f.y) * 180f / MathF.PI, MathF.Atan2 (f.x, f.z) * 180f / MathF.PI, 0f);
		}

		public static Quaternion operator * (Quaternion a, Quaternion b) => new Quaternion (
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator * (Quaternion q, Vector3 v) {
			Vector3 u = new Vector3 (q.x, q.y, q.z), t = Vector3.Cross (u, v) * 2f;
			return v + t * q.w + Vector3.Cross (u, t);
		}
	}

	public class Object {
		public virtual string name { get; set; }

		/// <summary>Copies a GameObject with its components, not its children, to the given place.</summary>
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			GameObject source = (GameObject)original, copy = new GameObject (source.name + "(Clone)") { tag = source.tag };
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (Component component in source.components.Skip (1)) {
				copy.components.Add (component.CopyTo (copy));
			}
			return copy;
		}

		/// <summary>Takes a GameObject and its children out of the scene after t seconds.</summary>
		public static void Destroy (Object obj, float t = 0f) {
			GameObject gameObject = (GameObject)obj;
			Engine.Later (() => {
				gameObject.transform.parent = null;
				Engine.Remove (gameObject);
			}, t);
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component> ();
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		public Transform transform => (Transform)components [0];
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject (string name) {
			this.name = name;
			AddComponent<Transform> ();
			Engine.objects.Add (this);
		}

		public T AddComponent<T> () where T : Component, new () {
			T component = new T { gameObject = this };
			components.Add (component);
			return component;
		}

		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();

		public void SetActive (bool value) => activeSelf = value;

		public static GameObject[] FindGameObjectsWithTag (string tag) => Engine.objects.Where (g => g.tag == tag && g.activeInHierarchy).ToArray ();

		public static GameObject FindGameObjectWithTag (string tag) => FindGameObjectsWithTag (tag).FirstOrDefault ();
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public T GetComponent<T> () => gameObject.GetComponent<T> ();

		/// <summary>The engine's own work for this component each frame.</summary>
		internal virtual void Step (float deltaTime) { }

		internal Component CopyTo (GameObject owner) {
			Component copy = (Component)MemberwiseClone ();
			copy.gameObject = owner;
			if (copy is MonoBehaviour script) {
				script.started = false;
			}
			return copy;
		}
	}

	/// <summary>Keeps its world position; moving it moves its children along.</summary>
	public class Transform : Component, IEnumerable {
		Vector3 worldPosition;
		Transform parentTransform;
		readonly List<Transform> children = new List<Transform> ();
		public Quaternion rotation = Quaternion.identity;

		public Vector3 position {
			get => worldPosition;
			set {
				foreach (Transform child in children) {
					child.position += value - worldPosition;
				}
				worldPosition = value;
			}
		}

		public Vector3 forward => rotation * Vector3.forward;
		public Transform root => parent == null ? this : parent.root;

		public Transform parent {
			get => parentTransform;
			set {
				parentTransform?.children.Remove (this);
				parentTransform = value;
				parentTransform?.children.Add (this);
			}
		}

		public Transform GetChild (int index) => children [index];

		public IEnumerator GetEnumerator () => children.ToList ().GetEnumerator ();

		public void Rotate (float xAngle, float yAngle, float zAngle) => rotation = rotation * Quaternion.Euler (xAngle, yAngle, zAngle);
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		public static void print (object message) => Console.WriteLine (message);

		public void Invoke (string methodName, float time) => Engine.Later (() => Engine.Call (this, methodName), time, gameObject);

		/// <summary>Runs the routine up to its first yield now, and each later part when its wait is over.</summary>
		public void StartCoroutine (IEnumerator routine) {
			if (routine.MoveNext ()) {
				Engine.Later (() => StartCoroutine (routine), (routine.Current as WaitForSeconds)?.seconds ?? 0f, gameObject);
			}
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
		public static float timeSinceLevelLoad => Engine.time - Engine.levelStart;
	}

	public static class Random {
		static readonly System.Random random = new System.Random ();

		public static int Range (int minInclusive, int maxExclusive) => random.Next (minInclusive, maxExclusive);
	}

	/// <summary>Kept in memory for the run.</summary>
	public static class PlayerPrefs {
		static readonly Dictionary<string, object> prefs = new Dictionary<string, object> ();

		public static int GetInt (string key) => prefs.TryGetValue (key, out object value) && value is int number ? number : 0;
		public static void SetInt (string key, int value) => prefs [key] = value;
		public static string GetString (string key) => prefs.TryGetValue (key, out object value) && value is string text ? text : "";
		public static void SetString (string key, string value) => prefs [key] = value;
	}

	public static class Application {
		public static bool isEditor => false;
	}

	public class Camera : Behaviour {
		public static Camera main => GameObject.FindGameObjectsWithTag ("MainCamera").Select (g => g.GetComponent<Camera> ()).FirstOrDefault (c => c != null && c.enabled);
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour {
		/// <summary>Every clip played, in order, since there is no sound output.</summary>
		public static readonly List<AudioClip> played = new List<AudioClip> ();

		public static void PlayClipAtPoint (AudioClip clip, Vector3 position) => played.Add (clip);
	}

	public class AnimationClip : Object { }

	public class Animation : Behaviour {
		string playing;

		public void CrossFade (string animation) => playing = animation;

		public bool IsPlaying (string name) => playing == name;
	}

	public class Animator : Behaviour { }

	public class Texture : Object { }

	public class Material : Object {
		public Texture mainTexture;
	}

	public class Renderer : Component {
		public Material[] materials = { new Material () };
	}

	public class Rigidbody : Component {
		public Vector3 velocity;

		/// <summary>A force applied over one physics step of 0.02 s to a body of mass 1.</summary>
		public void AddForce (Vector3 force) => velocity += force * 0.02f;

		internal override void Step (float deltaTime) => transform.position += velocity * deltaTime;
	}

	/// <summary>A sphere around its object's position.</summary>
	public class Collider : Component {
		public float radius = 0.5f;
		public bool isTrigger;
	}

	public class Collision {
		public Collider collider;
	}

	public struct RaycastHit { }

	public static class Physics {
		public static Collider[] OverlapSphere (Vector3 position, float radius) => Engine.Live ().OfType<Collider> ().Where (c => Vector3.Distance (c.transform.position, position) <= radius + c.radius).ToArray ();
	}

	/// <summary>
	/// The engine's part: the scene's objects and the frame loop that the host runs.
	/// </summary>
	public static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject> ();
		internal static float time, levelStart;
		static readonly List<(float due, GameObject owner, Action action)> timers = new List<(float, GameObject, Action)> ();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)> ();

		/// <summary>Runs action on the first frame at least delay seconds on, never inside this call; one
		/// bound to an owner is dropped once the owner has left the scene.</summary>
		internal static void Later (Action action, float delay = 0f, GameObject owner = null) => timers.Add ((time + delay, owner, action));

		internal static void Call (MonoBehaviour script, string method, params object[] args) => script.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (script, args);

		internal static List<Component> Live () => objects.Where (g => g.activeInHierarchy).SelectMany (g => g.components).Where (c => !(c is Behaviour b) || b.enabled).ToList ();

		internal static void Remove (GameObject gameObject) {
			objects.Remove (gameObject);
			foreach (Transform child in gameObject.transform) {
				Remove (child.gameObject);
			}
		}

		/// <summary>Empties the scene for the next one.</summary>
		internal static void Clear () {
			objects.Clear ();
			touching.Clear ();
			levelStart = time;
		}

		/// <summary>One frame: due timers, Start then Update of the live scripts, movement, contacts.</summary>
		public static void Frame (float deltaTime = 0.02f) {
			time += deltaTime;
			Time.deltaTime = deltaTime;
			var due = timers.FindAll (t => t.due <= time);
			timers.RemoveAll (t => t.due <= time);
			foreach (var timer in due.Where (t => t.owner == null || objects.Contains (t.owner))) {
				timer.action ();
			}
			List<MonoBehaviour> scripts = Live ().OfType<MonoBehaviour> ().ToList ();
			foreach (MonoBehaviour script in scripts.Where (s => !s.started)) {
				script.started = true;
				Call (script, "Start");
			}
			foreach (MonoBehaviour script in scripts) {
				Call (script, "Update");
			}
			foreach (Component component in Live ()) {
				component.Step (deltaTime);
			}
			Collide ();
		}

		public static void Run (float seconds) {
			for (float end = time + seconds - 0.001f; time < end;) {
				Frame ();
			}
		}

		/// <summary>Sends OnTriggerEnter, or OnCollisionEnter where neither is a trigger, to both sides of
		/// each pair of colliders that began to touch this frame.</summary>
		static void Collide () {
			List<Collider> colliders = Live ().OfType<Collider> ().ToList ();
			var now = new HashSet<(Collider, Collider)> ();
			for (int i = 0; i < colliders.Count; i++) {
				for (int j = i + 1; j < colliders.Count; j++) {
					Collider a = colliders [i], b = colliders [j];
					if (Vector3.Distance (a.transform.position, b.transform.position) <= a.radius + b.radius && now.Add ((a, b)) && !touching.Contains ((a, b))) {
						bool trigger = a.isTrigger || b.isTrigger;
						Send (a.gameObject, trigger ? b : new Collision { collider = b });
						Send (b.gameObject, trigger ? a : new Collision { collider = a });
					}
				}
			}
			touching = now;
		}

		static void Send (GameObject gameObject, object other) {
			foreach (MonoBehaviour script in gameObject.components.OfType<MonoBehaviour> ().Where (s => s.enabled).ToList ()) {
				Call (script, other is Collider ? "OnTriggerEnter" : "OnCollisionEnter", other);
			}
		}
	}
}

namespace UnityEngine.AI {
	/// <summary>Moves its object straight toward its destination at its speed while enabled and not stopped.</summary>
	public class NavMeshAgent : Behaviour {
		public Vector3 destination;
		public float speed = 3.5f, stoppingDistance;
		public bool isStopped, updateRotation = true;

		public float remainingDistance => Vector3.Distance (transform.position, destination);

		public bool SetDestination (Vector3 target) {
			destination = target;
			return true;
		}

		internal override void Step (float deltaTime) {
			Vector3 way = destination - transform.position;
			if (isStopped || way.magnitude == 0f) {
				return;
			}
			if (updateRotation) {
				transform.rotation = Quaternion.LookRotation (way);
			}
			transform.position += way.magnitude <= speed * deltaTime ? way : way.normalized * (speed * deltaTime);
		}
	}
}

namespace UnityEngine.UI {
	/// <summary>Keeps the value set within minValue..maxValue.</summary>
	public class Slider : MonoBehaviour {
		float current;
		public float minValue, maxValue = 1f;

		public float value { get => current; set => current = Math.Clamp (value, minValue, maxValue); }
	}

	public class Text : MonoBehaviour {
		public string text;
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		public string name;
	}

	/// <summary>Scenes themselves are not written: loading one empties the current one.</summary>
	public static class SceneManager {
		static Scene active;

		public static Scene GetActiveScene () => active;

		public static void LoadScene (string sceneName) {
			active.name = sceneName;
			Engine.Clear ();
		}
	}
}
