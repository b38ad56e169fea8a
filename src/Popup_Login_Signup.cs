/*
 * Runs the mobile sign-up popup: the user enters a country code and number, requests a one-time
 * code sent by SMS, then enters it to create an account. The generated code and the number it went
 * to are kept in fields, and ValidateUserInputData checks the inputs against them before
 * CreateUser_Async saves the user through Login_Signup_Manager. ShowScreen must run first, since
 * it stores the callbacks that sign-up, skip and cancel invoke. Hiding the popup removes its
 * GameObject through ResourceLoader.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Popup_Login_Signup : MonoBehaviour
{
    [SerializeField]
    private UIButton button_OTP;

    [SerializeField]
    private UIButton button_PrivacyPolicy;


    [SerializeField]
    private UIButton button_AcceptPrivacy;

    [SerializeField]
    private UIButton button_DeclinePrivacy;

    [SerializeField]
    private UIButton button_SignUp;


    [SerializeField]
    private UIButton button_Cancel;
    [SerializeField]
    private UIButton button_Skip;
    /// <summary>
    /// Replaced with a new instance on each CreateUser_Async call.
    /// </summary>
    AppUser user = null;

    #region MonoBehavior Unity Inspector Components
    [SerializeField]
    private InputField countryCodeInput;
    [SerializeField]
    private InputField mobileNumberInput;
    [SerializeField]
    private InputField otpInput;

    [SerializeField]
    private GameObject popup_PrivacyPolicyGO;

    #endregion

    #region MonoBehavior Variables;
    private System.Action onUserCreated;
    private System.Action onCancelled;

    /// <summary>
    /// The number the last code was sent to. It stays empty until OnButtonClick_OTP runs, so
    /// validation of any non-dummy number fails before a code is requested.
    /// </summary>
    private string verifyMobile = string.Empty;
    private string verificationCode = string.Empty;
    /// <summary>
    /// Written by the save callback in SaveUser_Async and read after the save completes; null means
    /// success.
    /// </summary>
    private string signUpError = null;

    //BUTTON CLICK EVENTS;
    private void Initialize_ButtonClickEvents()
    {
        button_SignUp.SetListener(OnButtonClick_SignUp);
        button_Cancel.SetListener(OnButtonClick_Cancel);
        button_Skip.SetListener(OnButtonClick_Skip);
        button_OTP.SetListener(OnButtonClick_OTP);

        button_PrivacyPolicy.SetListener(OnButtonClick_Privacy);
        button_AcceptPrivacy.SetListener(OnButtonClick_Accept_Privacy);
        button_DeclinePrivacy.SetListener(OnButtonClick_Decline_Privacy);
    }
    #endregion
    #region ButtonClick methods;

    private void OnButtonClick_OTP()
    {
        Debug.Log("Send OTP");

        if (mobileNumberInput.text.Length > 0)
        {
            // Recorded so validation can reject a number that was changed after the code went out.
            verifyMobile = mobileNumberInput.text;

            verificationCode = CreateVerificationCode();
            // The code goes to the country code and number joined, e.g. "+86" and "12345" give
            // "+8612345".
            var mobile = countryCodeInput.text + mobileNumberInput.text;

            // The Chinese language uses the YunPian sender; every other language uses TextLocal.
            if (Settings.instance.language == Language.Chinese)
            {
                string smsText = string.Format("【虫虫吃单词】您的验证码是{0}。如非本人操作，请忽略本短信", verificationCode);
                YunPian.instance.SendSMS(mobile, smsText);
            }
            else
            {
                string smsText = "Thank you for registering with ChongChong. Your OTP is " + verificationCode;
                TextLocal.instance.SendSMS(mobile, smsText);
            }
        }
        else
        {
            // An empty number sends nothing and only turns the placeholder into a red prompt.
            mobileNumberInput.placeholder.GetComponent<Text>().text = "<color=red>" + "Enter mobile with country code".Localize() + "</color>";
        }
    }

    private static string CreateVerificationCode()
    {
        byte[] bytes = new byte[4];
        using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
        {
            rng.GetBytes(bytes);
        }
        // Four random bytes form an unsigned value in 0..4294967295.
        uint value = System.BitConverter.ToUInt32(bytes, 0);
        // The remainder by 998999 lies in 0..998998, so the code lies in 1000..999998 and can have
        // four, five or six digits; e.g. a value of 998999 gives remainder 0 and code "1000".
        return (1000 + (int)(value % (999999 - 1000))).ToString();
    }

    public void OnButtonClick_SignUp()
    {
        bool result = ValidateUserInputData();
        if (result == true)
        {
            // The save runs only when validation passes; validation shows its own messages on
            // failure.
            StartCoroutine(CreateUser_Async());
        }
    }

    public void OnButtonClick_Cancel()//Same As Go Back
    {
        // Throws if ShowScreen was never called, because onCancelled would still be null.
        onCancelled();
        this.HideScreen();
    }

    public void OnButtonClick_Skip()
    {
        // Started but not awaited: onUserCreated fires and the popup hides right away.
        StartCoroutine(Login_Signup_Manager.instance.CreateAndSaveAnonymousUser_Async());
        FSEventManager.Instance.SendEvent("Skipped Registration");
        onUserCreated();
        this.HideScreen();
    }


    public void OnButtonClick_Privacy()
    {
        ShowPopup_PrivacyPolicy();
    }

    public void OnButtonClick_Accept_Privacy()
    {
        HidePopup_PrivacyPolicy();
    }

    public void OnButtonClick_Decline_Privacy()
    {
        this.HidePopup_PrivacyPolicy();
    }

    public void OnButtonClick_ForgotPassword()
    {
        Debug.Log("FORGOT PASSWORD CLICKED.. DO SOMETHING....");
    }


    public IEnumerator CreateUser_Async()
    {
        this.ShowLoadingPopup();

        user = new AppUser();

        // In debug mode the number "0000" skips the contact fields, so the saved user has an empty
        // username and mobile and only the analytics id is set.
        if(mobileNumberInput.text=="0000" && Settings.instance.DebugModeEnabled)
        {
            UnityEngine.Analytics.Analytics.SetUserId("0000");
        }
        else
        {
            user.countryCode = countryCodeInput.text;
            user.mobileNumber = mobileNumberInput.text;
        }
        // Waits for the save so that signUpError reflects this attempt's callback before it is
        // checked.
        yield return StartCoroutine(SaveUser_Async(user));
        this.HideLoadingPopup();
        if (signUpError != null)
        {
            // On failure the popup stays open for another try and no callback is invoked.
            new MobileNativeMessage("TEXT_HEADER_ERROR".Localize(), signUpError, "OK".Localize());
            yield break;
        }
        onUserCreated();
        HideScreen();
    }
    #endregion

    private bool ValidateUserInputData()
    {
		// The same debug bypass as in CreateUser_Async, accepted without any code.
		if(mobileNumberInput.text=="0000" && Settings.instance.DebugModeEnabled)
		{
			return true;
		}

        if (mobileNumberInput.text.Length > 0)
        {
            // The dummy id from Login_Signup_Manager skips the sent-number check.
            if (!mobileNumberInput.text.Equals(Login_Signup_Manager.APPLE_DUMMY_ID))
            {
                if (!verifyMobile.Equals(mobileNumberInput.text))
                {
                    string verification_title = "TEXT_HEADER_INVALID_MOBILE_NUMBER".Localize();
                    string verification_message = "TEXT_POPUP_MSG_INVALID_MOBILE_NUMBER".Localize();
                    new MobileNativeMessage(verification_title, verification_message, "OK".Localize());

                    return false;
                }
            }
        }
        else
        {
            // An empty number marks the placeholder but does not return; the OTP check below still
            // decides the result.
            string _placeHolder = "TEXT_PLACEHOLDER_ENTER_MOBILE_NUMBER".Localize();
            mobileNumberInput.placeholder.GetComponent<Text>().text = "<color=red>" + _placeHolder + "</color>";
        }

        if (otpInput.text.Length > 0)
        {
            // The code comparison is skipped only when the number is the dummy id and the OTP is
            // the dummy OTP; any other pair must match the generated code.
            if (!mobileNumberInput.text.Equals(Login_Signup_Manager.APPLE_DUMMY_ID)
            || !otpInput.text.Equals(Login_Signup_Manager.APPLE_DUMMY_OTP))
            {
                if (!verificationCode.Equals(otpInput.text))
                {

                    string verification_title = "TEXT_HEADER_INCORRECT_OTP".Localize();
                    string verification_message = "TEXT_POPUP_MSG_INVALID_OTP".Localize();
                    new MobileNativeMessage(verification_title, verification_message, "OK".Localize());
                    return false;
                }
            }
        }
        else
        {
            string _placeHolder = "TEXT_PLACEHOLDER_ENTER_OTP".Localize();
            otpInput.placeholder.GetComponent<Text>().text = "<color=red>" + _placeHolder + "</color>";
            // Outside the debug bypass, an empty OTP always fails.
            return false;
        }

        return true;
    }

    private IEnumerator SaveUser_Async(AppUser user)
    {
        // The username is the bare number, Mobile adds the country code in front, and the password
        // is one shared constant from Login_Signup_Manager.
        System.Collections.Generic.IDictionary<string, object> userInfo = new System.Collections.Generic.Dictionary<string, object>()
        {
            { "username",user.mobileNumber },
            { "password",Login_Signup_Manager.USER_PASSWORD },
            { "Mobile",user.countryCode+user.mobileNumber}
        };

        // The callback only records the error; the returned user object is ignored.
        yield return StartCoroutine(Login_Signup_Manager.instance.CreateAndSaveUser_Async(userInfo, (error, parseUser) => { signUpError = error; }, false));
    }

    #region UnityLifecycle methods
    // Use this for initialization
    void Start()
    {
        Initialize();
    }

    private void Initialize()
    {
        // Sets a default country code that the user can edit before sending.
        countryCodeInput.text = "+86";
        mobileNumberInput.placeholder.GetComponent<Text>().text = "TEXT_PLACEHOLDER_ENTER_MOBILE_NUMBER".Localize();
        otpInput.placeholder.GetComponent<Text>().text = "TEXT_PLACEHOLDER_ENTER_OTP".Localize();
        this.Initialize_ButtonClickEvents();
    }
    #endregion

    #region UI_Controls
    public void ShowScreen(bool showSkip, System.Action _onUserCreated, System.Action _onCancelled)
    {
        onUserCreated = _onUserCreated;
        onCancelled = _onCancelled;
        // The popup is shown by moving it to its parent's origin.
        transform.localPosition = new Vector2(0, 0);
        button_Skip.gameObject.SetActive(showSkip);
        FSEventManager.Instance.SendEvent("Registration Screen Shown");
    }

    public void HideScreen()
    {
        FSEventManager.Instance.SendEvent("Registration Screen Dismissed");
        // The popup is removed through ResourceLoader rather than just moved off screen.
        ResourceLoader.instance.DestroyPopup(this.gameObject);

    }

    public void ShowPopup_PrivacyPolicy()
    {
        popup_PrivacyPolicyGO.transform.localPosition = new Vector2(0, 0);
    }

    public void HidePopup_PrivacyPolicy()
    {
        // Hidden by shifting it 3000 units up rather than deactivating it.
        popup_PrivacyPolicyGO.transform.localPosition = new Vector2(0, 3000);
    }


    public void ShowLoadingPopup()
    {
        ScreenManager.instance.ShowLoadingPopup();
    }

    public void HideLoadingPopup()
    {
        ScreenManager.instance.HideLoadingPopup();
    }
    #endregion
}
