/*
 * Runs a hidden settings panel that can only be opened through a password gate, and edits the
 * shared Settings singleton from it. Initialize sets the special button's success action to open
 * the gate. A correct password refreshes the panel from Settings with UpdateUI and then shows it.
 * Each toggle and slider callback writes one value into Settings, and most of them persist it with
 * SaveSettings. UpdateUI reads the same values back and selects toggles by their GameObject names.
 * One instance survives scene loads, and any later copy destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Groups the inputs read by OnButtonClick_OpenWebview: a URL field and four padding fields whose
/// text is parsed as whole numbers.
/// </summary>
[System.Serializable]
public class WebViewInputs
{
    public InputField inputField_url;
    public InputField inputField_PaddingLeft;
    public InputField inputField_PaddingRight;
    public InputField inputField_PaddingTop;
    public InputField inputField_PaddingBottom;
}

public class HiddenSettingsHandler : MonoBehaviour
{
    #region PasswordGate
    [SerializeField] private GameObject hiddenSettingsPasswordGate = null;
    [SerializeField] private InputField inputFiled_Password = null;
    [Header("Password Gate")]
    [SerializeField] private string password = "ccew";
    /// <summary>
    /// Cached in Start, so it is null until Start has run. ShowHiddenSettingsPasswordGate and the
    /// wrong-password branch both depend on it.
    /// </summary>
    private Text text_PasswordPlaceholder;

    /// <summary>
    /// Reads the Text on the input field's placeholder graphic. The placeholder therefore has to
    /// carry a Text component.
    /// </summary>
    private void StartCall_PasswordGate()
    {
        text_PasswordPlaceholder = inputFiled_Password.placeholder.GetComponent<Text>();
    }

    /// <summary>
    /// Puts the gate back into its neutral prompt state. It clears the previous attempt and makes
    /// the placeholder half-transparent black, which undoes the red message left by a wrong
    /// password.
    /// </summary>
    public void ShowHiddenSettingsPasswordGate()
    {
        inputFiled_Password.text = string.Empty;
        text_PasswordPlaceholder.text = "Enter Password...";
        Color col = Color.black;
        col.a = 0.5f;
        text_PasswordPlaceholder.color = col;

        hiddenSettingsPasswordGate.SetActive(true);
    }

    public void HideHiddenSettingsPasswordGate()
    {
        hiddenSettingsPasswordGate.SetActive(false);
    }

    /// <summary>
    /// string.Equals compares ordinally and is case-sensitive. On a match, the panel is refreshed
    /// and shown before the gate closes. On a mismatch, the field is cleared so the placeholder
    /// becomes visible and carries the red, fully opaque message.
    /// </summary>
    public void OnButtonClick_Password()
    {
        if (inputFiled_Password.text.Equals(password))
        {
            ShowHiddenSettings();
            HideHiddenSettingsPasswordGate();
        }
        else
        {
            inputFiled_Password.text = string.Empty;
            text_PasswordPlaceholder.text = "Wrong Password...";
            Color col = Color.red;
            col.a = 1;
            text_PasswordPlaceholder.color = col;
        }
    }

    public void OnButtonClick_ClosePasswordGate()
    {
        HideHiddenSettingsPasswordGate();
    }

    #endregion

    public static HiddenSettingsHandler instance;

    #region Methods

    /// <summary>
    /// The first instance initializes (which assigns instance) and persists across scenes. Any
    /// later copy destroys its own GameObject, so reloading the scene never leaves two handlers
    /// alive.
    /// </summary>
    private void MakeSingleton()
    {
        if (instance == null)
        {
            Initialize();
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    private void Awake()
    {
        MakeSingleton();
    }

    /// <summary>
    /// Runs after every Awake, so the placeholder is cached before anyone can open the gate.
    /// </summary>
    private void Start()
    {
        StartCall_PasswordGate();
    }

    /// <summary>
    /// Public, and it overwrites instance with whichever component calls it. It starts with the
    /// panel hidden. It also makes a successful special-button action open the password gate rather
    /// than the panel itself.
    /// </summary>
    public void Initialize()
    {
        instance = this;
        HideHiddenSettings();

        hiddenSettingsButton.SetSuccessAction(ShowHiddenSettingsPasswordGate);
    }

    public void SetActive_HiddenButton(bool state)
    {
        hiddenSettingsButton.gameObject.SetActive(state);
    }

    /// <summary>
    /// Closes only the settings panel; the password gate is left as it is.
    /// </summary>
    public void OnOutSideClick()
    {
        HideHiddenSettings();
    }
    #endregion

    #region Settings
    [Header("Settings")]
    public GameObject hiddenSettingsUI;
    public UIButton_Special hiddenSettingsButton;

    [SerializeField] ToggleGroup appLanguage_ToggleGrp = null;
    [SerializeField] ToggleGroup targetLanguage_ToggleGrp = null;
    [SerializeField] ToggleGroup enableDebugMode_ToggleGrp = null;
    [SerializeField] ToggleGroup playUserAudio_ToggleGrp = null;
    [SerializeField] ToggleGroup useCUDLR_ToggleGrp = null;
    [SerializeField] ToggleGroup speechRecognition_ToggleGrp = null;
    [SerializeField] ToggleGroup showAllBooks_ToggleGrp = null;
    [SerializeField] ToggleGroup showHideTestBtns_ToggleGrp = null;
    [SerializeField] ToggleGroup showPreStoryIntro_ToggleGrp = null;
    /// <summary>
    /// Written only by SetCurrentDownloadingStoryState; UpdateUI does not refresh it.
    /// </summary>
    [SerializeField] Text currentDownloadingStory = null;
    [SerializeField] WebViewInputs webViewInputs = null;
    [SerializeField] Slider smallWinThreshold_Slider = null;
    [SerializeField] Slider bigWinThreshold_Slider = null;

    #endregion Settings

    #region OnButtonClickActions
    /// <summary>
    /// UpdateUI runs before activation, so the panel's first visible frame already shows the stored
    /// values.
    /// </summary>
    public void ShowHiddenSettings()
    {
        UpdateUI();
        hiddenSettingsUI.SetActive(true);
    }
    public void HideHiddenSettings()
    {
        hiddenSettingsUI.SetActive(false);
    }

    /// <summary>
    /// Acts only when a toggle turns on, so the off event from the previously selected toggle in
    /// the group is ignored. There is no SaveSettings call here because the language setter calls
    /// OnAppLanguageChange, which saves and switches the localization language.
    /// </summary>
    public void OnToggleButtonPressed_ChangeLanguage(Toggle btn)
    {
        if (btn.isOn)
        {
            Language lang = GetLanguage(btn);
            Settings.instance.language = lang;
        }
    }
    /// <summary>
    /// The targetLanguage setter does not save, so saving is done here. It also runs on off events,
    /// which just rewrites the same values.
    /// </summary>
    public void OnToggleButtonPressed_ChangeTargetLanguage(Toggle btn)
    {
        if (btn.isOn)
        {
            Language lang = GetLanguage(btn);
            Settings.instance.targetLanguage = lang;
        }

        Settings.instance.SaveSettings();
    }

    /// <summary>
    /// An unrecognised toggle name falls back to Azure in GetSRClient.
    /// </summary>
    public void OnToggleButtonPressed_ChangeSRClient(Toggle btn)
    {
        if (btn.isOn)
        {
            SRClient srClient = GetSRClient(btn);
            Settings.instance.srClient = srClient;
        }
        Settings.instance.SaveSettings();
    }

    /// <summary>
    /// Stores the raw slider value; only the display is rounded, in UpdateUI_Slider. Every change
    /// saves, so dragging writes PlayerPrefs once per value step.
    /// </summary>
    public void OnSliderChanged_BigWinThreshold(Slider slider)
    {
        Settings.instance.BigWinThreshold = slider.value;
        Settings.instance.SaveSettings();
    }

    public void OnSliderChanged_SmallWinThreshold(Slider slider)
    {
        Settings.instance.SmallWinThreshold = slider.value;
        Settings.instance.SaveSettings();
    }

    /// <summary>
    /// The toggle's GameObject name must spell a Language member exactly. For example, "Pinyin"
    /// gives Pinyin, while "pinyin" or any other name matches no case and returns the English
    /// default.
    /// </summary>
    private Language GetLanguage(Toggle btn)
    {
        Language lang = Language.English;
        switch (btn.name)
        {
            case "English":
                lang = Language.English;
                break;

            case "Chinese":
                lang = Language.Chinese;
                break;

            case "Spanish":
                lang = Language.Spanish;
                break;

            case "Pinyin":
                lang = Language.Pinyin;
                break;
        }
        return lang;
    }

    /// <summary>
    /// Names other than "Baidu" or "Azure" return Azure.
    /// </summary>
    private SRClient GetSRClient(Toggle btn)
    {
        SRClient srClient = SRClient.Azure;
        switch (btn.name)
        {
            case "Baidu":
                srClient = SRClient.Baidu;
                break;

            case "Azure":
                srClient = SRClient.Azure;
                break;
        }
        return srClient;
    }

    /// <summary>
    /// Toggle names "On" and "Off" match Switch.On and Switch.Off as strings, which is what
    /// UpdateUI_SwitchToggleGroup selects by. Any other name leaves the value unchanged but still
    /// saves.
    /// </summary>
    public void OnToggleButtonPressed_UseCUDLR(Toggle btn)
    {
        if (btn.isOn)
        {
            switch (btn.name)
            {
                case "On":
                    Settings.instance.useCUDLR = true;
                    break;

                case "Off":
                    Settings.instance.useCUDLR = false;
                    break;
            }
        }

        Settings.instance.SaveSettings();
    }

    /// <summary>
    /// Same On/Off name convention as the other switch handlers.
    /// </summary>
    public void OnToggleButtonPressed_DebugMode(Toggle btn)
    {
        if (btn.isOn)
        {
            switch (btn.name)
            {
                case "On":
                    Settings.instance.DebugModeEnabled = true;
                    break;

                case "Off":
                    Settings.instance.DebugModeEnabled = false;
                    break;
            }
        }

        Settings.instance.SaveSettings();
    }

    public void OnToggleButtonPressed_PlayUserAudio(Toggle btn)
    {
        if (btn.isOn)
        {
            switch (btn.name)
            {
                case "On":
                    Settings.instance.PlayUserAudio = true;
                    break;

                case "Off":
                    Settings.instance.PlayUserAudio = false;
                    break;
            }
        }

        Settings.instance.SaveSettings();
    }

    /// <summary>
    /// Writes ShowTestButtons, which Settings persists under the SETTINGS_SHOW_SKIP_PUZZLE_BUTTON
    /// key.
    /// </summary>
    public void OntoggleButtonPressed_ShowHideTestButtons(Toggle btn)
    {
        if (btn.isOn)
        {
            switch (btn.name)
            {
                case "On":
                    Settings.instance.ShowTestButtons = true;
                    break;

                case "Off":
                    Settings.instance.ShowTestButtons = false;
                    break;
            }
        }

        Settings.instance.SaveSettings();
    }

    public void OntoggleButtonPressed_ShowPreStoryIntro(Toggle btn)
    {
        if (btn.isOn)
        {
            switch (btn.name)
            {
                case "On":
                    Settings.instance.ShowPreStoryIntro = true;
                    break;

                case "Off":
                    Settings.instance.ShowPreStoryIntro = false;
                    break;
            }
        }

        Settings.instance.SaveSettings();
    }

    /// <summary>
    /// Only mode 1 requests a purchase, passing that product identifier to GameIAPHandler. Every
    /// other value returns without doing anything.
    /// </summary>
    public void OnButtonClick_BuySubsciption(int subscriptionMode)
    {
        switch (subscriptionMode)
        {
            case 1:
                GameIAPHandler.instance.PurchaseProduct("autorenewable_oneweek", null);
                break;

            case 2:
                break;

            case 3:
                break;
        }
    }

    #endregion OnButtonClickActions

    #region Update_UI
    /// <summary>
    /// Copies each Settings value into its control. Setting Toggle.isOn or Slider.value can raise
    /// that control's change event, so any handlers wired to these controls may run during the
    /// refresh.
    /// </summary>
    public void UpdateUI()
    {
        UpdateUI_ToggleGroup_Language(appLanguage_ToggleGrp, Settings.instance.language);
        UpdateUI_ToggleGroup_Language(targetLanguage_ToggleGrp, Settings.instance.targetLanguage);
        UpdateUI_SwitchToggleGroup(enableDebugMode_ToggleGrp, Settings.instance.DebugModeEnabled);
        UpdateUI_SwitchToggleGroup(playUserAudio_ToggleGrp, Settings.instance.PlayUserAudio);
        UpdateUI_SwitchToggleGroup(showHideTestBtns_ToggleGrp, Settings.instance.ShowTestButtons);
        UpdateUI_SwitchToggleGroup(showPreStoryIntro_ToggleGrp, Settings.instance.ShowPreStoryIntro);
        UpdateUI_SwitchToggleGroup(useCUDLR_ToggleGrp, Settings.instance.useCUDLR);
        UpdateUI_ToggleGroup_SRClient(speechRecognition_ToggleGrp, Settings.instance.srClient);
        UpdateUI_Slider(smallWinThreshold_Slider, Settings.instance.SmallWinThreshold);
        UpdateUI_Slider(bigWinThreshold_Slider, Settings.instance.BigWinThreshold);
    }

    /// <summary>
    /// Turns on the toggle whose name equals the enum's string and turns off all others. For
    /// example, Spanish switches on "Spanish" and switches off "English", "Chinese" and "Pinyin".
    /// GetComponentsInChildren also checks the group's own object and skips inactive children.
    /// </summary>
    private void UpdateUI_ToggleGroup_Language(ToggleGroup tgl_grp, Language language)
    {
        Toggle[] tgls_Languages = tgl_grp.transform.GetComponentsInChildren<Toggle>();
        for (int i = 0; i < tgls_Languages.Length; i++)
        {
            if (tgls_Languages[i].name.Equals(language.ToString()))
            {
                tgls_Languages[i].isOn = true;
            }
            else
            {
                tgls_Languages[i].isOn = false;
            }
        }
    }

    /// <summary>
    /// Same name-matching selection as the language groups, using SRClient names.
    /// </summary>
    private void UpdateUI_ToggleGroup_SRClient(ToggleGroup tgl_grp, SRClient srClient)
    {
        Toggle[] tgls = tgl_grp.transform.GetComponentsInChildren<Toggle>();
        for (int i = 0; i < tgls.Length; i++)
        {
            if (tgls[i].name.Equals(srClient.ToString()))
            {
                tgls[i].isOn = true;
            }
            else
            {
                tgls[i].isOn = false;
            }
        }
    }

    /// <summary>
    /// For example, with isOn true and children "On" and "Off": "On" matches, is set on, and
    /// continue skips the final line. "Off" matches nothing and falls through to be set off.
    /// Children with any other name are always set off.
    /// </summary>
    private void UpdateUI_SwitchToggleGroup(ToggleGroup tgl_grp, bool isOn)
    {
        Toggle[] tgls = tgl_grp.transform.GetComponentsInChildren<Toggle>();
        for (int i = 0; i < tgls.Length; i++)
        {
            if (isOn)
            {
                if (tgls[i].name.Equals(Switch.On.ToString()))
                {
                    tgls[i].isOn = true;
                    continue;
                }
            }
            else if (!isOn)
            {
                if (tgls[i].name.Equals(Switch.Off.ToString()))
                {
                    tgls[i].isOn = true;
                    continue;
                }
            }
            tgls[i].isOn = false;
        }
    }

    /// <summary>
    /// Rounds to two decimals through double before assigning; for example, 0.456 is shown as 0.46.
    /// </summary>
    private void UpdateUI_Slider(Slider slider, float _value)
    {
        slider.value = (float)System.Math.Round(_value, 2);
    }

    public void SetCurrentDownloadingStoryState(string data)
    {
        currentDownloadingStory.text = data;
    }

    /// <summary>
    /// int.TryParse leaves 0 on failure, so an empty or non-numeric padding such as "12px" becomes
    /// 0. The URL is passed exactly as typed, and the panel closes after the popup is created.
    /// </summary>
    public void OnButtonClick_OpenWebview()
    {

        string url = webViewInputs.inputField_url.text;
        int paddingLeft = 0,
            paddingRight = 0,
            paddingTop = 0,
            paddingBottom = 0;

        int.TryParse(webViewInputs.inputField_PaddingLeft.text, out paddingLeft);
        int.TryParse(webViewInputs.inputField_PaddingRight.text, out paddingRight);
        int.TryParse(webViewInputs.inputField_PaddingTop.text, out paddingTop);
        int.TryParse(webViewInputs.inputField_PaddingBottom.text, out paddingBottom);

        ResourceLoader.instance.CreatePopup_WebView(url, new Padding { left = paddingLeft, right = paddingRight, top = paddingTop, bottom = paddingBottom });
        HideHiddenSettings();
    }
    #endregion Update_UI
}
