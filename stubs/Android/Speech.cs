// Stand-in for the game's Java speech recognisers, AzureDataRecognitionListener (Azure) and SpeechUtils
// (Baidu): the microphone is SpeechInput.Say (the Player's `say TEXT`). While a recogniser listens, what
// is said is recorded as silence at the recording path and answered to SpeechToText.onResults as
// "json;text;audiofile", json being {"text": {"text": "start-duration"}} (seconds into the recording).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace AndroidPlugins
{
	/// <summary>The microphone of the recognisers.</summary>
	public static class SpeechInput
	{
		public const string Receiver = "SpeechToText", Method = "onResults";
		internal static SpeechRecogniser listening;

		/// <summary>The recogniser that is listening hears text; false when none is listening.</summary>
		public static bool Say(string text)
		{
			SpeechRecogniser r = listening;
			// A clock behind the start means Engine.Reset (a new player process) came since.
			if (r == null || Time.unscaledTime < r.startedAt) { Debug.Log("[Speech] not listening; unheard: " + text); return false; }
			r.Hear(text);
			return true;
		}
	}

	public abstract class SpeechRecogniser
	{
		const int Rate = 16000;
		readonly string language;
		string filePath;
		internal float startedAt;

		protected SpeechRecogniser(Activity activity, string language) { this.language = language; }

		public void startRecognition(string filePath)
		{
			this.filePath = filePath;
			startedAt = Time.unscaledTime;
			SpeechInput.listening = this;
			Debug.Log("[Speech] " + GetType().Name + " listening (" + language + "), recording to " + filePath);
		}

		public void stopRecognition()
		{
			if (SpeechInput.listening == this) SpeechInput.listening = null;
			Debug.Log("[Speech] " + GetType().Name + " stopped");
		}

		internal void Hear(string text)
		{
			if (!string.IsNullOrEmpty(filePath))
			{
				// The recording: silence lasting about as long as the words take to say.
				int words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Length;
				byte[] pcm = new byte[2 * (int)(Rate * (0.5f + 0.4f * words))];
				string path = filePath.Replace("file://", "");
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
				File.WriteAllBytes(path, path.EndsWith(".pcm") ? pcm : Wave(pcm));
			}
			var alternatives = new Dictionary<string, Dictionary<string, string>> { { text, new Dictionary<string, string> { { text, "1.00-1.00" } } } };
			UnityPlayer.UnitySendMessage(SpeechInput.Receiver, SpeechInput.Method, JsonConvert.SerializeObject(alternatives) + ";" + text + ";" + filePath);
		}

		/// <summary>A WAV file (16 kHz, mono, 16-bit) holding the given PCM samples.</summary>
		internal static byte[] Wave(byte[] pcm)
		{
			var ms = new MemoryStream();
			using (var w = new BinaryWriter(ms, Encoding.ASCII))
			{
				w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + pcm.Length); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
				w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(Rate); w.Write(Rate * 2); w.Write((short)2); w.Write((short)16);
				w.Write(Encoding.ASCII.GetBytes("data")); w.Write(pcm.Length); w.Write(pcm);
			}
			return ms.ToArray();
		}
	}

	public class AzureDataRecognitionListener : SpeechRecogniser
	{
		public AzureDataRecognitionListener(Activity activity, string language) : base(activity, language) { }

		/// <summary>Writes the PCM recording as a WAV file at wavPath and returns that path.</summary>
		public string ConvertToWave(string pcmPath, string wavPath)
		{
			byte[] pcm = File.Exists(pcmPath) ? File.ReadAllBytes(pcmPath) : new byte[0];
			File.WriteAllBytes(wavPath, Wave(pcm));
			return wavPath;
		}
	}

	public class SpeechUtils : SpeechRecogniser
	{
		public SpeechUtils(Activity activity, string language) : base(activity, language) { }
	}
}
