/*
 * Drives selection in the running program. Content pages are created in the shared test space and
 * selected through SelectionAPI, and then the top bar's history buttons are clicked. API calls go
 * through ModulesProgram.Run, while clicks go through UIInput and are followed by
 * ModulesProgram.Frames before GlobalSelector is read. A second test loads a cube mesh and follows
 * the scene's highlight effect through a select and a reset.
 */
using System.Linq;
using MelveNex.API.Content;
using MelveNex.API.Selection;
using MelveNex.Core.Data.ImportingParametersSchema;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.GlobalAppState;
using UnityEngine;
using UnityEngine.UIElements.StandIn;
using Xunit;

namespace MelveNex.Tests.Modules
{
    /// <summary>
    /// Selections (job C24): the top bar's backward and forward buttons walk the selection history
    /// (029), and the selected content is outlined (018).
    /// </summary>
    public class SelectionTests
    {
        [Fact]
        public void BackwardAndForwardButtonsReselectTheHistory()
        {
            var space = ModulesProgram.Space;
            var first = ModulesProgram.NewPage(space);
            var second = ModulesProgram.NewPage(space);
            ModulesProgram.Run(() => SelectionAPI.SelectContent(first));
            ModulesProgram.Run(() => SelectionAPI.SelectContent(second));

            UIInput.Click(UIToolkitElements.BackwardButton.Button);
            // The button's effect is checked only after ten frames, so the reselection is not read
            // before the program has carried it out.
            ModulesProgram.Frames(10);
            Assert.Same(first, GlobalSelector.SelectedContent);

            UIInput.Click(UIToolkitElements.ForwardButton.Button);
            ModulesProgram.Frames(10);
            Assert.Same(second, GlobalSelector.SelectedContent);

            // A selection made after going back is the newest entry: going back from it reselects the one before it.
            var third = ModulesProgram.NewPage(space);
            UIInput.Click(UIToolkitElements.BackwardButton.Button);
            ModulesProgram.Frames(10);
            // third is selected while the history points back at first. The final Back landing on
            // second shows that going back did not drop the later entry.
            ModulesProgram.Run(() => SelectionAPI.SelectContent(third));
            UIInput.Click(UIToolkitElements.BackwardButton.Button);
            ModulesProgram.Frames(10);
            Assert.Same(second, GlobalSelector.SelectedContent);
        }

        [Fact]
        public void SelectingAMeshOutlinesItsRendererAndDeselectingClearsIt()
        {
            var space = ModulesProgram.Space;
            // Single requires the OBJ import to yield exactly one content item.
            var cube = ModulesProgram.Run(() => Projects.LoadObjFromDisk(new ImportObjParams
            {
                ObjPath = ModulesProgram.DataFile("cube.obj"), DataName = "cube", ObjectKey = "default",
            }, space)).Single();
            // The test reads the state of the first HighlightEffect found in the scene directly.
            var effect = Object.FindObjectOfType<HighlightPlus.HighlightEffect>();

            ModulesProgram.Run(() => SelectionAPI.SelectContent(cube));
            Assert.True(effect.highlighted);
            Assert.Contains(cube.MeshRenderer, effect.targetRenderers);

            // Resetting the selection must turn the outline off again.
            ModulesProgram.Run(() => SelectionAPI.ResetSelection());
            Assert.False(effect.highlighted);
        }
    }
}
