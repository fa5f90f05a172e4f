/*
 * Shows a labelled group of three text fields for the X, Y and Z parts of a vector, built from a
 * UXML template. The UXML traits set the heading, the three field labels and an optional expanded
 * style on the frame. Other code can add scheduled items to ScheduledActions. After
 * RegisterOnFocusInPause and RegisterOnFocusOutResume have been called, those items pause while
 * any of the fields has focus and resume when it loses focus, and IsFocused follows that state. A
 * static reference to the last focused field is shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.InputControls.TextFields
{
    public class TextFieldVector3 : WelveNixVisualElement
    {
        /// <summary>
        /// Shared by all instances; while it is false, the blur handler returns at once.
        /// </summary>
        private static bool _hackFocusEvents;

        /// <summary>
        /// A query, not a list: it runs again on each ForEach or ToList, so it reflects the fields
        /// under this element at that moment.
        /// </summary>
        public UQueryBuilder<TextField> XYZFields;

        // Mostly to change border color when expanded
        private VisualElement _frame;

        private string _leadingIconAddress = "";
        private string _trailingIconAddress = "";

        internal string _mainText = "";
        private string _helpText = "";

        public bool IsFocused;

        internal readonly List<IVisualElementScheduledItem> ScheduledActions = new List<IVisualElementScheduledItem>();

        /// <summary>
        /// Static, so it records the field that last gained focus across all TextFieldVector3
        /// instances, not per control.
        /// </summary>
        private static VisualElement _focusedTextElement;

        public TextFieldVector3()
        {
            // The template is loaded for each new instance, and its first child becomes the root.
            VisualElement uxml = ((VisualElement) MelveNexLoader.Addressable<VisualTreeAsset>(
                    "UXML_Templates/InputControls/TextFields/text-field-vector-3.uxml").Instantiate())
                .Children().First();

            Add(uxml);

            // Assigning the query to a VisualElement takes its first match, or null when no
            // element has that name.
            _frame = this.Query<VisualElement>("transform-position-frame");

            XYZFields = this.Query<TextField>("TextField");

            style.maxWidth = 400;
            style.minWidth = 200;
        }

        /// <summary>
        /// For Uxml
        /// </summary>
        [Preserve]
        public class UxmlFactory : UxmlFactory<TextFieldVector3, UxmlTraits>
        {
        }

        /// <summary>
        /// Variables that exist in the UXML file need to be defined here
        /// Then you'll need to call Init() and grab their values from the Bag
        /// If this declaration fails,
        /// </summary>
        [Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            private readonly UxmlStringAttributeDescription leadingIconAddress = new UxmlStringAttributeDescription
            {
                name = "LeadingIconAddress",
                defaultValue = ""
            };

            private readonly UxmlStringAttributeDescription trailingIconAddress = new UxmlStringAttributeDescription
            {
                name = "trailingIconAddress",
                defaultValue = ""
            };

            private readonly UxmlStringAttributeDescription text = new UxmlStringAttributeDescription
            {
                name = "Text",
                defaultValue = ""
            };

            private readonly UxmlStringAttributeDescription xLabel = new UxmlStringAttributeDescription
            {
                name = "X-label",
                defaultValue = "X"
            };

            private readonly UxmlStringAttributeDescription yLabel = new UxmlStringAttributeDescription
            {
                name = "Y-label",
                defaultValue = "Y"
            };

            private readonly UxmlStringAttributeDescription zLabel = new UxmlStringAttributeDescription
            {
                name = "Z-label",
                defaultValue = "Z"
            };

            private readonly UxmlStringAttributeDescription helpText = new UxmlStringAttributeDescription
            {
                name = "HelpText",
                defaultValue = ""
            };

            private readonly UxmlBoolAttributeDescription expand = new UxmlBoolAttributeDescription
            {
                name = "expand",
                defaultValue = false
            };

            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);

                TextFieldVector3 tfv3 = (TextFieldVector3) ve;

                tfv3._leadingIconAddress = leadingIconAddress.GetValueFromBag(bag, cc);
                tfv3._trailingIconAddress = trailingIconAddress.GetValueFromBag(bag, cc);

                tfv3._mainText = text.GetValueFromBag(bag, cc);
                tfv3._helpText = helpText.GetValueFromBag(bag, cc);

                tfv3.SetLabel(tfv3._mainText, "vector3-name");

                if (expand.GetValueFromBag(bag, cc))
                {
                    // Only adds the class; when expand is false, nothing is removed, so the
                    // template's own classes stay.
                    tfv3._frame.AddToClassList("vector3-expanded");
                }

                string[] vectorLabels =
                {
                    xLabel.GetValueFromBag(bag, cc), yLabel.GetValueFromBag(bag, cc), zLabel.GetValueFromBag(bag, cc)
                };

                List<TextField> xyzFields = tfv3.XYZFields.ToList();
                // Labels are applied by index: the first matching field gets the X label, the
                // second Y and the third Z. A fourth field named "TextField" would index past the
                // three-item array and throw IndexOutOfRangeException.
                for (int i = 0; i < xyzFields.Count; i++)
                {
                    xyzFields[i].label = vectorLabels[i];
                }
            }
        }

        private void SetLabel(string text, string labelName)
        {
            // Throws NullReferenceException if no Label with that name exists.
            Label label = this.Q<Label>(labelName);
            label.text = text;
        }

        private void PauseTextFileUpdates()
        {
            // Affects only the items already in ScheduledActions when focus changes.
            ScheduledActions.ForEach(item => item.Pause());
        }

        private void ResumeTextFileUpdates()
        {
            ScheduledActions.ForEach(item => item.Resume());
        }

        internal void RegisterOnFocusInPause()
        {
            // The control is passed as user data, so each handler acts on this instance; each call
            // adds another handler to every field.
            XYZFields.ForEach(textFieldInner =>
            {
                textFieldInner.RegisterCallback<FocusInEvent, TextFieldVector3>((evt, thisControl) =>
                {
                    thisControl.IsFocused = true;
                    // Recorded so the blur handler can tell whether this field is still the most
                    // recent one to gain focus.
                    _focusedTextElement = textFieldInner;
                    thisControl.PauseTextFileUpdates();
                }, this);
            });
        }

        internal void RegisterOnFocusOutResume()
        {
            XYZFields.ForEach(textFieldInner =>
            {
                textFieldInner.RegisterCallback<FocusOutEvent, TextFieldVector3>((evt, thisControl) =>
                {
                    // Focus-out clears IsFocused and resumes the items; the blur handler below can
                    // undo this by refocusing the field.
                    thisControl.IsFocused = false;
                    thisControl.ResumeTextFileUpdates();
                }, this);

                textFieldInner.RegisterCallback<BlurEvent, TextFieldVector3>(async (evt, thisControl) =>
                {
                    // This is a hack to prevent focus from fading too soon on Quest 2 (which happens because of the 
                    // VisualElements SoftKeyboard, not because of this Input component)
                    if (_hackFocusEvents == false) return;

                    // Defers the rest until after the current event has finished. If another field
                    // has gained focus in the meantime, _focusedTextElement points to it and the
                    // handler stops.
                    await Task.Yield();

                    if (textFieldInner != _focusedTextElement) return;

                    // This field is still the last one to gain focus, so focus is restored and the
                    // items are paused again, undoing the resume from focus-out.
                    textFieldInner.Focus();
                    thisControl.PauseTextFileUpdates();
                }, this);
            });
        }
    }
}
