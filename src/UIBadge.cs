/*
 * One badge of a book in Popup_Badges: its picture, its name and its value; a badge not yet won
 * is greyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBadge : MonoBehaviour
{
	[SerializeField] RawImage image_Badge;
	[SerializeField] Text text_Header;
	[SerializeField] Text text_Value;

	public void SetUI(Badge badge)
	{
		Texture2D texture = Resources.Load(BadgeManager.GetResourcePath(badge.badgeType)) as Texture2D;
		if (texture != null)
			image_Badge.texture = texture;
		image_Badge.color = badge.isCollected ? Color.white : new Color(0.5f, 0.5f, 0.5f);

		text_Header.text = BadgeManager.GetBadgeHeader(badge.badgeType);
		text_Value.text = badge.badgeValue.ToString();
	}
}
