/*
 * Carries serialized references to a callout's point and label interactables and its base shape
 * and label objects, and defines no behaviour of its own.
 */
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.MelveNexRoutines.Components;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.Annotations;
using TMPro;
using UnityEngine;

namespace MelveNex.Modules.Annotations.GameObjects
{
    public class AnnotationCalloutInteractionComponent : MonoBehaviour
    {
        public MelveNexWorldInteractable pointInteractable;
        public MelveNexWorldInteractable labelInteractable;

        [SerializeField] public GameObject activeShapeAtTheBase;
        [SerializeField] public GameObject label;
    }
}
