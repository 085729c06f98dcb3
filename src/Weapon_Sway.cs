/*
 * Sways the weapon against mouse motion, on the owning client only. Vertical mouse movement drives
 * one rotation and horizontal movement drives two more, each scaled by vars.pow and cut to 20%
 * while aiming. The results are composed onto the rest rotation captured in Awake, and each frame
 * the weapon slerps toward it at vars.speed.
 */
using Unity.Netcode;
using UnityEngine;

public class Weapon_Sway : NetworkBehaviour
{
    [SerializeField] private RotateXYZ forwardAxis;
    private Quaternion startRot;
    public WeaponSwayVars vars;
    public Camera_Controller cc;
    public Weapon_Controller wc;
    
    private Quaternion res;

    private void Awake()
    {
        startRot = transform.localRotation;
    }

    void LateUpdate()
    {
        if (!IsOwner) return;
        
        float mul = wc.isAiming ? 0.2f : 1;
        Quaternion x = Quaternion.identity;
        Quaternion y = Quaternion.identity;
        Quaternion z = Quaternion.identity;
        
        // forwardAxis says which local axis points along the barrel, and that decides which axes
        // receive the three sway rotations.
        switch (forwardAxis)
        {
            case RotateXYZ.x:
                x = Quaternion.AngleAxis(-cc.mouseInput.y * vars.pow.x * mul, Vector3.forward);
                y = Quaternion.AngleAxis(cc.mouseInput.x * vars.pow.y * mul, Vector3.up);
                z = Quaternion.AngleAxis(-cc.mouseInput.x * vars.pow.z * mul, Vector3.right );
                break;
            
            case RotateXYZ.y:
                x = Quaternion.AngleAxis(-cc.mouseInput.y * vars.pow.x * mul, Vector3.right);
                y = Quaternion.AngleAxis(cc.mouseInput.x * vars.pow.y * mul, Vector3.forward);
                z = Quaternion.AngleAxis(-cc.mouseInput.x * vars.pow.z * mul, Vector3.up);
                break;
            
            case RotateXYZ.z:
                x = Quaternion.AngleAxis(-cc.mouseInput.y * vars.pow.x * mul, Vector3.right);
                y = Quaternion.AngleAxis(cc.mouseInput.x * vars.pow.y * mul, Vector3.up);
                z = Quaternion.AngleAxis(-cc.mouseInput.x * vars.pow.z * mul, Vector3.forward);
                break;
        }
        
        // Applying the sway on top of startRot means that when the mouse is still the weapon
        // settles back to its rest pose.
        transform.localRotation = Quaternion.Slerp(transform.localRotation, x * y * z * startRot, Time.deltaTime * vars.speed);
    }
}
