using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One word of the sentence box. A learning word starts as a blank (its text hidden behind
/// underscores) until ShowWord fills it in the colour of a correct or a wrong answer.
/// </summary>
public class UI_TextView_BlankWord : MonoBehaviour
{
	#region Inspector
	public Text nameText;
	public CanvasGroup myCanvasGroup;
	[SerializeField] private Animator myAnimator;
	[SerializeField] private Color color_Correct = Color.black;
	[SerializeField] private Color color_Wrong = Color.red;
	#endregion Inspector

	public TextView textView;

	/// <summary>The hint shape covering this blank, set by the game that made it.</summary>
	[NonSerialized] public GameObject hintShapeGO;

	const string TRIGGER_SHOW_WORD = "ShowWord";
	const string TRIGGER_SHOW_BLANK = "ShowBlank";
	const string TRIGGER_SHOW_HINT_SHAPE = "Show_HintShape";
	const float TIME_ROTATION = 0.5f;

	public bool isBlank { get { return textView != null && !textView.showText; } }

	#region Unity Methods
	void Awake()
	{
		if (myAnimator == null)
		{
			myAnimator = GetComponent<Animator>();
		}
		if (myCanvasGroup == null)
		{
			myCanvasGroup = GetComponent<CanvasGroup>();
		}
	}
	#endregion Unity Methods

	#region Custom Methods
	public void SetUI(TextView _textView)
	{
		textView = _textView;
		nameText.text = isBlank ? new string(textView.text.Select(c => char.IsLetterOrDigit(c) ? '_' : c).ToArray()) : textView.text;
	}

	public void ShowWord(bool isCorrect)
	{
		textView.showText = true;
		nameText.text = textView.text;
		nameText.color = isCorrect ? color_Correct : color_Wrong;
		SetTrigger_ShowWord();
	}

	public IEnumerator PlayAnimationAsync_Rotation()
	{
		float time = 0f;
		while (time < TIME_ROTATION)
		{
			time += Time.deltaTime;
			transform.localEulerAngles = new Vector3(0f, 0f, 360f * Mathf.Min(time / TIME_ROTATION, 1f));
			yield return null;
		}
		transform.localRotation = Quaternion.identity;
	}
	#endregion Custom Methods

	#region Animations
	public void SetTrigger_ShowWord() { SetTrigger(TRIGGER_SHOW_WORD); }
	public void SetTrigger_ShowBlank() { SetTrigger(TRIGGER_SHOW_BLANK); }
	public void SetTrigger_Show_HintShape() { SetTrigger(TRIGGER_SHOW_HINT_SHAPE); }

	void SetTrigger(string trigger)
	{
		if (myAnimator != null)
		{
			myAnimator.SetTrigger(trigger);
		}
	}
	#endregion Animations
}
