/*
 * For the owner, picks a bobbing profile from the movement state each frame and writes it, an
 * on/off flag and an input factor into the Bobbing on the same object. Aiming switches bobbing off
 * unless bobWhileAiming is set.
 */
using Unity.Netcode;
using UnityEngine;

[RequireComponent(typeof(Bobbing))]
public class Bobbing_Controller : NetworkBehaviour
{
    [Header("References")]
    [SerializeField] private Movement_Controller mc;
    [SerializeField] private Weapon_Controller wc;
    [SerializeField] public bool bobWhileAiming;
    private Bobbing bobbing;
    [Header("Variables")]
    [SerializeField] private Bobbing.BobbingVars walking;
    [SerializeField] private Bobbing.BobbingVars sprinting;
    [SerializeField] private Bobbing.BobbingVars wallrunning;

    // Start is called before the first frame update
    void Start()
    {
        bobbing = GetComponent<Bobbing>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!IsOwner) return;

        switch (mc.state)
        {
            case Movement_Controller.PlayerState.Airborne:
                // Airborne clears the profile and turns bobbing off, so Bobbing eases back to its
                // origin.
                bobbing.vars = new Bobbing.BobbingVars() { pow = Vector3.zero };
                bobbing.useBobbing = false;
                break;

            case Movement_Controller.PlayerState.Walking:
                bobbing.vars = walking;
                bobbing.useBobbing = bobWhileAiming ? true : !wc.isAiming;
                break;

            case Movement_Controller.PlayerState.Sprinting:
                bobbing.vars = sprinting;
                bobbing.useBobbing = bobWhileAiming ? true : !wc.isAiming;
                break;

            case Movement_Controller.PlayerState.Wallrunning:
                bobbing.vars = wallrunning;
                bobbing.useBobbing = bobWhileAiming ? true : !wc.isAiming;
                break;
        }
        // While bobbing is off the multiplier keeps its last value, and Bobbing ignores it in that
        // state.
        if (!bobbing.useBobbing) return;
        // normalized.magnitude is 1 for any nonzero input and 0 for none, so partial stick tilt
        // does not slow the bob.
        bobbing.movementMultiplier = mc.moveInput.normalized.magnitude;
    }
}
