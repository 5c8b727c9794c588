/*
 * Load goes straight to Unity's Resources.Load with the same path and type.
 */
using UnityEngine;

namespace EvroVio
{
    public enum LoadType
    {
        Resources,
        AssetBundle
    }

    public static class SResources
    {
        public static T Load<T>(string path) where T : Object
        {
            return Resources.Load<T>(path);
        }
    }
}
