using UnityEngine;

/// <summary>
/// Holds the gems of a level as its children.
/// </summary>
public class DiamondRoot : MonoBehaviour
{
    // Shows every gem again.
    public void Reset()
    {
        foreach (Transform gem in transform)
        {
            gem.gameObject.SetActive(true);
        }
    }
}
