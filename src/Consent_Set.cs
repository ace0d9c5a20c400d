/*
 * One option in a consent choice group. Its selector sprite shows when GameData's PlayerConsent
 * equals myConsent. A click sends myEvent to GameManager, shows this selector and hides every
 * sprite in myGroup.
 */
using UnityEngine;

public class Consent_Set : MonoBehaviour
{
    public GameManager.Events myEvent;

    public GameData.Consent myConsent;

    public UISprite _selector;

    public UISprite[] myGroup;

    private void Start()
    {
        if (_selector != null)
        {
            _selector.enabled = false;
        }
        // Start runs after OnEnable, so calling OnEnable again re-shows the selector hidden above
        // when the saved consent matches.
        OnEnable();
    }

    public void OnClickDirect()
    {
        if (!GUIRoot.Instance.Locked)
        {
            GameManager.Instance.OnEvent(myEvent);
            _selector.enabled = true;
            // If myGroup includes this option's own _selector, this loop hides it again right
            // after it was shown.
            foreach (var uisprite in myGroup)
            {
                uisprite.enabled = false;
            }
        }
    }

    private void OnEnable()
    {
        if (_selector != null)
        {
            if (GameData.Instance.PlayerConsent == myConsent)
            {
                _selector.enabled = true;
            }
            else
            {
                _selector.enabled = false;
            }
        }
    }
}
