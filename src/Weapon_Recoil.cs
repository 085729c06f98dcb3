/*
 * Turns this transform with recoil driven by the weapon's shots. Each shot adds a random kick:
 * pitch is always negative, between 20% and 100% of range.x, while yaw and roll are symmetric.
 * Update pulls the target back to zero at returnSpeed, and the shown rotation chases the target at
 * snappiness.
 */
using UnityEngine;

public class Weapon_Recoil : MonoBehaviour
{
    [SerializeField] private Weapon_Controller wc;
    private Vector3 targetRot, currentRot;

    private void Awake()
    {
        // This subscribes in Awake, so wc must already be assigned.
        wc.OnShoot += WC_OnShoot;
    }

    private void WC_OnShoot(object sender, System.EventArgs e)
    {
        Recoil rec = wc.current.recoil;
        
        Vector3 forcedRot = new Vector3(-Random.Range(rec.range.x * 0.2f, rec.range.x), Random.Range(-rec.range.y, rec.range.y), Random.Range(-rec.range.z, rec.range.z));
        targetRot += forcedRot;
    }

    void Update()
    {
        Recoil rec = wc.current.recoil;
        
        targetRot = Vector3.Lerp(targetRot, Vector3.zero, Time.deltaTime * rec.returnSpeed);
        currentRot = Vector3.Slerp(currentRot, targetRot, Time.deltaTime * rec.snappiness);
        transform.localRotation = Quaternion.Euler(currentRot);
    }
}
