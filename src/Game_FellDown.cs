/*
 * Passes trigger entries to the game manager's fell-down handling, except those from a collider
 * named StartRing.
 */
using UnityEngine;

public class Game_FellDown : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.name != "StartRing")
        {
            GameManager.Instance.FellDownHit(collider);    
        }
    }
}
