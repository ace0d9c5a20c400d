/*
 * Tells the level when a collider enters or leaves this ice trigger, passing true on entry and
 * false on exit.
 */
using UnityEngine;

public class IceCollision : MonoBehaviour
{
    Collider _coll;
    public Transform mount;

    public bool couldTrigger = true;

    // Use this for initialization
    void Start()
    {
        _coll = GetComponentInChildren<Collider>();
    }

    void OnTriggerEnter(Collider col)
    {
        //ice collision   
        if (couldTrigger)
        {
            LevelMain.Instance.OnIce(col, true);
        }
    }

    void OnTriggerExit(Collider col)
    {
        //ice collision   
        couldTrigger = true;
        LevelMain.Instance.OnIce(col, false);
    }
    
    void FixedUpdate()
    {
    }
}
