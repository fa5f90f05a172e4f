/*
 * Holds a reference to a callout GameObject on this object.
 */
using UnityEngine;

namespace MelveNex.Modules.Annotations
{
    public class AnnotationCalloutParentComponent : MonoBehaviour
    {
        public GameObject CalloutGO;
    }
}
