/*
 * Passes each trigger entry to the game manager's hole handling. It then switches on an optional
 * extra collider and hands it to the level as its reset collider.
 */
using UnityEngine;

public class Game_HoleCollider : MonoBehaviour
{
    public Collider _myRB;

    // Use this for initialization
    void Start()
    {
        // The extra collider stays off until something first enters the hole.
        if (_myRB != null)
        {
            _myRB.enabled = false;
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        Debug.Log(collider.name);
        GameManager.Instance.HoleHit(collider);

        if (_myRB != null)
        {
            _myRB.enabled = true;
            LevelMain.Instance.ResetCollider = _myRB;
        }
    }
}
