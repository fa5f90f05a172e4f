/*
 * Creates and tears down the scene objects for an annotation. Spawn instantiates the shared prefab
 * under the annotated content's space container and places it on the content. Remove walks the
 * chain of linked annotations, starting from the far end, and destroys callout objects and each
 * annotation's own object, taking each annotation out of its space's contents. Only after that
 * does it clear the annotated content's link, and only for the top annotation.
 */
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;

namespace MelveNex.Modules.Annotations
{
    internal static class AnnotationSpawning
    {
        /// <summary>
        /// Loaded once during the type's static initialisation and shared by every spawn.
        /// </summary>
        private static readonly GameObject AnnotationPrefab = MelveNexLoader.Addressable
            <GameObject>
            ("Assets/MelveNex/Modules/Annotations/GameObjects/Annotation.prefab");
      
        public static void Remove(MelveNexAnnotation annotation)
        {
            RemoveInnerReferencesAndGameObjects(annotation);
            annotation.AnnotatedContent.LinkedAnnotation = null;
        }
        /// <summary>
        /// Recursing first means the deepest linked annotation is destroyed before the one that
        /// links to it; the selection is reset once for each annotation in the chain.
        /// </summary>
        private static void RemoveInnerReferencesAndGameObjects(MelveNexAnnotation annotation)
        {
            if (annotation.LinkedAnnotation != null)
                RemoveInnerReferencesAndGameObjects(annotation.LinkedAnnotation);
            
            GlobalSelector.ResetSelection();
            
            foreach (var block in annotation.Blocks)
            {
                if (block is AnnotationCalloutBlock calloutBlock) 
                    GameObjectsUtilities.DestroyGameObjectAndAllChildren(calloutBlock.GameObject);
            }
            
            GameObjectsUtilities.DestroyGameObjectAndAllChildren(annotation.GameObject);
            annotation.Space.Contents.Remove(annotation);
        }

        public static GameObject Spawn(MelveNexAnnotation annotation)
        {
            var spawnedGo = Object.Instantiate(AnnotationPrefab, annotation.AnnotatedContent.Space.ContainerTransform);
            
            annotation.SetupCoreComponents(spawnedGo);
            // Relies on SetupCoreComponents having set annotation.GameObject; the annotation takes
            // the content's world position but an identity rotation relative to the container.
            annotation.GameObject.transform.position = annotation.AnnotatedContent.GameObject.transform.position;
            annotation.GameObject.transform.localRotation = Quaternion.identity;
            annotation.GameObject.name = annotation.Title;
            
            return spawnedGo;
        }
    }
}
