/*
 * A trigger hazard that reports hits to GameManager.boltHit and, unless permanent, blinks on and
 * off. An outside caller drives it through ExternalUpdate. Every interval ticks the collider
 * toggles, shown as alpha 1 when enabled and 0.2 when disabled. A non-permanent bolt stops
 * reporting after its first hit until Reset is called.
 */
using UnityEngine;

public class Bolt : MonoBehaviour
{
    public bool active = true;

    public int interval;
    public bool permanent;

    public bool startZero;

    private int _counter;

    private MeshRenderer _renderer;

    private Collider _coll;

    private Color _color;

    private void Awake()
    {
        _renderer = GetComponent<MeshRenderer>();
        _coll = GetComponent<Collider>();
        _color = _renderer.material.color;
        Reset();
    }

    public void Reset()
    {
        active = true;
        ResetCounter();
    }

    private void ResetCounter()
    {
        if (interval == 0)
        {
            // An interval of 0 gets a random value from 90 to 119 ticks, and that value is then
            // kept across resets.
            interval = Random.Range(90, 120);
        }
        if (!startZero)
        {
            // Gives each bolt its own start phase between 1 and interval minus 1; with startZero
            // it waits a full interval instead.
            _counter = Random.Range(1, interval);
        }
        else
        {
            _counter = interval;
        }
        _coll.enabled = true;
        _color.a = 1f;
        _renderer.material.color = _color;
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (active)
        {
            if (!permanent)
            {
                active = false;
            }
            // The reported hit point is the spot on this bolt's bounds closest to the other
            // object's position.
            GameManager.Instance.boltHit(_coll.ClosestPointOnBounds(collider.transform.position), collider);
        }
    }

    public void ExternalUpdate()
    {
        if (active && !permanent)
        {
            _counter--;
            if (_counter <= 0)
            {
                _counter = interval;
                // The assignment inside the condition flips the collider and then branches on its
                // new state.
                if (_coll.enabled = !_coll.enabled)
                {
                    _color.a = 1f;
                }
                else
                {
                    _color.a = 0.2f;
                }
                _renderer.material.color = _color;
            }
        }
    }
}
