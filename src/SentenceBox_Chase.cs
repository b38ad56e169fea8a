/*
 * Adds layout control around the base sentence box's fill-in-the-blanks steps. Automatic layout is
 * switched on before the base initialization and switched on again after each base blank update.
 * It is switched off, and waited on, before the base text-view triggers run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SentenceBox_Chase : UI_SentenceBox
{
	public override IEnumerator UpdateFillInTheBlanks_Async (string wordName,bool isCorrectlySpoken)
	{
		Debug.Log ("OVERRIDE: UpdateFillInTheBlanks_Async");

		// The layout is refreshed only after the base update has finished.
		yield return StartCoroutine(base.UpdateFillInTheBlanks_Async (wordName, isCorrectlySpoken));

		// override
		yield return StartCoroutine(EnableAutomaticLayout_FillInTheBlanks_Async ());
	}

	public override void Initialize_FillInTheBlanks<T> (MiniGameType gameType, string sentence, List<T> words,bool show)
	{
		Debug.Log ("OVERRIDE: Initialize_FillInTheBlanks");

		// override...
		EnableAutomaticLayout_FillInTheBlanks ();

		base.Initialize_FillInTheBlanks<T> (gameType, sentence, words,show);
	}

	public override IEnumerator SetTrigger_TextViews_Async ()
	{
		Debug.Log ("OVERRIDE: SetTrigger_TextViews_Async");

		// override
		yield return StartCoroutine(DisableAutomaticLayout_FillInTheBlanks ());

		yield return StartCoroutine(base.SetTrigger_TextViews_Async ());
	}
}
