/*
 * A serializable group of a position, a rotation vector and a speed.
 */
using UnityEngine;

[System.Serializable]
public struct AnimPos
{
    public Vector3 pos;
    public Vector3 rot;
    public float speed;
}
