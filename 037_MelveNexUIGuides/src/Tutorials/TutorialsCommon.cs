using System.Threading.Tasks;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using UnityEngine.UIElements;
using WelveNia.Container.Advanced;

namespace MelveNex.UI.Guides.Tutorials
{
    /// <summary>
    /// What every tutorial does when it begins and ends, and the resource links its closing popup
    /// offers.
    /// </summary>
    public static class TutorialsCommon
    {
        private const string DocumentationUrl = "https://docs.example/WelveNix-Documentation";

        public static Task OnBegin()
        {
            PrimalGuidesState.TutorialIsActive = true;
            return Task.CompletedTask;
        }

        public static Task OnEnd()
        {
            PrimalGuidesState.TutorialIsActive = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Adds a label with a link to the documentation to the popup's custom content.
        /// </summary>
        public static void AddKnowledgeBaseLinks(SimplePopup popup)
        {
            var label = new Label();
            var documentationLink = new HyperLink(label, "WelveNix documentation", DocumentationUrl);
            label.text = $"{documentationLink}";
            popup.CustomContent.Add(label);
        }
    }
}
