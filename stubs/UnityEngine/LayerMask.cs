// Stand-in for UnityEngine's LayerMask: a layer bit mask, and layer names mapped to numbers (built-in ones, then game names from 8 on).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };
        static int nextLayer = 8;

        int mask;

        public int value
        {
            get { return mask; }
            set { mask = value; }
        }

        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int i) { LayerMask m = new LayerMask(); m.mask = i; return m; }

        /// <summary>
        /// An unknown name is given the next free layer from 8 on, where Unity returns -1 for a
        /// layer not defined.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int l;
            lock (layers)
            {
                if (!layers.TryGetValue(layerName, out l))
                {
                    if (nextLayer > 31) return -1;
                    l = nextLayer++;
                    layers[layerName] = l;
                }
            }
            return l;
        }

    }
}
