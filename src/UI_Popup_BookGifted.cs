/*
 * Sets up a book-gift popup by choosing a text sprite and cover visibility from the player's role
 * and the number of book codes. It loads a cover from that book's local JSON only for a single
 * book, and ClosePanel removes the popup through ResourceLoader.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System;
using System.IO;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class UI_Popup_BookGifted : MonoBehaviour
{
    [SerializeField]
	UIPage_Image image_BookCover;
	[SerializeField]
	Image image_Text;

	[SerializeField]
	Sprite sprite_Text_senderOneBookFree;
	[SerializeField]
	Sprite sprite_Text_senderManyBookFree;
	[SerializeField]
	Sprite sprite_Text_receiverOneBookFree;

    /// <summary>
    /// A sender with more than one code gets the many-books sprite and no cover. A sender with zero
    /// or one code, or any receiver, gets a visible cover. The cover image is loaded only when
    /// there is exactly one code.
    /// </summary>
    public void ShowBookGiftedPopUp(bool isReceiver, List<string> bookCodes)
    {
        if(isReceiver == false)
        {
            if(bookCodes.Count > 1)
            {
                this.image_BookCover.gameObject.SetActive(false);
                this.image_Text.sprite = sprite_Text_senderManyBookFree;
            }else{
                this.image_BookCover.gameObject.SetActive(true);
                this.image_Text.sprite = sprite_Text_senderOneBookFree;
            }
        }
        else
        {
            this.image_BookCover.gameObject.SetActive(true);
            this.image_Text.sprite = sprite_Text_receiverOneBookFree;
        }

        if (bookCodes.Count == 1)
        {
            ShowBookCover(bookCodes[0]);
        }
    }

    private void ShowBookCover(string bookcode)
    {
        try
        {
            // For book code "abc" this reads persistentDataPath/Books/abc/abc.json; a missing file
            // or bad JSON is caught and logged, leaving the cover as it was.
            string localPath = Application.persistentDataPath + "/Books/" + bookcode;

            string coverJson = localPath + "/" + bookcode + ".json";

            string textJson = File.ReadAllText(coverJson);

            MBook book = JsonConvert.DeserializeObject<MBook>(textJson);

            image_BookCover.SetCoverImage(bookcode, book.titleImage, localPath);
        }
        catch (Exception e){ DebugExtension.LogError("CANNOT LOAD COVER OF " + bookcode + " :" + e.Message); }
    }

	public void ClosePanel()
	{
        ResourceLoader.instance.DestroyPopup(this.gameObject);
	}
}
