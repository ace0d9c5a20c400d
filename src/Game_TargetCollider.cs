/*
 * Each collider entering this trigger goes to the win-target check, which wins the level or plays
 * a sound.
 */
using UnityEngine;

public class Game_TargetCollider : MonoBehaviour
{
    void OnTriggerEnter(Collider collider)
    {
        GameManager.Instance.WinTargetHit(collider);
    }
}
