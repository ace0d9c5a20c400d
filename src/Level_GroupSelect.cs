/*
 * Click passes the inspector-set direction to GUIRoot.GroupChange, unless the GUI is locked.
 */
using UnityEngine;

public class Level_GroupSelect : MonoBehaviour
{
    public int direction;

    private void Start()
    {
    }

    public void OnClickLocal()
    {
        if (!GUIRoot.Instance.Locked)
        {
            GUIRoot.Instance.GroupChange(direction);
        }
    }
}
