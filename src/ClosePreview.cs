/*
 * Sets GUIRoot's NGUIPressed on press and, when the GUI is unlocked, raises the ClosePreview event
 * on click.
 */
using UnityEngine;

public class ClosePreview : MonoBehaviour
{
    private void Start()
    {
    }

    private void OnPress()
    {
        GUIRoot.Instance.NGUIPressed = true;
    }

    public void OnClickExternal()
    {
        if (!GUIRoot.Instance.Locked)
        {
            GUIRoot.Instance.TriggerEvent("ClosePreview");
        }
    }
}
