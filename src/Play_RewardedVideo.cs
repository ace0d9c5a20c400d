using UnityEngine;

public class Play_RewardedVideo : MonoBehaviour
{
    // What the finished video pays: "coins", "level" or "continue".
    public string target;

    private void Start()
    {
    }

    /// <summary>
    /// Sets the reward target and plays the rewarded video unless the GUI is locked.
    /// </summary>
    public void OnClickExternal()
    {
        if (!GUIRoot.Instance.Locked)
        {
            GUIRoot.Instance.rewardedTarget = target;
            GUIRoot.Instance.TriggerEvent("PlayRewardedVideo");
        }
    }
}
