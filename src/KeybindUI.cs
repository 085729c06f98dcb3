/*
 * Holds a text label, an input action reference and a negative-binding flag.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public class KeybindUI : MonoBehaviour
{
    public TMP_Text txt;
    public InputActionReference actionRef;
    public bool isNegativeBinding;
}
