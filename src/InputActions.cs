using UnityEngine.InputSystem;

// The C# class of the game's input actions asset, in the plain form the Input System generates.
public class InputActions
{
    public MenuKeybindsActions MenuKeybinds = new MenuKeybindsActions();

    public class MenuKeybindsActions
    {
        public InputAction Back = new InputAction("Back", InputActionType.Button, "<Keyboard>/escape");

        public void Enable()
        {
            Back.Enable();
        }
    }
}
