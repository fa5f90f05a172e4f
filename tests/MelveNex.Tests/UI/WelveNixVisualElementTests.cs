/*
 * Checks two rules of WelveNixVisualElement. Selecting a tab deselects its siblings under the same
 * parent. An element that received a TransitionRunEvent is dropped from the static
 * TransitioningElements collection after enough stale checks. The stale check counts calls, so the
 * test calls CheckForStaleTransitioningElements directly rather than running frames. Because
 * TransitioningElements is static, it is shared by every test in the process.
 */
using UnityEngine.UIElements;
using WelveNia;
using Xunit;

namespace MelveNex.Tests.UI
{
    /// <summary>WelveNixVisualElement's own rules besides the mod flag: tab selection and the transition watch.</summary>
    public class WelveNixVisualElementTests
    {
        public WelveNixVisualElementTests()
        {
            _ = TestData.Folder;
        }

        [Fact]
        public void SelectingATabClearsTheOtherTabsUnderTheSameParent()
        {
            // Clone parses both elements as siblings under one parent, which is what makes them
            // one tab group.
            var tabs = Uxml.Clone(
                "<WelveNia.WelveNixVisualElement name=\"first\" /><WelveNia.WelveNixVisualElement name=\"second\" />");
            var first = tabs.Q<WelveNixVisualElement>("first");
            var second = tabs.Q<WelveNixVisualElement>("second");

            // Both calls select as left-direction tabs, so the second must clear the first's flag
            // and class.
            first.SetActive(true, true, WelveNixVisualElement.TabDirection.Left);
            second.SetActive(true, true, WelveNixVisualElement.TabDirection.Left);

            Assert.False(first.IsActiveTab);
            Assert.False(first.ClassListContains("tab-v-left-selected"));
            Assert.True(second.IsActiveTab);
            Assert.True(second.ClassListContains("tab-v-left-selected"));
        }

        [Fact]
        public void AnElementLeftTransitioningIsReleasedAfter180Checks()
        {
            var element = Uxml.Build<WelveNixVisualElement>("<WelveNia.WelveNixVisualElement />");
            // The element receives a TransitionRunEvent with no matching end event, which leaves
            // it counted as transitioning.
            using (var run = TransitionRunEvent.GetPooled())
            {
                element.SendEvent(run);
            }

            // After 180 checks the element is still kept. The 181st check below is the one that
            // releases it.
            for (int i = 0; i < 180; i++)
            {
                WelveNixVisualElement.CheckForStaleTransitioningElements();
            }

            Assert.Contains(element, WelveNixVisualElement.TransitioningElements);
            WelveNixVisualElement.CheckForStaleTransitioningElements();
            Assert.DoesNotContain(element, WelveNixVisualElement.TransitioningElements);
        }
    }
}
