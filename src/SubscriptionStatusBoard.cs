/*
 * Shows a board whose localized label reads SUBSCRIBE or MANAGE SUBSCRIPTION, depending on whether
 * the app state reports Subscribed, and opens the subscription screen when its button is pressed.
 * GetAndDisplaySubscriptionStatus records the caller's screen name, which the click handler later
 * passes on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SmartLocalization;
using GameState.Internal;

public class SubscriptionStatusBoard : MonoBehaviour {
    
    [SerializeField]
    private Text text_SubscriptionStatus;

    [SerializeField]
    private UIButton button_Subscribe;

    /// <summary>
    /// Stays empty until GetAndDisplaySubscriptionStatus runs, so a click before then opens the
    /// subscription screen with an empty source.
    /// </summary>
    private string screen = string.Empty;

    void Start () {
        this.button_Subscribe.SetListener(OnButtonClick_Subscribe);
    }

    /// <summary>
    /// Both branches apply showDisplay the same way, so passing false hides the board but still
    /// updates its text.
    /// </summary>
    public void GetAndDisplaySubscriptionStatus(string source, bool showDisplay = true)
    {
        this.screen = source;
        SubscriptionState currentState = GameInitManager.instance.stateManager.appStateController.GetSubscriptionState ();
        if (currentState != SubscriptionState.Subscribed)
        {
            // Show the Board with 'Subscription' subject
            this.gameObject.SetActive(showDisplay);
            this.text_SubscriptionStatus.text = "SUBSCRIBE".Localize();
        }
        else
        {
            this.gameObject.SetActive(showDisplay);
            this.text_SubscriptionStatus.text = "MANAGE SUBSCRIPTION".Localize();
        }
    }

    public void OnButtonClick_Subscribe() {
        GameSupportManagers.instance.introManager.ShowSubscriptionScreen (screen);
    }
}
