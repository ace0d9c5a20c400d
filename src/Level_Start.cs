/*
 * Click sends LevelContinue when GUIRoot's state is ingamepause and LevelRun in any other state,
 * so one button serves both cases. Clicks are ignored while the GUI is locked.
 */
using UnityEngine;

public class Level_Start : MonoBehaviour
{
    private void Start()
    {
    }

    public void OnClickExternal()
    {
        if (!GUIRoot.Instance.Locked)
        {
            if (GUIRoot.Instance.state != "ingamepause")
            {
                GameManager.Instance.OnEvent(GameManager.Events.LevelRun);
            }
            else
            {
                GameManager.Instance.OnEvent(GameManager.Events.LevelContinue);
            }
        }
    }
}
