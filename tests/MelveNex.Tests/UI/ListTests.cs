/*
 * Checks WelveNixListView with ListElement4 rows, and ListElement4's own layout. The list test
 * wires makeItem, bindItem and itemsSource on the inner ListView and then rebuilds it. The row
 * tests build single rows from UXML and read their resolved styles and children.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UIElements;
using WelveNia.Container.Lists;
using Xunit;

namespace MelveNex.Tests.UI
{
    /// <summary>The lists: WelveNixListView binding its items into ListElement4 rows, and ListElement4's own layout rules.</summary>
    public class ListTests
    {
        public ListTests()
        {
            // Read for its getter's effect; the value is discarded.
            _ = TestData.Folder;
        }

        [Fact]
        public void AWelveNixListViewBindsOneRowPerItem()
        {
            var list = Uxml.Build<WelveNixListView>("<WelveNia.Container.Lists.WelveNixListView name=\"breadcrumb-list\" />");
            var items = new List<string> { "Space", "Wells", "Sketches" };
            // Each new row starts empty. bindItem sets its label text and calls SetLabels, so
            // label-1 shows that text.
            list.ListView.makeItem = () => new ListElement4();
            list.ListView.bindItem = (element, index) =>
            {
                var row = (ListElement4)element;
                row._label1Text = items[index];
                row.SetLabels();
            };
            list.ListView.itemsSource = items;

            // Rebuild creates and binds the rows from the source set above.
            list.ListView.Rebuild();

            // Row labels are read in tree order and must match the order of the items.
            var labels = list.Query<ListElement4>().ToList().Select(row => row.Q<Label>("label-1").text);
            Assert.Equal(items, labels);
        }

        [Fact]
        public void AListElement4HidesWhatItLacksAndIndentsByItsLevel()
        {
            var row = Uxml.Build<ListElement4>("<WelveNia.Container.Lists.ListElement4 Label1=\"Wells\" indent-level=\"4\" />");

            // With only Label1 given, the second label, the icon frame and the chevron are not
            // displayed.
            Assert.Equal(DisplayStyle.None, row.Q<Label>("label-2").resolvedStyle.display);
            Assert.Equal(DisplayStyle.None, row.Q("list-icon-frame").resolvedStyle.display);
            Assert.Equal(DisplayStyle.None, row.Q("chevron-icon").resolvedStyle.display);
            // An indent level of 4 gives item-id a left offset of 220.
            Assert.Equal(220f, row.Q("item-id").style.left.value.value);
            var listItem = row.Q("list-element-4");
            // At indent level 4 the row takes the dp02 overlay class, not the dp01 one.
            Assert.True(listItem.ClassListContains("dp02-overlay"));
            Assert.False(listItem.ClassListContains("dp01-overlay"));
        }

        [Fact]
        public void AListElement4TakesItsUxmlChildrenIntoItsFunctionContainer()
        {
            var row = Uxml.Build<ListElement4>(
                "<WelveNia.Container.Lists.ListElement4 Label1=\"Colour\"><ui:Label name=\"inner\" /></WelveNia.Container.Lists.ListElement4>");

            // A child declared in UXML ends up inside function-container rather than directly
            // under the row.
            Assert.Equal("function-container", row.Q<Label>("inner").hierarchy.parent.name);
        }
    }
}
