/*
 * Mirrors user settings into the options menu text: keybind labels, volume, sensitivity and the
 * quality name, plus a popup shown while rebinding. It subscribes to UserSettings events one frame
 * after being enabled, unsubscribes on disable, and refreshes every label at Start and when it
 * subscribes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using TMPro;
using UnityEngine.InputSystem;

public class MainMenu_VisualController : MonoBehaviour
{
    [SerializeField] private TMP_Text currentGraphicsSetting;
    [SerializeField] private TMP_Text mouseSensitivity;
    [SerializeField] private TMP_Text gameVolume;
    [SerializeField] private GameObject rebindPopUp;
    private UserSettings settings;

    private void Start()
    {
        // UserSettings.singleton must exist by Start; OnDisable uses this reference as well.
        settings = UserSettings.singleton;

        UpdateAllVisuals();
    }

    // Updates all bits of text, used to refresh when the options menu is opened
    private void UpdateAllVisuals()
    {
        // Updates all keybindings.
        foreach (GameObject bind in GameObject.FindGameObjectsWithTag("KeybindUI"))
        {
            // Each tagged object needs a KeybindUI; FindGameObjectsWithTag finds only active
            // objects.
            UserSettings.RefreshKeybindEvent(bind.GetComponent<KeybindUI>());
        }

        // The change handlers are called directly with the current values to fill the labels.
        Settings_OnGameVolumeChanged(settings.gameVolume);
        Settings_OnSensitivityChanged(settings.sensitivity);
        Settings_OnQualityChanged(QualitySettings.GetQualityLevel());
    }

    private void Settings_OnQualityChanged(int index)
    {
        string quality = "";

        // Quality levels above 2 leave the name empty, so the label reads "-  -".
        switch (index)
        {
            case 0: quality = "low"; break;
            case 1: quality = "medium"; break;
            case 2: quality = "high"; break;
        }

        currentGraphicsSetting.text = "- " + quality + " -";

    }

    #region Events

    // Called when the Settings Menu Object is Enabled
    private void OnEnable()
    {
        StartCoroutine(Initialize());
    }
    IEnumerator Initialize()
    {
        // On first activation OnEnable runs before Start, and this wait lets Start set settings
        // before the subscriptions.
        yield return null;
        settings.OnSensitivityChange += Settings_OnSensitivityChanged;
        settings.OnGameVolumeChange += Settings_OnGameVolumeChanged;
        settings.OnKeybindChange += Settings_OnKeybindChanged;
        settings.OnRebindStart += Settings_OnRebindStarted;
        settings.OnQualitySettingChange += Settings_OnQualityChanged;
        UpdateAllVisuals();
    }

    // Called when the Settings Menu is Disabled
    private void OnDisable()
    {
        // Unsubscribing mirrors Initialize, so enabling the menu again does not stack handlers.
        settings.OnSensitivityChange -= Settings_OnSensitivityChanged;
        settings.OnGameVolumeChange -= Settings_OnGameVolumeChanged;
        settings.OnKeybindChange -= Settings_OnKeybindChanged;
        settings.OnRebindStart -= Settings_OnRebindStarted;
        settings.OnQualitySettingChange -= Settings_OnQualityChanged;
    }

    private void Settings_OnRebindStarted()
    {
        rebindPopUp.SetActive(true);
    }

    private void Settings_OnKeybindChanged(InputAction action, KeybindUI keybindUI)
    {
        rebindPopUp.SetActive(false);

        // Non-button actions show only the part this UI stands for: the binding named "negative"
        // or "positive".
        if (action.type != InputActionType.Button)
        {
            int index = 0;
            if (keybindUI.isNegativeBinding)
            {
                index = action.bindings.IndexOf(b => b.name == "negative");
                // The "Hold " prefix is stripped, so "Hold Space" shows as "Space".
                keybindUI.txt.text = action.GetBindingDisplayString(index).Replace("Hold ", "");
            }
            else
            {
                index = action.bindings.IndexOf(b => b.name == "positive");
                keybindUI.txt.text = action.GetBindingDisplayString(index).Replace("Hold ", "");
            }
        }
        else keybindUI.txt.text = action.GetBindingDisplayString().Replace("Hold ", "");
    }

    private void Settings_OnGameVolumeChanged(float f)
    {
        // The value is shown as given with a percent sign, so 80 becomes "80%".
        gameVolume.text = $"{f}%";
    }

    private void Settings_OnSensitivityChanged(float f)
    {
        mouseSensitivity.text = f.ToString();
    }

    #endregion
}
