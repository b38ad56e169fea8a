/*
 * Holds the app's preferences in one scene-surviving singleton, loading them from PlayerPrefs on
 * Awake and writing them back with SaveSettings. On first run, with no SETTINGS_SAVED key,
 * defaults are applied and saved at once, which writes that key. After that, RetriveSettings reads
 * each key that exists; bools are stored as strings and thresholds as floats. The app language is
 * pushed to SmartLocalization at startup and on every change of the language property. Helpers map
 * Language values to locale codes and pick word-list file names by target language.
 */
using UnityEngine;
public class Settings : MonoBehaviour
{
    public static Settings instance;

    #region Constants

    public const int HS_MAX_WORDS_COUNT = 4;
    public const string COVER_IMAGE_REFERENCE_RESOLUTION = "768*1136";

    #endregion Constants

    #region PlayerPrefsKeys

    /// <summary>
    /// PlayerPrefs key names; changing any string makes values saved under the old name unreadable.
    /// </summary>
    public const string APP_VERSION = "APP_VERSION";
    public const string SETTINGS_PLAY_MUSIC = "SETTINGS_PLAY_MUSIC";
    public const string SETTINGS_PLAY_SFX = "SETTINGS_PLAY_SFX";
    public const string SETTINGS_USE_CUDLR = "SETTINGS_USE_CUDLR";
    public const string SETTINGS_DEBUGMODE = "SETTINGS_DEBUGMODE";
    public const string SETTINGS_PLAY_USER_AUDIO = "SETTINGS_PLAY_USER_AUDIO";
    public const string SETTINGS_SHOW_PRE_STORY_INTRO = "SETTINGS_SHOW_PRE_STORY_INTRO";
    public const string SETTINGS_SHOW_SKIP_PUZZLE_BUTTON = "SETTINGS_SHOW_SKIP_PUZZLE_BUTTON";
    public const string SETTINGS_SAVED = "SETTINGS_SAVED";
    public const string LANGUAGE = "LANGUAGE";
    public const string SETTINGS_TARGET_LANGUAGE = "SETTINGS_TARGET_LANGUAGE";
    public const string SETTINGS_SRCLIENT = "SETTINGS_SRCLIENT";
    public const string SETTINGS_BIG_WIN_THRESHOLD = "SETTINGS_BIG_WIN_THRESHOLD";
    public const string SETTINGS_SMALL_WIN_THRESHOLD = "SETTINGS_SMALL_WIN_THRESHOLD";

    #endregion PlayerPrefsKeys

    // Settings
    private bool _enableDebugMode, _playUserAudio, _useCUDLR;
    /// <summary>
    /// Loading code writes _language directly, bypassing the setter that would save and switch
    /// localization mid-load.
    /// </summary>
    private Language _language, _targetLanguage;
    private SRClient _srClient;
    private float _bigWinThreshold, _smallWinThreshold;
    private bool _showTestButtons;

    /// <summary>
    /// These initializers are the values used when no saved key overrides them.
    /// </summary>
    private bool _playMusic = true;
    private bool _playSFX = true;

    private bool _showPreStoryIntro = true;

    /// <summary>
    /// instance is assigned before Initialize, so code reached during loading can already use
    /// Settings.instance.
    /// </summary>
    private void MakeSingleton()
    {
        if (instance == null)
        {
            instance = this;
            Initialize();
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }


    private void Awake()
    {
        MakeSingleton();
    }

    /// <summary>
    /// SetSmartLocalizationLanguage runs after either branch, so localization always starts in the
    /// loaded or default language.
    /// </summary>
    public void Initialize()
    {
        if (PlayerPrefs.HasKey(SETTINGS_SAVED))
        {
            RetriveSettings();
        }
        else
        {
            SetDefaultSettings();
            SaveSettings();
        }

        SetSmartLocalizationLanguage();
    }

    #region Setting_MetaData

    /// <summary>
    /// Built on each read and ends with a slash, so file names can be appended directly.
    /// </summary>
    public string resourcePath_Book
    {
        get { return Application.persistentDataPath + "/Books/"; }
    }

    public bool playMusic { get { return _playMusic; } set { _playMusic = value; } }
    public bool playSFX { get { return _playSFX; } set { _playSFX = value; } }
    public bool useCUDLR { get { return _useCUDLR; } set { _useCUDLR = value; } }
    /// <summary>
    /// Every assignment saves all settings and switches the localization language, even when the
    /// value is unchanged.
    /// </summary>
    public Language language { get { return _language; } set { _language = value; OnAppLanguageChange(); } }
    public Language targetLanguage { get { return _targetLanguage; } set { _targetLanguage = value; } }
    public SRClient srClient { get { return _srClient; } set { _srClient = value; } }
    public bool DebugModeEnabled { get { return _enableDebugMode; } set { _enableDebugMode = value; } }
    public bool PlayUserAudio { get { return _playUserAudio; } set { _playUserAudio = value; } }
    public bool ShowTestButtons { get { return _showTestButtons; } set { _showTestButtons = value; } }
    public bool ShowPreStoryIntro { get { return _showPreStoryIntro; } set { _showPreStoryIntro = value; } }
    public float BigWinThreshold { get { return _bigWinThreshold; } set { _bigWinThreshold = value; } }
    public float SmallWinThreshold { get { return _smallWinThreshold; } set { _smallWinThreshold = value; } }

    #endregion Setting_MetaData

    #region Set_Retrive_Save_Settings

    /// <summary>
    /// SetAppLanguage reads the LANGUAGE key and falls back to Chinese when it is absent.
    /// _enableDebugMode, _playUserAudio and _showPreStoryIntro are not touched here, so they keep
    /// their current values: false, false and true at first startup.
    /// </summary>
    public void SetDefaultSettings()
    {
        _playMusic = true;
        _playSFX = true;
        _showTestButtons = false;
        _useCUDLR = false;
        _targetLanguage = Language.English;
        _srClient = SRClient.Azure;
        _bigWinThreshold = 0;
        _smallWinThreshold = 0;
        SetAppLanguage();
    }
    /// <summary>
    /// Presets are applied first, so a missing key keeps them. bool.TryParse accepts "True"/"False"
    /// in any letter case but sets false on failure. A malformed stored value therefore turns
    /// _showPreStoryIntro from its preset true into false.
    /// </summary>
    public void RetriveSettings()
    {
        _playMusic = true;
        _playSFX = true;
        _showTestButtons = false;
        _enableDebugMode = false;
        _playUserAudio = false;
        _showPreStoryIntro = true;

        if (PlayerPrefs.HasKey(SETTINGS_PLAY_MUSIC))
        {
            bool.TryParse(PlayerPrefs.GetString(SETTINGS_PLAY_MUSIC), out _playMusic);
        }
        if (PlayerPrefs.HasKey(SETTINGS_PLAY_SFX))
        {
            bool.TryParse(PlayerPrefs.GetString(SETTINGS_PLAY_SFX), out _playSFX);
        }
        if (PlayerPrefs.HasKey(SETTINGS_DEBUGMODE))
        {
            bool.TryParse(PlayerPrefs.GetString(SETTINGS_DEBUGMODE), out _enableDebugMode);
        }
        if (PlayerPrefs.HasKey(SETTINGS_PLAY_USER_AUDIO))
        {
            bool.TryParse(PlayerPrefs.GetString(SETTINGS_PLAY_USER_AUDIO), out _playUserAudio);
        }
        if (PlayerPrefs.HasKey(SETTINGS_SHOW_SKIP_PUZZLE_BUTTON))
        {
            // ShowTestButtons is stored under the skip-puzzle key; SaveSettings writes the same
            // pairing.
            bool.TryParse(PlayerPrefs.GetString(SETTINGS_SHOW_SKIP_PUZZLE_BUTTON), out _showTestButtons);
        }
        if (PlayerPrefs.HasKey(SETTINGS_USE_CUDLR))
        {
            bool.TryParse(PlayerPrefs.GetString(SETTINGS_USE_CUDLR), out _useCUDLR);
        }
        if (PlayerPrefs.HasKey(SETTINGS_TARGET_LANGUAGE))
        {
            _targetLanguage = GetLanguageFromString(PlayerPrefs.GetString(SETTINGS_TARGET_LANGUAGE));
        }
        if (PlayerPrefs.HasKey(SETTINGS_SRCLIENT))
        {
            _srClient = GetSRClientFromString(PlayerPrefs.GetString(SETTINGS_SRCLIENT));
        }
        if (PlayerPrefs.HasKey(SETTINGS_BIG_WIN_THRESHOLD))
        {
            _bigWinThreshold = PlayerPrefs.GetFloat(SETTINGS_BIG_WIN_THRESHOLD);
        }
        if (PlayerPrefs.HasKey(SETTINGS_SMALL_WIN_THRESHOLD))
        {
            _smallWinThreshold = PlayerPrefs.GetFloat(SETTINGS_SMALL_WIN_THRESHOLD);
        }
        if (PlayerPrefs.HasKey(SETTINGS_SHOW_PRE_STORY_INTRO))
        {
            bool.TryParse(PlayerPrefs.GetString(SETTINGS_SHOW_PRE_STORY_INTRO), out _showPreStoryIntro);
        }
        SetAppLanguage();
    }
    /// <summary>
    /// Writes every setting, including LANGUAGE and the SETTINGS_SAVED marker that Initialize
    /// checks. PlayerPrefs keeps these in memory until it is saved to disk, for example on
    /// application quit.
    /// </summary>
    public void SaveSettings()
    {
        PlayerPrefs.SetString(SETTINGS_PLAY_MUSIC, _playMusic.ToString());
        PlayerPrefs.SetString(SETTINGS_PLAY_SFX, _playSFX.ToString());
        PlayerPrefs.SetString(SETTINGS_DEBUGMODE, _enableDebugMode.ToString());
        PlayerPrefs.SetString(SETTINGS_PLAY_USER_AUDIO, _playUserAudio.ToString());
        PlayerPrefs.SetString(SETTINGS_SHOW_SKIP_PUZZLE_BUTTON, _showTestButtons.ToString());
        PlayerPrefs.SetString(LANGUAGE, _language.ToString());
        PlayerPrefs.SetString(SETTINGS_TARGET_LANGUAGE, _targetLanguage.ToString());
        PlayerPrefs.SetString(SETTINGS_SAVED, true.ToString());
        PlayerPrefs.SetString(SETTINGS_USE_CUDLR, _useCUDLR.ToString());
        PlayerPrefs.SetString(SETTINGS_SRCLIENT, _srClient.ToString());
        PlayerPrefs.SetFloat(SETTINGS_BIG_WIN_THRESHOLD, _bigWinThreshold);
        PlayerPrefs.SetFloat(SETTINGS_SMALL_WIN_THRESHOLD, _smallWinThreshold);
        PlayerPrefs.SetString(SETTINGS_SHOW_PRE_STORY_INTRO, _showPreStoryIntro.ToString());
    }
    #endregion Set_Retrive_Save_Settings

    /// <summary>
    /// Pinyin and any other unlisted language fall to the default "en-US".
    /// </summary>
    public string GetLanguageCode(Language language)
    {
        string languageCode = "en-US";
        switch (language)
        {
            case Language.English:
                languageCode = "en-US";
                break;

            case Language.Chinese:
                languageCode = "zh-CN";
                break;

            case Language.Spanish:
                languageCode = "es-ES";
                break;

            default:
                languageCode = "en-US";
                break;
        }

        return languageCode;
    }

    /// <summary>
    /// Differs from GetLanguageCode only for Chinese, which gives "zh-CHS" here instead of "zh-CN".
    /// </summary>
    public string GetLanguageCodeForLocalization(Language language)
    {
        string languageCode = "en-US";
        switch (language)
        {
            case Language.English:
                languageCode = "en-US";
                break;

            case Language.Chinese:
                languageCode = "zh-CHS";
                break;

            case Language.Spanish:
                languageCode = "es-ES";
                break;

            default:
                languageCode = "en-US";
                break;
        }

        return languageCode;
    }

    #region SetupLanguage

    /// <summary>
    /// With a LANGUAGE key present, the stored string is mapped through GetLanguageFromString, so
    /// an unrecognised value also yields Chinese.
    /// </summary>
    void SetAppLanguage()
    {
        if (!PlayerPrefs.HasKey(LANGUAGE))
        {
            _language = Language.Chinese;
        }
        else
        {
            _language = GetLanguageFromString(PlayerPrefs.GetString(LANGUAGE, language.ToString()));
        }
    }

    void OnAppLanguageChange()
    {
        SaveSettings();
        SetSmartLocalizationLanguage();
    }

    /// <summary>
    /// Sets the field and saves; assigning the targetLanguage property instead does not save.
    /// </summary>
    public void OnTargetLanguageChange(Language lang)
    {
        _targetLanguage = lang;
        SaveSettings();
    }

    /// <summary>
    /// Reads the public language property and converts it with GetLanguageCodeForLocalization. It
    /// also keeps SmartLocalization's manager across scene loads.
    /// </summary>
    private void SetSmartLocalizationLanguage()
    {
        SmartLocalization.LanguageManager languageManager = SmartLocalization.LanguageManager.Instance;
        string lang = GetLanguageCodeForLocalization(language);
        languageManager.ChangeLanguage(lang);
        SmartLocalization.LanguageManager.SetDontDestroyOnLoad();
    }
    #endregion SetupLanguage

    /// <summary>
    /// Comparison is exact and case-sensitive; an empty, null or unknown string returns Chinese.
    /// </summary>
    public Language GetLanguageFromString(string str)
    {
        foreach (Language language in System.Enum.GetValues(typeof(Language)))
        {
            if (language.ToString().Equals(str))
            {
                return language;
            }
        }
        return Language.Chinese;
    }

    /// <summary>
    /// Exact name match; anything else returns Azure.
    /// </summary>
    public SRClient GetSRClientFromString(string str)
    {
        foreach (SRClient client in System.Enum.GetValues(typeof(SRClient)))
        {
            if (client.ToString().Equals(str))
            {
                return client;
            }
        }
        return SRClient.Azure;
    }

    public bool IsDefaultChinese()
    {
        return (_language == Language.Chinese);
    }

    public bool IsDefaultEnglish()
    {
        return (_language == Language.English);
    }

    public static void SetAppVersion(string version)
    {
        PlayerPrefs.SetString(APP_VERSION, version);
    }

    /// <summary>
    /// With no stored APP_VERSION but an "AGE" entry present, the fallback becomes "1.0"; otherwise
    /// it is the caller's argument. For example, GetAppVersion("2.0") returns "1.0" when only AGE
    /// is stored.
    /// </summary>
    public static string GetAppVersion(string appVersion)
    {
        if (!PlayerPrefs.HasKey(APP_VERSION) && PlayerPrefs.HasKey("AGE"))
        {
            appVersion = "1.0";
        }

        return PlayerPrefs.GetString(APP_VERSION, appVersion);
    }

    /// <summary>
    /// Reads the static instance, so Settings must have finished Awake first. Only Spanish selects
    /// a different file.
    /// </summary>
    public static string GetWordList()
    {
        string wordList = "wordlist.json";
        switch (instance.targetLanguage)
        {
            case Language.English:
                wordList = "wordlist.json";
                break;

            case Language.Chinese:
                wordList = "wordlist.json";
                break;

            case Language.Spanish:
                wordList = "wordlist_es.json";
                break;
            
            case Language.Pinyin:
                wordList = "wordlist.json";
                break;

            default:
                wordList = "wordlist.json";
                break;
        }
        if (wordList == null)
        {
            return "wordlist.json";
        }
        return wordList;
    }

    /// <summary>
    /// Same selection rule as GetWordList: Spanish gets the _es file and every other language gets
    /// the base file.
    /// </summary>
    public static string GetHSWordList()
    {
        string wordList = "hs_challenges.json";
        switch (instance.targetLanguage)
        {
            case Language.English:
                wordList = "hs_challenges.json";
                break;

            case Language.Chinese:
                wordList = "hs_challenges.json";
                break;

            case Language.Spanish:
                wordList = "hs_challenges_es.json";
                break;
            
            case Language.Pinyin:
                wordList = "hs_challenges.json";
                break;

            default:
                wordList = "hs_challenges.json";
                break;
        }
        if (wordList == null)
        {
            return "hs_challenges.json";
        }
        return wordList;
    }


}
