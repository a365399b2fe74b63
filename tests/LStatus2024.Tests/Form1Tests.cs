/*
 * Checks a freshly shown form before any refresh: title, icon, tab captions, the header row of
 * each grid and the version label.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace LStatus2024.Tests
{
    public class Form1Tests
    {
        [Fact]
        public void Start_ShowsTitleTabsGridColumnsAndVersionLabel()
        {
            using (var form = new Form1())
            {
                form.Show();
                Assert.Equal("License Server Status", form.Text);
                Assert.NotNull(form.Icon);
                Assert.Equal(new[] { "Licenses", "Licenses > Clients", "Clients", "Clients > Licenses" },
                    Ui.Find<TabControl>(form, "tabControl").TabPages.Cast<TabPage>().Select(t => t.Text));
                // The blank headers include the tree column and a later column that the refresh
                // tests read only through tooltips.
                Assert.Equal(new[] { "", "Name", "Version", "#", "Exp. date", "Type", "", "#", "Start date", "Exp. date", "Public info", "Private info" },
                    Ui.Headers(Ui.Find<DataGridView>(form, "dataGridViewLic")));
                Assert.Equal(new[] { "", "Name", "Version", "#", "Exp. date", "#", "User", "Host", "Start time", "Deadline" },
                    Ui.Headers(Ui.Find<DataGridView>(form, "dataGridViewLicCli")));
                // Both client tabs share one header layout.
                var clientColumns = new[] { "", "User", "Host", "Start time", "Deadline", "Name", "Version", "#", "Exp. date" };
                Assert.Equal(clientColumns, Ui.Headers(Ui.Find<DataGridView>(form, "dataGridViewCli")));
                Assert.Equal(clientColumns, Ui.Headers(Ui.Find<DataGridView>(form, "dataGridViewCliLic")));
                // The label joins today's date as yyyy-MM-dd with a fixed revision text, so the
                // expected value is rebuilt from DateTime.Today on each run.
                Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd") + " / r118081", Ui.Find<Label>(form, "labelVersion").Text);
            }
        }
    }
}
