/*
 * Turns raw mouse input into first-person pitch and yaw for the owning player, rolls the camera
 * while wallrunning, and copies only the yaw onto orientation. Non-owners hide the first child and
 * switch off the gun's scripts. The owner hides only the gun's renderers.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;

public class Camera_Controller : NetworkBehaviour
{
    public Movement_Controller mc;
    private Wallrunning wr;
    [field: HideInInspector] public Vector2 mouseInput { get; private set; }
    public float sensitivity;
    public Transform orientation;
    [SerializeField] private GameObject fakeGun;
    private Vector3 camRot;


    // Start is called before the first frame update
    void Start()
    {
        // On other clients' copies, the first-person view and the gun animation scripts are
        // switched off.
        if (!IsOwner)
        {
            transform.GetChild(0).gameObject.SetActive(false);
            fakeGun.GetComponentInChildren<Bobbing_Controller>().enabled = false;
            fakeGun.GetComponentInChildren<Bobbing>().enabled = false;
            fakeGun.GetComponentInChildren<GroundAnimations>().enabled = false;
            return;
        }

        // The owner turns off only the renderers, so the gun's scripts keep running.
        foreach (Renderer r in fakeGun.transform.GetComponentsInChildren<Renderer>())
        {
            r.enabled = false;
        }

        wr = mc.GetComponent<Wallrunning>();

        Cursor.lockState = CursorLockMode.Locked;
    }

    // Update is called once per frame
    void Update()
    {
        // mouseInput is refreshed on every client, before the owner check.
        mouseInput = new Vector2(Input.GetAxisRaw("Mouse X"), Input.GetAxisRaw("Mouse Y"));

        // For the owner, who sees first person cam.
        if (!IsOwner) return;

        camRot.x -= mouseInput.y * sensitivity;
        camRot.y += mouseInput.x * sensitivity;

        // Pitch is held within ±90 degrees so the view cannot flip over.
        camRot.x = Mathf.Clamp(camRot.x, -90, 90);

        // Roll eases toward -15 with the wall on the left and 15 otherwise, then back to 0 off the
        // wall. At 60 fps each step closes about 8% of the gap.
        if (mc.state == Movement_Controller.PlayerState.Wallrunning)
        {
            if (wr.left) camRot.z = Mathf.Lerp(camRot.z, -15, Time.deltaTime * 5);
            else camRot.z = Mathf.Lerp(camRot.z, 15, Time.deltaTime * 5);
            
        }
        else camRot.z = Mathf.Lerp(camRot.z, 0, Time.deltaTime * 5);

        transform.localRotation = Quaternion.Euler(camRot);
        // Orientation gets yaw only, so looking up or down does not tilt it.
        orientation.localRotation = Quaternion.Euler(0, camRot.y, 0);
    }
}
