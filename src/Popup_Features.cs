using GameState.Internal;
using System.Collections.Generic;
using UnityEngine;

public class Popup_Features : MonoBehaviour	
{
    //--------------------------------------------------------------------------------------------------------
    // Data Members.
    //--------------------------------------------------------------------------------------------------------

    [SerializeField]
    private UIButton    button_Previous;

    [SerializeField]
    private UIButton	button_Next;

    [SerializeField]
    private UIButton	button_Start;

    [SerializeField]
    private UIButton    button_Close;

    private int         currentSlideNumber;

    [SerializeField]
    private UnityEngine.UI.Image image_Slide;

    [SerializeField]
    private Sprite[]    slides;

    private bool		showPermissions;

    /// <summary>
    /// Total number of slides.
    /// </summary>
    private int totalNumberOfSlides
    {
        get
        {
            return slides.Length;
        }
    }

    //--------------------------------------------------------------------------------------------------------
    // Public Methods.
    //--------------------------------------------------------------------------------------------------------
    public void Initialize(bool _showPermissions)
    {
        showPermissions = _showPermissions;
        
        currentSlideNumber = 0;
        SetUI();

        if (showPermissions)
        {
            // Setup.
            AudioManager.instance.PlayBGM_BookShelf();
            button_Close.Hide();
        }

        // Add button listeners.
        button_Close.SetListener(ClosePopup);
        button_Start.SetListener(CloseAndShowPermissionsPage);
    }

    public void SetUI()
    {
        UpdateNextAndPreviousButtonsStates();

        if(currentSlideNumber < slides.Length && currentSlideNumber >= 0)
        {
            image_Slide.sprite = slides[currentSlideNumber];
        }        
    }

    /// <summary>
    /// Updates the next and previous buttons states.
    /// </summary>
    private void UpdateNextAndPreviousButtonsStates()
    {
        if(totalNumberOfSlides <= 1)
        {
            // Only one slide, hide both buttons.

            if(showPermissions)
                button_Start.Show();

            button_Next.Hide();
            button_Previous.Hide();

            PlayerPrefs.SetString("HAS_SHOWN_FEAUTER_SLIDES", true.ToString());
        }
        else if (currentSlideNumber == 0)
        {
            // First Slide

            // Set the Next Button callback to move to the next slide
            button_Next.SetListener(ShowNextSlide);

            // Show Next Button and hide previous button.
            button_Next.Show();
            button_Previous.Hide();

            // Hide start button.
            button_Start.Hide();
        }
        else if (currentSlideNumber == (totalNumberOfSlides - 1))
        {
            // Last Slide

            // Show Previous Button and hide next button.
            button_Previous.Show();
            button_Next.Hide();

            if (showPermissions)
                button_Start.Show();

            // Set the Previous Button callback to move to the previous slide
            button_Previous.SetListener(ShowPreviousSlide);

            // Set the flag so that we don't show this slides again.
            PlayerPrefs.SetString("HAS_SHOWN_FEAUTER_SLIDES", true.ToString());
        }
        else
        {
            // Set the Previous and Next Button callback.
            button_Next.SetListener(ShowNextSlide);
            button_Previous.SetListener(ShowPreviousSlide);
            button_Next.Show();
            button_Previous.Show();
            button_Start.Hide();
        }
    }

    /// <summary>
    /// Show the next slide.
    /// </summary>
    void ShowNextSlide()
    {
        FSEventManager.Instance.SendEvent("Feature Next Button Tapped", new Dictionary<string, object>
        {
            { "index", currentSlideNumber }
        });
        currentSlideNumber++;
        this.SetUI();
    }

    /// <summary>
    /// Show the previous slide.
    /// </summary>
    void ShowPreviousSlide()
    {
        FSEventManager.Instance.SendEvent("Feature Previous Button Tapped", new Dictionary<string, object>
        {
            { "index", currentSlideNumber }
        });
        currentSlideNumber--;
        this.SetUI();
    }

    void CloseAndShowPermissionsPage()
    {
        ShowPermissionRequestPage();
        ClosePopup();
    }

    void ClosePopup()
    {
        ResourceLoader.instance.DestroyPopup(gameObject);
        
        string bundleName = GameInitManager.instance.stateManager.appStateController.GetAppAssetsBundleName(AppAssetFeature.Features.ToString());
        ILoadAssets.Unload(Application.persistentDataPath + "/appassets/" + bundleName, true);
    }

    /// <summary>
    /// Pops up the permissions screen
    /// </summary>
    public void ShowPermissionRequestPage()
    {
        GameObject permissionsPagePrefab = ResourceLoader.instance.CreatePopup_Permissions();
        GameObject canvas = GameObject.FindGameObjectWithTag("FirstSceneCanvas");
        permissionsPagePrefab.transform.SetParent(canvas.transform,false);
        permissionsPagePrefab.transform.localPosition = new Vector3(0f, 0f, 0f);
    }
}
