/*
 * Runs a bookshelf screen whose shelf sections are children of one grid layout parent, and
 * connects them to the camera, the mini map, the arrow buttons and the book popups. Start calls
 * Initialize, which registers the download listener. It then waits for layout, measures the grid,
 * numbers the sections, fills their placeholders with book codes and wires the buttons, in an
 * order the later steps depend on. Arrow and map navigation read the current section's 2D index,
 * turn it into a position in ScreenSections and zoom the camera there. Tapping a cover chooses the
 * details or subscribe popup and stores the opened book codes, which ExecuteAction_OnBookClosed
 * later reads to reopen a just-finished book or show its details again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using MoonSharp.Interpreter;

public class BookShelfScreenManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so BookShelfSection.SetSectionNumber and the other managers can reach this
    /// object by the time Start runs; if more than one instance exists, the last one to wake wins.
    /// </summary>
    public static BookShelfScreenManager instance;

    [SerializeField]
    private Canvas myCanvas;
    /// <summary>
    /// Contains shelves
    /// </summary>
    [Header("Assign Instances In Inspector")]    
    [SerializeField]    
    private MinMapManager minMapManager;
    [SerializeField]
    private CameraMan cameraMan;

    /// <summary>
    /// Contains shelf parent
    /// </summary>
    [Header("For Screen Sections")]
    [SerializeField]
    private RectTransform parent_Screens;

    /// <summary>
    /// Section that ShowIntroAnimation_Async stores as the last used section after the intro map is
    /// shown.
    /// </summary>
    [SerializeField]
    private BookShelfSection defaultSection;

    [SerializeField]
    private GameObject bg_Vignette;

    #region BUTTONS
    [Header("Navigation Buttons")]
    [SerializeField]
    private RectTransform parent_NavButtons;
    [SerializeField]
    private UIButton button_Nav_Up;
    [SerializeField]
    private UIButton button_Nav_Down;
    [SerializeField]
    private UIButton button_Nav_Left;
    [SerializeField]
    private UIButton button_Nav_Right;
    #endregion

    /// <summary>
    /// Both counts are overwritten by FindNumberOfRowsAndColumns during initialization, so any
    /// inspector values only matter before that coroutine has run.
    /// </summary>
    [Header("Automatically Finds Values")]
    [SerializeField]
    private int _numberOfRows;
    [SerializeField]
    private int _numberOfColumns;

    public float minMouseDragSpeedForSwipe = 1000f;

    /// <summary>
    /// Settings
    /// </summary>
    [Header("Settings")]
    [SerializeField]
    private bool showFullMap = true;

    /// <summary>
    /// Filled in hierarchy order by StoreAllScreenSectionsToList, so a section's list position is
    /// always its sectionNumber minus one.
    /// </summary>
    [SerializeField]
    private List<BookShelfSection> _screenSections = new List<BookShelfSection>();        
    /// <summary>
    /// Set only by SetNavigationButtonsState, so the arrow buttons need at least one
    /// ZoomInToSection call before AutoFocusToNextScreenAccordingToDirecton can read it.
    /// </summary>
    [SerializeField]
    private BookShelfSection currentSection;
    [SerializeField]
    private int[,] array2D_SectionNumber;

    private bool _canNavigate;

    /// <summary>
    /// Holds a book code while its popup is open and the book was not completed yet; an empty value
    /// means no reopen check is pending when a book is closed.
    /// </summary>
    private string _currentlyOpenedUnreadBookCode = string.Empty;
    public string CurrentlyOpenedUnreadBookCode
    {
        get
        {
            return _currentlyOpenedUnreadBookCode;
        }
        set
        {
            _currentlyOpenedUnreadBookCode = value;
            Debug.Log("CurrentlyOpenedUnreadBookCode :" + _currentlyOpenedUnreadBookCode);
        }
    }

    private string _currentlyOpenedBookCode = string.Empty;
    public string CurrentlyOpenedBookCode
    {
        get
        {
            return _currentlyOpenedBookCode;
        }
        set
        {
            _currentlyOpenedBookCode = value;
            Debug.Log("CurrentlyOpenedBookCode :" + _currentlyOpenedBookCode);
        }
    }

    

    /// <summary>
    /// Must run before any download completes, otherwise OnBookDownload would not be called for
    /// that book.
    /// </summary>
    private void Initialize_SetEventListeners()
    {
        StoryResourceHandler.instance.SetOnDownloadCompleteListener(OnBookDownload);
    }

    /// <summary>
    /// This is called, when
    /// 1. A book is downloaded from server
    /// 2. A book's resources are loaded into memory after being in disk
    /// </summary>
    /// <param name="bookcode"></param>
    /// <param name="pageIndex"></param>
    public void OnBookDownload(string bookcode, int pageIndex)
    {
        // The chase-game word list and book model are both needed to build the game data; if
        // either is missing, game data generation is skipped but the cover is still updated below.
        List<Word> chaseWords = AppUtils.GetWordList_ChaseGame(bookcode);
        MBook mBook = AppUtils.GetMBook(bookcode);

        if(chaseWords != null && mBook != null)
            StartCoroutine(GameInitManager.instance.stateManager.leData.GenerateDataFrom(mBook, chaseWords));

        // pageIndex is used as a section number, so the cover goes into the section whose 1-based
        // sectionNumber equals it.
        CreateOrUpdateBookCover(bookcode, pageIndex);
    }

    public void ExecuteAction_OnBookClosed()
    {
        StartCoroutine(ExecuteAction_OnBookClosed_Async());
    }

    /// <summary>
    /// Runs after a book closes. If the tapped book was unread and now appears among the read
    /// books, it waits for the jump-back animation, opens the book again and clears the unread
    /// code; otherwise it shows the details popup for the last opened book again.
    /// </summary>
    private IEnumerator ExecuteAction_OnBookClosed_Async()
    {
        Debug.Log("currentlyTappedUnreadBookCode :" + CurrentlyOpenedUnreadBookCode + "\ncurrentlyOpendedBookCode :" + CurrentlyOpenedBookCode);
        // Completed and HS-completed books both count as read here, so finishing either mode
        // triggers the reopen path.
        List<string> allReadBookCodes = GetAllReadBooks();
        bool hasCompletedBook = false;

        if(CurrentlyOpenedUnreadBookCode.Trim().Length > 0)
        {
            hasCompletedBook = allReadBookCodes.Contains(CurrentlyOpenedUnreadBookCode);

            if(hasCompletedBook)
            {
                yield return StartCoroutine(
                    GameSupportManagers.instance.introManager.JumpBackToCompletedPosition(GetBookCover(CurrentlyOpenedUnreadBookCode))
                );
                GameSupportManagers.instance.OpenBook(CurrentlyOpenedUnreadBookCode, false, 1);
                CurrentlyOpenedUnreadBookCode = string.Empty;
            }
        }

        // CurrentlyOpenedBookCode is never cleared here, so every later close without a completion
        // shows that book's details again.
        if(!hasCompletedBook && CurrentlyOpenedBookCode.Trim().Length > 0)
            ShowBookDetails(CurrentlyOpenedBookCode);
    }
        
    /// <summary>
    /// Reuses the cover that already holds the book, or else takes the first empty placeholder;
    /// nothing happens if the section is missing or full.
    /// </summary>
    private void CreateOrUpdateBookCover(string bookcode, int pageIndex)
    {
        UI_BookCover uI_BookCover = GetNextBookCover(bookcode, pageIndex);
        if(uI_BookCover != null)
            GetBookShelfSection(pageIndex).SetUI_BookPlaceHolder(uI_BookCover, bookcode, ()=>OnButtonClick_Book(uI_BookCover));
    }

    /// <summary>
    /// Turning off hides every placeholder, but turning on shows only placeholders that hold book
    /// metadata, so empty slots stay hidden.
    /// </summary>
    public void SetState_AllBookCovers(bool state)
    {
        foreach (var shelf in ScreenSections)
        {
            foreach (var bookCover in shelf.bookPlaceHolders)
            {
                // Disable, only book covers which have a book, don't disable empty covers
                if(!state || bookCover.mBookMetaData != null)
                    bookCover.gameObject.SetActive(state);
            }
        }
    }

    /// <summary>
    /// Linear search across all sections and placeholders; returns the first cover bound to the
    /// code, or null if no cover holds it.
    /// </summary>
    private UI_BookCover GetBookCover(string bookcode)
    {
        foreach (var shelf in ScreenSections)
        {
            foreach (var bookCover in shelf.bookPlaceHolders)
            {
                if((bookCover.mBookMetaData != null) && bookCover.mBookMetaData.bookcode.Equals(bookcode))
                    return bookCover;
            }
        }

        return null;
    }

    /// <summary>
    /// Walks the section's placeholders once. It remembers the first empty one and stops early if a
    /// placeholder already shows this book. Example: slots [A, empty, B] with code B returns the
    /// third slot; with code C it returns the second slot.
    /// </summary>
    public UI_BookCover GetNextBookCover(string bookcode, int pageIndex)
    {
        BookShelfSection section = GetBookShelfSection(pageIndex);
        UI_BookCover ret = null;

        if(section != null)
        {
            foreach (var bookCover in section.bookPlaceHolders)
            {
                if(ret == null && bookCover.mBookMetaData == null)
                    ret = bookCover;
                else if(bookCover.mBookMetaData != null && bookCover.mBookMetaData.bookcode.Equals(bookcode))
                {
                    ret = bookCover;
                    break;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Matches by the 1-based sectionNumber given in StoreAllScreenSectionsToList and returns null
    /// for numbers outside the grid.
    /// </summary>
    public BookShelfSection GetBookShelfSection(int sectionNumber)
    {
        foreach (var section in ScreenSections)
        {
            if(section.sectionNumber == sectionNumber)
                return section;
        }
        return null;
    }

    /// <summary>
    /// Clears the pause menu and all popups before showing details, so the details popup is the
    /// only one on screen.
    /// </summary>
    public void OpenBookFromNotification(string bookcode)
    {
        GameSupportManagers.instance.pauseMenu.OnButtonClick_Exit();
        ResourceLoader.instance.CloseAllPopups();
        ShowBookDetails(bookcode);
    }

    /// <summary>
    /// The code is stored even when no cover holds it; in that case no popup opens, but a later
    /// book close will still try to show it.
    /// </summary>
    public void ShowBookDetails(string bookcode)
    {
        UI_BookCover bookCover = GetBookCover(bookcode);
        CurrentlyOpenedBookCode = bookcode;
        ResourceLoader.instance.CloseAllPopups();
        ShowBookDetails(bookCover);
    }

    /// <summary>
    /// Refreshes the cover's UI, stops earlier hints and opens the popup; the hint preference is
    /// stored as the string form of false. A null cover does nothing.
    /// </summary>
    private void ShowBookDetails(UI_BookCover bookCover)
    {
        if(bookCover != null)
        {
            bookCover.SetUI(bookCover.mBookMetaData.bookcode);

            List<string> readBookCodes = GetAllReadBooks();
            bool isBookCodeFound = readBookCodes.Contains(bookCover.mBookMetaData.bookcode);

            // Clear previous hints in the Main scene
            PromptManager.instance.StopPrompting();

            CreatePopup_BookDetails(bookCover);
            PlayerPrefs.SetString("ShowHint_TapOnNewBook", false.ToString());            
        }
    }

    public void OnButtonClick_Book(UI_BookCover myBookCover)
    {                    
        ShowBookDetails(myBookCover);
    }

    /// <summary>
    /// Chooses between the details popup and the subscribe popup and fills in only the actions that
    /// popup uses. It also records which book is open, and whether it is unread, for
    /// ExecuteAction_OnBookClosed.
    /// </summary>
    private void CreatePopup_BookDetails(UI_BookCover myBookCover)
    {
        Debug.Log("CreatePopup_BookDetails");
        bool isThisBookCompleted = GameInitManager.instance.stateManager.appStateController.IsCompletedBook(myBookCover.mBookMetaData.bookcode);

        CurrentlyOpenedBookCode = myBookCover.mBookMetaData.bookcode;        
        // Only unfinished books set the unread code, so only they can trigger the
        // jump-back-and-reopen path after closing.
        CurrentlyOpenedUnreadBookCode = isThisBookCompleted ? string.Empty : CurrentlyOpenedBookCode;
        string bookStatus = isThisBookCompleted ? "completed_book" : "new_or_incomplete_book";
        SendEvent_OnBookClicked(myBookCover.mBookMetaData.bookcode, bookStatus);

        bool hasValidSubscription = GameInitManager.instance.stateManager.appStateController.HasValidSubscription(myBookCover.mBookMetaData.bookcode);
        bool isPromoBookUnlocked = GameInitManager.instance.stateManager.appStateController.IsPromoBook(myBookCover.mBookMetaData.bookcode, GameState.Internal.SubscriptionState.Trial);

        // For promo books in the trial state, a Lua script from remote settings decides access: it
        // must define a global PromoBookSubscription, and that function's boolean result replaces
        // the subscription check in either direction.
        if(isPromoBookUnlocked)
        {
            string lua_Code = StringUtil.NewLineReplace(RemoteSettingsHelper.instance.PromoBookSubscription);
            Script script = new Script();
            script.DoString(lua_Code);

            // Make the function available
            DynValue function = script.Call(script.Globals["PromoBookSubscription"]);
            hasValidSubscription = function.Boolean;
        }

        // The popup object is captured by the subscribe action below, so the intro manager
        // receives the exact popup that was opened.
        GameObject descriptionPopupGO = null;
        
        if(hasValidSubscription)
        {
            //Opens the popup window which has Book details and book play button, it opens Popup_BookDetails
            descriptionPopupGO = ResourceLoader.instance.CreatePopup_BookDetails();
        }
        else
        {
            //Opens up popup window which has Subscription details and subscription paly button, it opens Popup_BookDetails_Subscribe
            descriptionPopupGO = ResourceLoader.instance.CreatePopup_BookDetails_Subscribe();
        }

        // Get Popup_BookDetails & assign listeners
        Popup_BookDetails popup_BookDetails = descriptionPopupGO.GetComponent<Popup_BookDetails>();

        // Each lambda captures this cover and bookStatus, so the popup's buttons act on the tapped
        // book even if the user opens another popup later.
        BookDescriptionButtonsAction bookDescriptionButtonsAction = new BookDescriptionButtonsAction();

        if(hasValidSubscription)
        {
            //assigns listeners to various buttons present in book details popup
            bookDescriptionButtonsAction.action_PlayButton_RaceGame = () => OnButtonClick_PlayGame_Chase(myBookCover, bookStatus);
            bookDescriptionButtonsAction.action_PlayButton_HideAndSeek = () => OnButtonClick_PlayGame_HideAndSeek(myBookCover, bookStatus);
            bookDescriptionButtonsAction.action_ReadButton = () => OnButtonClick_ReadBook(myBookCover);
            bookDescriptionButtonsAction.action_ListenButton = () => OnButtonClick_ListenToBook(myBookCover);
        }
        else
        {
            //assigns listeners to subscribe button present in subscrition popup for studying that particular book
            bookDescriptionButtonsAction.action_SubscribeButton = () => GameSupportManagers.instance.introManager.OnButtonClick_Subscribe(bookStatus, descriptionPopupGO);
        }

        popup_BookDetails.Show(myBookCover.mBookMetaData, hasValidSubscription, bookDescriptionButtonsAction, isThisBookCompleted);
    }

    /// <summary>
    /// Opens the book directly and records Read as the chosen mode.
    /// </summary>
    private void OnButtonClick_ReadBook(UI_BookCover myBookCover)
    {
        GameSupportManagers.instance.OpenBook(myBookCover.mBookMetaData.bookcode, false, 1);
        FSEventManager.Instance.OnModeSelected(myBookCover.mBookMetaData.bookcode, "Read");
    }

    /// <summary>
    /// Hides the intro manager before creating the listen popup, which gets only the book code.
    /// </summary>
    private void OnButtonClick_ListenToBook(UI_BookCover myBookCover)
    {
        GameSupportManagers.instance.introManager.Hide();

        GameObject listenToBookPopupGO = ResourceLoader.instance.CreatePopup_ListenAndReadBook();
        Popup_ListenAndReadBook popup_ListenAndReadBook = listenToBookPopupGO.GetComponent<Popup_ListenAndReadBook>();
        popup_ListenAndReadBook.Show(myBookCover.mBookMetaData.bookcode);
    }    

    private void OnButtonClick_PlayGame_Chase(UI_BookCover myBookCover, string bookStatus)
    {
        OnButtonClick_PlayGame(MiniGameType.Chase, myBookCover, bookStatus);
    }

    private void OnButtonClick_PlayGame_HideAndSeek(UI_BookCover myBookCover, string bookStatus)
    {
        OnButtonClick_PlayGame(MiniGameType.HideAndSeek, myBookCover, bookStatus);
    }

    /// <summary>
    /// Blocks shelf navigation and sets the game type and book before the cutscene coroutine
    /// starts, so the cutscene and the game read the chosen book. The analytics events fire right
    /// away, without waiting for the cutscene to finish.
    /// </summary>
    private void OnButtonClick_PlayGame(MiniGameType miniGameType, UI_BookCover myBookCover, string bookStatus)
    {        
        BookShelfScreenManager.instance.CanNavigate = false;

        //Sets the GameSupportManagers.currentGameType
        GameSupportManagers.instance.currentGameType = miniGameType;

        //Sets the GameSupportManagers.currentMBook
        GameSupportManagers.instance.SetMBook(myBookCover.mBookMetaData.bookcode);

        // Clear previous hints in the Main scene
        PromptManager.instance.StopPrompting();

        //Plays door slide sound
        AudioManager.instance.Play_PushBook();
        MiniGameManager.instance.SetWormTrigger_LookAtBook();

        StartCoroutine(
            GameSupportManagers.instance.introManager.PlayAnimation_CutSceneBeforeGameStarts_Async(miniGameType, myBookCover)
        );

        // Send event
        FSEventManager.Instance.OnGameStarted(myBookCover.mBookMetaData.bookcode, bookStatus);
        FSEventManager.Instance.OnModeSelected(myBookCover.mBookMetaData.bookcode, miniGameType.ToString());
    }

    /// <summary>
    /// While a mini game type other than None is set, the getter writes false into the backing
    /// field. Navigation therefore stays blocked after the game type returns to None, until
    /// something assigns true again.
    /// </summary>
    public bool CanNavigate
    {
        get
        {
            if(GameSupportManagers.instance.currentGameType != MiniGameType.None)
                _canNavigate = false;

            return _canNavigate;
        }
        set 
        {
            _canNavigate = value;            
        }
    }

    /// <summary>
    /// The union goes through a HashSet, so a book completed in both modes appears once; the order
    /// of the returned list is not defined.
    /// </summary>
    public List<string> GetAllReadBooks()
    {
        HashSet<string> allReadBooksList = new HashSet<string>();
        Dictionary<string, object> bookAndAttempts = GameInitManager.instance.stateManager.appStateController.GetCompletedBooks();
        allReadBooksList.UnionWith(bookAndAttempts.Keys.ToList<string>());
        Dictionary<string, object> hsBookAndAttempts = GameInitManager.instance.stateManager.appStateController.GetHSCompletedBooks();
        allReadBooksList.UnionWith(hsBookAndAttempts.Keys.ToList<string>());
        return allReadBooksList.ToList<string>();
    }

    /// <summary>
    /// Sends the book code as bookName and the completion status as source.
    /// </summary>
    private void SendEvent_OnBookClicked(string bookcode, string bookStatus)
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData["bookName"] = bookcode;
        eventData["source"] = bookStatus;

        FSEventManager.Instance.SendEvent("Book Selected", eventData);
    }

    public MinMapManager MiniMapManager
    {
        get 
        {
            return minMapManager;
        }
    }    

    public float CameraMoveTime
    {
        get
        {
            return cameraMan.MoveTime;
        }
        set
        {
            cameraMan.MoveTime = value;
        }
    }

    public BookShelfSection DefaultSection{
        get
        {
            return defaultSection;
        }
    }

    private BookShelfSection _lastUsedScreenSection;
    /// <summary>
    /// Falls back to the middle of the grid the first time it is read. Example: 5 columns and 3
    /// rows give Int2D(2, 1). The fallback depends on the counts and ScreenSections that
    /// Initialize_Async sets.
    /// </summary>
    public BookShelfSection LastUsedScreenSection
    {
        get
        {
            if(_lastUsedScreenSection == null)
            {
                int defaultSectionIndex = MathUtils.ConvertTo_1D_Index(new Int2D(HorizontalSectionCount / 2, VerticalSectionCount / 2), HorizontalSectionCount);
                _lastUsedScreenSection = ScreenSections[defaultSectionIndex];
            }
            return _lastUsedScreenSection;
        }
        set
        {
            _lastUsedScreenSection = value;
        }
    }

    private GridLayoutGroup gridLayoutGroup_Parent_Screens;
    /// <summary>
    /// Looked up once and cached; FindSizeOfOneSection reads the cell size through this property.
    /// </summary>
    public GridLayoutGroup GridLayoutGroup_Parent_Screens
    {
       get
       {
           if(gridLayoutGroup_Parent_Screens == null)
           {
               gridLayoutGroup_Parent_Screens = parent_Screens.GetComponent<GridLayoutGroup>();
           }
           return gridLayoutGroup_Parent_Screens;
       } 
    }

    /// <summary>
    /// The same RectTransform as the shelf parent, exposed for callers that treat it as the
    /// camera's viewing area.
    /// </summary>
    public RectTransform FieldOfView
    {
        get
        {
            return parent_Screens;
        }
    }

    public Vector2 Size_Parent_ScreenSections
    {
        get
        {
            return parent_Screens.rect.size;
        }
    }

    public List<BookShelfSection> ScreenSections
    {
        get
        {
            return _screenSections;
        }
    }

    public int VerticalSectionCount
    {
        get
        {
            return _numberOfRows;
        }
    }

    public int HorizontalSectionCount
    {
        get
        {
            return _numberOfColumns;
        }
    }

    private Vector2 _sizeOfOneSection;
    public Vector2 SizeOfOneSection
    {
        get
        {
            return _sizeOfOneSection;
        }
    }

    /// <summary>
    /// Actually enables / disables vignette
    /// </summary>
    public bool ShowFullMap
    {
        get
        {
            return showFullMap;
        }
    }

    /// <summary>
    /// Used to stop dragging of system if camera moves slightly
    /// </summary>
    public bool HasDraggedCamera
    {
        get
        {
            return cameraMan.HasDragged;
        }
    }

    public bool IsShowingMiniMap{
        get{
            return minMapManager.isShowingMiniMap;
        }
    }

    /// <summary>
    /// The instance is assigned in Awake instead of Start, so other objects' Start methods can
    /// already use it.
    /// </summary>
    void Awake()
    {
        instance = this;
    }

    void Start ()
    {
        Initialize();
    }
    

    void Update ()
    {
		
	}

    public void Initialize()
    {
        Initialize_SetEventListeners();
        StartCoroutine(Initialize_Async());
    }

    /// <summary>
    /// The first end-of-frame wait lets the layout give parent_Screens its final rect before it is
    /// measured. The canvas is then sized to match. Order matters: cell size before the row and
    /// column counts, the counts before numbering (SetSectionNumber reads HorizontalSectionCount),
    /// and numbering before covers and listeners. The second wait comes before the buttons are
    /// hidden and the mini map and camera start.
    /// </summary>
    private IEnumerator Initialize_Async()
    {
        yield return new WaitForEndOfFrame();

        myCanvas.GetComponent<RectTransform>().sizeDelta = 
            new Vector2(parent_Screens.rect.width, parent_Screens.rect.height);

        FindSizeOfOneSection();
        FindNumberOfRowsAndColumns();
        StoreAllScreenSectionsToList();
        CreateBookCovers();
        SetListeners_MinMapNavButtons();

        yield return new WaitForEndOfFrame();

        HideNavigationButtons();
        DisableMinMapNavigationButtons();

        minMapManager.Initialize();
        cameraMan.Initialize();
        SetButtonClickListeners();
    }

    /// <summary>
    /// Once Initialize_Async has listed the sections, shows the whole map and mini map for two seconds,
    /// then sets the default section as the last used one before hiding the mini map.
    /// </summary>
    public IEnumerator ShowIntroAnimation_Async()
    {
        while (ScreenSections.Count == 0)
            yield return null;

        cameraMan.ZoomOutToMap(false);
        minMapManager.OnButtonClick_ShowMinMap();

        yield return new WaitForSeconds(2);

        LastUsedScreenSection = DefaultSection;

        minMapManager.OnButtonClick_HideMinMap();
    }

    /// <summary>
    /// Each cell dimension is rounded up to a whole number. Example: a cell of 499.6 by 300.2
    /// becomes 500 by 301.
    /// </summary>
    private void FindSizeOfOneSection()
    {
        float w = Mathf.CeilToInt(GridLayoutGroup_Parent_Screens.cellSize.x);
        float h = Mathf.CeilToInt(GridLayoutGroup_Parent_Screens.cellSize.y);

        _sizeOfOneSection = new Vector2(w, h);
    }

    /// <summary>
    /// The ceiled parent size is divided by the section size, and casting to int drops the
    /// remainder. Example: a width of 2000.4 becomes 2001, and 2001 / 500 = 4.002 gives 4 columns.
    /// </summary>
    private void FindNumberOfRowsAndColumns()
    {
        _numberOfRows       = (int) (Mathf.CeilToInt(parent_Screens.rect.height) / SizeOfOneSection.y);
        _numberOfColumns    = (int) (Mathf.CeilToInt(parent_Screens.rect.width)  / SizeOfOneSection.x);
    }    

    /// <summary>
    /// The search includes inactive children and the parent itself, and follows hierarchy order;
    /// only objects that have a BookShelfSection are numbered, starting at 1. The list is cleared
    /// first, so running this again does not add duplicates.
    /// </summary>
    private void StoreAllScreenSectionsToList() 
    {
        Transform[] screenSections = parent_Screens.GetComponentsInChildren<Transform>(true);
        _screenSections.Clear();

        int counter = 1;

        foreach (var section in screenSections)
        {
            BookShelfSection bookShelfSection = section.GetComponent<BookShelfSection>();

            if(bookShelfSection != null)
            {
                bookShelfSection.SetSectionNumber(counter);
                counter++;
                _screenSections.Add(bookShelfSection);
            }
        }
    }

    /// <summary>
    /// The i-th code of a section goes to its i-th placeholder. Placeholders past the end of the
    /// list are hidden, and so is a placeholder whose code has no metadata, so that code is skipped
    /// without moving the remaining codes forward.
    /// </summary>
    private void CreateBookCovers()
    {
        BookselfSectionData bookselfSectionData = StoryResourceHandler.instance.GetBookselfSectionData();

        foreach (BookShelfSection section in ScreenSections)
        {
            List<string> bookCodeForSection = bookselfSectionData.GetBookCodes(section.sectionNumber);

            for (int i = 0; i < section.bookPlaceHolders.Count; i++)
            {
                UI_BookCover bookCover = section.bookPlaceHolders[i];

                if(i < bookCodeForSection.Count)
                {
                    string bookcode = bookCodeForSection[i];
                    bool hasBookMeta = StoryResourceHandler.instance.HasBookMeta(bookcode);

                    // bookCover is declared inside the loop body, so each click lambda captures
                    // its own cover instead of the last one.
                    if(hasBookMeta)
                    {
                        section.SetUI_BookPlaceHolder(bookCover, bookcode,  ()=>OnButtonClick_Book(bookCover));
                        OnBookDownload(bookcode, section.sectionNumber);
                    }
                    else
                        bookCover.gameObject.SetActive(false);
                }
                else
                {
                    bookCover.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Each mini map button is tied to its own section through the foreach variable, which C#
    /// captures once per iteration.
    /// </summary>
    private void SetListeners_MinMapNavButtons()
    {
        foreach (BookShelfSection bookShelfSection in ScreenSections)
        {
            bookShelfSection.button_MinMapNavigation.onClick.AddListener(()=>minMapManager.OnButtonClick_SectionNavigation(bookShelfSection));
        }
    }

    /// <summary>
    /// Returns the first free book in section order and then placeholder order, skipping empty
    /// slots; returns null if none is free.
    /// </summary>
    public GameObject GetFirstFreeBook()
    {
        foreach (BookShelfSection bookShelfSection in ScreenSections)
        {
            foreach(UI_BookCover bookCover in bookShelfSection.bookPlaceHolders)
            {
                if(bookCover != null && bookCover.mBookMetaData != null){
                    if(bookCover.IsFreeBook())
                        return bookCover.gameObject;
                }
            }
        }

        return null;
    }    

    /// <summary>
    /// Shows all four arrows, then hides the ones that would leave the grid. Up increases y, so y =
    /// 0 is the bottom row. Example: in a 3 by 3 grid at (0, 2), Left and Up are hidden and only
    /// Right and Down stay visible.
    /// </summary>
    public void SetNavigationButtonsState(BookShelfSection bookShelfSection)
    {
        currentSection = bookShelfSection;

        // ENABLE ALL
        button_Nav_Up.Show();
        button_Nav_Down.Show();
        button_Nav_Left.Show();
        button_Nav_Right.Show();

        // PRUNE BAD NAVIGATION BUTTONS
        if(currentSection.sectionIndexIn2D.x == 0)
        {
            button_Nav_Left.Hide();
        }
        if(currentSection.sectionIndexIn2D.x == HorizontalSectionCount - 1)
        {
            button_Nav_Right.Hide();
        }
        if(currentSection.sectionIndexIn2D.y == 0)
        {
            button_Nav_Down.Hide();
        }
        if(currentSection.sectionIndexIn2D.y == VerticalSectionCount - 1)
        {
            button_Nav_Up.Hide();
        }
    }

    public void ShowUI()
    {
        HideNavigationButtons();
        minMapManager.ShowMapButtons();
        bg_Vignette.SetActive(true);
    }

    public void HideUI()
    {
        HideNavigationButtons();
        minMapManager.HideMapButtons();
        bg_Vignette.SetActive(false);
    }

    public void SetCamera_ForGamePlay()
    {
        cameraMan.SetCamera_ForGamePlay();       
    }

    private void EnableMinMapNavigationButtons()
    {
        foreach (BookShelfSection bookShelfSection in ScreenSections)
        {
            bookShelfSection.EnableMinMapNavButton();
        }
    }

    private void DisableMinMapNavigationButtons()
    {
        foreach (BookShelfSection bookShelfSection in ScreenSections)
        {
            bookShelfSection.DisableMinMapNavButton();
        }
    }

    public void ShowNavigationButtons()
    {
        SetState_NavigationButtons(true);
    }

    public void HideNavigationButtons()
    {
        SetState_NavigationButtons(false);
    }

    private void SetState_NavigationButtons(bool state)
    {
        parent_NavButtons.gameObject.SetActive(state);
    }


    private void SetButtonClickListeners()
    {
        button_Nav_Up.SetListener   (()=>OnButtonClick_NavigateSection(NavigationDirection.Up));
        button_Nav_Down.SetListener (()=>OnButtonClick_NavigateSection(NavigationDirection.Down));
        button_Nav_Left.SetListener (()=>OnButtonClick_NavigateSection(NavigationDirection.Left));
        button_Nav_Right.SetListener(()=>OnButtonClick_NavigateSection(NavigationDirection.Right));
    }

    private void OnButtonClick_NavigateSection(NavigationDirection direction)
    {
        AutoFocusToNextScreenAccordingToDirecton(direction);
    }

    /// <summary>
    /// Directional pad buttons will call this method
    /// </summary>
    public void AutoFocusToNextScreenAccordingToDirecton(NavigationDirection direction)
    {
        int _2DIndex_X = currentSection.sectionIndexIn2D.x;
        int _2DIndex_Y = currentSection.sectionIndexIn2D.y;

        switch (direction)
        {
            case NavigationDirection.Up:
                _2DIndex_Y    = Mathf.Clamp(_2DIndex_Y + 1, 0, VerticalSectionCount - 1);
                break;
            case NavigationDirection.Down:
                _2DIndex_Y    = Mathf.Clamp(_2DIndex_Y - 1, 0, VerticalSectionCount - 1);
                break;
            case NavigationDirection.Left:
                _2DIndex_X    = Mathf.Clamp(_2DIndex_X - 1, 0, HorizontalSectionCount - 1);
                break;
            case NavigationDirection.Right:
                _2DIndex_X    = Mathf.Clamp(_2DIndex_X + 1, 0, HorizontalSectionCount - 1);
                break;
        }

        Int2D _2DIndex = new Int2D(_2DIndex_X, _2DIndex_Y);

        int _1DIndex   = MathUtils.ConvertTo_1D_Index(_2DIndex, HorizontalSectionCount);
        Debug.Log("To Index :" + _1DIndex + ", 2D index :" + _2DIndex.ToString());

        ZoomInToSection(ScreenSections[_1DIndex]);
    }

    /// <summary>
    /// Map mode shows the per-section mini map buttons in place of the arrows and turns the
    /// vignette off; ZoomInToSection does the reverse.
    /// </summary>
    public void ZoomOutToMap()
    {
        EnableMinMapNavigationButtons();
        HideNavigationButtons();
        cameraMan.ZoomOutToMap(true);
        bg_Vignette.SetActive(false);
    }

    public void ZoomInToLastUsedSection()
    {
        ZoomInToSection(LastUsedScreenSection);
    }

    /// <summary>
    /// Besides moving the camera, this is the only path that updates currentSection through
    /// SetNavigationButtonsState, which the arrow buttons depend on.
    /// </summary>
    public void ZoomInToSection(BookShelfSection section)
    {
        cameraMan.ZoomInToSection(section, true);
        DisableMinMapNavigationButtons();
        ShowNavigationButtons();
        SetNavigationButtonsState(section);

        bg_Vignette.SetActive(true);
    }
}

/// <summary>
/// Holds a column (x) and row (y) pair; serializable so section positions can appear in the
/// inspector.
/// </summary>
[System.Serializable]
public class Int2D
{
    public int x;
    public int y;

    public Int2D(int _x, int _y)
    {
        x = _x;
        y = _y;
    }

    public override string ToString()
    {
        return "x :" + x + ", y :" + y;
    }
}


/// <summary>
/// One shelf section in the grid: its placeholders, its mini map jump button and the 1-based number
/// and 2D position given at startup.
/// </summary>
[System.Serializable]
public class BookShelfSection : MonoBehaviour
{
    public Button button_MinMapNavigation;

    [SerializeField]
    private Text text_SectionNumber;

    [Header("Add UI_BookCovers")]
    public List<UI_BookCover> bookPlaceHolders = new List<UI_BookCover>();

    /// <summary>
    /// Each field stays at -1 until the manager numbers this section.
    /// </summary>
    [Header("Runtime Assignment")]
    public int sectionNumber = -1;
    public int sectionIndex = -1;
    public Int2D sectionIndexIn2D = new Int2D(-1, -1);

    /// <summary>
    /// The 2D position comes from the zero-based index sectionNumber - 1 and the manager's column
    /// count, so it must run after FindNumberOfRowsAndColumns, or every section would get a
    /// position based on a zero column count.
    /// </summary>
    public void SetSectionNumber(int _sectionNumber)
    {
        sectionNumber   = _sectionNumber;
        text_SectionNumber.text = sectionNumber.ToString();
        sectionIndexIn2D = MathUtils.ConvertTo_2D_Index(sectionNumber - 1, BookShelfScreenManager.instance.HorizontalSectionCount);
    }

    /// <summary>
    /// A null placeholder is ignored, and a null click action leaves the placeholder's existing
    /// listener unchanged.
    /// </summary>
    public void SetUI_BookPlaceHolder(UI_BookCover bookPlaceholder, string bookCode, UnityAction clickAction)
    {
        if(bookPlaceholder != null)
        {
            bookPlaceholder.gameObject.SetActive(true);
            bookPlaceholder.SetUI(bookCode);
            
            if(clickAction != null)
            {
                bookPlaceholder.SetListener(clickAction);
            }
        }
    }

    public void EnableMinMapNavButton()
    {
        button_MinMapNavigation.gameObject.SetActive(true);
    }

    public void DisableMinMapNavButton()
    {
        button_MinMapNavigation.gameObject.SetActive(false);
    }
}


/// <summary>
/// A Unity UI Button that also carries a shelf number.
/// </summary>
public class Button_ShelfNavigation : Button
{
    public int shelfNumber;    
}
