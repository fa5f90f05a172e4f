/*
 * Annotation block holding free text, serialized as "text". On a GUI rebuild it copies its Text
 * and Name into its note control.
 */
using MelveNex.Core.General.Stratifraphies;
using MelveNex.Core.Scene.Containers;
using Newtonsoft.Json;
using UnityEngine.UIElements;

namespace MelveNex.Core.Data.MelveNexContent.Annotations
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AnnotationNoteBlock : AnnotationBaseBlock
    {
        [JsonProperty("text")]
        public string Text;

        public AnnotationNoteBlock(BaseBlockArgs baseBlockArgs, MelveNexAnnotation annotation, string text = "") : base(baseBlockArgs, annotation)
        {
            Text = text;
        }

        [JsonConstructor]
        private AnnotationNoteBlock() { }

        public override void RebuildGUI()
        {
            // Without a bound visual element there is nothing to refresh, so the rebuild does
            // nothing.
            if (VisualElement == null) return;
            // The cast throws InvalidCastException if VisualElement is any other control type.
            var visualElement = (WelveNia.Container.Blocks.NoteBlockControl)VisualElement;


            visualElement.NoteText.value = Text;
            visualElement.NoteName.value = Name;

        }
    }
}
