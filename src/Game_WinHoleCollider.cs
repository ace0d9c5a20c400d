/*
 * Passes trigger entries, together with this object's transform, to the game manager's win-hole
 * handling. It then enables an optional extra collider and gives it to the level as its reset
 * collider.
 */
using UnityEngine;

public class Game_WinHoleCollider : MonoBehaviour
{
    public Collider _myRB;

    // Use this for initialization
    void Start()
    {
        // The extra collider stays off until the first entry.
        if (_myRB != null)
        {
            _myRB.enabled = false;
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        GameManager.Instance.WinHoleHit(collider, transform);

        if (_myRB != null)
        {
            _myRB.enabled = true;
            LevelMain.Instance.ResetCollider = _myRB;
        }
    }
}
