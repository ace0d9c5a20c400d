/*
 * Click asks GUIRoot to continue to the level after GameManager.CurrentLevel, unless the GUI is
 * locked.
 */
using UnityEngine;

public class Level_Continue : MonoBehaviour
{
    private void Start()
    {
    }

    public void OnClickDirect()
    {
        if (!GUIRoot.Instance.Locked)
        {
            GUIRoot.Instance.ContinueNextLevel(GameManager.CurrentLevel + 1);
        }
    }
}
