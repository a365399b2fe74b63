/*
 * Refreshes a form on localhost and checks where the license data lands in each tab: features with
 * their type, info and licenses, sessions under each feature, one row per session, and sessions
 * grouped by user and host. Node types and fold tags are read from the rows Form1 built, so both
 * content and tree shape are pinned down. The last test covers the hostname list and a refresh
 * with an empty name.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace LStatus2024.Tests
{
    /// <summary>
    /// Refresh on localhost against the stand-in server on stubs/licenses.txt fills the four tabs.
    /// </summary>
    public class RefreshTests
    {
        [Fact]
        public void Licenses_FeaturesWithTypeAndInfo_LicensesInlineOrAsChildren()
        {
            using (var form = Ui.Refreshed())
            {
                var grid = Ui.Find<DataGridView>(form, "dataGridViewLic");
                // Only cad_core gets child rows here; the other features take one row each.
                Assert.Equal(new[] { "cad_core", "", "", "cad_view", "sim_solver_dev", "sim_post_de" }, Ui.Column(grid, 1));
                var rows = Ui.Rows(grid);
                // Named comes from the private info and wins over the _dev suffix.
                Assert.Equal(new[] { "Named", "", "Named", "Dev" },
                    new[] { rows[0], rows[3], rows[4], rows[5] }.Select(r => r.Cells[5].ToolTipText));
                Assert.Equal("Core modeller", rows[0].Cells[10].Value);
                Assert.Equal("NAMEDUSER;SEATS=10;", rows[0].Cells[11].Value);
                // Several licenses: a Parent with a child each.
                Assert.Equal(new[] { "Parent", "Child", "Child" }, rows.Take(3).Select(Ui.Node));
                Assert.Equal("unfold", rows[0].Cells[0].Tag);
                // The blank-headed column 6 shows each license's state only through its tooltip.
                Assert.Equal(new[] { "Active", "Inactive" }, new[] { rows[1], rows[2] }.Select(r => r.Cells[6].ToolTipText));
                // The count comes back as an int while both dates are text, so the expected array
                // mixes types and a string 6 would not match.
                Assert.Equal(new object[] { 6, "2026-01-01", "2027-06-30" }, new[] { 7, 8, 9 }.Select(i => rows[1].Cells[i].Value));
                // One license: kept inline in the feature row.
                Assert.Equal("Single", Ui.Node(rows[3]));
                Assert.Equal("Active", rows[3].Cells[6].ToolTipText);
                Assert.Equal(new object[] { 9, "2026-04-01", "2027-03-31" }, new[] { 7, 8, 9 }.Select(i => rows[3].Cells[i].Value));
                Assert.Equal("Inactive", rows[5].Cells[6].ToolTipText);
            }
        }

        [Fact]
        public void LicensesClients_SessionCountAndChildren_UsedOnlyDropsUnusedAfterRefresh()
        {
            using (var form = Ui.Refreshed())
            {
                var grid = Ui.Find<DataGridView>(form, "dataGridViewLicCli");
                // Here a feature's children are its sessions, so cad_view, a Single row on the
                // Licenses tab, is a parent on this one.
                Assert.Equal(new[] { "cad_core", "", "", "cad_view", "", "", "sim_solver_dev", "", "sim_post_de" }, Ui.Column(grid, 1));
                // Column 5 counts sessions per feature; a feature with none stays a Single row
                // showing 0.
                Assert.Equal(new[] { "2", "", "", "2", "", "", "1", "", "0" }, Ui.Column(grid, 5));
                Assert.Equal(new[] { "", "mike", "alice", "", "zoe", "mike", "", "dave", "" }, Ui.Column(grid, 6));
                Assert.Equal(new[] { "Parent", "Child", "Child", "Parent", "Child", "Child", "Parent", "Child", "Single" },
                    Ui.Rows(grid).Select(Ui.Node));

                // Checking the box alone leaves the grid unchanged; the filter only acts on the
                // next Refresh, which drops the feature with no sessions.
                Ui.Find<CheckBox>(form, "checkBoxOnlyLicenses").Checked = true;
                Assert.Equal(9, grid.Rows.Count);
                Ui.Find<Button>(form, "buttonRefresh").PerformClick();
                Assert.Equal(new[] { "cad_core", "", "", "cad_view", "", "", "sim_solver_dev", "" }, Ui.Column(grid, 1));
            }
        }

        [Fact]
        public void Clients_OneRowPerSessionWithItsFeaturesCountAndExpiry()
        {
            using (var form = Ui.Refreshed())
            {
                var grid = Ui.Find<DataGridView>(form, "dataGridViewCli");
                // Rows follow the features in order and the sessions within each; cells 1 to 8 are
                // joined so a whole row compares as one string.
                Assert.Equal(new[]
                {
                    "mike|ws-mike|2026-12-14 08:02|2026-12-14 20:02|cad_core|10.2|10|2027-06-30",
                    "alice|ws-alice|2026-12-14 08:30|2026-12-14 20:30|cad_core|10.2|10|2027-06-30",
                    "zoe|lab-07|2026-12-14 09:10|2026-12-14 21:10|cad_view|9.15|9|2027-03-31",
                    "mike|ws-mike|2026-12-14 09:45|2026-12-14 21:45|cad_view|9.15|9|2027-03-31",
                    "dave|ws-dave|2026-12-14 10:00|2026-12-14 22:00|sim_solver_dev|2.1_a|2|2027-01-31",
                }, Ui.Rows(grid).Select(r =>
                    string.Join("|", Enumerable.Range(1, 8).Select(i => r.Cells[i].Value))));
            }
        }

        [Fact]
        public void ClientsLicenses_OneParentPerUserAndHostInFirstSeenOrder_ChildPerFeature()
        {
            using (var form = Ui.Refreshed())
            {
                var grid = Ui.Find<DataGridView>(form, "dataGridViewCliLic");
                // Parents appear in the order each user and host pair is first met among the
                // sessions, so a user with sessions on two features gets one parent with a child
                // for each.
                Assert.Equal(new[] { "mike", "", "", "alice", "", "zoe", "", "dave", "" }, Ui.Column(grid, 1));
                // Unlike the Licenses tab, a client with one feature still gets a parent and a
                // separate child row, as the empty feature cell on row 3 shows.
                Assert.Equal(new[] { "", "cad_core", "cad_view", "", "cad_core", "", "cad_view", "", "sim_solver_dev" }, Ui.Column(grid, 5));
                Assert.Equal(new[] { "", "10", "9", "", "10", "", "9", "", "2" }, Ui.Column(grid, 7));
                // A client's times are those of its first session.
                Assert.Equal("2026-12-14 08:02", grid.Rows[0].Cells[3].Value);
                Assert.Equal(new[] { "Parent", "Child", "Child" }, Ui.Rows(grid).Take(3).Select(Ui.Node));
            }
        }

        [Fact]
        public void HostnameList_RefreshedNameJoinsSortedListOnce_EmptyNameChangesNothing()
        {
            using (var form = new Form1())
            {
                form.Show();
                var hostname = Ui.Find<ComboBox>(form, "comboBoxHostname");
                var grid = Ui.Find<DataGridView>(form, "dataGridViewLic");
                hostname.Text = "localhost";
                Ui.Find<Button>(form, "buttonRefresh").PerformClick();
                hostname.Text = "127.0.0.1";
                // Return in the combo box refreshes as the button does and adds the typed name to
                // the list.
                Ui.Raise(hostname, "OnKeyDown", new KeyEventArgs(Keys.Return));
                hostname.Text = "localhost";
                Ui.Raise(hostname, "OnKeyDown", new KeyEventArgs(Keys.Return));
                Assert.Equal(new[] { "127.0.0.1", "localhost" }, hostname.Items.Cast<string>());
                Assert.Equal(6, grid.Rows.Count);

                hostname.Text = "";
                // An empty name leaves both the host list and the grid from the earlier refresh
                // unchanged.
                Ui.Find<Button>(form, "buttonRefresh").PerformClick();
                Assert.Equal(new[] { "127.0.0.1", "localhost" }, hostname.Items.Cast<string>());
                Assert.Equal(6, grid.Rows.Count);
            }
        }
    }
}
