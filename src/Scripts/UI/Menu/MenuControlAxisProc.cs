/*
 * Ties a slider and a toggle to the Scale and Invert processors of one binding on the referenced
 * input action. Enabling reads the binding's effective processors into the controls. Disabling
 * writes them back as a processor override that keeps the binding's current path override, and
 * ResetProcessors clears that override and refreshes the controls.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Utilities;

public class MenuControlAxisProc : MonoBehaviour
{
    public int bindingIdx;
    public Slider slSens;
    public Toggle toInv;
    /// <summary>
    /// The slider shows sens * (maxValue / sensMax), e.g. with maxValue 10 a factor of 1 shows as
    /// 5, and a slider at 7 saves factor 1.4.
    /// </summary>
    public float sensMax = 2.0f;

    public InputActionReference actionRef;
    private InputAction action;
    private InputActionRebindingExtensions.RebindingOperation rebindOperation;

    private void Awake()
    {
        if (slSens == null) { slSens = GetComponentInChildren<Slider>(); }
        if (toInv == null) { toInv = GetComponentInChildren<Toggle>(); }
    }

    void OnEnable()
    {
        float sens = 1.0f;
        bool invert = false;
        GetProcessors(out sens, out invert);
        slSens.value = sens * (slSens.maxValue / sensMax);
        toInv.isOn = invert;
    }

    void OnDisable()
    {
        SetProcessors(slSens.value / (slSens.maxValue / sensMax), toInv.isOn);
    }

    /// <summary>
    /// Falls back to sensMax / 2 without a Scale processor. Otherwise it takes the first number in
    /// Scale's joined parameters, such as 1.5 from factor=1.5, parsed with the invariant culture so
    /// a dot decimal works in any locale.
    /// </summary>
    void GetProcessors(out float sens, out bool invert)
    {
        sens = sensMax / 2;
        invert = false;

        ReadOnlyArray<InputBinding> actionBindings = actionRef.action.bindings;
        InputBinding actionBinding = actionBindings[bindingIdx];

        foreach (var nameAndParameters in NameAndParameters.ParseMultiple(actionBinding.effectiveProcessors))
        {
            if (nameAndParameters.name == "Scale")
            {
                string ret = string.Join(",", nameAndParameters.parameters);
                if (ret.Length > 0)
                {
                    string pattern = @"([-+]?[0-9]*\.?[0-9]+)";
                    string modif = Regex.Match(ret, pattern).Value;
                    if (modif.Length > 0)
                    {
                        sens = float.Parse(modif, CultureInfo.InvariantCulture);
                    }
                }
            }
            if (nameAndParameters.name == "Invert")
            {
                invert = true;
            }
        }
    }

    /// <summary>
    /// Copying the existing overridePath keeps a path rebinding when only the processors change.
    /// </summary>
    void SetProcessors(float sens, bool invert)
    {
        string newProc = "Scale(factor=" + sens.ToString(CultureInfo.InvariantCulture.NumberFormat) + ")";
        if (invert)
        {
            newProc += ",Invert";
        }
        actionRef.action.ApplyBindingOverride(bindingIdx, new InputBinding
        {
            overridePath = actionRef.action.bindings[bindingIdx].overridePath,
            overrideProcessors = newProc
        });
    }

    /// <summary>
    /// Null removes the processor override, so the binding's own processors become effective and
    /// are read back into the controls.
    /// </summary>
    public void ResetProcessors()
    {
        actionRef.action.ApplyBindingOverride(bindingIdx, new InputBinding
        {
            overridePath = actionRef.action.bindings[bindingIdx].overridePath,
            overrideProcessors = null
        });
        float sens = 1.0f;
        bool invert = false;
        GetProcessors(out sens, out invert);
        slSens.value = sens * (slSens.maxValue / sensMax);
        toInv.isOn = invert;
    }
}
