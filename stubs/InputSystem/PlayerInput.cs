// Plain stand-in for Unity's Input System package: PlayerInput (SendMessages behaviour) and the UI input module.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        internal static readonly List<PlayerInput> s_All = new List<PlayerInput>();

        InputActionAsset m_Actions;
        string m_DefaultActionMap = "Player";
        [NonSerialized] InputActionMap m_CurrentActionMap;

        public InputActionAsset actions
        {
            get => m_Actions;
            set { m_Actions = value; if (isActiveAndEnabled) currentActionMap = value?.FindActionMap(m_DefaultActionMap); }
        }
        public string defaultActionMap { get => m_DefaultActionMap; set => m_DefaultActionMap = value; }
        public InputActionMap currentActionMap
        {
            get => m_CurrentActionMap;
            set { m_CurrentActionMap?.Disable(); m_CurrentActionMap = value; if (isActiveAndEnabled) m_CurrentActionMap?.Enable(); }
        }

        void OnEnable()
        {
            if (m_CurrentActionMap == null && m_Actions != null) m_CurrentActionMap = m_Actions.FindActionMap(m_DefaultActionMap);
            m_CurrentActionMap?.Enable();
            s_All.Add(this);
        }

        void OnDisable()
        {
            s_All.Remove(this);
            m_CurrentActionMap?.Disable();
        }

        // as Unity's SendMessages: On<Action>(InputValue) for each action performed this frame, or a Value action canceled
        internal void Send()
        {
            // Unity's PlayerInput sends these messages from action callbacks as input arrives, but
            // this stub sends them only when Send is called, and it stops early once Message
            // reports that the component is no longer active and enabled.
            if (m_CurrentActionMap == null || !isActiveAndEnabled) return;
            foreach (var a in m_CurrentActionMap.m_Actions)
                if ((a.triggered || a.m_Canceled) && !Message(m_CurrentActionMap, a)) return;
        }

        internal bool Message(InputActionMap map, InputAction a)
        {
            if (map == m_CurrentActionMap) gameObject.SendMessage("On" + a.name, new InputValue(a.m_Value, a.m_IsVector));
            return isActiveAndEnabled;
        }
    }
}

namespace UnityEngine.InputSystem.UI
{
    // MenuSubHandler names this namespace.
    public class InputSystemUIInputModule : MonoBehaviour
    {
    }
}
