// Stand-in for the text-to-speech plugin (namespace TTS): speaking logs "[TTS] text" and lasts a
// simulated time (unscaled, as a device's speech engine would); speaking an empty string stops it.
using System;
using UnityEngine;

namespace TTS
{
	public class TTSManager
	{
		const float SecondsPerWord = 0.4f, Pause = 0.3f;
		public static TTSManager instance { get; } = new TTSManager();

		float startedAt, endsAt;

		/// <summary>language is the game's Language value; callers pass false for the last argument.</summary>
		public void Speak(string text, Enum language, bool queue)
		{
			startedAt = endsAt = Time.unscaledTime;
			if (string.IsNullOrWhiteSpace(text)) return;
			Debug.Log("[TTS] " + text);
			endsAt += Pause + SecondsPerWord * text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Length;
		}

		/// <summary>True until the simulated speech ends (false after Engine.Reset restarts the clock).</summary>
		public bool isSpeaking() { return Time.unscaledTime >= startedAt && Time.unscaledTime < endsAt; }
	}
}
