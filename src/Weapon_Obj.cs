/*
 * A ScriptableObject asset holding a weapon's damage, magazine counts, fire rate, recoil settings
 * and reload spin.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Gnu", menuName = "Gnunug", order = 0)]
public class Weapon_Obj : ScriptableObject
{
    public int damage;
    public int maxMagAmmo;
    public int currentMagAmmo;

    public int reloadRotations;
    public float reloadTime;
    
    public float fireRate;

    public Recoil recoil;
    public bool isSingleFire = false;

    public RotateXYZ reloadAxis;
}
