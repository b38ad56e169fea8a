using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The fill-in-the-blanks sentence of the games: one text view per word of the sentence, where the
/// learning words are blanks. A blank is filled when its word is caught (Chase) or dropped on it
/// (Hide and Seek); several blanks of the same word fill from the left. The text views' layout
/// group can be switched off while they animate.
/// </summary>
public class UI_SentenceBox : MonoBehaviour
{
	#region Inspector
	[SerializeField] private Transform parent_TextViews;
	#endregion Inspector

	public bool isShowingFillInTheBlanks;

	protected List<UI_TextView_BlankWord> blankWordList = new List<UI_TextView_BlankWord>();
	protected SLevel level = SLevel.Show_Blanks;
	/// <summary>The blank shown while a word is dragged in the Hide_Blanks level.</summary>
	protected UI_TextView_BlankWord blankTile;

	List<UI_TextView_BlankWord> textViews = new List<UI_TextView_BlankWord>();
	LayoutGroup layoutGroup_TextViews;

	const float TIME_BETWEEN_TEXT_VIEWS = 0.2f;

	public List<UI_TextView_DropListener> TextViewChildren
	{
		get { return textViews.OfType<UI_TextView_DropListener>().ToList(); }
	}

	#region Unity Methods
	void Awake()
	{
		AssignVariables_SentenceBox();
	}
	#endregion Unity Methods

	#region Initialize
	public void AssignVariables_SentenceBox()
	{
		if (parent_TextViews == null)
		{
			parent_TextViews = transform;
		}
		if (layoutGroup_TextViews == null)
		{
			layoutGroup_TextViews = parent_TextViews.GetComponent<LayoutGroup>();
		}
	}

	public virtual void Initialize_FillInTheBlanks<T>(MiniGameType gameType, string sentence, List<T> words, bool show) where T : Word
	{
		ClearBlankWordList();

		foreach (string token in sentence.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
		{
			bool isLearningWord = words.Any(word => IsSameWord(word.wordName, token));
			UI_TextView_BlankWord textView = CreateTextView(gameType);
			textView.SetUI(new TextView(token, !isLearningWord));
			textViews.Add(textView);
			if (isLearningWord)
			{
				blankWordList.Add(textView);
			}
		}
		SetLevel(level);

		if (show)
		{
			ShowFillInTheBlanks();
		}
	}

	UI_TextView_BlankWord CreateTextView(MiniGameType gameType)
	{
		GameObject go;
		UI_TextView_BlankWord textView;
		if (gameType == MiniGameType.HideAndSeek)
		{
			go = ResourceLoader.instance.CreateGameObject_UITextView_HideAndSeek();
			textView = go.GetComponent<UI_TextView_DropListener>();
		}
		else
		{
			go = ResourceLoader.instance.CreateGameObject_UITextView_RunningWord();
			textView = go.GetComponent<UI_TextView_BlankWord>();
		}
		go.transform.SetParent(parent_TextViews, false);
		return textView;
	}

	public void ClearBlankWordList()
	{
		foreach (UI_TextView_BlankWord textView in textViews)
		{
			if (textView != null)
			{
				Destroy(textView.gameObject);
			}
		}
		textViews.Clear();
		blankWordList.Clear();
		blankTile = null;
	}
	#endregion Initialize

	#region Fill In The Blanks
	public List<UI_TextView_BlankWord> GetTextViewFromBlankWordList(string learningElementName)
	{
		return blankWordList.Where(textView => IsSameWord(learningElementName, textView.textView.text)).ToList();
	}

	public bool HasBlankTiles()
	{
		return blankWordList.Any(textView => textView.isBlank);
	}

	/// <summary>True when no blank of the same word lies before this one unfilled.</summary>
	public bool IsCorrectIndex(UI_TextView_DropListener textView)
	{
		return textView.isBlank && GetTextViewFromBlankWordList(textView.textView.text).FirstOrDefault(blank => blank.isBlank) == textView;
	}

	public virtual IEnumerator UpdateFillInTheBlanks_Async(string wordName, bool isCorrectlySpoken)
	{
		UI_TextView_BlankWord textView = GetTextViewFromBlankWordList(wordName).FirstOrDefault(blank => blank.isBlank);
		if (textView != null)
		{
			AudioManager.instance.PlaySFX_ShowWordNameInBlank_Thud();
			textView.gameObject.SetActive(true);
			textView.ShowWord(isCorrectlySpoken);
			yield return new WaitForSeconds(TIME_BETWEEN_TEXT_VIEWS);
		}
	}

	public IEnumerator RevealAllWords()
	{
		foreach (UI_TextView_BlankWord textView in blankWordList.Where(blank => blank.isBlank).ToList())
		{
			textView.gameObject.SetActive(true);
			textView.ShowWord(false);
			yield return new WaitForSeconds(TIME_BETWEEN_TEXT_VIEWS);
		}
	}

	public void ShowFillInTheBlanks()
	{
		isShowingFillInTheBlanks = true;
		parent_TextViews.gameObject.SetActive(true);
	}

	public void HideFillInTheBlanks()
	{
		isShowingFillInTheBlanks = false;
		parent_TextViews.gameObject.SetActive(false);
	}
	#endregion Fill In The Blanks

	#region Blank Tiles (Hide and Seek)
	/// <summary>In the Hide_Blanks level a blank stays hidden until a word for it is dragged.</summary>
	public void SetLevel(SLevel _level)
	{
		level = _level;
		foreach (UI_TextView_BlankWord textView in blankWordList)
		{
			textView.gameObject.SetActive(!(level == SLevel.Hide_Blanks && textView.isBlank));
		}
	}

	/// <summary>A word was dropped on the shown blank: it stays shown.</summary>
	public void SetBlankTileAsValidTile()
	{
		blankTile = null;
	}

	protected void RemoveBlanktile()
	{
		if (blankTile != null)
		{
			blankTile.gameObject.SetActive(!blankTile.isBlank);
			blankTile = null;
		}
	}

	/// <summary>A dragged word is over this text view: it is the one shown faded.</summary>
	public void OnTextViewPointerEnter(UI_TextView_DropListener textView)
	{
		foreach (UI_TextView_BlankWord child in textViews)
		{
			child.myCanvasGroup.alpha = child == textView ? 0.5f : 1f;
		}
	}
	#endregion Blank Tiles (Hide and Seek)

	#region Animations
	public virtual IEnumerator PlayAnimation_SentenceDances()
	{
		yield return StartCoroutine(SetTrigger_TextViews_Async());
	}

	public virtual IEnumerator SetTrigger_TextViews_Async()
	{
		foreach (UI_TextView_BlankWord textView in textViews)
		{
			StartCoroutine(textView.PlayAnimationAsync_Rotation());
			yield return new WaitForSeconds(TIME_BETWEEN_TEXT_VIEWS);
		}
	}

	protected void EnableAutomaticLayout_FillInTheBlanks()
	{
		if (layoutGroup_TextViews != null)
		{
			layoutGroup_TextViews.enabled = true;
		}
	}

	public IEnumerator EnableAutomaticLayout_FillInTheBlanks_Async()
	{
		EnableAutomaticLayout_FillInTheBlanks();
		yield return new WaitForEndOfFrame();
	}

	/// <summary>Lets the layout place the text views once more, then leaves them where they are.</summary>
	protected IEnumerator DisableAutomaticLayout_FillInTheBlanks()
	{
		yield return new WaitForEndOfFrame();
		if (layoutGroup_TextViews != null)
		{
			layoutGroup_TextViews.enabled = false;
		}
	}
	#endregion Animations

	static bool IsSameWord(string a, string b)
	{
		return StringUtil.TrimPunctuation(a.Trim().ToLower()) == StringUtil.TrimPunctuation(b.Trim().ToLower());
	}
}
