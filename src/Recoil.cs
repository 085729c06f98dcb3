/*
 * Serializable recoil settings: a range vector, a return speed and a snappiness value.
 */
using UnityEngine;

[System.Serializable]
public struct Recoil
{
    public Vector3 range;
    public float returnSpeed;
    public float snappiness;
}
