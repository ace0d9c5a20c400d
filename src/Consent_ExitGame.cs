/*
 * When the GUI is unlocked, logs and sends an ExitInConsentWindow analytics event, then quits the
 * application.
 */
using UnityEngine;

public class Consent_ExitGame : MonoBehaviour
{
    private void Start()
    {
    }

    public void OnClickDirect()
    {
        if (!GUIRoot.Instance.Locked)
        {
            Debug.Log("ExitInConsentWindow");
            Analytics.gua.sendEventHit("Behavior", "ExitInConsentWindow");
            Application.Quit();
        }
    }
}
