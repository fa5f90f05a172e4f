/*
 * Checks the started program. Its first frames must have run cleanly with the desktop setup, and
 * every static element field of UIToolkitElements must have been found on the loaded views. Both
 * tests read StartedProgram.MelveNexObject first, so the program is running before anything else
 * is checked.
 */
using System.Linq;
using System.Reflection;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Modules.UIToolkitMelveNex;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace MelveNex.Tests.Start
{
    public class StartTests
    {
        [Fact]
        public void TheProgramStartsAndItsFirstFramesRunWithoutAnException()
        {
            var melveNex = StartedProgram.MelveNexObject;

            Assert.True(StandInServers.Running);
            Assert.Empty(StartedProgram.Exceptions);
            Assert.NotNull(melveNex.GetComponent<UIToolkitManager>());
            Assert.Equal(Platform.Desktop, AppConfig.Platform);
            // At least five frames must have run, so these checks cover the program's first
            // frames.
            Assert.True(Time.frameCount >= 5);
            Assert.Single(UIToolkitQueries.UIDocuments);
        }

        [Fact]
        public void UIToolkitElementsFieldsFindTheirElementsOnTheLoadedViews()
        {
            // Read only to make sure the program has started before the fields are inspected.
            _ = StartedProgram.MelveNexObject;

            // Every static VisualElement field, public or not, must be non-null; RootBreadCrumb is
            // left out of this check.
            var missing = typeof(UIToolkitElements)
                .GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => typeof(VisualElement).IsAssignableFrom(f.FieldType) && f.Name != nameof(UIToolkitElements.RootBreadCrumb))
                .Where(f => f.GetValue(null) == null)
                .Select(f => f.Name)
                .ToList();

            // Every static list field, whatever its element type, must have been filled.
            var emptyLists = typeof(UIToolkitElements)
                .GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => f.GetValue(null) is System.Collections.IList list && list.Count == 0)
                .Select(f => f.Name);

            // Both name lists are combined, so one failure shows every missing field at once.
            Assert.Empty(missing.Concat(emptyLists));
        }
    }
}
