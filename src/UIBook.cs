/*
 * The read-mode book (prefab UIBook_Curl), opened by GameSupportManagers. Its pages are a title page
 * (the cover image and the title), the book's own pages, and an end page; page k of the story is
 * index k. The shown page is one UIPage built through ResourceLoader. Next and previous buttons or
 * a sideways swipe turn the pages, and each turn tells ReadModeManager, which stops the recording
 * as a turn begins and starts it on every story page. Close reports the exit and shows the library.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using GameState;

public class UIBook : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	const string ReadMode = "Read";
	const float SwipeDistance = 100f;

	#region Public and Hidden Variables
	public Canvas canvas;
	public MBook mBook;
	public int currentPageIndex;

	[SerializeField] UIButton button_Next;
	[SerializeField] UIButton button_Previous;
	[SerializeField] UIButton button_Close;
	[SerializeField] Transform parent_Image;
	[SerializeField] Transform parent_Content;
	#endregion

	#region Private Variables
	List<MPage> pages = new List<MPage>();
	string resourcePath = string.Empty;
	UIPage uiPage;
	#endregion

	#region Getters
	public int TotalPageCount
	{ get { return pages.Count; } }

	public UIBookPage CurrentPage
	{
		get
		{
			UIBookPageType pageType = UIBookPageType.NORMAL;
			if (currentPageIndex == 0)
				pageType = UIBookPageType.TITLE;
			else if (currentPageIndex == TotalPageCount - 1)
				pageType = UIBookPageType.END;
			return new UIBookPage(GetCurrentPage(), pageType);
		}
	}

	public MPage GetCurrentPage()
	{
		return pages[currentPageIndex];
	}
	#endregion

	#region Open and Close
	public void OpenBook(string _bookcode, int pageNum)
	{
		mBook = AppUtils.GetMBook(_bookcode);
		resourcePath = Settings.instance.resourcePath_Book + _bookcode;

		// UIPage shows the cover image for a page that is not Normal: the title page reads the title.
		MPage titlePage = new MPage { pageType = PageType.NoPage, page_id = mBook.pages[0].page_id - 1 };
		titlePage.en_text = mBook.GetTitle();
		titlePage.english_audio = mBook.GetTitleAudio();
		titlePage.zh_text = mBook.title_zh;
		titlePage.chinese_audio = mBook.title_zh_audio;
		pages.Add(titlePage);
		pages.AddRange(mBook.pages);
		pages.Add(new MPage { pageType = PageType.End, page_id = mBook.pages[mBook.pages.Count - 1].page_id + 1 });

		button_Next.SetListener(OnButtonClick_Next);
		button_Previous.SetListener(OnButtonClick_Previous);
		button_Close.SetListener(OnButtonClick_Close);

		GameInitManager.instance.stateManager.HandleEvent(TriggerEvent.OpenBook, new List<object>() { _bookcode, pageNum, 0, ReadMode });
		ShowPage(Mathf.Clamp(pageNum, 0, TotalPageCount - 1));
		StartCoroutine(OnBookOpened_Async());
	}

	// ReadModeManager knows the book only once OpenBook has returned to GameSupportManagers.
	IEnumerator OnBookOpened_Async()
	{
		yield return null;
		ReadModeManager.instance.Append_OpenBook_FromRecorder();
		ReadModeManager.instance.Append_OnPageChange_FromRecorder();
	}

	public void ReplayBook()
	{
		ReadModeManager.instance.Append_OnDragBegin_FromRecorder();
		ReleasePage(1);
	}

	public void Close()
	{
		StopAllCoroutines();
		if (ReadModeManager.instance.recorder.isRecording)
			ReadModeManager.instance.StopRecording(false);
		ReadModeManager.instance.Append_Close_FromRecorder();

		FSEventManager.Instance.OnBookClosed(this);

		ResourceLoader.instance.DestroyPopup(gameObject);
		GameSupportManagers.instance.introManager.Show(false);
	}
	#endregion

	#region Page Turning
	void OnButtonClick_Next()
	{
		ReadModeManager.instance.Append_OnDragBegin_FromRecorder();
		ReleasePage(currentPageIndex + 1);
	}

	void OnButtonClick_Previous()
	{
		ReadModeManager.instance.Append_OnDragBegin_FromRecorder();
		ReleasePage(currentPageIndex - 1);
	}

	void OnButtonClick_Close()
	{
		GameSupportManagers.instance.CloseBook();
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		ReadModeManager.instance.Append_OnDragBegin_FromRecorder();
	}

	// Unity starts a drag only on an object that handles the drag itself; the page moves on release.
	public void OnDrag(PointerEventData eventData)
	{
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		float distance = (eventData.position.x - eventData.pressPosition.x) / canvas.scaleFactor;
		if (Mathf.Abs(distance) < SwipeDistance)
			ReleasePage(currentPageIndex);
		else
			ReleasePage(distance < 0 ? currentPageIndex + 1 : currentPageIndex - 1);
	}

	/// <summary>
	/// Ends a turn begun by a drag or a button: the page at index comes, or the current page stays
	/// when index is the current page or lies outside the book.
	/// </summary>
	void ReleasePage(int index)
	{
		if (index == currentPageIndex || index < 0 || index >= TotalPageCount)
		{
			ReadModeManager.instance.Append_OnReleasePage_FromRecorder();
			return;
		}

		ReadModeManager.instance.Append_OnPageChangeBegin_FromRecorder();
		MPage previous = GetCurrentPage();
		ShowPage(index);
		FSEventManager.Instance.OnPageChanged(mBook, previous, GetCurrentPage());
		ReadModeManager.instance.Append_OnPageChange_FromRecorder();

		if (index == TotalPageCount - 1)
			GameInitManager.instance.stateManager.HandleEvent(TriggerEvent.EndBook, new List<object>() { mBook.bookcode, mBook.GetPuzzledWord().Count, 0, ReadMode });
	}

	void ShowPage(int index)
	{
		if (uiPage != null)
		{
			uiPage.DestroyAllPageComponents();
			Destroy(uiPage.gameObject);
		}

		currentPageIndex = index;
		GameObject go_Page = ResourceLoader.instance.CreateGameObject_UIPage();
		go_Page.transform.SetParent(transform, false);
		uiPage = go_Page.GetComponent<UIPage>();
		uiPage.Initialise(mBook, pages[index], resourcePath, parent_Image, parent_Content);

		button_Previous.gameObject.SetActive(index > 0);
		button_Next.gameObject.SetActive(index < TotalPageCount - 1);
	}
	#endregion
}

/// <summary>A page of the open book with its kind: only NORMAL pages are story pages.</summary>
public class UIBookPage
{
	readonly MPage mPage;
	public readonly UIBookPageType pageType;

	public UIBookPage(MPage mPage, UIBookPageType pageType)
	{
		this.mPage = mPage;
		this.pageType = pageType;
	}

	public string GetText()
	{
		return mPage.GetText();
	}
}
