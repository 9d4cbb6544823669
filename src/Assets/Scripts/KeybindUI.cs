/*
 * Holds the label, the action reference and whether the negative composite part is rebound, as
 * read by UserSettings when rebinding.
 */
using UnityEngine;
using TMPro;
using UnityEngine.InputSystem;

public class KeybindUI : MonoBehaviour
{
    public TMP_Text txt;
    public InputActionReference actionRef;
    public bool isNegativeBinding;

    public override string ToString() => actionRef.ToString();
}
