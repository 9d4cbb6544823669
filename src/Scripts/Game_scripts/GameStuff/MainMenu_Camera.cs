/*
 * Eases the menu camera toward the current menu's position and rotation each frame. The target
 * comes from the controller's menu-change event or from a direct ChangeMenus call, and the camera
 * stays still until the first event arrives.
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
        MainMenu_Controller.singleton.OnMenuChanged += Menu_OnMenuChanged;
    }

    private void Menu_OnMenuChanged(object sender, MainMenu_Controller.OnMenuChange_EventArgs e)
    {
        initialized = true;
        targetM = e.currentM;
    }

    public void ChangeMenus(Menu newTarget)
    {
        targetM = newTarget;
    }

    void Update()
    {
        // targetM is still null before the first event, so Update returns early; a ChangeMenus
        // call on its own does not start movement.
        if(!initialized) { return; }

        // A factor of deltaTime times speed covers a fixed share of the remaining gap each frame,
        // so the camera slows as it nears the target; for example, 0.016 s at speed 5 covers 8%.
        transform.position = Vector3.Lerp(transform.position, targetM.position, Time.deltaTime * positionSpeed);

        transform.localRotation = Quaternion.Slerp(transform.localRotation, targetM.rotation, Time.deltaTime * rotationSpeed);
    }
}
