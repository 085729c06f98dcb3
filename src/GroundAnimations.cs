/*
 * Eases the owner's first-person gun model toward a target pose each frame. Reloading comes first,
 * then aiming, then the movement state picks the ground, sprint or wallrun pose. Each pose gives a
 * position, three axis angles and an easing speed. The crosshair's alpha fades out while aiming
 * and back in otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using Unity.Netcode;
using Unity.Mathematics;

public class GroundAnimations : NetworkBehaviour
{
    public AnimPos groundPos; // = position where the gun is on the ground
    public AnimPos sprintPos; // = position where the gun is when sprinting
    public AnimPos wallrunPos; // = position where the gun is when wallrunning
    public AnimPos aimPos; // = position where the gun is when Aiming
    [SerializeField] Movement_Controller mc;
    [SerializeField] Weapon_Controller wc;
    public Image crosshair;
    public AnimationCurve airDisplacement;


    private void Start()
    {
        // Start needs an object tagged Crosshair with an Image in the scene. Without it,
        // GetComponent is called on null and throws.
        crosshair = GameObject.FindGameObjectWithTag("Crosshair").GetComponent<Image>();
    }

    void Update()
    {
        if (!IsOwner) return;       // Fake gun only visible to yourself, so it doesn't need to run for others.

        // Reloading overrides aiming and movement: the gun heads for the ground pose and the rest
        // of Update is skipped.
        if (wc.isReloading)
        {
            // Lerp clamps its factor to 1. When deltaTime times speed reaches 1 the gun snaps to
            // the pose; otherwise it covers that fraction of the remaining gap each frame.
            transform.localPosition = Vector3.Lerp(transform.localPosition, groundPos.pos, Time.deltaTime * groundPos.speed);
            // The rotation is the product of X, Y and Z axis turns in that order. Reordering them
            // changes the pose whenever more than one angle is nonzero.
            Quaternion finalRot = Quaternion.AngleAxis(groundPos.rot.x, Vector3.right) * Quaternion.AngleAxis(groundPos.rot.y, Vector3.up) * Quaternion.AngleAxis(groundPos.rot.z, Vector3.forward);
            transform.localRotation = Quaternion.Slerp(transform.localRotation, finalRot, Time.deltaTime * groundPos.speed);
            return;
        }

        if (wc.isAiming)
        {
            // Only the alpha eases here, toward 0 at aimPos.speed.
            crosshair.color = new Color(255, 255, 255, Mathf.Lerp(crosshair.color.a, 0, Time.deltaTime * aimPos.speed));
            transform.localPosition = Vector3.Lerp(transform.localPosition, aimPos.pos, Time.deltaTime * aimPos.speed);
            Quaternion finalRot = Quaternion.AngleAxis(aimPos.rot.x, Vector3.right) * Quaternion.AngleAxis(aimPos.rot.y, Vector3.up) * Quaternion.AngleAxis(aimPos.rot.z, Vector3.forward);
            transform.localRotation = Quaternion.Slerp(transform.localRotation, finalRot, Time.deltaTime * aimPos.speed);
            return;
        }
        else crosshair.color = new Color(255, 255, 255, Mathf.Lerp(crosshair.color.a, 125f / 255, Time.deltaTime * aimPos.speed));

        switch (mc.state)
        {
            case Movement_Controller.PlayerState.Airborne:
                // Airborne lifts the gun by a curve of falling speed. Falling at 10 units/s
                // evaluates the curve at 1, rising at 5 evaluates it at -0.5, and the result is
                // scaled by 0.45.
                transform.localPosition = Vector3.Lerp(transform.localPosition, groundPos.pos + Vector3.up * airDisplacement.Evaluate(-mc.rb.velocity.y * 0.1f) * 0.45f, Time.deltaTime * groundPos.speed);
                Quaternion finalRot = Quaternion.AngleAxis(groundPos.rot.x, Vector3.right) * Quaternion.AngleAxis(groundPos.rot.y, Vector3.up) * Quaternion.AngleAxis(groundPos.rot.z, Vector3.forward);
                transform.localRotation = Quaternion.Slerp(transform.localRotation, finalRot, Time.deltaTime * groundPos.speed);
                break;

            case Movement_Controller.PlayerState.Walking:
                transform.localPosition = Vector3.Lerp(transform.localPosition, groundPos.pos, Time.deltaTime * groundPos.speed);
                Quaternion finalRot1 = Quaternion.AngleAxis(groundPos.rot.x, Vector3.right) * Quaternion.AngleAxis(groundPos.rot.y, Vector3.up) * Quaternion.AngleAxis(groundPos.rot.z, Vector3.forward);
                transform.localRotation = Quaternion.Slerp(transform.localRotation, finalRot1, Time.deltaTime * groundPos.speed);
                break;

            case Movement_Controller.PlayerState.Sprinting:
                // Sprint and wallrun use their own pose speed for both position and rotation.
                transform.localPosition = Vector3.Lerp(transform.localPosition, sprintPos.pos, Time.deltaTime * sprintPos.speed);
                Quaternion finalRot2 = Quaternion.AngleAxis(sprintPos.rot.x, Vector3.right) * Quaternion.AngleAxis(sprintPos.rot.y, Vector3.up) * Quaternion.AngleAxis(sprintPos.rot.z, Vector3.forward);
                transform.localRotation = Quaternion.Slerp(transform.localRotation, finalRot2, Time.deltaTime * sprintPos.speed);
                break;

            case Movement_Controller.PlayerState.Wallrunning:
                transform.localPosition = Vector3.Lerp(transform.localPosition, wallrunPos.pos, Time.deltaTime * wallrunPos.speed);
                Quaternion finalRot3 = Quaternion.AngleAxis(wallrunPos.rot.x, Vector3.right) * Quaternion.AngleAxis(wallrunPos.rot.y, Vector3.up) * Quaternion.AngleAxis(wallrunPos.rot.z, Vector3.forward);
                transform.localRotation = Quaternion.Slerp(transform.localRotation, finalRot3, Time.deltaTime * wallrunPos.speed);
                break;
        }
    }
}
