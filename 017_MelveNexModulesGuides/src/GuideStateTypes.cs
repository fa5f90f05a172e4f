/*
 * Defines the data a guide is built from: sections that own ordered steps, and steps that carry
 * their texts, image, callbacks and delegates naming what to highlight. Adding a step to a section
 * sets the step's back-reference, while a section's Guide is set outside these types, so Index on
 * either needs both links in place. Each step and section finds its own position by searching its
 * parent's list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.UIElements;
using UIToolkitElementsQueries = MelveNex.Core.Data.GUI.UIToolkitElementsQueries;

namespace MelveNex.Modules.Guides
{
    public class GuideSection
    {
        public readonly string Name;
        public readonly string Description;
        internal WelveNixGuide Guide;
        internal GuideSectionGUI GUI;
        internal readonly System.Func<Task> OnBegin;

        /// <summary>
        /// Returns a fresh array copy each time, so callers cannot change the section's list and
        /// later Add calls do not show in a copy already taken.
        /// </summary>
        internal IEnumerable<GuideStep> Steps => _steps.ToArray();

        /// <summary>
        /// Linear search on each call; a section not in its guide's Sections gives -1.
        /// </summary>
        internal int Index => Guide.Sections.ToList().IndexOf(this);

        private readonly List<GuideStep> _steps = new List<GuideStep>();

        public GuideSection(string name, string description = "", System.Func<Task> onBegin = null)
        {
            Name = name;
            Description = description.FullJustify();
            OnBegin = onBegin;
        }

        public void Add(GuideStep step)
        {
            _steps.Add(step);
            step.Section = this;
        }
    }

    public class GuideStep
    {
        internal readonly string Name;
        internal readonly string ExpandedText;
        internal readonly Texture2D ExpandedImage;
        internal readonly System.Func<Task> OnActivate;
        internal readonly System.Func<bool> Done;
        private readonly System.Func<VisualElement> _elementToHighlight;
        private readonly System.Func<VisualElement[]> _extraElementsToHighlight;
        private readonly System.Func<MelveNexWorldInteractableData> _worldInteractableToHighlight;
        internal GuideSection Section;
        internal readonly string FloatingPanelMoreText;
        internal readonly string FloatingPanelText;
        internal readonly string FloatingPanelNextActionText;
        internal readonly string FloatingPanelHeader;
        private readonly System.Func<VisualElement> _floatingPanelTarget;

        /// <summary>
        /// These run their delegate on every read, so they reflect the UI at that moment, and give
        /// null when no delegate was passed.
        /// </summary>
        internal VisualElement ElementToHighlight => _elementToHighlight?.Invoke();
        internal VisualElement[] ExtraElementsToHighlight => _extraElementsToHighlight?.Invoke();
        internal MelveNexWorldInteractableData WorldInteractableToHighlight => _worldInteractableToHighlight?.Invoke();
        internal VisualElement FloatingPanelTarget => _floatingPanelTarget?.Invoke();

        public GuideStep(string name = "",
            string text = null,
            Texture2D image = null,
            System.Func<Task> onActivate = null,
            System.Func<VisualElement> elementToHighlight = null,
            System.Func<VisualElement[]> extraElementsToHighlight = null,
            System.Func<MelveNexWorldInteractableData> worldInteractableToHighlight = null,
            System.Func<bool> done = null,
            System.Func<VisualElement> floatingPanelTarget = null,
            string floatingPanelHeader = null,
            string floatingPanelText = null,
            string floatingPanelMoreText = null,
            string floatingPanelNextActionText = null)
        {
            Name = name;
            ExpandedText = text.FullJustify();
            FloatingPanelMoreText = floatingPanelMoreText.FullJustify();
            ExpandedImage = image;
            OnActivate = onActivate;
            Done = done;
            _elementToHighlight = elementToHighlight;
            _extraElementsToHighlight = extraElementsToHighlight;
            _worldInteractableToHighlight = worldInteractableToHighlight;
            FloatingPanelHeader = floatingPanelHeader;
            FloatingPanelText = floatingPanelText.FullJustify();
            FloatingPanelNextActionText = floatingPanelNextActionText;
            // When no target is given, the floating panel points at the main highlight element,
            // otherwise at the first extra element, otherwise at the CenterPoint element. The
            // extra elements are resolved only when the target is read.
            _floatingPanelTarget = floatingPanelTarget ?? (elementToHighlight != null
                ? elementToHighlight
                : (extraElementsToHighlight != null)
                    ? (System.Func<VisualElement>)(() => extraElementsToHighlight().FirstOrDefault())
                    : () => UIToolkitElementsQueries.UIToolkitElements.CenterPoint);
        }

        /// <summary>
        /// Position within the section's steps, or -1 if the step is not among them.
        /// </summary>
        internal int Index => Section.Steps.ToList().IndexOf(this);
    }
}
