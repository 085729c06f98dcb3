/*
 * Handles the local player's weapon input, aiming field of view, fire timing, magazine ammo and
 * reload animation. Update latches the fire button, zooms the camera and advances the reload spin
 * of every reload transform. It then either starts a reload or fires when the rate, movement state
 * and ammo allow. Shoot raises OnShoot for listeners such as recoil, raycasts ahead and asks the
 * server to apply damage according to the NetworkHandler game mode. The ammo count is read from
 * and written to the Weapon_Obj in current.
 */
using Unity.Netcode;
using UnityEngine;

public class Weapon_Controller : NetworkBehaviour
{
    [SerializeField] private Health thisHealth;
    [SerializeField] private Movement_Controller mc;
    [SerializeField] private Camera cam;

    [SerializeField] public Weapon_Obj current;
    [SerializeField] public LayerMask layerMask;
    [SerializeField] public Transform[] reload;
    
    [HideInInspector] public bool isShooting = false;
    [HideInInspector] public bool isAiming = false;
    
    private Bobbing bobbing;
    private Bobbing_Controller bobbingCtrl;
    public bool isReloading;
    
    private float timer;
    private float[] reloadTime;
    private float reloadRot;
    
    public event System.EventHandler OnShoot, OnReload;
    
    void Start()
    {
        bobbing = GetComponentInChildren<Bobbing>();
        bobbingCtrl = GetComponentInChildren<Bobbing_Controller>();
        // One timer per reload transform, so each one spins on its own clock.
        reloadTime = new float[reload.Length];
    }

    void Update()
    {
        // Firing is latched: it stays on from press until release, and single-fire weapons clear
        // it after each shot.
        if (Input.GetKeyDown(KeyCode.Mouse0)) isShooting = true;
        if (Input.GetKeyUp(KeyCode.Mouse0)) isShooting = false;
        isAiming = Input.GetKey(KeyCode.Mouse1);

        cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, isAiming ? 60 : 90, Time.deltaTime * 15f);
        
        timer += Time.deltaTime;
        for (int i = 0; i < reload.Length; i++)
        {
            // This runs every frame, even before the reload check below, so a spin already in
            // progress keeps advancing and finishes.
            LerpRotation(reload[i], 0, current.reloadRotations * 360, current.reloadTime, ref reloadTime[i]);
        }
        
        if (isReloading) return;

        if (Input.GetKeyDown(KeyCode.R) && current.currentMagAmmo != current.maxMagAmmo)
        {
            // New zeroed timers make every transform start its spin from the beginning.
            reloadTime = new float[reload.Length];
            
            OnReload?.Invoke(this, null);
            isReloading = true;
            bobbing.enabled = false;
            bobbingCtrl.enabled = false;
        }
        
        if(!isShooting) return;
        
        // The fire interval is 1 / fireRate, so fireRate 10 allows one shot each 0.1 s. No shot is
        // fired while sprinting or with an empty magazine.
        if (timer > (1f / current.fireRate) && mc.state != Movement_Controller.PlayerState.Sprinting && current.currentMagAmmo > 0)
        {
            current.currentMagAmmo--;
            timer = 0;

            if (current.isSingleFire)
            {
                Shoot();
                isShooting = false;
            }
            else Shoot();
        }
    }

    /// <summary>
    /// Spins the transform from startAngle to endAngle over time seconds on the weapon's reload
    /// axis. For example, reloadRotations 2 and reloadTime 1 give 360° at 0.5 s. When time runs out
    /// it snaps back to startAngle, refills the magazine, turns bobbing back on and clears
    /// isReloading.
    /// </summary>
    void LerpRotation(Transform _transform, float startAngle, float endAngle, float time, ref float reloadTime)
    {
        // When not reloading and already at zero rotation it returns at once. A transform left
        // mid-spin still advances to the end, which also refills the magazine.
        if(!isReloading)
            if (_transform.localRotation.eulerAngles == Vector3.zero) return;
        
        reloadTime += Time.deltaTime;

        if (reloadTime < time)
        {
            reloadRot = Mathf.Lerp(startAngle, endAngle, reloadTime / time);

            switch (current.reloadAxis)
            {
                case RotateXYZ.x:
                    _transform.localRotation = Quaternion.Euler(reloadRot, 0, 0);
                    break;
                case RotateXYZ.y:
                    _transform.localRotation = Quaternion.Euler(0, reloadRot, 0);
                    break;
                case RotateXYZ.z:
                    _transform.localRotation = Quaternion.Euler(0, 0, reloadRot);
                    break;
            }
        }
        else
        {
            switch (current.reloadAxis)
            {
                case RotateXYZ.x:
                    _transform.localRotation = Quaternion.Euler(startAngle, 0, 0);
                    break;
                case RotateXYZ.y:
                    _transform.localRotation = Quaternion.Euler(0, startAngle, 0);
                    break;
                case RotateXYZ.z:
                    _transform.localRotation = Quaternion.Euler(0, 0, startAngle);
                    break;
            }
            
            current.currentMagAmmo = current.maxMagAmmo;
            bobbing.enabled = true;
            bobbingCtrl.enabled = true;
            isReloading = false;
        }
    }

    void Shoot()
    {
        OnShoot?.Invoke(this, null);
        
        // The ray starts 0.2 units ahead and reaches 800 units on layerMask. Health is looked up
        // on the hit collider's parent, not on the collider itself.
        if (Physics.Raycast(transform.position + transform.forward * 0.2f, transform.forward, out RaycastHit hit, 800f, layerMask))
        {
            if (hit.collider.transform.parent != null && hit.collider.transform.parent.TryGetComponent(out Health health))
            {
                // Damage is applied by a server RPC naming this owner. Team_Deathmatch skips hits
                // on the same team, and any other mode deals no damage.
                switch (NetworkHandler.singleton.gameMode.Value)
                {
                    case GameMode.Deathmatch:
                        health.TakeDamage_ServerRpc(OwnerClientId, hit.point, current.damage);
                        break;
                    case GameMode.Team_Deathmatch:
                        if (thisHealth.teamID.Value != health.teamID.Value)
                        {
                            Debug.Log(thisHealth.teamID.Value + "<- owner || " + health.teamID.Value + "<- other");
                            health.TakeDamage_ServerRpc(OwnerClientId, hit.point, current.damage);
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Leaving or entering play stops firing and refills the magazine.
    /// </summary>
    private void OnDisable()
    {
        isShooting = false;
        current.currentMagAmmo = current.maxMagAmmo;
    }
    
    private void OnEnable()
    {
        isShooting = false;
        current.currentMagAmmo = current.maxMagAmmo;
    }
}
