/*
 * Drives the tree behaviour of the four grids through the events a mouse raises: the fold and
 * unfold buttons, a click on a parent's first cell, and clicks on column headers. Each test starts
 * from a freshly refreshed form, so row and column indexes refer to the layout the refresh tests
 * check, and fold state is read from the Tag of a parent's first cell.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace LStatus2024.Tests
{
    /// <summary>
    /// Folding, unfolding and sorting of the grids after a Refresh on localhost.
    /// </summary>
    public class FoldSortTests
    {
        /// <summary>
        /// The fold and unfold checks loop over each of these four grids.
        /// </summary>
        static readonly string[] Grids = { "dataGridViewLic", "dataGridViewLicCli", "dataGridViewCli", "dataGridViewCliLic" };

        static void ClickHeader(DataGridView grid, int column)
        {
            // Row index -1 marks the header row, so the form takes this as a left click on that
            // column's header rather than on a cell.
            Ui.Raise(grid, "OnColumnHeaderMouseClick", new DataGridViewCellMouseEventArgs(column, -1, 0, 0,
                new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
        }

        [Fact]
        public void FoldAll_HidesEveryChild_UnfoldAll_ShowsThemAgain()
        {
            using (var form = Ui.Refreshed())
            {
                Ui.Find<Button>(form, "buttonFold").PerformClick();
                foreach (var grid in Grids.Select(name => Ui.Find<DataGridView>(form, name)))
                {
                    // Folding hides only Child rows; Parent and Single rows stay visible, which is
                    // why visibility is compared with the node type.
                    Assert.All(Ui.Rows(grid), r => Assert.Equal(Ui.Node(r) != "Child", r.Visible));
                    Assert.All(Ui.Rows(grid).Where(r => Ui.Node(r) == "Parent"), r => Assert.Equal("fold", r.Cells[0].Tag));
                }
                Ui.Find<Button>(form, "buttonUnfold").PerformClick();
                foreach (var grid in Grids.Select(name => Ui.Find<DataGridView>(form, name)))
                {
                    Assert.All(Ui.Rows(grid), r => Assert.True(r.Visible));
                    Assert.All(Ui.Rows(grid).Where(r => Ui.Node(r) == "Parent"), r => Assert.Equal("unfold", r.Cells[0].Tag));
                }
            }
        }

        [Fact]
        public void TreeCellClick_TogglesOnlyThatParentsChildren()
        {
            using (var form = Ui.Refreshed())
            {
                // cad_core at 0 with children 1 and 2, cad_view at 3 with children 4 and 5.
                var grid = Ui.Find<DataGridView>(form, "dataGridViewLicCli");
                // Column 0 is the tree cell, and row 3 is the second parent, so only rows 4 and 5
                // hide while the first parent's children stay shown.
                Ui.Raise(grid, "OnCellClick", new DataGridViewCellEventArgs(0, 3));
                Assert.Equal(new[] { true, true, true, true, false, false, true, true, true }, Ui.Rows(grid).Select(r => r.Visible));
                Assert.Equal("fold", grid.Rows[3].Cells[0].Tag);
                Ui.Raise(grid, "OnCellClick", new DataGridViewCellEventArgs(0, 3));
                Assert.All(Ui.Rows(grid), r => Assert.True(r.Visible));
                Assert.Equal("unfold", grid.Rows[3].Cells[0].Tag);
            }
        }

        [Fact]
        public void HeaderClick_MovesParentsWithTheirChildren_ForChildColumnSortsInsideEachParent_SecondClickReverses()
        {
            using (var form = Ui.Refreshed())
            {
                var grid = Ui.Find<DataGridView>(form, "dataGridViewLicCli");
                ClickHeader(grid, 1);
                // Each parent moves as a block with its children right below it, the Single row
                // sorts in by its own name, and children keep their earlier order, as the user
                // column shows.
                Assert.Equal(new[] { "cad_core", "", "", "cad_view", "", "", "sim_post_de", "sim_solver_dev", "" }, Ui.Column(grid, 1));
                Assert.Equal(new[] { "", "mike", "alice", "", "zoe", "mike", "", "", "dave" }, Ui.Column(grid, 6));
                Assert.Equal(SortOrder.Ascending, grid.Columns[1].HeaderCell.SortGlyphDirection);
                ClickHeader(grid, 1);
                // The second click reverses the parent order, yet the children under each parent
                // still keep their order.
                Assert.Equal(new[] { "sim_solver_dev", "", "sim_post_de", "cad_view", "", "", "cad_core", "", "" }, Ui.Column(grid, 1));
                Assert.Equal(new[] { "", "dave", "", "", "zoe", "mike", "", "mike", "alice" }, Ui.Column(grid, 6));
                Assert.Equal(SortOrder.Descending, grid.Columns[1].HeaderCell.SortGlyphDirection);

                // User is built for_child: the parents stay, the sessions of each are sorted.
                ClickHeader(grid, 6);
                Assert.Equal(new[] { "sim_solver_dev", "", "sim_post_de", "cad_view", "", "", "cad_core", "", "" }, Ui.Column(grid, 1));
                // Every parent keeps its row; only the two sessions under each of the first two
                // parents swap into ascending order.
                Assert.Equal(new[] { "", "dave", "", "", "mike", "zoe", "", "alice", "mike" }, Ui.Column(grid, 6));
                Assert.Equal(SortOrder.Ascending, grid.Columns[6].HeaderCell.SortGlyphDirection);
                // Sorting by a new column clears the glyph of the previous one.
                Assert.Equal(SortOrder.None, grid.Columns[1].HeaderCell.SortGlyphDirection);
                ClickHeader(grid, 6);
                Assert.Equal(new[] { "", "dave", "", "", "zoe", "mike", "", "mike", "alice" }, Ui.Column(grid, 6));
            }
        }

        [Fact]
        public void HeaderClick_VersionsAndCountsCompareAsNumbers_TypeSortsByTooltip()
        {
            using (var form = Ui.Refreshed())
            {
                var grid = Ui.Find<DataGridView>(form, "dataGridViewLic");
                // Major and minor as numbers (9.15 before 10.2), then the suffix (2.1 before 2.1_a).
                ClickHeader(grid, 2);
                // Children have empty versions and stay under their parent, so the two empty cells
                // follow the highest version.
                Assert.Equal(new[] { "2.1", "2.1_a", "9.15", "10.2", "", "" }, Ui.Column(grid, 2));
                ClickHeader(grid, 3);
                // As text, 10 would sort before 2; counts are compared by value.
                Assert.Equal(new[] { "2", "3", "9", "10", "", "" }, Ui.Column(grid, 3));
                ClickHeader(grid, 5);
                // The Type cells are ordered by tooltip text, the empty tooltip first; child rows
                // are left out of the check.
                Assert.Equal(new[] { "", "Dev", "Named", "Named" },
                    Ui.Rows(grid).Where(r => Ui.Node(r) != "Child").Select(r => r.Cells[5].ToolTipText));
            }
        }
    }
}
