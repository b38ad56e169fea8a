/*
 * Extends the base sentence box for hide-and-seek. It removes the hint shapes that cover blanks
 * when a word fills them or when the sentence finishes. While a hiding word is dragged in the
 * Hide_Blanks level, it shows the blank tile that matches that word.
 */
using System.Collections.Generic;
using UnityEngine;

public class SentenceBox_HideAndSeek : UI_SentenceBox {

	public override System.Collections.IEnumerator UpdateFillInTheBlanks_Async (string wordName, bool isCorrectlySpoken)
	{
		Debug.Log("OVERRIDE: UpdateFillInTheBlanks_Async");

		// Alpha is restored on every blank first, so none stays faded when the fill result is
		// shown.
		ResetCanvasGroupAlphaOfTextViews ();

		// Several blanks can hold the same word. All of their hint shapes are removed without the
		// show-word trigger before the base class fills the blank.
		var textViews = GetTextViewFromBlankWordList(wordName);
		if (textViews.Count > 0) {
			foreach (var textView in textViews) {
				DestroyHintShape (textView, false);
			}
		}

		// call from parent
		yield return StartCoroutine(base.UpdateFillInTheBlanks_Async(wordName, isCorrectlySpoken));

	}
	public override System.Collections.IEnumerator PlayAnimation_SentenceDances ()
	{
		Debug.Log("PlayAnimation_SentenceDances");

		// remove word camouflage
		for (int i=0;i < blankWordList.Count;i++){
			var textView = blankWordList[i];

			DestroyHintShape(textView, true);

			StartCoroutine (textView.PlayAnimationAsync_Rotation ());

			yield return new WaitForSeconds (0.2f);

			// change back to show word
			textView.nameText.color = Color.black;
		}
	}

	public void DestroyAllHintShapes ()
	{
		for (int i = 0; i < blankWordList.Count; i++) {
			DestroyHintShape (blankWordList [i], true);
		}
	}

	private void DestroyHintShape (UI_TextView_BlankWord textView, bool showWord)
	{
		// The reference is set to null after Destroy, so a second call on the same blank does
		// nothing and does not fire the show trigger again.
		if (textView.hintShapeGO != null) {
			
			Destroy (textView.hintShapeGO);
			textView.hintShapeGO = null;

			// Show Word
			if (showWord) {
				textView.SetTrigger_ShowWord ();
			}
		}
	}

	public void ResetCanvasGroupAlphaOfTextViews ()
	{
		foreach (UI_TextView_BlankWord textView in TextViewChildren) {
			textView.myCanvasGroup.alpha = 1;
		}	
	}

	public void OnHidingWordBeginDrag(UI_HidingWord uiWord) {
		if (level == SLevel.Hide_Blanks) {
			ShowBlankTile (uiWord);
		}
	}

	public void OnHidingWordEndDrag(UI_HidingWord uiWord) {
		if (level == SLevel.Hide_Blanks) {
			RemoveBlanktile (); 
		}
	}

	public void ShowBlankTile (UI_HidingWord uiWord)
	{
		// Only the first blank that matches the word becomes the tile. blankTile stays set until
		// RemoveBlanktile runs on end drag.
		List<UI_TextView_BlankWord> list = GetTextViewFromBlankWordList (uiWord.hsWord.wordName);
		if (list.Count > 0) {
			blankTile = list [0];

			blankTile.gameObject.SetActive (true);
			blankTile.SetTrigger_ShowBlank ();
			// Sibling index 0 draws the tile behind the later siblings in the UI.
			blankTile.transform.SetSiblingIndex (0);
		}
	}
}
