/*
 * Click sends Pause to GameManager and then raises the ingamepause GUI event, unless the GUI is
 * locked.
 */
using UnityEngine;

public class Level_Pause : MonoBehaviour
{
    private void Start()
    {
    }

    public void OnClickLocal()
    {
        if (!GUIRoot.Instance.Locked)
        {
            GameManager.Instance.OnEvent(GameManager.Events.Pause);
            GUIRoot.Instance.TriggerEvent("ingamepause");
        }
    }
}
