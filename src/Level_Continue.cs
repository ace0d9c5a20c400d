using UnityEngine;

public class Level_Continue : MonoBehaviour
{
    private void Start()
    {
    }

    public void OnClickDirect()
    {
        // Next level by index, e.g. after level 4 it continues to 5.
        var num = GameManager.CurrentLevel + 1;
        if (!GUIRoot.Instance.Locked)
        {
            GUIRoot.Instance.ContinueNextLevel(num);
        }
    }
}
