/*
 * Click sends LevelRunFromCheckpoint to GameManager, ignored while GUIRoot is locked.
 */
using UnityEngine;

public class Level_CheckpointContinue : MonoBehaviour
{
    private void Start()
    {
    }

    public void OnClickExternal()
    {
        if (!GUIRoot.Instance.Locked)
        {
            GameManager.Instance.OnEvent(GameManager.Events.LevelRunFromCheckpoint);
        }
    }
}
