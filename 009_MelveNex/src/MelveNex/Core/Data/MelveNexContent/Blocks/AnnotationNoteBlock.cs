/*
 * A note block that holds a text, serialized as text, next to the base block's name. Changing Text
 * queues a note update and raises the static OnValuesChanged. RebuildGUI copies the text and the
 * name into the NoteBlockControl.
 */
using MelveNex.Core.Data.State;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.PrimalRoutines;
using WelveNia.Container.Blocks;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UIElements;
using System;

namespace MelveNex.Core.Data.MelveNexContent.Blocks
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AnnotationNoteBlock : AnnotationBaseBlock
    {
        [JsonProperty("text")] private string _text;

        public static Action<AnnotationNoteBlock> OnValuesChanged;

        public AnnotationNoteBlock(BaseBlockArgs baseBlockArgs, MelveNexAnnotation annotation, string text = "") : base(
            baseBlockArgs, annotation)
        {
            // Assigned to the field rather than to Text, so a new note queues no text update. By
            // this point the base constructor has already made the control and joined the
            // annotation.
            _text = text;
        }

        [JsonConstructor]
        private AnnotationNoteBlock()
        {
        }

        public NoteBlockControl Control => (NoteBlockControl) VisualElement;

        public string Text
        {
            get => _text;
            set
            {
                // An unchanged text (the control given the block's text again when it is rebuilt, on a load or a
                // pull) is no edit: no update queued.
                if (value == _text) return;
                _text = value;
                TrySetUpdateBuffer(UpdatesFactory.CreateUpdateBlockNoteText(this));
                OnValuesChanged?.Invoke(this);
            }
        }

        /// <summary>
        /// Reads VisualElement, so while a temporary control is bound, that control is the one that
        /// gets filled.
        /// </summary>
        public override void RebuildGUI()
        {
            if (VisualElement == null) return;
            var control = (NoteBlockControl) VisualElement;
            control.TextFieldNoteContent.value = Text;
            control.TextFieldNoteName.value = Name;
            control.ToggleStateCheck(false);
        }
    }
}
