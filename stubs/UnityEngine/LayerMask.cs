// Stand-in for Unity's UnityEngine.LayerMask (built-in layer names; user layers come from StandIn.Engine.SetLayerName).
using UnityEngine.StandIn;

namespace UnityEngine
{
    public struct LayerMask
    {
        private int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        public static int NameToLayer(string layerName)
        {
            return Engine.NameToLayer(layerName);
        }

        public static string LayerToName(int layer)
        {
            return Engine.LayerToName(layer);
        }
    }
}
