using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The story's progress bar in the games: one tile per page of the book, filled with the page's
/// picture as the pages are done. At the end of the story it shuts (an animation of its own image).
/// </summary>
public class UIProgressBar : MonoBehaviour
{
	#region Inspector
	[SerializeField] private Transform parent_Tiles;
	[SerializeField] private GameObject animatorImage;
	[SerializeField] private Animator myAnimator;
	#endregion Inspector

	List<UIProgressBarTile> tiles = new List<UIProgressBarTile>();

	const string TRIGGER_SHUT = "Shut";

	#region Custom Methods
	public void Create(MBook mBook)
	{
		Clear();
		for (int i = 0; i < mBook.pages.Count; i++)
		{
			GameObject go = ResourceLoader.instance.CreateGameObject_ProgressBarTile();
			go.transform.SetParent(parent_Tiles, false);

			UIProgressBarTile tile = go.GetComponent<UIProgressBarTile>();
			if (!string.IsNullOrEmpty(mBook.aspect_ratio))
			{
				tile.PreserveAspectRatio(mBook.aspect_ratio);
			}
			tiles.Add(tile);
		}
	}

	public void Clear()
	{
		foreach (UIProgressBarTile tile in tiles)
		{
			if (tile != null)
			{
				Destroy(tile.gameObject);
			}
		}
		tiles.Clear();
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void HideAnimatorImage()
	{
		animatorImage.SetActive(false);
	}

	public UIProgressBarTile GetCurrentPageTile(int pageIndex)
	{
		return pageIndex >= 0 && pageIndex < tiles.Count ? tiles[pageIndex] : null;
	}

	/// <summary>Fills the tiles of the pages before pageIndex that are not filled yet.</summary>
	public IEnumerator UpdateBarAR(int pageIndex, MBook mBook, string resourcePath, string aspectRatio, bool playAudio)
	{
		for (int i = 0; i < pageIndex && i < tiles.Count; i++)
		{
			UIProgressBarTile tile = tiles[i];
			if (tile.IsFilled())
			{
				continue;
			}
			if (playAudio)
			{
				AudioManager.instance.PlaySFX_ProgressBarUpdate();
			}
			tile.SetTrigger_Fill();
			yield return tile.UpdateFillImage_Async(mBook.pages[i], resourcePath, aspectRatio);
		}
	}
	#endregion Custom Methods

	#region Animations
	public IEnumerator PlayAnimation_Shut()
	{
		animatorImage.SetActive(true);
		myAnimator.SetTrigger(TRIGGER_SHUT);
		yield return new WaitForSeconds(AnimatorUtils.GetAnimationClipLength(myAnimator, TRIGGER_SHUT));
	}
	#endregion Animations
}
