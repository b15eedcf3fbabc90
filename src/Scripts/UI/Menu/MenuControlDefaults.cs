/*
 * Resets each active, enabled rebinding button and axis-processor control in the loaded scenes,
 * clearing their binding overrides and processor overrides respectively.
 */
using UnityEngine;

public class MenuControlDefaults : MonoBehaviour
{
    public void ResetAllOverrides()
    {
        foreach (MenuControlRebinding comp in FindObjectsOfType(typeof(MenuControlRebinding)))
        {
            if (comp.isActiveAndEnabled)
            {
                comp.ResetBinding();
            }
        }
        foreach (MenuControlAxisProc comp in FindObjectsOfType(typeof(MenuControlAxisProc)))
        {
            if (comp.isActiveAndEnabled)
            {
                comp.ResetProcessors();
            }
        }
    }
}
