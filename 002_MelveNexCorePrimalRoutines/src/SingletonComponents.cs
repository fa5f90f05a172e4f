using UnityEngine;

namespace MelveNex.Core.PrimalRoutines
{
    /// <summary>
    /// This provides lookup of MonoBehaviours that must exist exactly once in the loaded scenes.
    /// </summary>
    public static class SingletonComponents
    {
        //Find an instance of a singleton component of type T.
        //Throw an exception when there are either no instances of T or more than one.
        //Because otherwise it doesn't make sense to call it a "singleton component".
        public static T FindInstance<T>() where T : MonoBehaviour
        {
            // Passing true includes inactive objects, so a disabled duplicate still counts as a
            // second instance. This searches every object, so it is costly to call each frame.
            var components = Object.FindObjectsOfType<T>(true);
            switch (components.Length)
            {
                case 0:
                    throw new System.Exception($"No instance of singleton {typeof(T)} found!");
                case 1:
                    return components[0];
                default:
                    throw new System.Exception($"More than one instance of singleton {typeof(T)} found!");
            }
        }
    }
}
