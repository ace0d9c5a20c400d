/*
 * Pairs with an ArrowOut on otherCollider: entering this trigger makes that collider a trigger,
 * and it turns solid again only when neither side still reports a ball inside.
 */
using UnityEngine;

public class ArrowIn : MonoBehaviour
{
    private ArrowOut arrowOut;

    public bool ballIn;

    public Collider otherCollider;

    private void Awake()
    {
        // otherCollider must be assigned and must carry an ArrowOut component.
        arrowOut = otherCollider.transform.GetComponent<ArrowOut>();
    }

    private void OnTriggerEnter(Collider Other)
    {
        otherCollider.isTrigger = true;
    }

    private void OnTriggerStay(Collider other)
    {
        ballIn = true;
    }

    private void OnTriggerExit(Collider other)
    {
        ballIn = false;
        if (!arrowOut.ballIN)
        {
            otherCollider.isTrigger = false;
        }
    }
}
