// Part of the stand-in for the Unity engine (settings only, see LayoutGroup).
namespace UnityEngine.UI
{
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        [SerializeField] Axis m_StartAxis;
        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);

        public Axis startAxis { get { return m_StartAxis; } set { m_StartAxis = value; } }
        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
    }
}
