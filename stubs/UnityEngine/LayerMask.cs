// Part of the stand-in for the Unity engine.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // Unity's built-in layers; the host names user layers 8..31 (Host.SetLayerName), as project settings do.
        internal static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

        [SerializeField] int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m = new LayerMask(); m.m_Mask = intVal; return m; }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            for (int i = 0; i < names.Length; i++) if (names[i] == layerName) return i;
            return -1;
        }
    }
}
