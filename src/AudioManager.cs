/*
 * Plays every sound in the app through one persistent instance that other code reaches via the
 * static instance field: one-shot effects, one looping effect, background music, localized voice
 * lines, text to speech and a user's recorded clips. Named effects and music are loaded through
 * Resources from Audio_SFX/, with an optional sub folder. Voice lines come from a language folder
 * chosen from Settings. Separate AudioSource fields keep music, one-shots, the looping effect,
 * spoken lines and recorded sentences from cutting each other off. Coroutine methods poll
 * isPlaying once per frame, so callers can yield on them to wait until a clip has finished.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using GameState.Internal;
using System;
using TTS;
using Newtonsoft.Json.Linq;
using SmartLocalization;

/// <summary>
/// Unity adds an AudioSource when this component is attached, but the methods play only through the
/// public source fields below, which this class never assigns.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AudioManager : MonoBehaviour
{
	/// <summary>
	/// Set by MakeSingleton to the first AudioManager that wakes; later copies leave it pointing at
	/// that first one.
	/// </summary>
	public static AudioManager instance;

	/// <summary>
	/// Runs the singleton check, then clears the global AudioListener.pause so sound is not left
	/// muted by a pause state set before this object woke.
	/// </summary>
	void Awake() 
	{
		MakeSingleton();
		AudioListener.pause = false;
	}
	#region Hide And Seek SFX
	/// <summary>
	/// Hide and seek effect names that PlaySFX_HnS loads from Audio_SFX/Audio_HnS/. For example,
	/// SFX_Hns_Worm_Burp resolves to Audio_SFX/Audio_HnS/Hns_Worm_Burp, so each value must match an
	/// asset name under Resources.
	/// </summary>
	public const string SFX_Hns_BlankTile_Appear = "Hns_BlankTile_Appear";

	public const string SFX_Hns_BlankTile_OldDisappearAndNewAppear = "HnS_BlankTile_OldDisappearAndNewAppear";

	public const string SFX_Hns_Word_ChangeForm = "Hns_Word_ChangeForm";

	public const string SFX_Hns_Word_Drag = "Hns_Word_Drag";

	public const string SFX_Hns_Word_DropInBlankTile = "Hns_Word_DropInBlankTile";

	public const string SFX_Hns_Word_MoveInIntroScreen = "Hns_Word_MoveInIntroScreen";

	public const string SFX_Hns_Word_ScurryToHide = "Hns_Word_ScurryToHide";

	public const string SFX_Hns_Word_SpeechBubbleAppear = "Hns_Word_SpeechBubbleAppear";

	public const string SFX_Hns_Word_SpeechBubbleDisappear = "Hns_Word_SpeechBubbleDisappear";

	public const string SFX_Hns_Worm_AppearFromGround = "Hns_Worm_AppearFromGround";

	public const string SFX_Hns_Worm_Burp = "Hns_Worm_Burp";

	public const string SFX_Hns_Worm_EatingWord = "Hns_Worm_EatingWord";

	public const string SFX_Hns_Worm_LickingLips = "Hns_Worm_LickingLips";

	public const string SFX_Hns_Worm_Vomit = "Hns_Worm_Vomit";

	public const string SFX_Hns_Worm_SadOnTimerExpires = "Hns_Worm_SadOnTimerExpires";

	public const string SFX_Hns_Worm_SadOnWrongWordDropped = "Hns_Worm_SadOnWrongWordDropped";

	public const string SFX_Hns_ShakeDevice = "Hns_ShakeDevice";

	public const string SFX_Hns_StoryPage_Appear = "Hns_StoryPage_Appears";

	public const string SFX_Hns_StoryPage_MoveToProgressBar = "Hns_StoryPage_MoveToProgressBar";

	public const string SFX_Hns_Timer_Expiring = "Hns_Timer_Expiring";

	public const string SFX_Hns_Celebration_Small = "Hns_Celebration_Small";

	public const string SFX_Hns_Celebration_Big = "Hns_Celebration_Big";

	/// <summary>
	/// Unlike the constants above it, this is a voice line: LoadAudioClip reads it from the
	/// language folder, not from the hide and seek effect folder.
	/// </summary>
	public const string Audio_Worm_WhereAreTheWords = "Audio_Worm_WhereAreTheHidingWords";

	/// <summary>
	/// LoadAudioClip_SFX places this between Audio_SFX/ and the clip name, so it needs its trailing
	/// slash or the name would run into the folder name.
	/// </summary>
	private const string SUB_FOLDER_PATH = "Audio_HnS/";
	#endregion

	#region Chase 2.0 SFX
	/// <summary>
	/// PlayBGMusic replaces this source's clip each time, so only one music track plays at once.
	/// </summary>
	public AudioSource audioSource_BgScore;		// BG Music
	public AudioSource audioSource_Sfx;			// For SFX
	/// <summary>
	/// Holds a single looping clip: PlaySFX_Loop overwrites it, and StopSFX_Loop clears it.
	/// </summary>
	public AudioSource audioSource_SfxLoop;		// For looping SFX
	/// <summary>
	/// Voice lines reach this source both as one-shots (PlayAndUnloadWormAudio) and as an assigned
	/// clip (PlayFromClip_Async). SpeakUsingTTS_Async waits for it to go quiet before speaking.
	/// </summary>
	public AudioSource audioSource_Speak;		// Use for instructions and TTS
	public AudioSource audioSource_Sentence;	// Use for Sentence reading

	Coroutine speakCoroutine;
	public AudioManager() {
	}

	#region BGMusic Single Call Methods

	#region BookShelf

	/// <summary>
	/// Music track names that PlayBGMusic loads from the Audio_SFX/ root, with no sub folder.
	/// </summary>
	public const string BGMusic_BookShelf = "BGMusic_BookShelf";

	#endregion BookShelf

	#region Wormdance

	/// <summary>
	/// The wrappers play these two through PlaySFX_Loop, so they take the looping effect source and
	/// leave the music source alone.
	/// </summary>
	public const string BGMusic_BookAndWormDance = "BGMusic_BookAndWormDance";
	public const string BGMusic_WormDance = "BGMusic_WormDance";
	#endregion Wormdance

	#region Chase
	public const string BGMusic_Game_EndOfSentence = "BGMusic_Game_EndOfSentence";

	public const string BGMusic_Game_Chase = "BGMusic_Game_Chase";

	#endregion chase

	#region Hide And Seek Music
	public const string BGMusic_Game_HideAndSeek = "BGMusic_Game_HideAndSeek";

	public const string BGMusic_Game_HideAndSeek_Intro = "BGMusic_Game_HideAndSeek_Intro";

	public const string BGMusic_Game_Celebration = "BGMusic_Game_Celebration";
	#endregion Hide And Seek Music

	#region Story

	public const string BGMusic_IntroStory = "BGMusic_IntroStory";
	#endregion

	#endregion

	#region SFX Single Call Methods

	/// <summary>
	/// Effect names loaded from the Audio_SFX/ root; for example, SFX_Tick resolves to
	/// Audio_SFX/SFX_Tick.
	/// </summary>
	public const string SFX_TileJump = "SFX_TileJump";
	public const string SFX_EatWord = "SFX_EatWord";
	public const string SFX_LoseWord = "SFX_LoseWord";
	public const string SFX_SpeedUpToCatchWord = "SFX_SpeedUpToCatchWord";
	public const string SFX_Tick = "SFX_Tick";
	public const string SFX_MicHint = "SFX_MicHint";
	public const string SFX_MicFlip = "SFX_MicFlip";
	public const string SFX_ProgressBar = "SFX_ProgressBar";
	public const string SFX_StarCollection = "SFX_StarCollection";
	public const string SFX_CorrectAnswer = "SFX_CorrectAnswer";
	public const string SFX_EndOfBook = "SFX_EndOfBook";
	public const string SFX_Applause = "SFX_Applause";
	public const string SFX_BalloonFloat = "SFX_BalloonFloat";
	public const string SFX_CloudFloat = "SFX_CloudFloat";
	public const string SFX_EggCrack = "SFX_EggCrack";
	public const string SFX_EggRoll = "SFX_EggRoll";
	public const string SFX_Badge = "SFX_Badge";
	public const string SFX_Fireworks = "SFX_Fireworks";
	public const string SFX_ProgressBarToBook = "SFX_ProgressBarToBook";
	public const string SFX_ProgressBarUpdate = "SFX_ProgressBarUpdate";
	public const string SFX_Score = "SFX_Score";
	public const string SFX_ShowWordNameInBlank_Thud = "SFX_ShowWordNameInBlank_Thud";
	public const string SFX_StarFloating = "SFX_StarFloating";
	public const string SFX_StopTime = "SFX_StopTime";
	public const string SFX_Explode = "SFX_Explode";
	public const string SFX_Swirl = "SFX_Swirl";
	public const string SFX_SwirlAndExplode = "SFX_SwirlAndExplode";
	public const string SFX_TimerColorBurst = "SFX_TimerColorBurst";
	public const string SFX_TimerReceding = "SFX_TimerReceding";

	#region ProgressBar
	/// <summary>
	/// Each wrapper like this plays its clip once on the shared effect source; PlayOneShot lets
	/// repeated calls overlap instead of restarting the sound.
	/// </summary>
	public void Play_ProgressBar()
	{
		PlaySFX(SFX_ProgressBar, string.Empty);
	}
	public void Play_SpeedUpToCatchWord()
	{
		PlaySFX(SFX_SpeedUpToCatchWord, string.Empty);
	}
	public void Play_StarCollection()
	{
		PlaySFX(SFX_StarCollection, string.Empty);
	}
	#endregion
	public void Play_TileJump()
	{
		PlaySFX(SFX_TileJump, string.Empty);
	}
	public void Play_EatWord()
	{
		PlaySFX(SFX_EatWord, string.Empty);
	}
	public void Play_LoseWord()
	{
		PlaySFX(SFX_LoseWord, string.Empty);
	}
	public void Play_MicHint()
	{
		PlaySFX(SFX_MicHint, string.Empty);
	}
	public void PlaySFX_CorrectAnswer()
	{
		PlaySFX(SFX_CorrectAnswer, string.Empty);
	}
	public void PlaySFX_Badge()
	{
		PlaySFX(SFX_Badge, string.Empty);
	}
	public void PlaySFX_EggCrack()
	{
		PlaySFX(SFX_EggCrack, string.Empty);
	}
	public void PlaySFX_Fireworks()
	{
		PlaySFX(SFX_Fireworks, string.Empty);
	}
	public void PlaySFX_ProgressBarToBook()
	{
		PlaySFX(SFX_ProgressBarToBook, string.Empty);
	}
	public void PlaySFX_ProgressBarUpdate()
	{
		PlaySFX(SFX_ProgressBarUpdate, string.Empty);
	}
	public void PlaySFX_Score()
	{
		PlaySFX(SFX_Score, string.Empty);
	}
	public void PlaySFX_ShowWordNameInBlank_Thud()
	{
		PlaySFX(SFX_ShowWordNameInBlank_Thud, string.Empty);
	}

	public void PlaySFX_StopTime()
	{
		PlaySFX(SFX_StopTime, string.Empty);
	}
	public void PlaySFX_Swirl()
	{
		PlaySFX(SFX_Swirl, string.Empty);
	}
	public void PlaySFX_Explode()
	{
		PlaySFX(SFX_Explode, string.Empty);
	}

	public void PlaySFX_TimerColorBurst()
	{
		PlaySFX(SFX_TimerColorBurst, string.Empty);
	}
	public void PlaySFX_TimerReceding()
	{
		PlaySFX(SFX_TimerReceding, string.Empty);
	}
	/// <summary>
	/// Uses the looping source, so the sound repeats until StopSFX_Loop runs or another looping
	/// effect replaces it.
	/// </summary>
	public void PlaySFX_CloudFloat()
	{
		PlaySFX_Loop(SFX_CloudFloat, string.Empty);
	}

	public void PlaySFX_Loop_BookAndWormDance()
	{
		PlaySFX_Loop(BGMusic_BookAndWormDance, string.Empty);
	}
	public void PlaySFX_Loop_WormDance()
	{
		PlaySFX_Loop(BGMusic_WormDance, string.Empty);
	}

	public void PlaySFX_Loop_MicFlip()
	{
	}
	public void StopSFX_Loop_MicFlip()
	{
	}
	public void PlaySFX_Loop_BalloonFloat()
	{
		PlaySFX_Loop(SFX_BalloonFloat, string.Empty);
	}
	public void PlaySFX_Loop_EggRoll()
	{
		PlaySFX_Loop(SFX_EggRoll, string.Empty);
	}
	public void PlaySFX_Loop_StarFloating()
	{
		PlaySFX_Loop(SFX_StarFloating, string.Empty);
	}
	public void PlaySFX_Tick()
	{
		PlaySFX(SFX_Tick, string.Empty);
	}

	/// <summary>
	/// Plays the end-of-sentence track once with loop off, waits for it to stop, then starts the
	/// looping chase music on the same source. With music off it ends at once and neither track
	/// plays. Pausing or stopping the music source during the wait makes isPlaying false, which
	/// ends the wait and starts the chase music.
	/// </summary>
	public System.Collections.IEnumerator PlayBGM_EndOfSentence_Async()
	{
		if(Settings.instance.playMusic){
			audioSource_BgScore.loop = false;
			audioSource_BgScore.clip = LoadAudioClip_SFX(BGMusic_Game_EndOfSentence, string.Empty);
			audioSource_BgScore.Play();

			while(audioSource_BgScore.isPlaying){
				yield return new WaitForEndOfFrame();
			}
			PlayBGM_Chase();
		}
	}

	#endregion

	/// <summary>
	/// Voice line names for PlayCongratulatoryAudio, read from the language folder.
	/// </summary>
	List<string> AUDIO_NAME_CONGRATULATE = new List<string>() {
		"ExcellentJob",
		"YouAreBecomingReallyGoodAtThis",
		"YouAreAlmostThere"
	};

	public void PlaySFX_EndOfBook()
	{
		PlaySFX(SFX_EndOfBook, string.Empty);
	}

	public void PlaySFX_Applause()
	{
		PlaySFX(SFX_Applause, string.Empty);
	}

	public const string Audio_YouSay = "YouSay";
	public const string Audio_ThankYou = "ThankYou";

	public System.Collections.IEnumerator PlayAudioAsync_YouSay()
	{
		yield return StartCoroutine(PlayAndUnloadWormAudio(LoadAudioClip(Audio_YouSay)));
	}

	public System.Collections.IEnumerator PlayAudioAsync_ThankYou()
	{
		// Float Random.Range includes both ends, so the value lies between 1.1 and 2.9 and
		// flooring gives 1 or 2: the clip loaded is ThankYou_1 or ThankYou_2.
		int suffix = Mathf.FloorToInt(UnityEngine.Random.Range(1.1f, 2.9f));
		yield return StartCoroutine(PlayAndUnloadWormAudio(LoadAudioClip(Audio_ThankYou + "_" + suffix)));
	}

	public System.Collections.IEnumerator PlayCongratulatoryAudio()
	{
		if (AUDIO_NAME_CONGRATULATE.Count > 0)
		{
			// Integer Random.Range excludes the upper bound, so with three names the index is 0, 1
			// or 2. An empty list skips playback, and the coroutine only yields one frame.
			int randomIndex = UnityEngine.Random.Range(0, AUDIO_NAME_CONGRATULATE.Count);
			string fileName = AUDIO_NAME_CONGRATULATE[randomIndex];
			yield return StartCoroutine(PlayAudioAsync(fileName));
		}
		yield return null;
	}

	/// <summary>
	/// Loads clipName from the language folder, plays it on the speak source and unloads it
	/// afterwards. A missing clip ends the coroutine without waiting.
	/// </summary>
	public System.Collections.IEnumerator PlayAudioAsync(string clipName)
	{
		yield return StartCoroutine(PlayAndUnloadWormAudio(LoadAudioClip(clipName)));
	}

	#region Story CutScene

	List<string> AUDIO_NAMES_CUTSCENE = new List<string>() {
		"Audio_Story_FirstPara",
		"Audio_Story_SecondPara"
	};

	public List<AudioClip> LoadCutSceneNarrations()
	{
		return LoadCutSceneNarrations(AUDIO_NAMES_CUTSCENE);
	}

	/// <summary>
	/// Loads the names in order and keeps null results, so each list index matches its name index.
	/// Unlike clips played through PlayAndUnloadWormAudio, these clips are not unloaded here.
	/// </summary>
	public List<AudioClip> LoadCutSceneNarrations(List<string> audioClipNames)
	{		
		List<AudioClip> audios = new List<AudioClip>();
		foreach (string name in audioClipNames)
		{
			AudioClip _loadedClip = LoadAudioClip(name);
			audios.Add(_loadedClip);
		}
		return audios;
	}

	public void PlayBGMusic_IntroCutScene_StoryNarration()
	{
		if(Settings.instance.playMusic){
			PlayBGMusic(BGMusic_IntroStory);
		}
	}

	#endregion Story CutScene

	#region Hide And Seek Audio
	/// <summary>
	/// Sends hide and seek effects through the shared PlaySFX path, with Audio_HnS/ as the sub
	/// folder.
	/// </summary>
	void PlaySFX_HnS(string fileName) {
		PlaySFX(fileName, SUB_FOLDER_PATH);
	}
	void PlaySFX_Loop_HnS(string fileName) {
		PlaySFX_Loop(fileName, SUB_FOLDER_PATH);
	}

	public void PlaySFX_Hns_BlankTile_Appear() {
		PlaySFX_HnS(SFX_Hns_BlankTile_Appear);
	}

	public void PlaySFX_Hns_BlankTile_OldDisappearAndNewAppear() {
		PlaySFX_HnS(SFX_Hns_BlankTile_OldDisappearAndNewAppear);
	}

	public void PlaySFX_Hns_Word_ChangeForm() {
		PlaySFX_HnS(SFX_Hns_Word_ChangeForm);
	}

	/// <summary>
	/// The drag sound loops on the looping source and keeps playing until StopSFX_Loop runs.
	/// </summary>
	public void PlaySFX_Hns_Word_Dragging() {
		PlaySFX_Loop_HnS(SFX_Hns_Word_Drag);
	}

	public void PlaySFX_Hns_Word_DropInBlankTile() {
		PlaySFX_HnS(SFX_Hns_Word_DropInBlankTile);
	}

	public void PlaySFX_Hns_Word_ScurryToHide() {
		PlaySFX_HnS(SFX_Hns_Word_ScurryToHide);
	}

	public void PlaySFX_Hns_Word_SpeechBubbleAppear() {
		PlaySFX_HnS(SFX_Hns_Word_SpeechBubbleAppear);
	}

	public void PlaySFX_Hns_Word_SpeechBubbleDisappear() {
		PlaySFX_HnS(SFX_Hns_Word_SpeechBubbleDisappear);
	}

	public System.Collections.IEnumerator PlayAudioAsync_Worm_WhereAreTheWords()
	{
		yield return StartCoroutine(PlayAndUnloadWormAudio(LoadAudioClip(Audio_Worm_WhereAreTheWords)));
	}
		
	public void PlaySFX_Hns_Worm_AppearFromGround() {
		PlaySFX_HnS(SFX_Hns_Worm_AppearFromGround);
	}

	public void PlaySFX_Hns_Worm_EatingWord() {
		PlaySFX_HnS(SFX_Hns_Worm_EatingWord);
	}

	public void PlaySFX_Hns_Worm_LickingLips() {
		PlaySFX_HnS(SFX_Hns_Worm_LickingLips);
	}

	public void PlaySFX_Hns_Worm_Vomit() {
		PlaySFX_HnS(SFX_Hns_Worm_Vomit);
	}
	public void PlaySFX_Hns_Worm_Burp() {
		PlaySFX_HnS(SFX_Hns_Worm_Burp);
	}

	public void PlaySFX_Hns_Worm_SadOnTimerExpires() {
		PlaySFX_HnS(SFX_Hns_Worm_SadOnTimerExpires);
	}

	public void PlaySFX_Hns_Worm_SadOnWrongWordDropped() {
		PlaySFX_HnS(SFX_Hns_Worm_SadOnWrongWordDropped);
	}

	public void PlaySFX_Hns_ShakeDevice() {
		PlaySFX_HnS(SFX_Hns_ShakeDevice);
	}

	public void PlaySFX_Hns_Timer_Expiring() {
		PlaySFX_HnS(SFX_Hns_Timer_Expiring);
	}

	public void PlaySFX_Hns_StoryPage_Appear() {
		Debug.Log("PlaySFX_Hns_StoryPage_Appear");
		PlaySFX_HnS(SFX_Hns_StoryPage_Appear);
	}

	public void PlaySFX_Hns_StoryPage_MoveToProgressBar() {
		Debug.Log("PlaySFX_Hns_StoryPage_MoveToProgressBar");
		PlaySFX_HnS(SFX_Hns_StoryPage_MoveToProgressBar);
	}

	public void PlaySFX_Hns_Celebration_Big() {
		Debug.Log("PlaySFX_Hns_Celebration_Big");
		PlaySFX_HnS(SFX_Hns_Celebration_Big);
	}

	public void PlaySFX_Hns_Celebration_Small() {
		Debug.Log("PlaySFX_Hns_Celebration_Small");
		PlaySFX_HnS(SFX_Hns_Celebration_Small);
	}
	#endregion

	#region Fallback Generic Audio

	public const string Audio_ImChongChong = "ImChongChong";

	public System.Collections.IEnumerator PlayAudioAsync_ImChongChong()
	{
		yield return StartCoroutine(PlayAndUnloadWormAudio(LoadAudioClip(Audio_ImChongChong)));
	}

	public const string Audio_HelpMeCatchTheWords = "HelpMeCatchTheWords";

	public System.Collections.IEnumerator PlayAudioAsync_HelpMeCatchTheWords()
	{
		int suffix = Mathf.FloorToInt(UnityEngine.Random.Range(1.1f, 2.9f));
		// Same suffix rule as the thank-you line: HelpMeCatchTheWords_1 or HelpMeCatchTheWords_2.
		yield return StartCoroutine(PlayAndUnloadWormAudio(LoadAudioClip(Audio_HelpMeCatchTheWords + "_" + suffix)));
	}
	#endregion

	#region Worm Animation and Screen Transition SFX
	public const string SFX_HeartBeat = "SFX_HeartBeat";
	public const string SFX_Mouse = "SFX_Mouse";
	public void PlaySFX_ScreenTransition() {
		PlaySFX(SFX_ScreenTransition, string.Empty);
	}
	public const string SFX_ScreenTransition = "SFX_ScreenTransition";

	#endregion

	#region ALWAYS ADD NEW SOUND CLIPS AFTER THIS LINE, using alphabetical ordering
	#region Book

	public const string SFX_BookFalling = "SFX_BookFalling";
	public const string SFX_BookThud = "SFX_BookThud";

	#region Shelf

	public const string SFX_Click = "SFX_Click";

	public const string SFX_OpenBook_1 = "SFX_OpenBook_1";
	public const string SFX_OpenBook_2 = "SFX_OpenBook_2";
	public const string SFX_PageTurn = "SFX_PageTurn";

	public const string SFX_PushBook = "SFX_PushBook";


	public const string SFX_TapOnReadButton = "SFX_TapOnReadButton";

	public const string SFX_WordRunnigOutOfBook = "SFX_WordRunnigOutOfBook";

	#region Chase
	/// <summary>
	/// Plays the effect, then waits while the effect source reports playing. Other one-shots share
	/// that source, so the wait also covers any effect still sounding on it. With effects turned
	/// off nothing plays, and the coroutine ends after one frame.
	/// </summary>
	public System.Collections.IEnumerator Play_WordRunnigOutOfBook_Async()
	{
		PlaySFX(SFX_WordRunnigOutOfBook, string.Empty);
		while (audioSource_Sfx.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForEndOfFrame();
	}
	#endregion
	#endregion

	#region OnBoarding
	public const string Audio_Onboarding_Begin = "Onboarding_Begin";
	public const string Audio_Onboarding_Complete = "Onboarding_Complete";

	public System.Collections.IEnumerator PlayAudioAsync_Onboarding_Begin()
	{
		yield return StartCoroutine(PlayAndUnloadWormAudio(LoadAudioClip(Audio_Onboarding_Begin)));
	}
	public System.Collections.IEnumerator PlayAudioAsync_Onboarding_Complete()
	{
		yield return StartCoroutine(PlayAndUnloadWormAudio(LoadAudioClip(Audio_Onboarding_Complete)));
	}
	#endregion
	#endregion
	#endregion

	/// <summary>
	/// Plays the clip once when effects are enabled. The clip is fetched from Resources on every
	/// call; nothing here caches or unloads it.
	/// </summary>
	public void PlaySFX(string clipName, string subFolderPath = "") {
		if(Settings.instance.playSFX) {
			audioSource_Sfx.PlayOneShot(LoadAudioClip_SFX(clipName, subFolderPath));
		}
	}

	/// <summary>
	/// Replaces the looping source's clip, so at most one looping effect plays at a time; starting
	/// a second one ends the first.
	/// </summary>
	public void PlaySFX_Loop(string clipName, string subFolderPath = "") {
		if(Settings.instance.playSFX) {
			AudioClip c = LoadAudioClip_SFX(clipName, subFolderPath);
			audioSource_SfxLoop.clip = c;
			audioSource_SfxLoop.loop = true;
			audioSource_SfxLoop.Play();
		}
	}

	/// <summary>
	/// Acts only while the source is playing; after stopping, it clears both clip and loop.
	/// </summary>
	public void StopSFX_Loop() {
		if(audioSource_SfxLoop.isPlaying) {
			audioSource_SfxLoop.Stop();
			audioSource_SfxLoop.clip = null;
			audioSource_SfxLoop.loop = false;
		}

	}

	public void PlayAudio_Hint() {
	}

	public void StopAudio_Hint() {
	}
	#endregion

	#region BGMusic

	// --Chase Theme
	public void PlayBGM_BookShelf()
	{
		PlayBGMusic(BGMusic_BookShelf);
	}

	public void PlayBGM_Chase() {
		PlayBGMusic(BGMusic_Game_Chase);
	}

	// -- HideAndSeek Theme
	public void PlayBGM_HideAndSeek_Intro() {
		PlayBGMusic(BGMusic_Game_HideAndSeek_Intro);
	}

	public void PlayBGM_HideAndSeek() {
		PlayBGMusic(BGMusic_Game_HideAndSeek);
	}

	#region Private

	// -- General functions
	public void PlayBGMusic(string clipName)
	{
		// Forces looping on, which restores normal looping after PlayBGM_EndOfSentence_Async has
		// set loop to false.
		if(Settings.instance.playMusic)
		{
			audioSource_BgScore.loop = true;
			audioSource_BgScore.clip = LoadAudioClip_SFX(clipName, string.Empty);
			audioSource_BgScore.Play();
		}
	}

	/// <summary>
	/// Pausing keeps the clip assigned, which is what lets ResumeBGMusic continue the track instead
	/// of restarting it.
	/// </summary>
	public void PauseBGMusic()
	{
		if(Settings.instance.playMusic) {
			audioSource_BgScore.Pause();
		}
	}

	/// <summary>
	/// Not gated by playMusic. Clearing the clip is how ResumeBGMusic tells a stopped track from a
	/// paused one.
	/// </summary>
	public void StopBGMusic()
	{
		if(audioSource_BgScore != null) {
			audioSource_BgScore.Stop();
			audioSource_BgScore.clip = null;
		}
	}

	/// <summary>
	/// A null clip means the music was stopped, so the track restarts for the current screen: the
	/// bookshelf theme on BookShelf, the chase theme on GamePlay, and nothing on any other screen.
	/// A clip still assigned means the music was paused, so UnPause continues it.
	/// </summary>
	public void ResumeBGMusic()
	{
		if(Settings.instance.playMusic) {
			if(audioSource_BgScore.clip == null) {
				if(ScreenManager.instance.currentScreen == Screens.BookShelf) {
					PlayBGM_BookShelf();
				}
				else if(ScreenManager.instance.currentScreen == Screens.GamePlay) {
					PlayBGM_Chase();
				}
			}
			else {
				audioSource_BgScore.UnPause();
			}
		}
	}



	#endregion

	#endregion

	#region Clips and ScreenPopup Methods
	/// <summary>
	/// Builds the path as Audio_SFX/ plus sub folder plus name; for example, Hns_Worm_Vomit via
	/// PlaySFX_HnS gives Audio_SFX/Audio_HnS/Hns_Worm_Vomit. The as cast yields null when the asset
	/// is missing or is not an AudioClip; the error is logged and null is returned.
	/// </summary>
	AudioClip LoadAudioClip_SFX(string clipName, string subFolderPath = "") {
		string folderPath = "Audio_SFX/" + subFolderPath;

		string resourcePath = folderPath + clipName;
		AudioClip clip = Resources.Load(resourcePath) as AudioClip;
		if(clip != null) {
			DebugExtension.Log("Loaded audio clip from Resource path :" + resourcePath);

		}
		else {
			DebugExtension.LogError("Cannot load audio clip from Resource path :" + resourcePath);
		}
		return clip;
	}

	/// <summary>
	/// Chinese is the starting folder, so any language that is neither default reads from
	/// Audio/Chinese/; the Chinese branch only restates that default.
	/// </summary>
	AudioClip LoadAudioClip(string clipName) {
		string folderPath = "Audio/Chinese/";
		if(Settings.instance.IsDefaultChinese()) {
			folderPath = "Audio/Chinese/";
		}
		else if(Settings.instance.IsDefaultEnglish()) {
			folderPath = "Audio/English/";
		}

		string resourcePath = folderPath + clipName;
		AudioClip clip = Resources.Load(resourcePath) as AudioClip;
		if(clip != null) {
			DebugExtension.Log("Loaded audio from :" + resourcePath);
		}
		else {
			DebugExtension.LogError("Audio does not exist in path :" + resourcePath);
		}
		return clip;
	}

	/// <summary>
	/// Plays a voice clip once on the speak source, waits for it to end, then schedules an unload
	/// in a coroutine the caller does not wait for. After the unload, a later request for the same
	/// name loads it again through Resources. A null clip ends at once with nothing played.
	/// </summary>
	IEnumerator PlayAndUnloadWormAudio(AudioClip clip) {
		if(clip != null) {
			audioSource_Speak.PlayOneShot(clip);
			while (audioSource_Speak.isPlaying) {
				yield return new WaitForEndOfFrame();
			}
			//Unload asset to save memory
			StartCoroutine(UnloadAudioClip_Async(clip));
		}
	}

	/// <summary>
	/// WaitForSeconds counts scaled time, so with Time.timeScale at zero the unload waits until
	/// time runs again.
	/// </summary>
	IEnumerator UnloadAudioClip_Async(AudioClip clip) {
		yield return new WaitForSeconds(0.2f);
		UnloadAudioClip(clip);
	}

	void UnloadAudioClip(AudioClip clip) {
		Resources.UnloadAsset(clip);
	}

	/// <summary>
	/// The first instance claims the static field and survives scene loads. A later instance
	/// destroys only this component, not its GameObject, so the other components on that object
	/// stay in the scene.
	/// </summary>
	void MakeSingleton() {
		if(instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else {
			Destroy(this);
		}
	}
	#endregion

	#region TO DELETE

	#region NotBeingUsed

	#region BookSelection
	public void Play_BookFalling()
	{
		PlaySFX(SFX_BookFalling, string.Empty);
	}
	public void Play_BookThud()
	{
		PlaySFX(SFX_BookThud, string.Empty);
	}


	#region  ShelfScreen
	public void Play_ButtonClick()
	{
		Debug.Log("PlayAudio_ButtonClick");
		PlaySFX(SFX_Click, string.Empty);
	}

	public void Play_OpenBook()
	{
		PlaySFX(SFX_OpenBook_1, string.Empty);
	}

	public void Play_PageTurn()
	{
		PlaySFX(SFX_PageTurn, string.Empty);
	}

	public void Play_PushBook()
	{
		PlaySFX(SFX_PushBook, string.Empty);
	}

	public void Play_TapOnReadButton()
	{
		PlaySFX(SFX_TapOnReadButton, string.Empty);
	}

	public void Play_WordRunnigOutOfBook()
	{
		PlaySFX(SFX_WordRunnigOutOfBook, string.Empty);
	}
	#endregion ShelfScreen

	
	#endregion BookSelection

	#endregion not being used

	#region Speaking
	/// <summary>
	/// Stops the stored speak coroutine if there is one, then halts the speak and sentence sources.
	/// TTS speech started by SpeakUsingTTS_Async is not stopped here.
	/// </summary>
	public void StopSpeaking() {
		if(speakCoroutine != null) {
			StopCoroutine(speakCoroutine);
			speakCoroutine = null;
		}
		if(audioSource_Speak.isPlaying)
			audioSource_Speak.Stop();
		if(audioSource_Sentence.isPlaying)
			audioSource_Sentence.Stop();
	}
	#endregion

	#endregion to delete

	#region Speaking

	/// <summary>
	/// Prefers a prepared clip fetched with ILoadAssets.LoadBundle from filePath, and falls back to
	/// text to speech of textToSpeak when no clip comes back. Both branches are yielded, so the
	/// caller resumes only after the speech ends.
	/// </summary>
	public System.Collections.IEnumerator SpeakSentence_Async(string filePath, string textToSpeak, Language language) {
		AudioClip clip = ILoadAssets.LoadBundle<AudioClip>(filePath);
		if(clip != null) {
			yield return StartCoroutine(PlayFromClip_Async(clip));
		}
		else {
			yield return StartCoroutine(SpeakUsingTTS_Async(textToSpeak, language));
		}
	}

	/// <summary>
	/// The clip must not be null, since its loadState is read first. Playing it as the assigned
	/// clip lets Stop cut it off. The two frame waits come before the isPlaying poll, giving the
	/// source frames to start. onFinished runs only if the coroutine reaches its end, not if it is
	/// stopped.
	/// </summary>
	public System.Collections.IEnumerator PlayFromClip_Async(AudioClip clip, System.Action onFinished=null) {
		while(clip.loadState == AudioDataLoadState.Loading)
			yield return new WaitForEndOfFrame();

		audioSource_Speak.clip = clip;
		audioSource_Speak.Play();

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		while (audioSource_Speak.isPlaying) {
			yield return new WaitForEndOfFrame();
		}
		if (onFinished != null)
			onFinished();
	}

	/// <summary>
	/// Waits for any clip on the speak source to finish so the two voices do not overlap, then asks
	/// TTSManager to speak. It polls isSpeaking after two frames and calls onFinished once speech
	/// reports done.
	/// </summary>
	public System.Collections.IEnumerator SpeakUsingTTS_Async(string sentence, Language language, System.Action onFinished = null, bool isSqueaky=false) {
		while (audioSource_Speak.isPlaying) {
			yield return new WaitForEndOfFrame();
		}

		TTSManager tts = TTSManager.instance;
		tts.Speak(sentence, language, false);

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		while (tts.isSpeaking()) {
			yield return new WaitForEndOfFrame();
		}
		if (onFinished != null)
			onFinished();
	}

	/// <summary>
	/// Stops one voice per call. A playing speak source takes priority, and TTS is cut off, by
	/// issuing Speak with an empty string, only when that source was idle.
	/// </summary>
	public void StopSpeakingSentence()
	{
		if (audioSource_Speak.isPlaying) {
			audioSource_Speak.Stop();
		}
		else {
			TTSManager tts = TTSManager.instance;
			if (tts.isSpeaking()) {
				tts.Speak(string.Empty, Language.English, false);
			}
		}
	}

	#endregion

	#region User recorded Audio Methods


	/// <summary>
	/// Starts PlayAudio without yielding on it and returns after one frame, so a caller yielding on
	/// this does not wait for the recording to finish.
	/// </summary>
	public IEnumerator SpeakUserRecordedAudio(Dictionary<string, object> item) {
		StartCoroutine(PlayAudio(item));
		yield return null;
	}

	public Dictionary<string, Dictionary<string, string>> RecordedData = new Dictionary<string, Dictionary<string, string>>();

	/// <summary>
	/// Splits the page text into entries in page.TextToPlay, keyed 0, 1, 2 in reading order. Plain
	/// words collect into one entry with isLearnt false until a learning element breaks the run.
	/// Each element gets its own entry with its recording path, best score, duration and start
	/// time. Example: for "the big cat sat" with "big cat" as the only element, entries are 0 "
	/// the", 1 "big cat" (learnt), 2 " sat", and the method returns true.
	/// </summary>
	public bool GenerateLEInfo(MPage page)
	{
		string str = StringUtil.TrimPunctuation(page.GetText().Trim());
		bool hasRecordedAudio = false;
		string totalDefaultText =string.Empty;
		page.TextToPlay = new SortedDictionary<int, Dictionary<string,object>>();
		int i = 0;
		// Loop through and find LE
		while(!str.Equals(string.Empty))
		{
			string t = string.Empty;
			Dictionary<string,object> dict = GetLEInfo(str);
			if(dict == null){
				//Not LE ( Just get first word)
				int index = str.IndexOf(" ");
				if(index>-1) {
					t = str.Remove(index);
				}
				else {
					t = str;
				}
				// Each plain word is added with a leading space, so plain entries start with a
				// space, as in " the".
				totalDefaultText += (" " + t);
			}
			else{
				//Is LE
				t = (string) dict["Text"];
				// Pending plain words are flushed into their own entry before the element, so key
				// order follows the page order.
				if(!totalDefaultText.Equals(string.Empty)) {
					page.TextToPlay[i] = new Dictionary<string, object>();
					page.TextToPlay[i]["text"] = totalDefaultText;
					page.TextToPlay[i]["isLearnt"] = false;
					i++;
				}
				// Save the Learnt part in the TextToPlay
				page.TextToPlay[i] = new Dictionary<string, object>();
				page.TextToPlay[i]["text"] = (string) dict["Text"];
				page.TextToPlay[i]["isLearnt"] = true;
				page.TextToPlay[i]["audio"] = (string) dict[LearningElementState.AudioPath.ToString()];
				page.TextToPlay[i]["bestScore"] = System.Convert.ToInt32(dict[LearningElementState.BestScore.ToString()]);
				// Stored as boxed floats because PlayAudio unboxes duration and startTime with
				// (float) casts, which fail for any other boxed type.
				page.TextToPlay[i]["duration"] = System.Convert.ToSingle(dict[LearningElementState.Duration.ToString()]);
				page.TextToPlay[i]["startTime"] = System.Convert.ToSingle(dict[LearningElementState.StartTime.ToString()]);
				i++;
				totalDefaultText = string.Empty;
				hasRecordedAudio = true;
			}
			// Removes the consumed text t from the front of the remaining string; the loop ends
			// once that string is empty.
			str = StringUtil.TrimStart(str, t).Trim();
		}
		// Flushes plain words left after the last element; i already points past the last entry
		// written.
		if(!totalDefaultText.Equals(string.Empty)) {
			page.TextToPlay[i] = new Dictionary<string, object>();
			page.TextToPlay[i]["text"] = totalDefaultText;
			page.TextToPlay[i]["isLearnt"] = false;
		}

		return hasRecordedAudio;
	}

	/// <summary>
	/// Only learnt entries play; plain entries end at once. The recording is fetched with WWW from
	/// the stored path, and a load error is only logged. The clip is decoded non-3D and streamed,
	/// as AUDIOQUEUE on iPhone and as WAV elsewhere, then played on the sentence source until it
	/// stops, after which the loader is disposed.
	/// </summary>
	public IEnumerator PlayAudio(Dictionary<string, object> item)
	{
		if((bool)item["isLearnt"])
		{
			string filePath = (string)item["audio"];
			Debug.Log(filePath);
			WWW audioLoader = new WWW(filePath);

			float startTime = (float) item["startTime"];
			float duration = (float) item["duration"];
			while (!audioLoader.isDone) yield return null;

			if(audioLoader.error != null){	
				Debug.Log("error is " + audioLoader.error);
			}

			if(Application.platform == RuntimePlatform.IPhonePlayer)
				audioSource_Sentence.clip = audioLoader.GetAudioClip(false, true, AudioType.AUDIOQUEUE);
			else
				audioSource_Sentence.clip = audioLoader.GetAudioClip(false, true, AudioType.WAV);


			if(audioSource_Sentence.clip != null){
				audioSource_Sentence.Play();
				while (audioSource_Sentence.isPlaying) {
					yield return new WaitForEndOfFrame();
				}
			}
			audioLoader.Dispose();
		}
	}

	/// <summary>
	/// Accepts text only if the app state controller returns a dictionary whose Status is at least
	/// LearningElementStatus.Learning, then adds a Text key to that dictionary. Otherwise it
	/// retries with StringUtil.RemoveLastWord(text), returning null at an empty string, so longer
	/// candidates are tried first. Example: "big cat sat" is tried before "big cat".
	/// </summary>
	private Dictionary<string,object> GetLEInfo(string text)
	{
		if(text.Equals(string.Empty))
			return null;

		Dictionary<string, object> dict = GameInitManager.instance.stateManager.appStateController.GetLearningElementDict(text); 
		if(dict != null) {

			if(System.Convert.ToInt32(dict[LearningElementState.Status.ToString()]) >= (int)LearningElementStatus.Learning){
				// Add the text to the dictionary
				dict["Text"] = text;
				return dict;
			}
		}

		return GetLEInfo(StringUtil.RemoveLastWord(text));
	}
	#endregion

}
