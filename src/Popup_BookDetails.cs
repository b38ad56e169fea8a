/*
 * Shows a slide-down panel with one book's cover, title, description and credits, plus buttons to
 * play, read, listen, score and view badges. Show stores the book metadata, the subscription flag
 * and the caller's button callbacks, wires the common buttons and fills the text from the
 * metadata. With a subscription, the game buttons are wired at once if the book content is on
 * disk. Otherwise a StoryResourceHandler download starts, and its completion callback refills the
 * UI from the downloaded book JSON and then wires the buttons. Without a subscription, only the
 * subscribe button is active. Closing, or any game, read or listen action, calls Hide, which
 * restores shelf navigation and destroys the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.IO;

using SmartLocalization;

using Newtonsoft.Json;

using System.Linq;


/// <summary>
/// Book description is the 
/// screen that slides down when a 
/// book details button is clicked. 
/// It contains the books titles, description etc.
/// </summary>
public class Popup_BookDetails : MonoBehaviour
{
	[SerializeField]private Popup_Downloading popup_Downloading;
	[SerializeField]private UIPage_Image titleImage;
	[SerializeField]private Text text_BookTitle;
	[SerializeField]private Text text_BookDescription;
	[SerializeField]private Text text_BookCredits;
	[SerializeField]private Button button_outside;
	[SerializeField]private UIButton button_Close;
	[SerializeField]private UIButton button_Play;
	[SerializeField]private UIButton button_Play_hideNseek;
	[SerializeField]private UIButton button_Read;
	[SerializeField]private UIButton button_Listen;
	[SerializeField]private UIButton button_Score;
	[SerializeField]private UIButton button_ShowBadges;
	[SerializeField]private UIButton button_Subscribe;
	[SerializeField]private Transform parent_TopButtons;
	[SerializeField]private Transform parent_BottomButtons;
	[SerializeField]private Popup_Badges popup_Badges;
	/// <summary>
	/// Set by Show from the metadata. The download callbacks compare against it so that events for
	/// other books are ignored.
	/// </summary>
	[SerializeField]private string bookcode = string.Empty;

	[SerializeField]private Image image_Notification_BookLevel;
	[SerializeField]private Text text_Notification_BookLevel;

	[SerializeField]private Image image_Notification_AccuracyPercentage;
	[SerializeField]private Text text_Notification_AccuracyPercentage;

	[SerializeField]private Image image_Notification_NewWordsUnlocked;
	[SerializeField]private Text text_Notification_NewWordsUnlocked;

	/// <summary>
	/// Activated in normal mode and deactivated in subscription mode.
	/// </summary>
	[SerializeField]private GameObject[] elementsToShow_Subscribed;

	private MBookMetaData mBookMetaData;
	private bool hasValidSubscription;
	private bool showReadButton;
	/// <summary>
	/// Supplied by the caller of Show; the button listeners invoke its entries.
	/// </summary>
	private BookDescriptionButtonsAction buttonsAction;

	/// <summary>
	/// The listeners are registered before the download starts, so any callback goes to this popup.
	/// The progress popup opens at zero, and the game buttons stay disabled until OnBookDownloaded
	/// enables them again.
	/// </summary>
	private void InitializeBookDownload(MBookMetaData mbookMetaData)
	{
		StoryResourceHandler.instance.SetOnDownloadCompleteListener (OnBookDownloaded);
		StoryResourceHandler.instance.SetOnDownloadingProgressListener(OnBookDownloading);
		StoryResourceHandler.instance.SetOnDownloadStateChangeListener(OnBookDownloadStateChanged);	
		StoryResourceHandler.instance.DownloadBookContents(mbookMetaData);
		popup_Downloading.ShowPopup ();
		DisableGamesButtons ();
	}



	/// <summary>
	/// Runs the same UI and listener steps that SetUI_NormalMode runs for a book already on disk,
	/// then passes the event on to the shelf manager.
	/// </summary>
	private void OnBookDownloaded(string _bookcode, int pageIndex)
	{
		if (bookcode.Equals(_bookcode))
		{
			popup_Downloading.HidePopup ();
			EnableGamesButtons ();
			SetUI_FromMBook ();
			SetListeners_GamesButtons ();
			BookShelfScreenManager.instance.OnBookDownload (_bookcode, pageIndex);
		}
	}

	/// <summary>
	/// State changes are only logged. A non-null error is also shown in a native message box with a
	/// localized title and OK button.
	/// </summary>
	private void OnBookDownloadStateChanged(string _bookcode, DownloadState downloadState, string error)
	{
		if (bookcode.Equals(_bookcode))
		{
			Debug.Log ("OnBookDownloadStateChanged:" + downloadState);
			if(error != null)
			{
				Debug.Log ("OnBookDownloadStateChanged1:" + error);
				new MobileNativeMessage(StringExtensions.Localize("Error"),error, StringExtensions.Localize("OK"));
			}
		}
	}

	/// <summary>
	/// The value goes unchanged to the fill image. Image.fillAmount covers 0 to 1, so 0.4 shows the
	/// bar 40% full.
	/// </summary>
	private void OnBookDownloading(string _bookcode, float _percentage)
	{
		if (bookcode.Equals(_bookcode))
		popup_Downloading.UpdateProgressBar (_percentage);
	}


	/// <summary>
	/// Called by BookShelfButtonBase
	/// </summary>
	public void Show(MBookMetaData _mBookMetaData, bool _hasValidSubscription, BookDescriptionButtonsAction _buttonsAction, bool _showReadButton)
	{
		// Blocks shelf navigation while the popup is open; Hide turns it back on.
		BookShelfScreenManager.instance.CanNavigate = false;

		// play the sound of the book opening
		AudioManager.instance.Play_OpenBook();

		// Starts with the badges panel closed, whatever state a previous book left it in.
		popup_Badges.Hide ();
		mBookMetaData = _mBookMetaData;
		bookcode = mBookMetaData.bookcode;
		hasValidSubscription = _hasValidSubscription;
		showReadButton = _showReadButton;
		buttonsAction = _buttonsAction;

		// The metadata text is set first. In normal mode SetUI_FromMBook may then overwrite it
		// with values from the book's JSON.
		SetListeners_CommonButtons ();
		SetUI_FromBookMetaData ();

		if (hasValidSubscription)
		{
			SetUI_NormalMode ();
		} else
		{
			SetUI_SubscriptionMode ();
		}
	}


	/// <summary>
	/// Each button is null-checked, so a popup prefab without one of these buttons still works. The
	/// lambdas read the bookcode field when clicked, not when registered.
	/// </summary>
	private void SetListeners_CommonButtons()
	{
		if (button_Close != null) {
			button_Close.SetListener (() => {OnButtonClick_ClosePopup ();});
		}

		if (button_outside != null) {
			// onClick.AddListener adds to any handlers already registered; OnDestroy removes them
			// all.
			button_outside.onClick.AddListener (() => {OnButtonClick_ClosePopup ();});
		}

		if (button_Score != null) {
			// Opens the scoreboard for this book and sends an analytics event tagged with the
			// source and the book code.
			button_Score.SetListener (() => {
				GameSupportManagers.instance.introManager.OnButtonClick_ScoreBoard (bookcode);
				FSEventManager.Instance.SendEvent ("Scorecard Shown", new Dictionary<string,object> 
					{ {"source","completed_book"},{"bookName",this.bookcode}
					});});
		}

		if (button_ShowBadges != null) {
			button_ShowBadges.SetListener (() => {OnButtonClick_ShowBadges (bookcode);});
		}

	}

	/// <summary>
	/// If the content is missing, the UI refresh and button wiring are left to OnBookDownloaded
	/// when the download completes.
	/// </summary>
	private void SetUI_NormalMode()
	{
		button_Subscribe.gameObject.SetActive (false);

		foreach (GameObject go in elementsToShow_Subscribed) {
			go.SetActive (true);
		}

		if (!StoryResourceHandler.instance.HasBookContent (bookcode))
		{
			// Show the Downloading Popup and Start Downloading
			InitializeBookDownload(mBookMetaData);
		} else
		{
			SetUI_FromMBook ();
			SetListeners_GamesButtons ();
		}
	}

	private void SetUI_FromBookMetaData()
	{
		// Path layout is persistentDataPath/Books/<code>/<code>_meta/<cover>. For example, code
		// "abc" and cover "c.png" give .../Books/abc/abc_meta/c.png.
		titleImage.SetCoverImage(Application.persistentDataPath + "/Books/" + mBookMetaData.bookcode + "/" + mBookMetaData.bookcode + "_meta/" + mBookMetaData.cover_image);

		text_BookTitle.text = mBookMetaData.title_en;

		// The title comes from the English field and the description from the description_zh
		// field.
		text_BookDescription.text = mBookMetaData.description_zh;
		text_BookCredits.text = "Story by " + mBookMetaData.story_by + ".\nIllustrated by " + mBookMetaData.illustrated_by + ".";
	}

	/// <summary>
	/// Reads &lt;persistentDataPath&gt;/Books/&lt;code&gt;/&lt;code&gt;.json and deserializes it
	/// with Json.NET. Any exception, such as a missing file or invalid JSON, is caught and ignored,
	/// so the values from SetUI_FromBookMetaData stay on screen.
	/// </summary>
	private void SetUI_FromMBook()
	{
		// get book meta info
		try
		{
			string bookPath = Application.persistentDataPath + "/Books/" + bookcode ;
			string bookJSONPath = bookPath + "/" + bookcode +".json"; // metadata file
			var jsonFile = File.ReadAllText (bookJSONPath);
			MBook mBook = JsonConvert.DeserializeObject<MBook> (jsonFile);

			// Uses the overload that takes the book code and the book folder, not the full
			// metadata path.
			titleImage.SetCoverImage(bookcode, mBook.cover_image, bookPath);

			text_BookTitle.text = mBook.GetTitle();

			text_BookDescription.text = mBook.description_zh;
			text_BookCredits.text = "Story by " + mBook.story_by + ".\nIllustrated by " + mBook.illustrated_by + ".";
		}
		catch(System.Exception)
		{
		}
	}

	private void SetUI_SubscriptionMode()
	{		
		// The game buttons are disabled here and are not wired, so only the subscribe callback can
		// be triggered.
		button_Subscribe.gameObject.SetActive (true);

		foreach (GameObject go in elementsToShow_Subscribed) {
			go.SetActive (false);
		}

		DisableGamesButtons ();

		button_Subscribe.SetListener (() => {
			buttonsAction.action_SubscribeButton();
		});
	}

	private void SetListeners_GamesButtons()
	{
		// Enabled before wiring, because a download or subscription mode may have disabled them.
		EnableGamesButtons ();

		if (button_Play != null) {
			button_Play.SetListener (() => {
				buttonsAction.action_PlayButton_RaceGame();

				Hide();
			});
		}

		if (button_Play_hideNseek != null) {
			// The button is shown only when the hide-and-seek asset bundles are available;
			// otherwise it is hidden.
			if (GameODRHandler.instance.HasHSAssetBundles ()) {

				button_Play_hideNseek.Show (1f);

				Color btnColor = button_Play_hideNseek.gameObject.GetComponent<Image> ().color;
				int numOfCompletedBooks = GameInitManager.instance.stateManager.appStateController.GetNumberOfCompletedBooks();

				// Unlock rule: at least one completed book. Alpha 1 means playable, 0.25 means
				// this book has no challenge file, and 0.45 means the game is locked.
				if (numOfCompletedBooks > 0)
				{
					// Check if hs_challenges.json is present in the directory
					string _hsChallengesPath = Application.persistentDataPath + "/Books/" + bookcode + "/" + "hs_challenges.json";
					// A book supports the game only if hs_challenges.json exists in its folder.
					bool hasHideAndSeekChallengeFile_Book = File.Exists (_hsChallengesPath);

				
					if (hasHideAndSeekChallengeFile_Book)
					{
						// User can play the game
						btnColor.a = 1f;
						button_Play_hideNseek.SetListener (() => {
							buttonsAction.action_PlayButton_HideAndSeek();

							Hide();
						});
					} else
					{// this book does not have hide and seek support
						btnColor.a = 0.25f;
						button_Play_hideNseek.SetListener (() => {
							ResourceLoader.instance.ShowInformationPopup(StringExtensions.Localize("TEXT_INFO_CONTENT_NOT_AVAILABLE"), null);
							FSEventManager.Instance.SendEvent("Game Content Not Available", new Dictionary<string,object>
								{ {"game","HideAndSeek"}
							});
						});
					}
				} else
				{// user hasn't finished any book
					btnColor.a = 0.45f;
					button_Play_hideNseek.SetListener (() => {
						ResourceLoader.instance.ShowInformationPopup(StringExtensions.Localize("TEXT_INFO_HIDE_AND_SEEK_GAME_LOCKED"), null);
						FSEventManager.Instance.SendEvent("Locked Game Tapped", new Dictionary<string,object>
							{ {"game","HideAndSeek"}
						});
					});
				}

				button_Play_hideNseek.myCanvasGroup.gameObject.GetComponent<Image> ().color = btnColor;

			} else
			{	// HS is not supported, hide the button
				button_Play_hideNseek.Hide ();
			}
		}

		if (button_Read != null) {
			// Visibility follows the flag from Show. The listener is set either way.
			button_Read.gameObject.SetActive (showReadButton);
			button_Read.SetListener (() => {
				buttonsAction.action_ReadButton();

				Hide();
			});
		}

		if (button_Listen != null) {
			button_Listen.SetListener (() => {
				buttonsAction.action_ListenButton();

				Hide();
			});
		}
	}

	/// <summary>
	/// Waits for the nested coroutine, which speaks the title text with the audio file in the given
	/// folder and the target language from Settings.
	/// </summary>
	IEnumerator SpeakTitle_Async(string bookMetaPath, MBook mBook)
	{
		yield return StartCoroutine(AudioManager.instance.SpeakSentence_Async (bookMetaPath + "/" + mBook.GetTitleAudio(), mBook.GetTitle(), Settings.instance.targetLanguage));
	}


	/// <summary>
	/// Called by Button_Close
	/// </summary>
	public void Hide()
	{
		// Must run before the popup is destroyed, or shelf navigation stays blocked.
		BookShelfScreenManager.instance.CanNavigate = true;

		ResourceLoader.instance.DestroyPopup(this.gameObject);
	}


	private void OnDestroy()
	{
		// Clears the listeners on the play, read, close and outside buttons. The completion
		// listener then goes back to the shelf manager, and the progress and state listeners are
		// set to null, so a running download no longer calls into this destroyed popup.
		button_Play.RemoveAllListeners ();
		button_Read.RemoveAllListeners ();
		button_Close.RemoveAllListeners ();
		button_outside.onClick.RemoveAllListeners ();

		StoryResourceHandler.instance.SetOnDownloadCompleteListener (BookShelfScreenManager.instance.OnBookDownload);
		StoryResourceHandler.instance.SetOnDownloadingProgressListener (null);
		StoryResourceHandler.instance.SetOnDownloadStateChangeListener (null);
	}


	public void OnButtonClick_ClosePopup()
	{
		// Clears the shelf manager's record of the opened book before the popup is destroyed.
		BookShelfScreenManager.instance.CurrentlyOpenedBookCode = string.Empty;
		BookShelfScreenManager.instance.CurrentlyOpenedUnreadBookCode = string.Empty;

		Hide ();

		FSEventManager.Instance.SendEvent ("Close Button Tapped", new Dictionary<string,object>
			{
				{"source","Book details popup"}
			});
	}

	private void OnButtonClick_ShowBadges(string bookcode)
	{
		popup_Badges.Show ();
		// Badges are fetched by the code passed in, which the listener takes from the bookcode
		// field.
		var allBadges = BadgeManager.GetBadgesForBook (bookcode);
		var sortedBadges = SortBadges (allBadges);
		popup_Badges.SetUI (sortedBadges);
	}

	/// <summary>
	/// GroupBy on isCollected keeps the input order inside each group, and the descending key puts
	/// the true group first. For example, [A false, B true, C false] becomes [B, A, C]. An empty
	/// list gives an empty list.
	/// </summary>
	private List<Badge> SortBadges(List<Badge> badges)
	{
		// sort the badges based on the collection state
		var theSortedBadges = new List<Badge> ();

		var grouped = badges.GroupBy(x => x.isCollected, x => x).OrderByDescending(g => g.Key).ToList();

		foreach (var items in grouped)
		{
			foreach (Badge item in items) {
				theSortedBadges.Add (item);
			}
		}

		return theSortedBadges;
	}

	private void EnableGamesButtons()
	{
		// Toggles the play, hide-and-seek, read and score buttons together. The listen button is
		// not included.
		button_Play.Interactable = true;
		button_Play_hideNseek.Interactable = true;
		button_Read.Interactable = true;
		button_Score.Interactable = true;
	}

	private void DisableGamesButtons()
	{
		button_Play.Interactable = false;
		button_Play_hideNseek.Interactable = false;
		button_Read.Interactable = false;
		button_Score.Interactable = false;
	}
}
