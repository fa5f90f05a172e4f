/*
 * Creates annotations with either a random id and animal name or given values, and hands them to
 * AnnotationsInterface to spawn. Spawn places the annotation prefab under the content's space
 * container. Removal follows any linked annotations first, destroys callout objects and block
 * panels, and then the annotation itself.
 */
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using Random = MelveNex.Core.PrimalRoutines.Random;

namespace MelveNex.Modules.Annotations
{
    public static class AnnotationsModule
    {
        public static Vector3 NewCalloutOffset = new Vector3(0.01f, 0, 0);

        private static readonly GameObject AnnotationPrefab = MelveNexLoader
            .Addressable<GameObject>("Assets/MelveNex/Modules/Annotations/GameObjects/Annotation.prefab");

        public static MelveNexAnnotation NewAnnotation(MelveNexContentBase annotatedContent)
        {
            var id = Random.SystemRandom.Next().ToString();
            var name = Random.GetRandomAnimalName();

            return NewAnnotation(annotatedContent, id, name, true);
        }
        
        public static MelveNexAnnotation NewAnnotation(MelveNexContentBase annotatedContent, string dataId, string name, bool newContent = false)
        {
            // A null name becomes an empty string.
            var annotation = new MelveNexAnnotation(annotatedContent, dataId, name ?? "", newContent);
            
            AnnotationsInterface.SpawnAnnotation(annotation);
            return annotation;
        }

        public static void Remove(MelveNexAnnotation annotation)
        {
            RemoveInnerReferencesAndGameObjects(annotation);
            // Only the outermost annotation's content is unlinked here, while linked annotations
            // are only torn down.
            annotation.AnnotatedContent.LinkedAnnotation = null;
        }

        private static void RemoveInnerReferencesAndGameObjects(MelveNexAnnotation annotation)
        {
            // Linked annotations are removed depth first, before this one's own blocks.
            if (annotation.LinkedAnnotation is { } linkedAnnotation)
            {
                RemoveInnerReferencesAndGameObjects(linkedAnnotation);
            }
            
            GlobalSelector.ResetSelection();
            foreach (var block in annotation.Blocks)
            {
                var baseBlock = block;
                if(baseBlock is AnnotationCalloutBlock callout)
                {
                    GameObjectsUtilities.DestroyGameObjectAndAllChildren(callout.GameObject);
                    // SpawnCallout moved these anchors under the annotated object, so destroying
                    // the callout tree does not reach them.
                    UnityEngine.Object.Destroy(callout.LabelPosition);
                    UnityEngine.Object.Destroy(callout.PointPosition);
                }
                // The block's panel leaves the interface with it.
                baseBlock.VisualElement?.RemoveFromHierarchy();
            }

            GameObjectsUtilities.DestroyGameObjectAndAllChildren(annotation.GameObject);
            annotation.Space.Contents.Remove(annotation);
        }

        public static GameObject Spawn(MelveNexAnnotation annotation)
        {
            var go = UnityEngine.Object.Instantiate(AnnotationPrefab, annotation.AnnotatedContent.Space.ContainerTransform);
            annotation.SetupCoreComponents(go);

            // The annotation takes the content's world position, while its rotation is set to
            // match the space container.
            annotation.GameObject.transform.position = annotation.AnnotatedContent.GameObject.transform.position;
            annotation.GameObject.transform.localRotation = Quaternion.identity;
            annotation.GameObject.name = annotation.Title;
            return go;
        }
    }
}
