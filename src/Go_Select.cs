/*
 * Click sends GoSelect to GameManager, ignored while GUIRoot is locked.
 */
using UnityEngine;

public class Go_Select : MonoBehaviour
{
    private void Start()
    {
    }

    public void OnClickLocal()
    {
        if (!GUIRoot.Instance.Locked)
        {
            GameManager.Instance.OnEvent(GameManager.Events.GoSelect);
        }
    }
}
