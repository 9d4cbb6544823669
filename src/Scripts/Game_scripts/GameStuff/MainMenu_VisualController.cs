/*
 * Keeps the settings menu's text fields, rebind pop-up and loading screens in step with user
 * settings and relay-join progress. When enabled it waits one frame, then subscribes to the
 * settings and relay events; OnDisable removes those handlers and stops its coroutines.
 * UpdateAllVisuals pushes the current settings into every label, including keybind labels found by
 * tag. Once a relay join succeeds, a coroutine copies the level controller's load progress into
 * the slider every frame.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class MainMenu_VisualController : MonoBehaviour
{
    [SerializeField] private TMP_Text currentGraphicsSetting;
    [SerializeField] private TMP_Text mouseSensitivity;
    [SerializeField] private TMP_Text gameVolume;

    [SerializeField] private GameObject rebindPopUp;

    [SerializeField] private GameObject loadLevelSliderUI;
    [SerializeField] private GameObject loadingLevelUI;
    [SerializeField] private GameObject MenuUI;

    [SerializeField] private Slider levelLoadingBar;

    private UserSettings settings;
    private Level_Controller gameController;

    void Start()
    {
        settings = UserSettings.singleton;
        gameController = Level_Controller.singleton;
        UpdateAllVisuals();
    }

    void Settings_OnQualityChanged(int index)
    {
        string result = "";

        // Indices 0 to 2 map to low, medium and high; any other index shows an empty name between
        // the dashes.
        switch (index) 
        { 
            case 0:
                result = "low";
                break;
            case 1:
                result = "medium";
                break;
            case 2:
                result = "high";
                break;
        }
        currentGraphicsSetting.text = ("- " + result + " -");
    }

    void OnEnable()
    {
        StartCoroutine(Initialize());
    }

    IEnumerator Initialize()
    {
        // OnEnable runs before Start, so waiting one frame ensures the settings and level
        // controller references set in Start exist before they are read here.
        yield return null;

        levelLoadingBar.value = gameController.progressValue;

        ServicesSetup.OnRelayJoinStarted += ServicesSetup_OnRelayJoinStarted;
        ServicesSetup.OnRelayJoined += ServicesSetup_OnRelayJoined;
        ServicesSetup.OnRelayJoinFailed += ServicesSetup_OnRelayJoinFailed;
        settings.OnKeybindChange += Settings_OnKeybindChanged;
        settings.OnRebindStart += Settings_OnRebindStarted;
        settings.OnSensitivityChange += Settings_OnSensitivityChanged;
        settings.OnGameVolumeChange += Settings_OnGameVolumeChanged;
        settings.OnQualitySettingChange += Settings_OnQualityChanged;
        UpdateAllVisuals();
    }

    private void ServicesSetup_OnRelayJoined(string joinCode)
    {
        loadLevelSliderUI.SetActive(true);
        StartCoroutine(LoadingBarRoutine());
    }

    IEnumerator LoadingBarRoutine()
    {
        // Loops until StopAllCoroutines in OnDisable, or the destruction of this object, ends it.
        while (true)
        {
            levelLoadingBar.value = gameController.progressValue;
            yield return null;
        }
    }

    private void ServicesSetup_OnRelayJoinFailed()
    {
        Debug.Log("OnRelayJoinFailed");
        // Brings the menu back and hides both loading panels that the join-start and join-success
        // handlers showed.
        MenuUI.SetActive(true);
        loadingLevelUI.SetActive(false);
        loadLevelSliderUI.SetActive(false);
    }

    private void ServicesSetup_OnRelayJoinStarted()
    {
        Debug.Log("OnRelayJoinStarted");
        MenuUI.SetActive(false);
        loadingLevelUI.SetActive(true);
    }

    void OnDisable()
    {
        ServicesSetup.OnRelayJoinStarted -= ServicesSetup_OnRelayJoinStarted;
        ServicesSetup.OnRelayJoined -= ServicesSetup_OnRelayJoined;
        ServicesSetup.OnRelayJoinFailed -= ServicesSetup_OnRelayJoinFailed;
        settings.OnSensitivityChange -= Settings_OnSensitivityChanged;
        settings.OnGameVolumeChange -= Settings_OnGameVolumeChanged;
        settings.OnKeybindChange -= Settings_OnKeybindChanged;
        settings.OnRebindStart -= Settings_OnRebindStarted;
        settings.OnQualitySettingChange -= Settings_OnQualityChanged;
        // Also ends the loading-bar loop, which never exits by itself.
        StopAllCoroutines();
    }

    private void Settings_OnRebindStarted()
    {
        rebindPopUp.SetActive(true);
    }

    private void Settings_OnKeybindChanged(InputAction action, KeybindUI keybindUI)
    {
        rebindPopUp.SetActive(false);

        // Button actions show the whole action's display string, and every label drops the "Hold "
        // text from its display string.
        if(action.type == InputActionType.Button) 
        {
            keybindUI.txt.text =
                action.GetBindingDisplayString().Replace("Hold ", "");
            return; 
        }

        // For other action types, the label shows only the binding part named negative or
        // positive, as chosen by the KeybindUI.
        int index = 0;
        if (keybindUI.isNegativeBinding)
        {
            index = action.bindings.IndexOf(b => b.name == "negative");
            keybindUI.txt.text =
                action.GetBindingDisplayString(index).Replace("Hold ", "");

        }
        else
        {
            index = action.bindings.IndexOf(b => b.name == "positive");
            keybindUI.txt.text =
                action.GetBindingDisplayString(index).Replace("Hold ", "");

        }

    }

    private void UpdateAllVisuals()
    {
        // Every object tagged KeybindUI has its keybind refreshed through the settings singleton,
        // so each must carry a KeybindUI component.
        GameObject[] keybindUIs = GameObject.FindGameObjectsWithTag("KeybindUI");

        

        foreach (GameObject i in keybindUIs) 
        {
            UserSettings.singleton.RefreshKeybindEvent(i.GetComponent<KeybindUI>());
        }

        Settings_OnGameVolumeChanged(settings.gameVolume);
        Settings_OnSensitivityChanged(settings.sensitivity);
        // The quality label reads the engine's current quality level, not a stored setting.
        Settings_OnQualityChanged(QualitySettings.GetQualityLevel());

    }

    private void Settings_OnGameVolumeChanged(float f)
    {
        // Volume is shown as the raw float followed by a percent sign.
        gameVolume.text = (f.ToString() + "%");
    }

    private void Settings_OnSensitivityChanged(float f)
    {
        mouseSensitivity.text = (f.ToString());
    }
}
