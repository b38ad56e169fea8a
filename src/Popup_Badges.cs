/*
 * Shows a badge popup that either close button deactivates. The first SetUI call builds one
 * display item per badge under parent_Badges, and a flag makes every later call do nothing.
 */
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class Popup_Badges : MonoBehaviour 
{
    [SerializeField] UIButton button_Close;
    [SerializeField] Button button_ClosePopup;
    [SerializeField] RectTransform parent_Badges;

    /// <summary>
    /// Only SetUI sets this, and it never clears, so items are never rebuilt or duplicated.
    /// </summary>
    bool hasSetUI;

    void Start ()
    {
        button_Close.SetListener(() => Hide());
        button_ClosePopup.onClick.AddListener(() => Hide());
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void SetUI(List<Badge> badgeDetails)
    {
        if(!hasSetUI)
        {
            foreach(Badge badge in badgeDetails)
            {
                GameObject uiBadge = ResourceLoader.instance.CreateGameObject_Badge();
                // Passing false keeps the item's prefab layout rather than its world position.
                uiBadge.transform.SetParent(parent_Badges, false);
                uiBadge.name = "UIBadge_" + badge.badgeName;
                UIBadge badgeComponent = uiBadge.GetComponent<UIBadge>();
                badgeComponent.SetUI(badge);
            }
            // This is set even after an empty list, so an empty first call leaves the popup
            // permanently empty.
            hasSetUI = true;
        }
    }
}
