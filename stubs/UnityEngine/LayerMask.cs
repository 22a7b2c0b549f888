// Stand-in for Unity's LayerMask (the Unity engine is not here): a 32-bit layer mask and the project's layer-name table.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // Layer names by number; empty for unnamed layers. Starts with Unity's built-in layers.
        private static readonly string[] layerNames = CreateBuiltInNames();

        private int m_Mask;

        public int value
        {
            get => m_Mask;
            set => m_Mask = value;
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        private static string[] CreateBuiltInNames()
        {
            string[] names = new string[32];
            for (int i = 0; i < names.Length; i++) names[i] = "";
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        // Host-facing (not in Unity): names a layer, as the project's Tags and Layers settings would.
        public static void SetLayerName(int layer, string layerName)
        {
            if (layer < 0 || layer > 31) throw new ArgumentOutOfRangeException(nameof(layer), "Layer numbers are 0..31.");
            layerNames[layer] = layerName ?? "";
        }

        // The layer's name, or an empty string for an unnamed or out-of-range layer.
        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer > 31) return "";
            return layerNames[layer];
        }

        // The layer's number, or -1 when no layer has that name.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            for (int i = 0; i < layerNames.Length; i++)
            {
                if (layerNames[i] == layerName) return i;
            }
            return -1;
        }

        // The mask with the bits of the named layers set; unknown names are skipped.
        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
