using UnityEngine;

namespace Zenlebex.Framework
{
    /// <summary>
    /// One live component of T. Instance finds it in the scene, or else creates it on a new object
    /// kept across scene loads.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));
                }

                if (_instance == null)
                {
                    GameObject obj = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(obj);
                    _instance = obj.AddComponent<T>();
                }

                return _instance;
            }
        }
    }
}
