/*
 * Keeps a single persistent object that links the mini games to shared helpers: the
 * inspector-assigned managers, the current book code and its MBook, the active GamesManager, and
 * flags the games read and set. Games load the book through SetMBook, then use OpenBook,
 * ReplayBook and CloseBook to show and dismiss the book popup. Each of these steps also updates
 * ReadModeManager so it knows whether the book screen is showing. The sentence particle callbacks
 * raise and lower a shared flag around their sounds.
 */
using UnityEngine;

public class GameSupportManagers : MonoBehaviour
{
	#region Public and Hidden Variables
	public static GameSupportManagers instance;
	public GamesManager currentGamesManager;

	[Header("Supporting Game Managers")]
	public MiniGameMessagePopup message;
	public IntroManager introManager;
	public BezierUtils bezierUtils;
	public UIBadgeManager badgeManager;
	public ScoreManager scoreManager;
	public PauseMenu pauseMenu;

	[Header("Assign In Inspector")]
	public Camera mainCamera;
	public Canvas mainCanvas;
	public RectTransform parent_InstantiatedObjects;
	public GameObject go_ClickBlocker;

	[Header("Runtime Assignment")]
	UIBook uiBook;

	[Header("Static variables needed accross games")]
	public bool isShowingBillboard;
	public MiniGameType currentGameType = MiniGameType.None;
	public bool isPlayingSentenceParticleAnimation;
	public bool isShowingIntroCutScene;
	#endregion

	#region Private and Protected Variables
	private MBook _mbook;
	/// <summary>
	/// Starts empty, so the first InitializeGame with a non-empty code loads a book.
	/// </summary>
	private string _bookcode = string.Empty;

	#endregion

	#region MonoBehaviour Functions
	void Awake()
	{
		this.MakeSingleton ();
	}
	//to have only one instance of Game Support Manager.
	void MakeSingleton()
	{
		// The first instance registers itself and survives scene loads. A later one removes only
		// this component, and its GameObject stays in place.
		if (instance == null) 
		{
			instance = this;
			DontDestroyOnLoad (gameObject);
		}
		else
		{
			Destroy (this);
		}
	}
	#endregion

	#region Getters and Setters
	public string Bookcode
	{ get { return this._bookcode; } }

	public MBook Mbook
	{ get { return this._mbook; } }
	#endregion

	void Start()
	{
		this.pauseMenu.SetListeners_PauseMenu ();
	}

	public void SetMBook(string _bookCode)
	{
		this._bookcode = _bookCode;
		// Bookcode and Mbook are changed together, and only here; the book is loaded with 0 as the
		// second argument.
		this._mbook = AppUtils.GetMBook (_bookCode, 0);
	}

	public void SetActiveState_ClickBlocker(bool state)
	{
		this.go_ClickBlocker.SetActive (state);
	}

	public void OnPlaySentenceParticleAnimation_Begin()
	{
		// The flag stays true from Begin until End. ExplodeBegin does not touch it, and both
		// ExplodeBegin and End play the explode sound.
		this.isPlayingSentenceParticleAnimation = true;
		AudioManager.instance.PlaySFX_Swirl ();
	}

	public void OnPlaySentenceParticleAnimation_ExplodeBegin()
	{
		AudioManager.instance.PlaySFX_Explode ();
	}

	public void OnPlaySentenceParticleAnimation_End()
	{
		this.isPlayingSentenceParticleAnimation = false;
		AudioManager.instance.PlaySFX_Explode ();
	}


	public GameObject GetWordFromPartOfSpeech(HideAndSeekWord hsWord)
	{
		// Only the first word-set entry chooses the prefab. An empty list throws on this index,
		// and any other part-of-speech string returns null, so callers must check for null.
		switch (hsWord.wordset[0].pos)
		{
		case "pronoun":
			return ResourceLoader.instance.CreateGameObject_HidingWord_Pronoun();

		case "noun":
			return ResourceLoader.instance.CreateGameObject_HidingWord_Noun();


		case "verb":
			return ResourceLoader.instance.CreateGameObject_HidingWord_Verb();

		case "describe":
			return ResourceLoader.instance.CreateGameObject_HidingWord_Describe();

		case "other":
			return ResourceLoader.instance.CreateGameObject_HidingWord_Other();


		default:
			return null;
		}
	}

	#region Story Specific Stuff
	public void OpenBook(string _bookcode, bool firstTime, int pageNum = 1)
	{
		this.introManager.Hide ();

		GameObject go_Book = ResourceLoader.instance.CreatePopup_Book ();
		// The popup is placed under the same parent as this object, with worldPositionStays false,
		// and centred at the local origin.
		go_Book.transform.SetParent(this.transform.parent, false);
		go_Book.transform.localPosition = new Vector3(0, 0, 0);
		this.uiBook = go_Book.GetComponent <UIBook> ();
		this.uiBook.canvas = GameSupportManagers.instance.mainCanvas;
		this.uiBook.OpenBook (_bookcode, pageNum);

		//needed to show sufix particles on book screen
		ReadModeManager.instance.isShowingBookScreen = true;
		ReadModeManager.instance.recorder.Initialize ();
		ReadModeManager.instance.UI_Book = this.uiBook;
		ReadModeManager.instance.bookOpenedFirstTime = firstTime;
	}

	public void ReplayBook()
	{
		// Needs an earlier OpenBook; after CloseBook the reference is null and only an error is
		// logged.
		if (this.uiBook != null)
		{
			this.uiBook.ReplayBook ();

			//needed to show sufix particles on book screen
			ReadModeManager.instance.isShowingBookScreen = true;
			ReadModeManager.instance.recorder.Initialize ();
			ReadModeManager.instance.UI_Book = this.uiBook;
			ReadModeManager.instance.bookOpenedFirstTime = false;
		} 
		else
		{
			DebugExtension.LogError ("Something is Wrong. UIBook is null. Cannot Replay Book..");
		}
	}

	public void CloseBook()
	{
		// Does nothing when no book is open, so a second call has no effect.
		if (this.uiBook != null)
		{
			this.uiBook.Close ();
			this.uiBook = null;

			//default values to enable the sufix particles on games screens
			ReadModeManager.instance.isShowingBookScreen = false;
			ReadModeManager.instance.UI_Book = null;
			ReadModeManager.instance.Reset ();
		}
	}
	#endregion
}
