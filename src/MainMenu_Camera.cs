/*
 * Glides the menu camera toward the position and rotation of the current menu, following
 * MainMenu_Controller's change events. Until the first event arrives nothing moves, since targetM
 * is still unset.
 */
using UnityEngine;

public class MainMenu_Camera : MonoBehaviour
{
    private InputActions input;

    [SerializeField] private float rotationSpeed;
    [SerializeField] private float positionSpeed;
    private Menu targetM;
    private bool initialized;

    // Start is called before the first frame update
    void Start()
    {
        // Needs MainMenu_Controller.singleton, which that controller assigns in its Awake.
        MainMenu_Controller.singleton.OnMenuChanged += Menu_OnMenuChanged;
    }

    private void Menu_OnMenuChanged(object sender, MainMenu_Controller.OnMenuChange_EventArgs e)
    {
        initialized = true;
        targetM = e.currentM;
    }

    /// <summary>
    /// This sets the target without setting initialized, so before the first menu event the camera
    /// still stays put.
    /// </summary>
    public void ChangeMenus(Menu newTarget)
    {
        targetM = newTarget;
    }


    // Update is called once per frame
    void Update()
    {
        if (!initialized) return;

        transform.position = Vector3.Lerp(transform.position, targetM.position, Time.deltaTime * positionSpeed);
        transform.localRotation = Quaternion.Slerp(transform.localRotation, targetM.rotation, Time.deltaTime * rotationSpeed);
    }
}
