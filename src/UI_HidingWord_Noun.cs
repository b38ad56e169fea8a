/*
 * A noun creature with one animator. The singular and plural forms and their possessive variants
 * map to sprites. Walk_Left or Walk_Right is chosen from the sign of the travel direction, and
 * arrival returns to idle.
 */
using UnityEngine;

public class UI_HidingWord_Noun : UI_HidingWord {

	[Header ("Sprites Noun")]
	public Sprite Sprite_Noun_SING;
	public Sprite Sprite_Noun_PLR;
	public Sprite Sprite_Noun_SINGnPOS;
	public Sprite Sprite_Noun_PLRnPOS;

	public Sprite Sprite_Noun_FallBack;

	public override void OnMoveBegin (Vector2 direction)
	{
		// A non-negative x, which includes straight vertical moves, plays Walk_Left.
		if (direction.x >= 0) {
			SetTrigger_MoveLeft ();
		} else {
			SetTrigger_MoveRight ();
		}
	}

	public override void OnMoveEnd ()
	{
		SetTrigger_Idle ();
	}

	public override Sprite GetPartOfSpeechBGImageSprite (string _wordForm)
	{
		// The possessive keys are combined with "&", as in "SING&POS". Any other form gives null.
		switch (_wordForm) {
		case "SING":
			return Sprite_Noun_SING;
		case "PLR":
			return Sprite_Noun_PLR;
		case "SING&POS":
			return Sprite_Noun_SINGnPOS;
		case "PLR&POS":
			return Sprite_Noun_PLRnPOS;
		default:
			return null;
		}
	}

	public override void SetTrigger_MoveRight () {
		if (myAnimator != null) {
			myAnimator.SetTrigger ("Walk_Right");
		} else {
			DebugExtension.LogError ("Animator is Null for :" + gameObject.name);
		}
	}

	public override void SetTrigger_MoveLeft () {
		if (myAnimator != null) {
			myAnimator.SetTrigger ("Walk_Left");
		} else {
			DebugExtension.LogError ("Animator is Null for :" + gameObject.name);
		}
	}

}
