/*
 * Click raises GUIRoot's goTitleDirect event, ignored while the GUI is locked.
 */
using UnityEngine;

public class Go_Title_Directly : MonoBehaviour
{
    private void Start()
    {
    }

    public void OnClickDirect()
    {
        if (!GUIRoot.Instance.Locked)
        {
            GUIRoot.Instance.TriggerEvent("goTitleDirect");
        }
    }
}
