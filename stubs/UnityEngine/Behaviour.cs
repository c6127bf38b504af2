// Stand-in for the game engine (UnityEngine): a component that can be enabled.
// Turning it on or off on an active GameObject calls OnEnable/OnDisable, as in the engine.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Lifecycle.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObject is object && gameObject.activeInHierarchy && !m_Destroyed;
    }
}
