/*
 * Any collider entering this trigger reports a level failure to the game manager.
 */
using UnityEngine;

public class Game_BottomCollider : MonoBehaviour
{
    void OnTriggerEnter(Collider collider)
    {
        GameManager.Instance.OnEvent(GameManager.Events.IngameFail);
    }
}
