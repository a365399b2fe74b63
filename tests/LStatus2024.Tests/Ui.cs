using System;
using System.Linq;
using System.Reflection;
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

        /// <summary>
        /// A shown Form1 after the user typed localhost and pressed Refresh: the stand-in server
        /// (make test starts it) serves stubs/licenses.txt.
        /// </summary>
        public static Form1 Refreshed()
        {
            var form = new Form1();
            form.Show();
            Find<ComboBox>(form, "comboBoxHostname").Text = "localhost";
            Find<Button>(form, "buttonRefresh").PerformClick();
            return form;
        }

        public static DataGridViewRow[] Rows(DataGridView grid)
        {
            return grid.Rows.Cast<DataGridViewRow>().ToArray();
        }

        /// <summary>
        /// Column index of every row as text, "" for an empty cell.
        /// </summary>
        public static string[] Column(DataGridView grid, int index)
        {
            return Rows(grid).Select(r => string.Concat(r.Cells[index].Value)).ToArray();
        }

        /// <summary>
        /// The row's node type, Single, Parent or Child, from the TagRow that Form1 keeps in its Tag.
        /// </summary>
        public static string Node(DataGridViewRow row)
        {
            return row.Tag.GetType().GetField("node", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(row.Tag).ToString();
        }

        /// <summary>
        /// Calls a control's protected On... method, which raises its event as a click or a key would.
        /// </summary>
        public static void Raise(Control control, string onMethod, EventArgs args)
        {
            control.GetType().GetMethod(onMethod, BindingFlags.Instance | BindingFlags.NonPublic,
                null, new[] { args.GetType() }, null).Invoke(control, new object[] { args });
        }
    }
}
