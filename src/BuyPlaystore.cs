/*
 * Click handler for a store item: when SKUHelper.IsUnderground() is true the purchase goes to
 * FakeBilling even if the GUI is locked. Otherwise it goes to GameBillingManager, but only while
 * GUIRoot is unlocked.
 */
using UnityEngine;

public class BuyPlaystore : MonoBehaviour
{
    public string item = "nothing";

    private UIButton _uiButton;

    private void Awake()
    {
        _uiButton = base.gameObject.GetComponent<UIButton>();
    }

    public void OnClickExternal()
    {
        if (SKUHelper.IsUnderground())
        {
            FakeBilling.purchase(item);
        }
        else if (!GUIRoot.Instance.Locked)
        {
            GameBillingManager.purchase(item);
        }
    }

    public void OpenButton()
    {
        gameObject.SetAllActive(false);
    }
}
