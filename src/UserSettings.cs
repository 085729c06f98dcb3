/*
 * Holds the sensitivity and volume values and the static input actions, and declares events for
 * setting and keybind changes. Awake stores the latest instance as singleton, which
 * RefreshKeybindEvent needs before it is called.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

public class UserSettings : MonoBehaviour
{
    public static UserSettings singleton;
    public static InputActions input = new InputActions();
    public float sensitivity;
    public float gameVolume;

    public event Action<float> OnSensitivityChange;
    public event Action<float> OnGameVolumeChange;
    public event Action<int> OnQualitySettingChange;
    public event Action OnRebindStart;
    public event Action<InputAction, KeybindUI> OnKeybindChange;

    private void Awake()
    {
        singleton = this;
    }

    // Lets the keybind's row show its current binding.
    public static void RefreshKeybindEvent(KeybindUI ui)
    {
        singleton.OnKeybindChange?.Invoke(ui.actionRef.action, ui);
    }
}
