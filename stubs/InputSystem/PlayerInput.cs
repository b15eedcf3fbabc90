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
        [NonSerialized] Dictionary<InputAction, Vector2> m_Sent = new Dictionary<InputAction, Vector2>();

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
            m_Sent.Clear();
            if (m_CurrentActionMap == null && m_Actions != null) m_CurrentActionMap = m_Actions.FindActionMap(m_DefaultActionMap);
            m_CurrentActionMap?.Enable();
            s_All.Add(this);
        }

        void OnDisable()
        {
            s_All.Remove(this);
            m_CurrentActionMap?.Disable();
        }

        // sends On<Action>(InputValue) to this object for each action whose value changed (a disabled action reads zero)
        internal void Send()
        {
            if (m_CurrentActionMap == null || !isActiveAndEnabled) return;
            foreach (var a in m_CurrentActionMap.m_Actions)
            {
                Vector2 v = a.enabled ? a.m_Value : default;
                m_Sent.TryGetValue(a, out Vector2 last);
                if (v.x == last.x && v.y == last.y) continue;
                m_Sent[a] = v;
                gameObject.SendMessage("On" + a.name, new InputValue(v, a.m_IsVector));
                if (!isActiveAndEnabled) return;
            }
        }
    }
}

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : MonoBehaviour
    {
        public InputActionAsset actionsAsset { get; set; }
    }
}
