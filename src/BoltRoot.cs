using UnityEngine;

public class BoltRoot : MonoBehaviour
{
    // Empty until Start finds the bolts, so a step before a disabled root is destroyed ticks none.
    private Bolt[] _bolts = new Bolt[0];

    private void Start()
    {
        // Bolts are removed unless enabled by GameManager or by the level.
        if (GameManager.Instance.bolts || LevelMain.Instance.bolts)
        {
            _bolts = GetComponentsInChildren<Bolt>();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Ticks every bolt from FixedUpdate, so Bolt.interval counts physics steps.
    /// </summary>
    private void FixedUpdate()
    {
        var array = _bolts;
        foreach (var bolt in array)
        {
            bolt.ExternalUpdate();
        }
    }

    public void Reset()
    {
        var array = _bolts;
        foreach (var bolt in array)
        {
            bolt.Reset();
        }
    }
}
