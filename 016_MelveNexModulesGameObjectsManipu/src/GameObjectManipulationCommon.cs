/*
 * Static helpers that write position, rotation and scale straight onto Unity transforms of content
 * objects, and show or hide the callout blocks of a content's linked annotation. Each method acts
 * on its arguments alone and keeps no state between calls.
 */
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.Modifiers;
using UnityEngine;

namespace MelveNex.Modules.GameObjectsManipulations
{
    public static class GameObjectManipulationCommon
    {
        public static void SetContentPosition(MelveNexContentBase content, Vector3 vector3) 
        {
            content.GameObject.transform.position = vector3;
        }
        
        public static void ResetTransform(Transform melveNexTransform)
        {
            melveNexTransform.localPosition = Vector3.zero;
            melveNexTransform.localEulerAngles = Vector3.zero;
            melveNexTransform.localScale = Vector3.one;
        }
        public static void ApplyGameObjectModifiersToTransform(ContentMeta contentMeta, Transform transform, bool invert = false)
        {
            var modifier = contentMeta.GetCombinedGameObjectModifier();

            // Only position is negated when inverting; rotation and scale are applied as they come
            // from the combined modifier.
            var invertAmount = invert ? -1 : 1;
            transform.localPosition = modifier.Position * invertAmount;
            transform.localEulerAngles = modifier.Rotation;
            transform.localScale = modifier.Scale;
        }

        public static void SetLinkedAnnotationCalloutsActive(MelveNexContentBase content, bool isActive)
        {
            // Content without a linked annotation has no callouts, so there is nothing to toggle.
            if (content.LinkedAnnotation == null)
                return;
            foreach (var block in content.LinkedAnnotation.Blocks)
            {
                // Other block types are left untouched; only callout blocks change active state.
                if (block is AnnotationCalloutBlock calloutBlock)
                {
                    calloutBlock.GameObject.SetActive(isActive);
                }
            }
        }
        
        public static Vector3 SetScale(MelveNexContentBase melveNexContent, float sizeChange, bool absoluteValues)
        {
            Transform spaceTransform = melveNexContent.Transform;
            Vector3 newScale;
            
            // Absolute mode sets a uniform scale, while relative mode adds to each axis. For
            // example, scale (1,2,1) with sizeChange -0.5 gives (0.5,1.5,0.5).
            if (absoluteValues)
                newScale = new Vector3(sizeChange,sizeChange,sizeChange);
            else
                newScale = spaceTransform.localScale + new Vector3(sizeChange,sizeChange,sizeChange);
            
            // If any axis falls below 0.0001, the transform keeps its old scale, but the rejected
            // scale is still returned.
            if (newScale.x < 0.0001 || newScale.y < 0.0001 || newScale.z < 0.0001) 
                return newScale;
            
            spaceTransform.localScale = newScale;
            return newScale;
        }
    }
}
