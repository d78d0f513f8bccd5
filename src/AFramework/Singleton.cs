using UnityEngine;

namespace AFramework
{
    /// <summary>
    /// A plain class with one lazily created instance.
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static T sInstance;

        public static T instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new T();
                }
                return sInstance;
            }
        }
    }

    /// <summary>
    /// A scene component with one instance: the first one found in the loaded scenes, or a new
    /// object named after the type when there is none. It needs no base Awake, so subclasses may
    /// declare their own private Awake.
    /// </summary>
    public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T sInstance;

        public static T instance
        {
            get
            {
                // A destroyed instance compares equal to null, so a new scene finds its own.
                if (sInstance == null)
                {
                    sInstance = FindObjectOfType<T>();
                    if (sInstance == null)
                    {
                        sInstance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return sInstance;
            }
        }
    }

    /// <summary>
    /// A scene component whose instance is set when it wakes; null until then.
    /// </summary>
    public class ManualSingletonMono<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T instance { get; private set; }

        protected virtual void Awake()
        {
            instance = this as T;
        }
    }
}
