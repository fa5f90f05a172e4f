/*
 * Static helpers for a space. One replaces the container's Y scale, keeping X and Z. The other
 * shows or hides the box renderer's object and the interactable object together.
 */
using MelveNex.Core.Data.MelveNexContent;
using UnityEngine;

namespace MelveNex.Modules.GameObjectsManipulations
{
    public static class GameObjectManipulationSpaces
    {
        public static void SetVerticalExaggeration(MelveNexSpace space, float newYValue)
        {
            var spaceTransform = space.ContainerTransform;
            var unscaledVector = spaceTransform.localScale;
            // The new Y value replaces the old Y scale outright rather than multiplying it.
            var newScale = new Vector3(unscaledVector.x, newYValue, unscaledVector.z);
            spaceTransform.localScale = newScale;
        }
        
        public static void SetProjectInteractionEnabled(MelveNexSpace spaceData, bool enabled)
        {
            spaceData.Box.meshRenderer.gameObject.SetActive(enabled);
            spaceData.WorldInteractableData.interactableGameObject.SetActive(enabled);
        }
    }
}
