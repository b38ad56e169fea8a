/*
 * A catch-all word creature with one sprite for the OTH form. It has no walking animation, so its
 * move hooks and triggers do nothing, and idle still uses the base animator trigger.
 */
using UnityEngine;

public class UI_HidingWord_Other : UI_HidingWord {

	[Header ("Sprites Other")]
	public Sprite Sprite_Other_OTH;

	public Sprite Sprite_Other_FallBack;

	public override void OnMoveBegin (Vector2 direction)
	{
		if (direction.x >= 0) {
			SetTrigger_MoveLeft ();
		} else {
			SetTrigger_MoveRight ();
		}
	}

	public override void OnMoveEnd ()
	{
	}

	public override Sprite GetPartOfSpeechBGImageSprite (string _wordForm)
	{
		switch (_wordForm) {
		case "OTH":
			return Sprite_Other_OTH;
		default:
			return null;
		}
	}

	public override void SetTrigger_MoveRight ()
	{
	}

	public override void SetTrigger_MoveLeft ()
	{
	}
}
