// Stand-in for Unity's Animator (records triggers, bools and plays; a view file may give its
// controller's clips with their lengths and animation events, 1 s when unknown), Animation,
// AudioSource (plays for the clip's length in simulated time), AudioListener, Camera and ParticleSystem.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Serializable]
	public class AnimationEvent
	{
		public string functionName;
		public float time;
		public string stringParameter;
	}

	[Serializable]
	public class AnimationClip : Object
	{
		public float length = 1f;
		public AnimationEvent[] events = new AnimationEvent[0];
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips = new AnimationClip[0];
	}

	public struct AnimatorStateInfo
	{
		internal string state;
		internal float start, len;
		public bool IsName(string name) { return state == name; }
		public int fullPathHash { get { return Animator.StringToHash(state ?? ""); } }
		public float normalizedTime { get { return len <= 0 ? 1 : (Time.time - start) / len; } }
		public float length { get { return len; } }
	}

	public class Animator : Behaviour
	{
		/// <summary>The controller's clips (from a view file: "Animator.clips": [{"clipName":..., "length":..., "events":[...]}]).</summary>
		public AnimationClip[] clips = new AnimationClip[0];
		/// <summary>The controller's entry state (from a view file: "Animator.defaultState"), entered when the animator is enabled.</summary>
		public string defaultState;
		void OnEnable() { if (!string.IsNullOrEmpty(defaultState)) Enter(defaultState); }
		RuntimeAnimatorController controller;
		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return controller ?? (controller = new RuntimeAnimatorController { animationClips = clips }); }
			set { controller = value; }
		}
		public float speed = 1f;
		public bool applyRootMotion;
		/// <summary>What the animator was asked, in order (triggers, bools, plays), for the Player and tests.</summary>
		public readonly List<string> Record = new List<string>();
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		AnimatorStateInfo current;

		/// <summary>
		/// Enters the state named after the trigger at once, unlike Unity, which only sets the
		/// trigger parameter and leaves the choice of state to the controller's transitions.
		/// SetBool with true enters a state the same way.
		/// </summary>
		public void SetTrigger(string name) { Record.Add("trigger " + name); Enter(name); }
		/// <summary>
		/// Empty here, as are Rebind and Update below. In Unity these clear a pending trigger,
		/// rebind the animated properties and advance the animator.
		/// </summary>
		public void ResetTrigger(string name) { }
		public void SetBool(string name, bool value) { Record.Add("bool " + name + "=" + value); parameters[name] = value; if (value) Enter(name); }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) ? (int)v : 0; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) ? (float)v : 0f; }
		public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { Record.Add("play " + stateName); Enter(stateName); }
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { Play(hashes.TryGetValue(stateNameHash, out string n) ? n : "", layer, normalizedTime); }
		static readonly Dictionary<int, string> hashes = new Dictionary<int, string>();
		public static int StringToHash(string name) { int h = name.GetHashCode(); hashes[h] = name; return h; }
		public void Rebind() { }
		public void Update(float deltaTime) { }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return current; }

		/// <summary>Enters the state of that name: its clip's animation events are sent as the clip plays.</summary>
		void Enter(string state)
		{
			AnimationClip clip = runtimeAnimatorController.animationClips.FirstOrDefault(c => c != null && c.name == state);
			current = new AnimatorStateInfo { state = state, start = Time.time, len = clip != null ? clip.length : 1f };
			if (clip == null || !gameObject.activeInHierarchy) return;
			var runner = GetComponent<AnimatorEvents>() ?? gameObject.AddComponent<AnimatorEvents>();
			runner.Play(clip, speed);
		}
	}

	/// <summary>Sends a playing clip's animation events to the object's scripts.</summary>
	public sealed class AnimatorEvents : MonoBehaviour
	{
		internal void Play(AnimationClip clip, float speed)
		{
			StopAllCoroutines();
			StartCoroutine(Run(clip, speed <= 0 ? 1 : speed));
		}
		System.Collections.IEnumerator Run(AnimationClip clip, float speed)
		{
			float t = 0;
			foreach (AnimationEvent e in clip.events.OrderBy(e => e.time))
			{
				if (e.time > t) yield return new WaitForSeconds((e.time - t) / speed);
				t = e.time;
				gameObject.SendMessage(e.functionName, e.stringParameter, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public bool isPlaying { get; private set; }
		public bool Play() { isPlaying = true; return true; }
		/// <summary>
		/// Ignores the name and always reports success, unlike Unity, which returns false when no
		/// clip of that name exists.
		/// </summary>
		public bool Play(string name) { isPlaying = true; return true; }
		public void Stop() { isPlaying = false; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, mute, playOnAwake;
		// Audio plays in real time: Time.timeScale does not slow it.
		float startedAt = -1f, pausedAt = -1f, playLength;
		/// <summary>Every clip this source was asked to play, for the Player and tests.</summary>
		public static event Action<AudioSource, AudioClip> Played;

		public bool isPlaying
		{
			get
			{
				if (startedAt < 0 || pausedAt >= 0 || AudioListener.pause || !isActiveAndEnabled) return false;
				return loop || Time.unscaledTime - startedAt < playLength;
			}
		}
		public float time
		{
			get { return startedAt < 0 ? 0 : Math.Min((pausedAt >= 0 ? pausedAt : Time.unscaledTime) - startedAt, playLength); }
			set { startedAt = Time.unscaledTime - value; }
		}
		public void Play() { Start(clip); }
		public void PlayDelayed(float delay) { Start(clip); startedAt += delay; }
		public void PlayOneShot(AudioClip c, float volumeScale = 1f) { Played?.Invoke(this, c); }
		void Start(AudioClip c)
		{
			if (c == null) return;
			startedAt = Time.unscaledTime; pausedAt = -1f; playLength = c.length;
			Played?.Invoke(this, c);
		}
		public void Stop() { startedAt = -1f; pausedAt = -1f; }
		public void Pause() { if (startedAt >= 0 && pausedAt < 0) pausedAt = Time.unscaledTime; }
		public void UnPause() { if (pausedAt >= 0) { startedAt += Time.unscaledTime - pausedAt; pausedAt = -1f; } }
	}

	public class AudioListener : Behaviour
	{
		public static bool pause;
		public static float volume = 1f;
	}

	public class Camera : Behaviour
	{
		static Camera mainCamera;
		public static Camera main
		{
			get { return mainCamera != null ? mainCamera : (mainCamera = FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")) ?? FindObjectOfType<Camera>()); }
		}
		public float orthographicSize = 5f, fieldOfView = 60f;
		public bool orthographic = true;
		public Color backgroundColor;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		/// <summary>Orthographic: screen pixels to world units around the camera's position.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			// Always maps as an orthographic camera looking along the z axis, ignoring
			// orthographic, fieldOfView and the camera's rotation, all of which Unity takes into
			// account.
			float unit = 2f * orthographicSize / Screen.height;
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			float unit = 2f * orthographicSize / Screen.height;
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / unit + Screen.width / 2f, (p.y - c.y) / unit + Screen.height / 2f, p.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z)); }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public int particleCount { get; private set; }
		public void Play() { isPlaying = true; }
		public void Play(bool withChildren) { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Stop(bool withChildren) { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void Clear() { particleCount = 0; }
		public void Emit(int count) { particleCount += count; }
	}
}
