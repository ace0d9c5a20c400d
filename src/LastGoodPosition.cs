/*
 * Hides its own mesh at start and reports each collider that enters it to the level as a last good
 * position.
 */
using UnityEngine;

public class LastGoodPosition : MonoBehaviour
{
    // Use this for initialization

    void Start()
    {
        gameObject.GetComponent<MeshRenderer>().enabled = false;
    }

    void OnTriggerEnter(Collider collider)
    {
        LevelMain.Instance.LastGoodPosition(gameObject, collider);
    }
}
