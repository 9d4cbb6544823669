/*
 * Persistent singleton that owns the static InputActions instance the movement scripts read, plus
 * sensitivity, volume, quality and player class, raising an event on each change. Rebinding runs
 * as a sequence: StartRebind disables menu actions and starts a coroutine. The coroutine waits for
 * any key or mouse button, rejects Escape or a binding already shown in the same map, applies an
 * override in the UserKeybinds map, and re-enables menu actions on both exits.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.InputSystem.OnScreen;

public class UserSettings : MonoBehaviour
{
    public float fieldOfView = 90f;

    public static InputActions input;
    public static UserSettings singleton;

    public float sensitivity;
    public float gameVolume;

    public static Classes playerClass { get; private set; }

    #region events
    public delegate void FloatChange_Delegate(float f);
    public delegate void IntChange_Delegate(int index);
    public delegate void Empty_Delegate();
    public delegate void KeybindChange_Delegate(InputAction action, KeybindUI keybindUI);
    public event FloatChange_Delegate OnSensitivityChange;
    public event FloatChange_Delegate OnGameVolumeChange;
    public event KeybindChange_Delegate OnKeybindChange;
    public event Empty_Delegate OnRebindStart;
    public event Empty_Delegate OnPlayerClassChange;
    public event IntChange_Delegate OnQualitySettingChange;
    #endregion

    void Awake()
    {
        // The first instance survives scene loads, and later copies destroy their whole object.
        if (singleton != null)
        {
            Destroy(this.gameObject);
            return;
        }

        singleton = this;

        DontDestroyOnLoad(gameObject);

        input = new InputActions();

        playerClass = Classes.Sniper;
    }

    #region graphics
    public void ChangeGraphicsLevel(int i)
    {
        // The second argument is Unity's applyExpensiveChanges flag; only the Expensive variant
        // passes true.
        QualitySettings.SetQualityLevel(i, false);
        OnQualitySettingChange?.Invoke(i);
    }

    public void ChangeGraphicsLevelExpensive(int i)
    {
        QualitySettings.SetQualityLevel(i, true);
        OnQualitySettingChange?.Invoke(i);
    }
    #endregion

    public void RefreshKeybindEvent(KeybindUI keybindUI)
    {
        // The action is looked up by name in the runtime input instance, so listeners get the
        // action that holds the overrides.
        singleton.OnKeybindChange?.Invoke(input.FindAction(keybindUI.actionRef.action.name), keybindUI);
    }

    public void StartRebind(KeybindUI keybindUI)
    {
        #region init
        InputActionReference actionRef = keybindUI.actionRef;

        input.MenuKeybinds.Disable();
        OnRebindStart?.Invoke();

        InputAction action = input.FindAction(actionRef.action.name);

        StartCoroutine(SetKeybindRoutine(action, keybindUI, keybindUI.isNegativeBinding));
        #endregion
    }

    IEnumerator SetKeybindRoutine(InputAction action, KeybindUI keybindUI, bool isNegativeBinding)
    {
        #region Awaiting keypress

        // IndexOf returns -1 when no composite part has that name; button actions ignore both
        // indices and rebind binding 0.
        int negativeID = action.bindings.IndexOf(context => context.name == "negative");
        int positiveID = action.bindings.IndexOf(context => context.name == "positive");

        int bindingID = isNegativeBinding ? negativeID : positiveID;

        if (action.type == InputActionType.Button)
            bindingID = 0;

        Debug.Log(action.GetBindingDisplayString() + " - " + 1 + " (" + action.actionMap.name + ")");

        // Resumes on the first frame any key or mouse button is down, without waiting for release.
        yield return new WaitWhile(() => !Keyboard.current.anyKey.isPressed && !IsMousePressed(out string s));

        #endregion


        #region check for duplicates


        IsMousePressed(out string mousePressed);
        // A held mouse button wins, and the keyboard key is then None.
        var key = mousePressed == string.Empty ? Keyboard.current.allKeys.FirstOrDefault(key => key.isPressed).keyCode : Key.None;


        // On rejection the event still fires so the UI can redraw the unchanged binding.
        if (CheckForDuplicateBindings(ConvertMousePathToDisplay(mousePressed), key, action))
        {
            OnKeybindChange?.Invoke(action, keybindUI);
            input.MenuKeybinds.Enable();
            yield break;
        }

        #endregion


        #region Assigning new binding

        SetBinding(mousePressed, key, action, bindingID, keybindUI);

        input.MenuKeybinds.Enable();

        #endregion
    }

    /// <summary>
    /// Escape always counts as a duplicate. Every binding in the action's own map is compared by
    /// display string with any "Hold " prefix removed, against both the key name and the mouse
    /// label, and the first match returns true.
    /// </summary>
    bool CheckForDuplicateBindings(string mouseKey, Key keyboardKey, InputAction action)
    {
        if(keyboardKey == Key.Escape)
        {
            return true;
        }

        foreach(var act in action.actionMap.actions)
        {
            for (int i = 0; i < act.bindings.Count; i++)
            {
                if (keyboardKey.ToString() == act.GetBindingDisplayString(i).Replace("Hold ", ""))
                {
                    Debug.Log(action.actionMap.name + " || " + act.GetBindingDisplayString(i).Replace("Hold ", "") + " --> " + keyboardKey);

                    return true;
                }

                if (mouseKey == act.GetBindingDisplayString(i).Replace("Hold ", ""))
                {
                    Debug.Log(action.actionMap.name + " || " + act.GetBindingDisplayString(i).Replace("Hold ", "") + " --> " + mouseKey);

                    return true;
                }
            }
        }

        return false;
    }

    void SetBinding(string mouseKey, Key keyboardKey, InputAction action, int bindingID, KeybindUI keybindUI)
    {
        // Only the first inner iteration of the matching action runs: it applies the override to
        // bindingID and returns, firing one event. A key such as Key.Space becomes the path
        // "<Keyboard>/Space".
        foreach (InputAction act in input.asset.FindActionMap("UserKeybinds"))
        {
            for (int i = 0; i < act.bindings.Count; i++)
            {
                if (action.name == act.name)
                {
                    if (mouseKey != string.Empty)
                        act.ApplyBindingOverride(bindingID, mouseKey);
                    else
                        act.ApplyBindingOverride(bindingID, "<Keyboard>/" + keyboardKey.ToString());

                    OnKeybindChange?.Invoke(act, keybindUI);
                    return;
                }
            }
        }
    }

    string ConvertMousePathToDisplay(string path)
    {
        // The short labels are what CheckForDuplicateBindings compares against display strings;
        // other paths map to "".
        switch(path)
        {
            case "<Mouse>/leftButton": return "LMB";
            case "<Mouse>/rightButton": return "RMB";
            case "<Mouse>/middleButton": return "MMB";
            case "<Mouse>/forwardButton": return "FMB";
            case "<Mouse>/backButton": return "BMB";
        }

        return "";
    }

    // returns true if any mouse button is pressed
    bool IsMousePressed(out string mousePressed)
    {
        // Buttons are checked left, middle, right, forward, then back, and the first one held sets
        // the path.
        if (Mouse.current.leftButton.isPressed)
        {
            mousePressed = "<Mouse>/leftButton";
            return true;
        }
        else if (Mouse.current.middleButton.isPressed)
        {
            mousePressed = "<Mouse>/middleButton";
            return true;
        }
        else if (Mouse.current.rightButton.isPressed)
        {
            mousePressed = "<Mouse>/rightButton";
            return true;
        }
        else if (Mouse.current.forwardButton.isPressed)
        {
            mousePressed = "<Mouse>/forwardButton";
            return true;
        }
        else if (Mouse.current.backButton.isPressed)
        {
            mousePressed = "<Mouse>/backButton";
            return true;
        }

        mousePressed = "";
        return false;
    }



    #region slider value checking
    public void GetMouseSensitivityValue(Slider slider)
    {
        // The slider value is divided by 100, so 50 becomes 0.5.
        sensitivity = slider.value / 100;
        OnSensitivityChange?.Invoke(sensitivity);
    }

    public void GetGameVolumeValue(Slider slider)
    {
        gameVolume = slider.value;
        OnGameVolumeChange?.Invoke(gameVolume);
    }

    public void ChangePlayerClass(int newClass)
    {
        // The int is cast without a range check, and listeners read the new value from the static
        // property.
        playerClass = (Classes)newClass;
        OnPlayerClassChange?.Invoke();
    }
    #endregion
}
