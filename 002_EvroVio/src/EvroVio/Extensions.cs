using UnityEngine;
using UnityEngine.UI;

namespace EvroVio
{
    public static class Extensions
    {
        /// <summary>
        /// Depth-first search of the children at any depth, inactive ones included; null when none matches.
        /// </summary>
        public static Transform GetChildByName(this Transform tr, string name)
        {
            for (int i = 0; i < tr.childCount; i++)
            {
                Transform child = tr.GetChild(i);
                Transform found = child.name == name ? child : child.GetChildByName(name);
                if (found != null)
                    return found;
            }
            return null;
        }

        public static Text GetTextByName(this Transform tr, string name)
        {
            Transform child = tr.GetChildByName(name);
            return child == null ? null : child.GetComponent<Text>();
        }

        public static Image GetImageByName(this Transform tr, string name)
        {
            Transform child = tr.GetChildByName(name);
            return child == null ? null : child.GetComponent<Image>();
        }

        public static Image GetImageByName(this GameObject obj, string name)
        {
            return obj.transform.GetImageByName(name);
        }

        /// <summary>
        /// Instantiates the prefab under obj at local zero; a null prefab gives null.
        /// </summary>
        public static GameObject CreateLocalChild(this GameObject obj, GameObject prefab)
        {
            if (prefab == null)
                return null;
            GameObject child = Object.Instantiate(prefab, obj.transform);
            child.transform.localPosition = Vector3.zero;
            return child;
        }
    }
}
