/*
 * A serializable pair of a pow vector and a speed value.
 */
using UnityEngine;

[System.Serializable]
public struct WeaponSwayVars
{
    public Vector3 pow;
    public float speed;
}
