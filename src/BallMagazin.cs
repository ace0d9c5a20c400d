/*
 * Holds an inspector-set array of DecoBall entries, each wrapping one GameObject.
 */
using System;
using UnityEngine;

[Serializable]
public class DecoBall
{
    public GameObject Ball;
}

public class BallMagazin : MonoBehaviour
{
    public DecoBall[] DekoBalls;
}
