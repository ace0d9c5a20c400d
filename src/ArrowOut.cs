/*
 * The other half of the ArrowIn pair: it tracks whether something stays in its trigger and, on
 * exit, makes its own collider solid if ArrowIn is also empty.
 */
using UnityEngine;

public class ArrowOut : MonoBehaviour
{
    private ArrowIn arrowIn;

    public bool ballIN;

    public Collider otherCollider;

    private void Awake()
    {
        arrowIn = otherCollider.transform.GetComponent<ArrowIn>();
    }

    private void OnTriggerStay(Collider other)
    {
        ballIN = true;
    }

    private void OnTriggerExit(Collider Other)
    {
        ballIN = false;
        if (!arrowIn.ballIn)
        {
            collider.isTrigger = false;
        }
    }
}
