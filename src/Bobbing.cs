/*
 * Sways the object along a cosine/sine loop in local space while bobbing is on, and eases it back
 * to the local origin when it is off. Bobbing_Controller writes vars, useBobbing and
 * movementMultiplier each frame, and Update reads them.
 */
using Unity.Netcode;
using UnityEngine;

public class Bobbing : NetworkBehaviour
{
    [HideInInspector] public float movementMultiplier = 0;
    [HideInInspector] public BobbingVars vars;
    [HideInInspector] public bool useBobbing;
    private Vector3 pos;
    float timer;

    [System.Serializable]
    public struct BobbingVars
    {
        [Header("Vars")]
        public Vector3 pow;
        public float speed;
        [Header("Checks")]
        public bool useX;
        public bool useY;
        public bool useZ;
        public bool absY;
        public bool absZ;

    }

    private void Update()
    {
        // Every inactive case also resets the phase, so the next bob starts at cos 0 = 1 and sin 0
        // = 0.
        if (!useBobbing || movementMultiplier == 0 || !IsOwner)
        {
            transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.zero, Time.deltaTime * 6);
            timer = 0;
            return;
        }
        
        // absY and absZ fold the sine to the positive side, so -0.5 becomes 0.5 and that axis
        // bumps twice per cycle.
        pos = new Vector3(Mathf.Cos(timer), vars.absY ? Mathf.Abs(Mathf.Sin(timer)) : Mathf.Sin(timer), vars.absZ ? Mathf.Abs(Mathf.Sin(timer)) : Mathf.Sin(timer));
        Vector3 targetPos = new Vector3
        {
            x = vars.useX ? pos.x * vars.pow.x : 0,
            y = vars.useY ? pos.y * vars.pow.y : 0,
            z = vars.useZ ? pos.z * vars.pow.z : 0
        };

        transform.localPosition = Vector3.Lerp(transform.localPosition, targetPos, Time.deltaTime * 15);
        // The phase grows by speed times movementMultiplier per second.
        timer += Time.deltaTime * vars.speed * movementMultiplier;
    }
}
