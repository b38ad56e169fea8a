/*
 * Plays the pre-story intro when settings enable it: loads the narration clips and zooms the
 * background over their combined length. Meanwhile it plays each paragraph's clip, or speaks its
 * text by TTS when the clip is missing, and then closes. Close, reached at the end or from the
 * skip button, stops the speech, clears the cut-scene flag, shows the intro manager and destroys
 * the parent canvas, which also ends this component's coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TTS;

public class IntroCutScene : MonoBehaviour
{
		#region Components

		[SerializeField]
		private UIButton button_Skip;
		[SerializeField]
		private Transform trans;
		[SerializeField]
		private AudioSource audio_source;

		#endregion

		#region Narrative

		private List<UnityEngine.AudioClip> audioClips_Narration;
		/// <summary>
		/// Texts line up by index with the narration clips; a clip with no matching text falls back
		/// to an empty sentence.
		/// </summary>
		private List<string> text_Narrative_Chinese = new List<string>{
				string.Empty,
				string.Empty
				};

		private List<string> text_Narrative_English = new List<string>{ 
				"Chong Chong the Book Worm spends all day reading in his bookstore deep in the forest. The books have spent so many years in the company of each other that they have become magical.",
				"Shushu, a little mouse, loves to scare ChongChong by pushing the books down when he is napping. The words from the books come alive and start running away into the forest. Help ChongChong collect the words to reassemble the book so he can re-discover the wonderful books in his library."
				};

		#endregion

		/// <summary>
		/// While true, playback waits for each clip or TTS sentence to finish; once false, the
		/// current one is stopped and later ones are skipped.
		/// </summary>
		private bool canPlayAudio = true;
		private AsyncOperation asyncLoad;
		[SerializeField]
		private float zoomInScale = 1.1f;

		private void Start ()
		{
				ScreenManager.instance.HideLoadingPopup ();
				// Centers the camera at the origin in x and y while keeping its z depth.
				GameSupportManagers.instance.mainCamera.transform.position = new Vector3 (0, 0, GameSupportManagers.instance.mainCamera.transform.position.z);
				GameSupportManagers.instance.isShowingIntroCutScene = true;
				if (Settings.instance.ShowPreStoryIntro) {
						// Replaces the serialized audio source with the one on this object.
						audio_source = GetComponent<AudioSource> ();
						button_Skip.SetListener (OnButtonClick_Skip);
						RectTransform transCanvas = transform.parent.GetComponent<RectTransform> ();
						transCanvas.anchoredPosition = new Vector2 (0, 0);

						// The clips must load before the coroutine starts, because the zoom
						// duration is summed from them.
						LoadAudioClipsFromResources ();
						AudioManager.instance.PlayBGMusic_IntroCutScene_StoryNarration ();
						StartCoroutine (PlayCutSceneAndLoadNextScene_Async ());
						SendEvent ();
				} else {
						// With the intro turned off, Close runs at once and the cut scene is never
						// shown.
						Close ();
				}
		}

		private void LoadAudioClipsFromResources ()
		{
				this.audioClips_Narration = AudioManager.instance.LoadCutSceneNarrations ();
		}

		private void SendEvent ()
		{
				FSEventManager.Instance.SendEvent ("Intro Screen", new Dictionary<string, object> (){ { "screen", "first" }, });
		}

		#region Cut-Scene Sequence

		private IEnumerator PlayCutSceneAndLoadNextScene_Async ()
		{
				var startScale = trans.localScale;
				var endScale = trans.localScale * zoomInScale;
				float zoomInDuration = GetDurationForBackgroundZoom ();
				// The zoom starts without being awaited, so it runs alongside the narration. With
				// clips of 12.5 and 20 seconds, it scales the background to 1.1 times over 32.5
				// seconds.
				StartCoroutine (SmoothScale_Async (trans, startScale, endScale, zoomInDuration));

				yield return StartCoroutine (PlayNarrationAudios_Async ());
				Close ();
		}

		private float GetDurationForBackgroundZoom ()
		{
				// Two seconds is used when the default language is neither Chinese nor English;
				// both languages use the same narration list.
				float _seconds = 2f;
				if (Settings.instance.IsDefaultChinese ()) {
						_seconds = CalculateZoomDuration (audioClips_Narration);
				} else if (Settings.instance.IsDefaultEnglish ()) {
						_seconds = CalculateZoomDuration (audioClips_Narration);
				}
				return _seconds;
		}

		private float CalculateZoomDuration (List<UnityEngine.AudioClip> audioClips)
		{
				float _zoomTime = 0;
				bool hasAudio = false;
				foreach (var audio in audioClips) {
						if (audio != null) {
								hasAudio = true;
								_zoomTime += audio.length;
						}
				}
				// An empty list, or one holding only null clips, gives the two-second default.
				if (!hasAudio) {
						_zoomTime = 2;
				}
				return _zoomTime;
		}

	 

		IEnumerator SmoothScale_Async (Transform trans, Vector2 startScale, Vector2 endScale, float seconds)
		{
				float t = 0.0f;
				// t grows by the frame's share of the duration. SmoothStep clamps t, so the
				// overshooting last frame already lands on endScale and the loop ends.
				while (t <= 1.0f) {
						t += Time.deltaTime / seconds;
						trans.localScale = Vector2.Lerp (startScale, endScale, Mathf.SmoothStep (0f, 1f, t));
						yield return new WaitForEndOfFrame ();
				}

				if (trans != null) {
						trans.localScale = endScale;
				}
		}

		#endregion

		#region Narrative 

		public IEnumerator PlayNarrationAudios_Async ()
		{
				if (Settings.instance.IsDefaultChinese ()) {
						yield return StartCoroutine (PlayNarration_Chinese_Async ());
				} else if (Settings.instance.IsDefaultEnglish ()) {
						yield return StartCoroutine (PlayNarration_English_Async ());
				}
		}

		private IEnumerator PlayNarration_Chinese_Async ()
		{
				yield return StartCoroutine (PlayNarration_Async (this.audioClips_Narration, this.text_Narrative_Chinese, Language.Chinese));
		}

		private IEnumerator PlayNarration_English_Async ()
		{
				yield return StartCoroutine (PlayNarration_Async (this.audioClips_Narration, this.text_Narrative_English, Language.English));
		}
 

		private IEnumerator PlayNarration_Async (List<AudioClip> _audioClips, List<string> _paragraphTexts, Language language)
		{
				// The clip count, not the text count, decides how many paragraphs play, and each
				// waits for the previous one to finish.
				for (var i = 0; i < _audioClips.Count; i++) {
						var _clip = _audioClips [i];
						var _text = (i < _paragraphTexts.Count) ? _paragraphTexts [i] : string.Empty;
						yield return StartCoroutine (PlayFromAudioOrFallBackToTTS (_clip, _text, language));
				}
		}

		private IEnumerator PlayFromAudioOrFallBackToTTS (AudioClip audioClip, string sentence, Language language)
		{
				if (canPlayAudio) {
						if (audioClip != null) {
								audio_source.clip = audioClip;
								audio_source.Play ();
								while (canPlayAudio && audio_source.isPlaying) {
										yield return new WaitForEndOfFrame ();
								}
								// Audio is still playing here only when canPlayAudio turned false,
								// so the clip is cut off.
								if (audio_source.isPlaying) {
										audio_source.Stop ();
								}
						} else {
								// With no clip, the paragraph text is spoken instead; in the
								// Chinese list every text is empty.
								var tts = TTS.TTSManager.instance;
								tts.Speak (sentence, language, false);
								while (canPlayAudio && tts.isSpeaking ()) {
										yield return new WaitForEndOfFrame ();
								}
								if (tts.isSpeaking ()) {
										// Speaking an empty string stops the current sentence.
										tts.Speak (string.Empty, language, false);
								}
						}
				}
		}

		#endregion

		#region Button Handlers

		public void OnButtonClick_Skip ()
		{
				FSEventManager.Instance.SendEvent ("Skip Button Tapped", new Dictionary<string, object> (){ { "screen", "PreStoryIntro" }, });
				Close ();
		}

		#endregion

		public void Close ()
		{
				canPlayAudio = false;
				if (TTS.TTSManager.instance.isSpeaking ()) {
						TTS.TTSManager.instance.Speak (string.Empty, Settings.instance.language, false);
				}
				GameSupportManagers.instance.isShowingIntroCutScene = false;
				GameSupportManagers.instance.introManager.Show (true);
				// Destroying the parent removes the whole cut-scene canvas, including this object,
				// its audio source and its running coroutines.
				UnityEngine.GameObject.Destroy (transform.parent.gameObject);
		}
}
