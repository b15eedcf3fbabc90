/*
 * Shows one binding of an input action on a button and lets the player rebind it interactively. A
 * click disables the UI action map and builds a rebinding operation filtered by inputType, and a
 * coroutine starts it after a short real-time delay. Completing or cancelling restores the label,
 * the button, the selection and the UI map.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;

public class MenuControlRebinding : MonoBehaviour
{
    /// <summary>
    /// 0 limits candidates to gamepad or joystick controls and 1 to keyboard or mouse without mouse
    /// position; any other value allows all devices except mouse position and delta.
    /// </summary>
    public int inputType;
    public int bindingIdx;
    public bool canRemap = true;
    public Button btn;
    public TMP_Text txt;
    public InputActionAsset InputActions;
    private InputActionMap uiActionMap;

    public InputActionReference actionRef;
    private InputAction action;
    private InputActionRebindingExtensions.RebindingOperation rebindOperation;
    public GameObject hint;

    public void Start()
    {
        uiActionMap = InputActions.FindActionMap("UI");
        action = actionRef.action;

        if (btn == null) { btn = GetComponentInChildren<Button>(); }
        if (txt == null) { txt = btn.GetComponentInChildren<TMP_Text>(); }

        if (canRemap)
        {
            btn.onClick.AddListener(() => { RemapButtonClicked(); });
        }

        ResetButtonMappingTextValue();
    }

    void OnDestroy()
    {
        rebindOperation?.Dispose();
    }

    void RemapButtonClicked()
    {
        uiActionMap.Disable();

        btn.enabled = false;
        txt.text = ".";

        rebindOperation?.Dispose();
        // Escape cancels, and after a match the operation waits 0.2 s for a better one; repeated
        // WithControlsHavingToMatchPath calls accept a control matching any listed path.
        rebindOperation = action.PerformInteractiveRebinding()
            .WithCancelingThrough("<Keyboard>/escape")
            .OnMatchWaitForAnother(0.2f)
            .WithTargetBinding(bindingIdx)
            .OnCancel(operation => ButtonRebindCancelRevert())
            .OnComplete(operation => ButtonRebindCompleted());

        switch (inputType)
        {
            case 0: //Gamepad
                rebindOperation.WithControlsHavingToMatchPath("<Gamepad>");
                rebindOperation.WithControlsHavingToMatchPath("<Joystick>");
                break;
            case 1: //Keyboard & Mouse
                rebindOperation.WithControlsHavingToMatchPath("<Keyboard>");
                rebindOperation.WithControlsHavingToMatchPath("<Mouse>");
                rebindOperation.WithControlsExcluding("<Mouse>/position"); //exclude cursor control for menu input
                break;
            default: //Everything else
                rebindOperation.WithControlsExcluding("<Mouse>/position"); //exclude cursor control for menu input
                rebindOperation.WithControlsExcluding("<Mouse>/delta"); //exclude cursor control for menu input
                break;
        }

        StartCoroutine("RemapStart");
    }

    /// <summary>
    /// Unscaled real-time waits keep the dots animating even at zero time scale; input during these
    /// 0.2 s is not captured, since the operation only starts afterwards.
    /// </summary>
    IEnumerator RemapStart()
    {
        yield return new WaitForSecondsRealtime(0.1f);
        txt.text = "..";
        yield return new WaitForSecondsRealtime(0.1f);
        txt.text = "...";
        rebindOperation.Start();
        if (hint) { hint.SetActive(true); }
    }

    void ResetButtonMappingTextValue()
    {
        txt.text = InputControlPath.ToHumanReadableString(action.bindings[bindingIdx].effectivePath,
            InputControlPath.HumanReadableStringOptions.OmitDevice);

        if (txt.text.Length == 0)
            txt.text = "-";
    }

    void ButtonRebindCancelRevert()
    {
        action.ApplyBindingOverride(bindingIdx, new InputBinding { overridePath = "" });
        ButtonRebindCompleted();
    }

    /// <summary>
    /// Gamepad select and keyboard escape are not kept as new bindings; they are replaced with the
    /// same blank override the cancel path writes.
    /// </summary>
    void ButtonRebindCompleted()
    {
        if (action.bindings[bindingIdx].overridePath == "<Gamepad>/select" ||
            action.bindings[bindingIdx].overridePath == "<Keyboard>/escape")
        {
            action.ApplyBindingOverride(bindingIdx, new InputBinding { overridePath = "" });
        }

        ResetButtonMappingTextValue();

        rebindOperation.Dispose();
        rebindOperation = null;

        btn.enabled = true;

        // Clearing the selection first makes the reselect register even when the button was
        // already selected.
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(btn.gameObject);

        uiActionMap.Enable();
        if (hint) { hint.SetActive(false); }
    }

    /// <summary>
    /// Drops the override so the binding falls back to its default path; MenuControlDefaults calls
    /// this for a full reset.
    /// </summary>
    public void ResetBinding()
    {
        action.RemoveBindingOverride(bindingIdx);
        ResetButtonMappingTextValue();
    }
}
