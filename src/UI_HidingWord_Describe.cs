/*
 * A describing-word creature with two wing animators. The adjective forms POS, CMP and SUP and the
 * adverb form ADV each map to a sprite, and any other form gets null. Every movement trigger flaps
 * both wings, and idle resets both. A tap cycles the form through the base class and then forces
 * idle, so the wings stop.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UI_HidingWord_Describe : UI_HidingWord {

	[Header ("Animators")]
	public Animator animator_Wing_R;
	public Animator animator_Wing_L;

	[Header ("Sprites Adjective")]
	public Sprite Sprite_Adjective_POS;
	public Sprite Sprite_Adjective_CMP;
	public Sprite Sprite_Adjective_SUP;

	[Header ("Sprites Adverb")]
	public Sprite Sprite_Adverb_ADV;

	public Sprite Sprite_Adjective_FallBack;

	public override Sprite GetPartOfSpeechBGImageSprite (string _wordForm)
	{
		// The fallback sprite is not returned here. Any unlisted form gives null.
		switch (_wordForm) {
		case "POS":
			return Sprite_Adjective_POS;
		case "CMP":
			return Sprite_Adjective_CMP;
		case "SUP":
			return Sprite_Adjective_SUP;
		case "ADV":
			return Sprite_Adverb_ADV;
		default:
			return null;
		}
	}

	public override void OnPointerClick (PointerEventData eventData)
	{
		base.OnPointerClick (eventData);

		SetTrigger_Idle ();
	}

	/// <summary>
	/// A non-negative x, which includes straight vertical moves, picks MoveLeft. Both move triggers
	/// flap the wings the same way.
	/// </summary>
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
		SetTrigger_Idle ();
	}

	public override void StopMovingAnimation ()
	{
		SetTrigger_Idle ();
	}

	public override void SetTrigger_Idle ()
	{
		// Both wing animators are required. If either is missing, neither gets the trigger and an
		// error is logged.
		if (animator_Wing_R != null && animator_Wing_L != null) {
			animator_Wing_R.SetTrigger ("Idle");
			animator_Wing_L.SetTrigger ("Idle");
		} else {
			DebugExtension.LogError ("Wing Animator is Null for :" + gameObject.name);
		}
	}

	public override void SetTrigger_MoveRight ()
	{
		if (animator_Wing_R != null && animator_Wing_L != null) {
			animator_Wing_R.SetTrigger ("Flap");
			animator_Wing_L.SetTrigger ("Flap");
		} else {
			DebugExtension.LogError ("Wing Animator is Null for :" + gameObject.name);
		}
	}

	public override void SetTrigger_MoveLeft ()
	{
		if (animator_Wing_R != null && animator_Wing_L != null) {
			animator_Wing_R.SetTrigger ("Flap");
			animator_Wing_L.SetTrigger ("Flap");
		} else {
			DebugExtension.LogError ("Wing Animator is Null for :" + gameObject.name);
		}
	}

}
