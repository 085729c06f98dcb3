/*
 * Holds the object 0.45 units above the target in LateUpdate, after that frame's movement.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    [SerializeField] private Transform target;

    private void LateUpdate()
    {
        transform.position = target.position + Vector3.up * 0.45f;
    }
}
