/*
 * Click sends GoConsent to GameManager, ignored while GUIRoot is locked.
 */
using UnityEngine;

public class Go_Consent : MonoBehaviour
{
    private void Start()
    {
    }

    public void OnClickDirect()
    {
        if (!GUIRoot.Instance.Locked)
        {
            GameManager.Instance.OnEvent(GameManager.Events.GoConsent);
        }
    }
}
