// Plain stand-in for Unity's Input System package: binding overrides and interactive rebinding.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        public static void ApplyBindingOverride(this InputActionMap actionMap, int bindingIndex, InputBinding bindingOverride)
        {
            actionMap.m_Bindings[bindingIndex].overridePath = bindingOverride.overridePath;
            actionMap.m_Bindings[bindingIndex].overrideProcessors = bindingOverride.overrideProcessors;
        }

        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, InputBinding bindingOverride) =>
            action.actionMap.ApplyBindingOverride(action.m_BindingIdx[bindingIndex], bindingOverride);

        public static void RemoveBindingOverride(this InputAction action, int bindingIndex) =>
            action.ApplyBindingOverride(bindingIndex, default(InputBinding));

        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1)
        {
            var op = new RebindingOperation { m_Action = action }
                .WithControlsExcluding("<Mouse>/position").WithControlsExcluding("<Mouse>/delta");
            return bindingIndex >= 0 ? op.WithTargetBinding(bindingIndex) : op;
        }

        // Takes the next control actuated (InputSystem.SetControl to non-zero) that matches and is not excluded;
        // the result is applied, and OnComplete/OnCancel called, at the next input update.
        public sealed class RebindingOperation : IDisposable
        {
            internal InputAction m_Action;
            int m_Target;
            string m_Cancel, m_Picked;
            bool m_PickedCancel;
            readonly List<string> m_Match = new List<string>(), m_Exclude = new List<string>();
            Action<RebindingOperation> m_OnComplete, m_OnCancel;
            bool started;

            public RebindingOperation WithTargetBinding(int bindingIndex) { m_Target = bindingIndex; return this; }
            public RebindingOperation WithCancelingThrough(string binding) { m_Cancel = binding; return this; }
            public RebindingOperation WithControlsHavingToMatchPath(string path) { m_Match.Add(path); return this; }
            public RebindingOperation WithControlsExcluding(string path) { m_Exclude.Add(path); return this; }
            /// <summary>
            /// The seconds argument is ignored and the first match completes the operation at once
            /// here, whereas Unity waits that long after a match for a better candidate before
            /// completing.
            /// </summary>
            public RebindingOperation OnMatchWaitForAnother(float seconds) => this;
            public RebindingOperation OnComplete(Action<RebindingOperation> callback) { m_OnComplete = callback; return this; }
            public RebindingOperation OnCancel(Action<RebindingOperation> callback) { m_OnCancel = callback; return this; }

            /// <summary>
            /// There is no check that the action is disabled here, whereas Unity's Start throws
            /// InvalidOperationException when the action being rebound is enabled.
            /// </summary>
            public RebindingOperation Start()
            {
                if (started) return this;
                started = true; m_Picked = null;
                InputSystem.s_Rebinds.Add(this);
                return this;
            }

            public void Dispose() { started = false; InputSystem.s_Rebinds.Remove(this); }

            internal bool Offer(string path)
            {
                if (!started || m_Picked != null) return false;
                bool cancel = m_Cancel != null && InputSystem.Matches(m_Cancel, path);
                if (!cancel && (m_Exclude.Any(e => InputSystem.Matches(e, path)) || (m_Match.Count > 0 && !m_Match.Any(m => InputSystem.Matches(m, path)))))
                    return false;
                m_Picked = path;
                m_PickedCancel = cancel;
                return true;
            }

            internal void Process()
            {
                if (m_Picked == null) return;
                InputSystem.s_Rebinds.Remove(this);
                started = false;
                if (m_PickedCancel) { m_OnCancel?.Invoke(this); return; }
                var b = m_Action.bindings[m_Target];
                m_Action.ApplyBindingOverride(m_Target, new InputBinding { overridePath = m_Picked, overrideProcessors = b.overrideProcessors });
                m_OnComplete?.Invoke(this);
            }
        }
    }
}
