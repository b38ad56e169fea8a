using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Parse;
using System;
using SmartLocalization;
using UnityEngine.Purchasing;

#if UNITY_ANDROID
using Google;
#endif

public class ResourceLoader : MonoBehaviour
{
	public static ResourceLoader instance;
    List<GameObject> createdPopupList = new List<GameObject>();

    public GameObject CreateGameObject_AnimalHintShape(string partOfSpeech, string wordForm)
	{
		string PREFABPATH = "Prefabs/Animals_HintShapes/";
		string _wordForm = string.Empty;
		switch (partOfSpeech) {
		case "pronoun":
			_wordForm = GetWordFormPath_Pronoun (wordForm);
			break;
		case "noun":
			_wordForm = GetWordFormPath_Noun (wordForm);
			break;
		case "verb":
			_wordForm = GetWordFormPath_Verb (wordForm);
			break;
		case "describe":
			_wordForm = GetWordFormPath_Describe (wordForm);
			break;
		}
			
		string fileUrl = PREFABPATH + _wordForm;
		GameObject prefab = Resources.Load<GameObject>(fileUrl);
		GameObject shape = prefab != null ? Instantiate(prefab) : null;

		if (shape == null) {
			DebugExtension.LogError ("Cannot create Hint Shape from path :" + fileUrl);
		}
		return shape;
	}

	private string GetWordFormPath_Pronoun(string _wordForm)
	{
		switch (_wordForm) {
		case "SUB":
			return "HintShape_Bird_01";

		case "OBJ":
			return "HintShape_Bird_02";

		case "POS&ADJ":
			return "HintShape_Bird_03";

		case "POS":
			return "HintShape_Bird_04";

		case "REFL":
			return "HintShape_Bird_05";
		}

		return string.Empty;
	}

	private string GetWordFormPath_Noun(string _wordForm)
	{
		switch (_wordForm) {
		case "SING":
			return "HintShape_Cat_01";

		case "PLR":
			return "HintShape_Cat_02";

		case "SING&POS":
			return "HintShape_Cat_03";

		case "PLR&POS":
			return "HintShape_Cat_04";
		}

		return string.Empty;
	}

	private string GetWordFormPath_Verb(string _wordForm)
	{
		switch (_wordForm) {
		case "PRS":
			return "HintShape_Buffallo_01";

		case "PAS":
			return "HintShape_Buffallo_02";

		case "PTP":
			return "HintShape_Buffallo_03";

		case "GER":
			return "HintShape_Buffallo_04";

		case "3PS&PRS":
			return "HintShape_Buffallo_05";
		}

		return string.Empty;
	}

	private string GetWordFormPath_Describe(string _wordForm)
	{
		switch (_wordForm) {
		case "POS":
			return "HintShape_Bug_01";

		case "CMP":
			return "HintShape_Bug_02";

		case "SUP":
			return "HintShape_Bug_03";
		
		case "ADV":
			return "HintShape_Bug_04";
		}

		return string.Empty;
	}
    
    public GameObject CreateGameObject_HidingWord_Pronoun()
    {
        return GameODRHandler.instance.LoadPrefabAsset(MiniGameType.HideAndSeek, "UI_HidingWord_Pronoun");
    }

    public GameObject CreateGameObject_HidingWord_Noun()
    {
        return GameODRHandler.instance.LoadPrefabAsset(MiniGameType.HideAndSeek, "UI_HidingWord_Noun");
    }

    public GameObject CreateGameObject_HidingWord_Verb()
    {
        return GameODRHandler.instance.LoadPrefabAsset(MiniGameType.HideAndSeek, "UI_HidingWord_Verb");
    }

    public GameObject CreateGameObject_HidingWord_Describe()
    {
        return GameODRHandler.instance.LoadPrefabAsset(MiniGameType.HideAndSeek, "UI_HidingWord_Describe");
    }

    public GameObject CreateGameObject_HidingWord_Other()
    {
        return GameODRHandler.instance.LoadPrefabAsset(MiniGameType.HideAndSeek, "UI_HidingWord_Other");
    }

    public GameObject CreateGameObject_UITextView_HideAndSeek()
    {
        return GameODRHandler.instance.LoadPrefabAsset(MiniGameType.HideAndSeek, "UI_TextView_HideAndSeek");
    }

    public GameObject CreateGameObject_HideAndSeekManager()
    {
        return GameODRHandler.instance.LoadPrefabAsset(MiniGameType.HideAndSeek, "HideAndSeekManager");
    }

    public GameObject CreateGameObject_Animator_LoveConfetti()
    {
        GameObject prefab = GameODRHandler.instance.LoadPrefabAsset(MiniGameType.HideAndSeek, "Animator_LoveConfetti");
        prefab.transform.SetParent(GameSupportManagers.instance.parent_InstantiatedObjects, false);

        return prefab;
    }

    public Sprite LoadSprite_WordForm(string partOfSpeech, string wordForm)
	{
		return Resources.Load<Sprite> ("Images/WordForm/" + partOfSpeech + "/" + wordForm);
	}
	
	void Awake()
	{
		MakeSingleton ();
	}

	void MakeSingleton()
	{
		if( instance == null )
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
    }

	private GameObject CreatePopup(string path)
    {
        object obj = Resources.Load(path);
        GameObject go = null;
        if( obj != null )
        {
            go = Instantiate(obj as GameObject);

            // parent it to the canvas
            go.transform.SetParent(ScreenManager.instance.transform, false);

            AddPopupToList(go);
        }
        return go;
	}

    public GameObject CreateModalPopup()
    {
        return Instantiate(Resources.Load("Prefabs/Popup_Modal")) as GameObject;
    }

    public void ShowInformationPopup(string message, System.Action buttonAction = null)
    {
        StartCoroutine(CreateAndShowPopup_Information_Async(message, buttonAction));
    }

    IEnumerator CreateAndShowPopup_Information_Async(string message, System.Action buttonAction= null)
    {
        // create the modal panel
        GameObject modalPanelGO = Instantiate(Resources.Load("Prefabs/Popup_Modal")) as GameObject;

        // create the modal panel details
        ModalPanelDetails details = new ModalPanelDetails();
        details.question = message;
        details.button1Details = new EventButtonDetails();
        details.button1Details.buttonTitle = "OK".Localize();

        if (buttonAction != null)
            details.button1Details.action = () => { buttonAction(); };

        // get the modal panel script
        ModalPanel modalPanel = modalPanelGO.GetComponent<ModalPanel>();  

        // pass it the details and tell it to show
        modalPanel.SetUIAndShow(details, ScreenManager.instance.transform);

        yield return new WaitForEndOfFrame();
    }

    public GameObject CreatePopup_Features()
    {
        string appbundleName = GameInitManager.instance.stateManager.appStateController.GetAppAssetsBundleName(GameState.Internal.AppAssetFeature.Features.ToString());
        string path = Application.persistentDataPath + "/appassets/" + appbundleName + "/Popup_Features";    // at persistence's path

        GameObject go = Instantiate(ILoadAssets.LoadBundle<GameObject>(path));
        go.gameObject.name = "Popup_Features";

        AddPopupToList(go);

        return go;
    }

    public GameObject CreatePopup_Permissions()
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/Popup_Permissions")) as GameObject;
        go.gameObject.name = "Popup_Permissions";

        AddPopupToList(go);

        return go;
    }

    public GameObject CreatePopup_AgeSelection()
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/UIAgeSelection")) as GameObject;

        AddPopupToList(go);

        return go;
    }

    /**
    * Create Popup for books
    */
    public GameObject CreatePopup_BookDetails() { 
        return CreatePopup ("Prefabs/Popup_BookDetails");
    }

	public GameObject CreatePopup_BookDetails_Subscribe () {
        return CreatePopup ("Prefabs/Popup_BookDetails_Subscribe");
    } 
    

	//Modal Popup for Book Completion
	public GameObject CreatePopup_Score()
	{
		GameObject go = Instantiate(Resources.Load("Prefabs/Popup_Score")) as GameObject;

		AddPopupToList(go);

		return go;
	}


	//Loading Book Popup
	public GameObject CreatePopup_Loading()
	{
		GameObject go = Instantiate(Resources.Load("Prefabs/PopUp_Loading")) as GameObject;

		AddPopupToList(go);

		return go;
	}

    //Movie Badge popup
    public GameObject CreatePopup_Badge()
    {
        return Instantiate(Resources.Load("Prefabs/Popup_Badge") as GameObject);
    }

    /**
	* Create Popup for registration & upgradation
	*/
    public void CreatePopup_Register(System.Action _onUserCreated, System.Action _onCancelled)
    {
        string path = "Prefabs/Popup_Login_Signup";

        string subscriptionName = RemoteSettingsHelper.instance.GetSubscriptionKeyName();

        if (subscriptionName.Equals("page_A") || subscriptionName.Equals("page_B"))
        {
            path = "Prefabs/Popup_Login_Signup_page_A_B";
        }

        GameObject go = Instantiate(Resources.Load(path)) as GameObject;
        AddPopupToList(go);

        Popup_Login_Signup popUpLoginSignup_sc = go.GetComponent<Popup_Login_Signup>();
        // parent it to the canvas
        popUpLoginSignup_sc.transform.SetParent(ScreenManager.instance.transform, false);
        popUpLoginSignup_sc.ShowScreen(false, _onUserCreated, _onCancelled);
    }

	public void CreatePopup_SubscriptionManager()
    {
        Debug.Log(">CreatePopup_SubscriptionManager");
        string path = "Prefabs/SubscriptionManager";

        string subscriptionType = GameInitManager.instance.stateManager.appStateController.GetAppAssetsKeyName(GameState.Internal.AppAssetFeature.Subscription.ToString());
        if (subscriptionType.Equals("page_A") || subscriptionType.Equals("page_B"))
        {
            path = "Prefabs/SubscriptionManager_page_A_B";
        }

        GameObject go = Instantiate(Resources.Load(path) as GameObject);
        AddPopupToList(go);

        // parent it to the canvas
        go.transform.SetParent(ScreenManager.instance.transform, false);
        go.transform.localPosition = new Vector3(0, 0, 0);

        Debug.Log(">>>>subscriptionMngrPopUpGo.transform.localPosition =" + go.transform.localPosition);
    }

	public void CreatePopup_InappManager(string source)
    {
        Debug.Log("CreatePopup_InappManager");
        string PathOfInappPopUp = "InappManager";

		string InappAssetsName = GameInitManager.instance.stateManager.appStateController.GetAppAssetsBundleName(GameState.Internal.AppAssetFeature.Subscription.ToString());
		string PathOfInappPopupDownloaded = Application.persistentDataPath + "/appassets/" + InappAssetsName + "/" + PathOfInappPopUp;    // at persistence's path
		GameObject uiPopUpSubscriptionGO = Instantiate(ILoadAssets.LoadBundle<GameObject>(PathOfInappPopupDownloaded));

        AddPopupToList(uiPopUpSubscriptionGO);

        // parent it to the canvas
        uiPopUpSubscriptionGO.transform.SetParent(ScreenManager.instance.transform, false);
        uiPopUpSubscriptionGO.transform.localPosition = new Vector3(0, 0, 0);

        uiPopUpSubscriptionGO.GetComponent<UI_Popup_Inapp>().ShowScreen(source);

        Debug.Log(">>>>uiPopUpSubscriptionGO.transform.localPosition =" + uiPopUpSubscriptionGO.transform.localPosition);
    }

    /**
	 * Create Popup for promotion
	 */
    public void CreatePopup_PromoCodeEntry(System.Action _onPromoActivated, System.Action _onCancelled)
    {
        string path = "Prefabs/Popup_PromoCode_Entry";

        GameObject go = Instantiate(Resources.Load(path)) as GameObject;
        AddPopupToList(go);

        Popup_PromoCode_Entry popUp = go.GetComponent<Popup_PromoCode_Entry>();
        // parent it to the canvas
        popUp.transform.SetParent(ScreenManager.instance.transform, false);
        popUp.ShowScreen(false, _onPromoActivated, _onCancelled);
    }

    public void CreatePopup_PromoCodeDuration()
    {
        string path = "Prefabs/Popup_PromoCode_Duration";

        GameObject go = Instantiate(Resources.Load(path)) as GameObject;
        AddPopupToList(go);

        Popup_PromoCode_Duration popUp = go.GetComponent<Popup_PromoCode_Duration>();
        // parent it to the canvas
        popUp.transform.SetParent(ScreenManager.instance.transform, false);
        popUp.Show();
    }

    public void CreatePopup_BookGifted(bool isReceiver, List<string> bookCode)
    {
        if (bookCode.Count  > 0)
        {
            GameObject uiPopUpBookGifted = Instantiate(Resources.Load("Prefabs/Popup_BookGifted")) as GameObject;
            AddPopupToList(uiPopUpBookGifted);
            // parent it to the canvas
            uiPopUpBookGifted.transform.SetParent(ScreenManager.instance.transform, false);
            uiPopUpBookGifted.GetComponent<UI_Popup_BookGifted>().ShowBookGiftedPopUp(isReceiver, bookCode);
        }
    }

    public void CreatePopup_InviteUser(string source)
    {
        GameObject uiInvitePopUpGo = Instantiate(Resources.Load("Prefabs/Popup_Invite")) as GameObject;
        AddPopupToList(uiInvitePopUpGo);

        ModalPanelDetails details = CreatePopupDetails_InviteUser();
        ModalPanel modalPanel = uiInvitePopUpGo.GetComponent<ModalPanel>();

        modalPanel.SetUIAndShow(details, ScreenManager.instance.transform);

        FSEventManager.Instance.SendEvent("Invite Screen Shown", new Dictionary<string, object> {
            {"source", source}});

    }

    ModalPanelDetails CreatePopupDetails_InviteUser()
    {
        ModalPanelDetails details = new ModalPanelDetails();

        details.preferredWidth = 512f;
        details.textAnchor = TextAnchor.MiddleLeft;

        EventButtonDetails button1 = new EventButtonDetails();

        button1.buttonTitle = "OK".Localize();
        button1.action = () => {
            GameSupportManagers.instance.introManager.InviteUser("popup");
            FSEventManager.Instance.SendEvent("Invite Screen Dismissed", null);
        };
        details.button1Details = button1;

        return details;
    }

    public void CreatePopup_InvitationSentToUser(string source)
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/Popup_InvitationSent")) as GameObject;
        AddPopupToList(go);

        ModalPanelDetails details = CreatePopupDetails_InvitationSentToUser();
        ModalPanel modalPanel = go.GetComponent<ModalPanel>();

        modalPanel.SetUIAndShow(details, ScreenManager.instance.transform);

        FSEventManager.Instance.SendEvent("Invite Screen Shown", new Dictionary<string, object> {
            {"source", source}});
    }

    ModalPanelDetails CreatePopupDetails_InvitationSentToUser()
    {
        ModalPanelDetails details = new ModalPanelDetails();

        return details;
    }

    public void CreateAndShowPopup_MoreInfo()
    {
        StartCoroutine(CreateAndShowPopup_MoreInfo_Async());
    }
    public GameObject CreateGameObjAR_Dice()
    {
        return Instantiate(Resources.Load("Prefabs/ARWordDice")) as GameObject;
    }

    IEnumerator CreateAndShowPopup_MoreInfo_Async()
    {
        string prefabPath = "Prefabs/Popup_Modal_MoreInfo";

		string subscriptionType=GameInitManager.instance.stateManager.appStateController.GetAppAssetsKeyName (GameState.Internal.AppAssetFeature.Subscription.ToString());
		if (subscriptionType.Equals("page_A") ||
			subscriptionType.Equals("page_B"))
            prefabPath = "Prefabs/Popup_Modal_MoreInfo_page_A_B";

        // create the modal panel
        GameObject modalPanelGO = Instantiate(Resources.Load(prefabPath)) as GameObject;
        AddPopupToList(modalPanelGO);
        // create the modal panel details
        ModalPanelDetails details = CreatePopupDetails_MoreInfo();//create the basic question dialog

        // get the modal panel script
        ModalPanel modalPanel = modalPanelGO.GetComponent<ModalPanel>();

        // pass it the details and tell it to show
        modalPanel.SetUIAndShow(details, ScreenManager.instance.transform);

        yield return new WaitForEndOfFrame();
    }

    ModalPanelDetails CreatePopupDetails_MoreInfo()
    {
        // create the modal panel details
        ModalPanelDetails details = new ModalPanelDetails();

        details.question = "TEXT_SUBSCRIPTION_MORE_INFO".Localize();
        details.preferredWidth = 700f;
        details.textAnchor = TextAnchor.MiddleLeft;

        // OK button
        EventButtonDetails button1 = new EventButtonDetails();

        button1.buttonTitle = "OK".Localize();

        details.button1Details = button1;

        // REGISTER BUTTON
        if (!FSUserUtility.IsRegisteredUser(ParseUser.CurrentUser))
        {
            EventButtonDetails button2 = new EventButtonDetails();

            button2.buttonTitle = "REGISTER".Localize();
            button2.action = () => {
                instance.CreatePopup_Register(() => { }, () => { });
            };

            details.button2Details = button2;
        }

        EventButtonDetails button3 = new EventButtonDetails();

        button3.buttonTitle = "TEXT_SHOW_FEATURE".Localize();
        button3.action = () => {   GameInitManager.instance.ShowFeatureSlidesPopup("MoreInfo");    };

        details.button3Details = button3;

        return details;
    }

    public GameObject CreatePopup_ListenAndReadBook() {
        GameObject go = Instantiate(Resources.Load("Prefabs/Popup_ListenAndReadBook")) as GameObject;
        AddPopupToList(go);
        go.transform.SetParent(ScreenManager.instance.transform, false);
        return go;
    }

    public GameObject CreatePopup_ScoreBoard() {
        GameObject go = Instantiate(Resources.Load("Prefabs/Popup_ScoreBoard")) as GameObject;
        AddPopupToList(go);
        go.transform.SetParent(ScreenManager.instance.transform, false);
        return go;
    }

    public GameObject CreatePopup_WebView(string url)
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/Popup_WebView")) as GameObject;
        AddPopupToList(go);
        go.transform.SetParent(ScreenManager.instance.transform, false);
        go.GetComponent<Popup_WebView>().SetUI(url);
        return go;
    }

    public GameObject CreatePopup_WebView(string url, Padding padding)
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/Popup_WebView")) as GameObject;
        AddPopupToList(go);
        go.transform.SetParent(ScreenManager.instance.transform, false);
        go.GetComponent<Popup_WebView>().SetUI(url, padding);
        return go;
    }
    
    public GameObject CreatePopup_BillBoardImage_Chase() {
        GameObject go = Instantiate(Resources.Load("Prefabs/Popup_BillBoardImage_Chase")) as GameObject;
        AddPopupToList (go); 
        return go;
    }

    public GameObject CreatePopup_BillBoardImage_HnS() {
        GameObject go = Instantiate(Resources.Load("Prefabs/Popup_BillBoardImage_HnS")) as GameObject;
        AddPopupToList (go); 
        return go;
    }

    public GameObject CreatePopup_ScoreBoard_RHS_PerStory()
    {
        return Instantiate(Resources.Load("Prefabs/Popup_ScoreBoard_RHS_PerStory")) as GameObject;
    }

    public GameObject CreatePopup_ScoreBoard_RHS_PerWord()
    {
        return Instantiate(Resources.Load("Prefabs/Popup_ScoreBoard_RHS_PerWord")) as GameObject;
    }

    /**
 	 * Create Popup for book
	 */
    public GameObject CreatePopup_Book()
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/UIBook_Curl")) as GameObject;
        AddPopupToList(go);

        return go;
    }   

	public GameObject CreatePopup_Prompt_ShakeDevice()
	{
		string path = "Prefabs/Popup_Prompt_ShakeDevice";

		object obj = Resources.Load(path);

		GameObject go = null;
		if(obj != null) {
			go = Instantiate(obj as GameObject);

			AddPopupToList(go);
		}
		return go;
	}

	public GameObject CreatePopup_RedPacket()
    {
        string path = "Prefabs/Popup_RedPacket";
        object obj = Resources.Load(path);
        GameObject go = null;
        if (obj != null)
        {
            go = Instantiate(obj as GameObject);
            go.transform.SetParent(ScreenManager.instance.transform, false);
            AddPopupToList(go);
        }
        return go;
    }

    public GameObject CreatePopup_Share_OnWeChat()
    {
        string path = "Prefabs/Popup_Share_WeChat";
        object obj = Resources.Load(path);
        GameObject go = null;
        if (obj != null)
        {
            go = Instantiate(obj as GameObject);
            go.transform.SetParent(ScreenManager.instance.transform, false);
            AddPopupToList(go);
        }
        return go;
    }

    public GameObject CreatePopup_RestorePurchase()
    {
        string path = "Prefabs/Popup_RestorePurchase";
        object obj = Resources.Load(path);
        GameObject go = null;
        if (obj != null)
        {
            go = Instantiate(obj as GameObject);
            go.transform.SetParent(ScreenManager.instance.transform, false);
            AddPopupToList(go);
        }
        return go;
    }

    public GameObject CreateGameObject_ProgressBarTile()
    {
        return Instantiate(Resources.Load("Prefabs/Tile_ProgressBar")) as GameObject;
    }

	public GameObject CreateGameObject_UITextView_RunningWord()
	{
		return Instantiate(Resources.Load("Prefabs/UI_BlankWordTextView")) as GameObject;
	}

	public GameObject CreateGameObject_WordName(string text, Color textColor, bool showBG)
    {
        GameObject shape = Instantiate(Resources.Load("Prefabs/WordName")) as GameObject;
        shape.GetComponentInChildren<Text>().text = text;
        shape.GetComponent<Image>().enabled = showBG;

        return shape;
    }

    public GameObject CreateGameObject_UIPage() {

		return Instantiate(Resources.Load("Prefabs/UIPage")) as GameObject;
	}

    public GameObject CreateGameObject_ScoreCard_WordInSentence()
    {
        return Instantiate(Resources.Load("Prefabs/ScoreCard_WordInSentence")) as GameObject;
    }

    public GameObject CreateGameObject_Icon_Tick()
    {
        return Instantiate(Resources.Load("Prefabs/Icon_Tick")) as GameObject;
    }

    public GameObject CreateGameObject_Badge()
    {
        return Instantiate(Resources.Load("Prefabs/UIBadge")) as GameObject;
    }


    public GameObject CreateParticles_PageEnd()
	{
		return Instantiate(Resources.Load("Prefabs/ParticleAnimator_PageEnd")) as GameObject;
	}

    public GameObject CreateParticles_BookEnd()
    {
        return Instantiate(Resources.Load("Prefabs/Particles_BookEnd")) as GameObject;
    }

    public GameObject CreateParticles_Explode()
    {
        return Instantiate(Resources.Load("Prefabs/Particles_PageEnd_Explode")) as GameObject;
    }

    public GameObject CreatePhonemeButtonObj() {
		string path = "Prefabs/Button_Phoneme";

		return Instantiate (Resources.Load (path)) as GameObject;
	}

    public bool IsShowingAnyPopup()
    {
        return (createdPopupList.Count > 0);
    }

    public void AddPopupToList(GameObject popup)
    {
        createdPopupList.Add(popup);
    }

    public void DestroyPopup(GameObject popupGameObject)
    {
        createdPopupList.Remove(popupGameObject);

        if(popupGameObject!=null)
            Destroy(popupGameObject);
    }

    public void CloseAllPopups()
    {
        int count = createdPopupList.Count;
        while (count > 0)
        {
            //The item at top of list gets removed when Destroying below
            GameObject popupGameObject = createdPopupList[0];
            DestroyPopup(popupGameObject);

            //Decrease count for next iterations
            count--;
        }
        createdPopupList.Clear();
    }
}
