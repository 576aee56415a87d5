/*
 * Checks that a property row and a collection of rows show up in a WinForms PropertyGrid with
 * their categories and values. Writes made through the grid's property descriptors must land in
 * the underlying row. Each test hosts the grid on a shown form before reading its items.
 */
using System.Linq;
using System.Windows.Forms;
using JalriTix.Utils;
using Xunit;

namespace Belmevex.Suite.Tests
{
    public class PropertyBagTests
    {
        /// <summary>
        /// Climbs from the selected item to the root, then searches every category's items and
        /// returns the first whose label matches.
        /// </summary>
        private static GridItem Find(PropertyGrid grid, string label)
        {
            GridItem root = grid.SelectedGridItem;
            while (root.Parent != null)
                root = root.Parent;
            return root.GridItems.Cast<GridItem>().SelectMany(category => category.GridItems.Cast<GridItem>())
                .First(item => item.Label == label);
        }

        [Fact]
        public void PropertyGridReadsAndWritesTheRowValues()
        {
            var row = new PropertyRow();
            row.Add(new PropertySpec("Width", typeof(int).AssemblyQualifiedName, "Element"), 400);
            row["Material"] = "Steel";
            // A dotted name is a key of its own, distinct from "Material".
            row["Pset.Material"] = "Concrete";
            using (var form = new Form())
            using (var grid = new PropertyGrid { Parent = form, SelectedObject = row })
            {
                form.Show();
                var width = Find(grid, "Width");
                Assert.Equal(400, width.Value);
                Assert.Equal("Element", width.Parent.Label);
                Assert.Equal("Steel", Find(grid, "Material").Value);
                Assert.Equal("Concrete", Find(grid, "Pset.Material").Value);

                width.PropertyDescriptor.SetValue(grid.SelectedObject, 500);
                Assert.Equal(500, row["Width"]);
                // Setting a value through the grid also sets the spec's Description to the value
                // as text.
                Assert.Equal("500", row.Properties["Width"].Description);
            }
        }

        [Fact]
        public void RowCollectionShowsEachNameOnceAndWritesToItsRow()
        {
            var element = new PropertyRow();
            element.Add(new PropertySpec("Length", typeof(string).AssemblyQualifiedName, "Element") { ReadOnlyProperty = true }, "1200");
            var type = new PropertyRow();
            type.Add(new PropertySpec("Length", typeof(string).AssemblyQualifiedName, "Type"), "9");
            type.Add(new PropertySpec("Size", typeof(string).AssemblyQualifiedName, "Type"), "DN50");
            // In the collection, "Length" appears once with the first row's value and stays
            // read-only. "Size" exists only in the type row, so a write to it goes to that row.
            var rows = new PropertyRowCollection { element, type };

            using (var form = new Form())
            using (var grid = new PropertyGrid { Parent = form, SelectedObject = rows })
            {
                form.Show();
                var length = Find(grid, "Length");
                Assert.Equal("1200", length.Value);
                Assert.True(length.PropertyDescriptor.IsReadOnly);
                var size = Find(grid, "Size");
                size.PropertyDescriptor.SetValue(grid.SelectedObject, "DN65");
                Assert.Equal("DN65", type["Size"]);
            }
        }
    }
}
