// Stand-in for Runtime Level Design's RLD.MonoSingleton<T> and RLD.Singleton<T>: the one instance of
// a component, found in the scene on first use (and cached while it lives).
using UnityEngine;

namespace RLD
{
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T _instance;

        public static T Get
        {
            get
            {
                if (_instance == null)
                    _instance = FindObjectOfType<T>();
                return _instance;
            }
        }
    }

    public abstract class Singleton<T> where T : class, new()
    {
        static T _instance;

        public static T Get => _instance ??= new T();
    }
}
