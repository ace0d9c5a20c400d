/*
 * Click raises GUIRoot's goTitle event, ignored while the GUI is locked.
 */
using UnityEngine;

public class Go_Title : MonoBehaviour
{
    private void Start()
    {
    }

    public void OnClickDirect()
    {
        if (!GUIRoot.Instance.Locked)
        {
            GUIRoot.Instance.TriggerEvent("goTitle");
        }
    }
}
