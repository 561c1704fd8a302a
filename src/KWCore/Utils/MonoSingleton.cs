using UnityEngine;

namespace KWCore.Utils
{
    /// <summary>
    /// One instance of T: the existing one, else a new GameObject with T. The instance is set in Awake, so a
    /// nested Instance call made during Awake finds it.
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T s_instance;

        public static T Instance
        {
            get
            {
                if (!s_instance)
                {
                    new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return s_instance;
            }
        }

        protected virtual void Awake()
        {
            s_instance = this as T;
        }
    }
}
