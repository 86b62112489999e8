// Part of the stand-in for the Unity engine. Holds its settings; no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GridLayoutGroup : UIBehaviour
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        [SerializeField] Axis m_StartAxis;

        public Axis startAxis { get { return m_StartAxis; } set { m_StartAxis = value; } }
    }
}
