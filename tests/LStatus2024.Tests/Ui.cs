using System.Linq;
using System.Windows.Forms;
using Xunit;

// Every test drives a real Form1 on the one X display, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LStatus2024.Tests
{
    /// <summary>
    /// Reaches Form1's controls by their names, as a user sees them.
    /// </summary>
    static class Ui
    {
        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        public static string[] Headers(DataGridView grid)
        {
            return grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText).ToArray();
        }
    }
}
