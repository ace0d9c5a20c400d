/*
 * Sets GUIRoot's NGUIPressed on press and, when the GUI is unlocked, raises the CloseStore event
 * on click.
 */
using UnityEngine;

public class CloseStore : MonoBehaviour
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
            GUIRoot.Instance.TriggerEvent("CloseStore");
        }
    }
}
