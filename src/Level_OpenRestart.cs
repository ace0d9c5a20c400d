/*
 * On click, sends LevelRun at once when LevelMain.NeedFromStart() is true, and otherwise calls
 * GUIRoot.OpenRestart. Clicks are ignored while the GUI is locked.
 */
using UnityEngine;

public class Level_OpenRestart : MonoBehaviour
{
    private void Start()
    {
    }

    public void OnClickExternal()
    {
        if (!GUIRoot.Instance.Locked)
        {
            if (LevelMain.Instance.NeedFromStart())
            {
                GameManager.Instance.OnEvent(GameManager.Events.LevelRun);
            }
            else
            {
                GUIRoot.Instance.OpenRestart();
            }
        }
    }
}
