/*
 * Builds one input action asset in code with two maps. UserKeybinds maps A/D and S/W as
 * one-dimensional axes, space to Jump, left shift to Sprint, and mouse delta. MenuKeybinds maps
 * Escape to Back. Each struct keeps its map and looks an action up by name on every property read,
 * so both views share the asset's actions. The constructor enables neither map, so a caller turns
 * each on or off through its struct.
 */
using UnityEngine.InputSystem;

public class InputActions
{
    public InputActionAsset asset { get; }
    public UserKeybindsActions UserKeybinds { get; }
    public MenuKeybindsActions MenuKeybinds { get; }

    public InputActions()
    {
        asset = new InputActionAsset();

        var userKeybinds = new InputActionMap("UserKeybinds");
        // Each 1DAxis composite reads as positive minus negative: D alone gives 1, A alone gives
        // -1, and both together give 0.
        userKeybinds.AddAction("Horizontal").AddCompositeBinding("1DAxis").With("negative", "<Keyboard>/a").With("positive", "<Keyboard>/d");
        userKeybinds.AddAction("Vertical").AddCompositeBinding("1DAxis").With("negative", "<Keyboard>/s").With("positive", "<Keyboard>/w");
        userKeybinds.AddAction("Jump", InputActionType.Button, "<Keyboard>/space");
        userKeybinds.AddAction("Sprint", InputActionType.Button, "<Keyboard>/leftShift");
        userKeybinds.AddAction("MouseDelta", InputActionType.Value, "<Mouse>/delta");
        asset.AddActionMap(userKeybinds);

        var menuKeybinds = new InputActionMap("MenuKeybinds");
        menuKeybinds.AddAction("Back", InputActionType.Button, "<Keyboard>/escape");
        asset.AddActionMap(menuKeybinds);

        UserKeybinds = new UserKeybindsActions(userKeybinds);
        MenuKeybinds = new MenuKeybindsActions(menuKeybinds);
    }

    /// <summary>
    /// Searches every map in the asset, so an action from either map can be found through this one
    /// call.
    /// </summary>
    public InputAction FindAction(string actionNameOrId) => asset.FindAction(actionNameOrId);

    public struct UserKeybindsActions
    {
        private InputActionMap map;
        public UserKeybindsActions(InputActionMap map) => this.map = map;
        public InputAction Horizontal => map.FindAction("Horizontal");
        public InputAction Vertical => map.FindAction("Vertical");
        public InputAction Jump => map.FindAction("Jump");
        public InputAction Sprint => map.FindAction("Sprint");
        public InputAction MouseDelta => map.FindAction("MouseDelta");
        public void Enable() => map.Enable();
        public void Disable() => map.Disable();
    }

    public struct MenuKeybindsActions
    {
        private InputActionMap map;
        public MenuKeybindsActions(InputActionMap map) => this.map = map;
        public InputAction Back => map.FindAction("Back");
        public void Enable() => map.Enable();
        public void Disable() => map.Disable();
    }
}
