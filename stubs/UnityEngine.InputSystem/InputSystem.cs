// Plain stand-in for Unity's Input System package (UnityEngine.InputSystem): keyboard and mouse state set by the Player, not the real package.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button
    }

    public enum Key
    {
        None, Space, Enter, Tab, Backspace, Escape, LeftShift, RightShift, LeftCtrl, LeftAlt,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        LeftArrow, RightArrow, UpArrow, DownArrow
    }

    public class ButtonControl
    {
        internal bool pressed;
        public bool isPressed => pressed;

        public void Set(bool down)
        {
            bool was = pressed;
            pressed = down;
            if (down && !was)
            {
                // Here performed fires at once inside Set, only for Button actions and only on the
                // press edge. The real package raises it during its own input update and also
                // performs Value actions.
                foreach (var action in InputActionMap.enabledMaps.ToArray().SelectMany(m => m.actions).Where(a => a.type == InputActionType.Button && a.bindings.Any(b => InputSystem.FindControl(b.effectivePath) == this)))
                {
                    action.Perform();
                }
            }
        }
    }

    public class KeyControl : ButtonControl
    {
        public Key keyCode { get; internal set; }
    }

    public class Keyboard
    {
        public static Keyboard current = new Keyboard();
        public readonly KeyControl[] allKeys = Enum.GetValues<Key>().Skip(1).Select(k => new KeyControl { keyCode = k }).ToArray();
        public KeyControl this[Key key] => allKeys[(int)key - 1];
        public ButtonControl anyKey => new ButtonControl { pressed = allKeys.Any(k => k.isPressed) };
    }

    public class Mouse
    {
        public static Mouse current = new Mouse();
        public readonly ButtonControl leftButton = new ButtonControl(), rightButton = new ButtonControl(), middleButton = new ButtonControl(), forwardButton = new ButtonControl(), backButton = new ButtonControl();
        public Vector2 delta;
    }

    public static class InputSystem
    {
        public static ButtonControl FindControl(string path)
        {
            var part = path.Substring(path.IndexOf('/') + 1);
            if (path.StartsWith("<Mouse>"))
            {
                // Paths that name neither a mouse button field nor a Key give null here, so
                // <Mouse>/delta gives null; the real FindControl resolves any control path.
                return typeof(Mouse).GetField(part, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase)?.GetValue(Mouse.current) as ButtonControl;
            }
            return Enum.TryParse(part, true, out Key key) && key != Key.None ? Keyboard.current[key] : null;
        }

        internal static string Display(string path)
        {
            var part = path.Substring(path.IndexOf('/') + 1);
            if (path.StartsWith("<Mouse>"))
            {
                return part switch { "leftButton" => "LMB", "rightButton" => "RMB", "middleButton" => "MMB", "forwardButton" => "FMB", "backButton" => "BMB", _ => part };
            }
            return Enum.TryParse(part, true, out Key key) ? key.ToString() : part;
        }
    }

    public class InputBinding
    {
        public string name, path, overridePath;
        public bool isComposite, isPartOfComposite;
        public string effectivePath => overridePath ?? path;
    }

    public class InputActionAsset
    {
        readonly List<InputActionMap> maps = new List<InputActionMap>();
        public void AddActionMap(InputActionMap map) => maps.Add(map);
        public InputActionMap FindActionMap(string nameOrId) => maps.Find(m => m.name == nameOrId);
        public InputAction FindAction(string actionNameOrId) => maps.Select(m => m.FindAction(actionNameOrId)).FirstOrDefault(a => a != null);
    }

    public class InputActionMap : IEnumerable<InputAction>
    {
        internal static readonly List<InputActionMap> enabledMaps = new List<InputActionMap>();
        readonly List<InputAction> list = new List<InputAction>();

        public InputActionMap(string name) => this.name = name;

        public string name { get; }
        public bool enabled => enabledMaps.Contains(this);
        public IReadOnlyList<InputAction> actions => list;

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            var action = new InputAction(name, type) { actionMap = this };
            if (binding != null)
            {
                action.AddBinding(binding);
            }
            list.Add(action);
            return action;
        }

        public InputAction FindAction(string actionNameOrId) => list.Find(a => a.name == actionNameOrId);

        public void Enable()
        {
            if (!enabled)
            {
                enabledMaps.Add(this);
            }
        }

        public void Disable() => enabledMaps.Remove(this);

        public IEnumerator<InputAction> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class InputAction
    {
        readonly List<InputBinding> list = new List<InputBinding>();

        public InputAction(string name, InputActionType type)
        {
            this.name = name;
            this.type = type;
        }

        public string name { get; }
        public InputActionType type { get; }
        public InputActionMap actionMap { get; internal set; }
        public IReadOnlyList<InputBinding> bindings => list;

        public event Action<CallbackContext> performed;

        public struct CallbackContext
        {
        }

        /// <summary>
        /// The context passed to performed is always empty here, so a handler cannot read the
        /// control or value from it as it can in the real package.
        /// </summary>
        internal void Perform() => Engine.Run(() => performed?.Invoke(default));

        public void AddBinding(string path) => list.Add(new InputBinding { path = path });

        public CompositeSyntax AddCompositeBinding(string composite)
        {
            list.Add(new InputBinding { path = composite, isComposite = true });
            return new CompositeSyntax(list);
        }

        public void ApplyBindingOverride(int bindingIndex, string path) => list[bindingIndex].overridePath = path;

        public bool IsPressed() => actionMap.enabled && list.Any(Down);

        public T ReadValue<T>() where T : struct
        {
            if (!actionMap.enabled)
            {
                return default;
            }
            if (typeof(T) == typeof(Vector2))
            {
                // Any Vector2 read returns the mouse delta, whatever the action's bindings are;
                // the real package reads the bound control.
                return (T)(object)Mouse.current.delta;
            }
            object value = list.Any(b => b.isComposite) ? Part("positive") - Part("negative") : IsPressed() ? 1f : 0f;
            return (T)value;
        }

        float Part(string part) => list.Any(b => b.name == part && Down(b)) ? 1 : 0;
        static bool Down(InputBinding binding) => InputSystem.FindControl(binding.effectivePath)?.isPressed == true;

        public string GetBindingDisplayString(int bindingIndex = 0)
        {
            var binding = list[bindingIndex];
            if (binding.isComposite)
            {
                return string.Join("/", list.Skip(bindingIndex + 1).TakeWhile(b => b.isPartOfComposite).Select(b => InputSystem.Display(b.effectivePath)));
            }
            return InputSystem.Display(binding.effectivePath);
        }
    }

    public struct CompositeSyntax
    {
        readonly List<InputBinding> bindings;

        internal CompositeSyntax(List<InputBinding> bindings) => this.bindings = bindings;

        public CompositeSyntax With(string name, string binding)
        {
            bindings.Add(new InputBinding { name = name, path = binding, isPartOfComposite = true });
            return this;
        }
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }
        public static InputActionReference Create(InputAction action) => new InputActionReference { action = action };
        public override string ToString() => action.actionMap.name + "/" + action.name;
    }

    public static class ReadOnlyArrayExtensions
    {
        public static int IndexOf<T>(this IReadOnlyList<T> array, Predicate<T> predicate)
        {
            for (int i = 0; i < array.Count; i++)
            {
                if (predicate(array[i]))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}

namespace UnityEngine.InputSystem.OnScreen
{
}
