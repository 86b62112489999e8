// Part of the stand-in for the Unity engine (settings only, see LayoutGroup).
namespace UnityEngine.UI
{
    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
    }
}
