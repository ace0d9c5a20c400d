/*
 * Click calls GUIRoot.CloseNoRate unless the GUI is locked.
 */
using UnityEngine;

public class Navigation_CloseNoRate : MonoBehaviour
{
    private void Start()
    {
    }

    public void OnClickButton()
    {
        if (!GUIRoot.Instance.Locked)
        {
            GUIRoot.Instance.CloseNoRate();
        }
    }
}
