/*
 * OnClick raises the RestartLevel GUI event unless GUIRoot is locked.
 */
using UnityEngine;

public class Level_Restart : MonoBehaviour
{
    private void Start()
    {
    }

    public void OnClick()
    {
        if (!GUIRoot.Instance.Locked)
        {
            GUIRoot.Instance.TriggerEvent("RestartLevel");
        }
    }
}
