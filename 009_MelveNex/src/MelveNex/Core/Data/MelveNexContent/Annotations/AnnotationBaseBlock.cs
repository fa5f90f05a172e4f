/*
 * Base block that links a content block to a MelveNexAnnotation, serializing only members marked
 * JsonProperty. The saved id depends on whether an annotation is attached. Setting Annotation also
 * updates the inherited _contentBase, so both fields refer to one object. The public constructor
 * registers the block with its annotation; the protected parameterless one serves JSON
 * deserialization and leaves Annotation null.
 */
using System.Collections.Concurrent;
using MelveNex.Core.General.Stratifraphies;
using MelveNex.Core.PrimalRoutines.Loading;
using MelveNex.Core.Rendering;
using MelveNex.Core.Scene.Containers;
using MelveNex.Core.Scene.VisualContent;
using MelveNex.Core.Types;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.UIElements.Experimental;

namespace MelveNex.Core.Data.MelveNexContent.Annotations
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AnnotationBaseBlock : BaseBlock
    {
        public GameObject GameObject;

        /// <summary>
        /// While an annotation is set, the saved id is its WelveNix resource id, otherwise it is
        /// ContentId. The setter always writes ContentId.
        /// </summary>
        [JsonProperty("annotationId")]
        public string AnnotationId
        {
            get => Annotation == null ? ContentId : AnnotationWelveNixResourceId;
            set => ContentId = value;
        }

        private MelveNexAnnotation _annotation;

        public MelveNexAnnotation Annotation
        {
            get => _annotation;
            set
            {
                _annotation = value;
                // Both fields are written together, so _annotation and _contentBase never hold
                // different objects after a set.
                _contentBase = value;
            }
        }

        public string AnnotationWelveNixResourceId => Annotation?.WelveNixResourceId;

        public AnnotationBaseBlock(BaseBlockArgs baseBlockArgs, MelveNexAnnotation annotation) :
            base(baseBlockArgs)
        {
            Annotation = annotation;
            // Annotation is set before registration, so the annotation receives a block that
            // already points back to it. A null annotation passes the assignment above but throws
            // a NullReferenceException here.
            annotation.AddBlockToAnnotation(this, true);
        }

        [JsonConstructor]
        protected AnnotationBaseBlock()
        {
        }
    }
}
