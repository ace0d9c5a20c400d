/*
 * Click sends GoModeSelect to GameManager, ignored while GUIRoot is locked.
 */
using UnityEngine;

public class Go_ModeSelect : MonoBehaviour
{
    private void Start()
    {
    }

    public void OnClickLocal()
    {
        if (!GUIRoot.Instance.Locked)
        {
            GameManager.Instance.OnEvent(GameManager.Events.GoModeSelect);
        }
    }
}
