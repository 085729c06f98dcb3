// Stand-in for Unity's Input System package, written from the game's callers: actions with key
// bindings such as "<Keyboard>/escape", whose `performed` event fires in the frame that a bound key
// goes down while the action is enabled, and the display string of a binding.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button }

    public struct InputBinding
    {
        public string name, path;
    }

    public class InputBindings : List<InputBinding>
    {
        public int IndexOf(Predicate<InputBinding> match) => FindIndex(match);
    }

    public class InputAction
    {
        static List<InputAction> enabled = new List<InputAction>();
        public readonly InputActionType type;
        public readonly InputBindings bindings = new InputBindings();
        public event Action<CallbackContext> performed;
        public struct CallbackContext { }

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.type = type;
            if (binding != null) bindings.Add(new InputBinding { path = binding });
        }

        public void Enable() { if (!enabled.Contains(this)) enabled.Add(this); }

        static string Control(InputBinding b) => b.path.Substring(b.path.LastIndexOf('/') + 1);
        public string GetBindingDisplayString(int bindingIndex = 0)
        {
            string control = Control(bindings[bindingIndex]);
            return char.ToUpperInvariant(control[0]) + control.Substring(1);
        }

        internal static void Fire()
        {
            foreach (var a in enabled.ToList())
                if (a.bindings.Any(b => Enum.TryParse(Control(b), true, out KeyCode key) && Input.GetKeyDown(key)))
                    a.performed?.Invoke(new CallbackContext());
        }
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action;
    }
}
