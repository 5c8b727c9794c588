using UnityEngine;

namespace EvroVio
{
    /// <summary>
    /// One component of type T: the one in the scene, or a new object carrying it when there is none.
    /// </summary>
    public class UnitySingleton<T> : MonoBehaviour where T : Component
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return _instance;
            }
        }
    }
}
