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
        foreach (var bolt in _bolts)
        {
            bolt.ExternalUpdate();
        }
    }

    public void Reset()
    {
        foreach (var bolt in _bolts)
        {
            bolt.Reset();
        }
    }
}
