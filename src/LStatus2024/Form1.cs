/*
 * Shows the status for a hostname typed into a combo box in four grids: licenses, licenses with
 * their clients, clients, and clients with their licenses. Each grid column is built from one
 * Column_Type value and carries a ColInfoType tag holding its type, its next sort direction and
 * whether it sorts child rows. Rows carry a TagRow tag marking them single, parent or child, and
 * each parent's child rows sit directly below it. The fold buttons and tree-column clicks hide or
 * show child rows. Header clicks reorder whole groups, or the children inside each group, without
 * breaking that layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace LStatus2024
{
    /// <summary>
    /// The main window; the constructor must run InitializeComponent before adding columns, because
    /// the grids are created there.
    /// </summary>
    public class Form1 : Form
    {
        private IContainer components = null;
        private Label label1;
        private ComboBox comboBoxHostname;
        private Label labelVersion;
        private Button buttonRefresh;
        private Button buttonUnfold;
        private Button buttonFold;
        private TabControl tabControl;
        private TabPage tabLicCli;
        private TabPage tabLic;
        private DataGridView dataGridViewLic;
        private TabPage tabCli;
        private TabPage tabCliLic;
        private DataGridView dataGridViewLicCli;
        private DataGridView dataGridViewCli;
        private DataGridView dataGridViewCliLic;
        private SplitContainer splitContainer1;
        private CheckBox checkBoxOnlyLicenses;

        /// <summary>
        /// Stored in DataGridViewRow.Tag. Rows whose Tag is null are skipped by fold, unfold and
        /// sort, and they end the child walk in a tree-cell click.
        /// </summary>
        internal struct TagRow
        {
            internal Node_Type node;
        }
        /// <summary>
        /// Stored in DataGridViewColumn.Tag by getDataCol. is_ascending is the direction the next
        /// header click will apply. for_child makes a sort reorder the child rows inside each group
        /// instead of the groups.
        /// </summary>
        internal struct ColInfoType
        {
            internal Column_Type col_type;
            internal bool is_ascending;
            internal bool for_child;
        }

        /// <summary>
        /// Picks the header text and cell kind in getDataCol and the comparison used in
        /// sortByColumnType.
        /// </summary>
        internal enum Column_Type
        {
            Tree = 0,
            Feature_Name,
            Feature_Version,
            Feature_Number,
            Feature_Exp_Date,
            License_Type,
            License_State,
            License_Number,
            License_Start_Date,
            License_Exp_Date,
            Client_Number,
            Client_Name,
            Client_Host,
            Client_Start,
            Client_End,
            Pub_Info,
            Priv_Info
        }

        /// <summary>
        /// A Single row has no children. A Parent row is followed by its Child rows, which form an
        /// unbroken run.
        /// </summary>
        internal enum Node_Type
        {
            Single = 0,
            Parent,
            Child
        }

        /// <summary>
        /// Tree, License_Type and License_State give image columns; every other type gives a text
        /// column. The default branch is reached only by a value outside the enum.
        /// </summary>
        private DataGridViewColumn getDataCol(Column_Type col, bool for_child = false)
        {
            DataGridViewColumn dataGridViewCol ;
            switch (col)
            {
                case Column_Type.Tree:
                    dataGridViewCol = new DataGridViewImageColumn()
                    {
                        HeaderText = ""
                    };
                    break;
                case Column_Type.Feature_Name:
                    dataGridViewCol = new DataGridViewTextBoxColumn()
                    {
                        HeaderText = "Name"
                    };
                    break;
                case Column_Type.Feature_Version:
                    dataGridViewCol = new DataGridViewTextBoxColumn()
                    {
                        HeaderText = "Version"
                    };
                    break;
                case Column_Type.Feature_Number:
                    dataGridViewCol = new DataGridViewTextBoxColumn()
                    {
                        HeaderText = "#"
                    };
                    break;
                case Column_Type.Feature_Exp_Date:
                    dataGridViewCol = new DataGridViewTextBoxColumn()
                    {
                        HeaderText = "Exp. date"
                    };
                    break;
                case Column_Type.License_Type:
                    dataGridViewCol = new DataGridViewImageColumn()
                    {
                        HeaderText = "Type"
                    };
                    break;
                case Column_Type.License_State:
                    dataGridViewCol = new DataGridViewImageColumn()
                    {
                        HeaderText = ""
                    };
                    break;
                case Column_Type.License_Number:
                    dataGridViewCol = new DataGridViewTextBoxColumn()
                    {
                        HeaderText = "#"
                    };
                    break;
                case Column_Type.License_Start_Date:
                    dataGridViewCol = new DataGridViewTextBoxColumn()
                    {
                        HeaderText = "Start date"
                    };
                    break;
                case Column_Type.License_Exp_Date:
                    dataGridViewCol = new DataGridViewTextBoxColumn()
                    {
                        HeaderText = "Exp. date"
                    };
                    break;
                case Column_Type.Client_Number:
                    dataGridViewCol = new DataGridViewTextBoxColumn()
                    {
                        HeaderText = "#"
                    };
                    break;
                case Column_Type.Client_Name:
                    dataGridViewCol = new DataGridViewTextBoxColumn()
                    {
                        HeaderText = "User"
                    };
                    break;
                case Column_Type.Client_Host:
                    dataGridViewCol = new DataGridViewTextBoxColumn()
                    {
                        HeaderText = "Host"
                    };
                    break;
                case Column_Type.Client_Start:
                    dataGridViewCol = new DataGridViewTextBoxColumn()
                    {
                        HeaderText = "Start time"
                    };
                    break;
                case Column_Type.Client_End:
                    dataGridViewCol = new DataGridViewTextBoxColumn()
                    {
                        HeaderText = "Deadline"
                    };
                    break;
                case Column_Type.Pub_Info:
                    dataGridViewCol = new DataGridViewTextBoxColumn()
                    {
                        HeaderText = "Public info"
                    };
                    break;
                case Column_Type.Priv_Info:
                    dataGridViewCol = new DataGridViewTextBoxColumn()
                    {
                        HeaderText = "Private info"
                    };
                    break;
                default:
                    dataGridViewCol = new DataGridViewTextBoxColumn()
                    {
                        HeaderText = "???",

                    };
                    break;
            }
            // Programmatic sort mode stops the grid's built-in sort on header clicks, so
            // DataGridView_ColumnHeaderMouseClick does all ordering. It also lets that handler set
            // the sort glyph.
            dataGridViewCol.ReadOnly = true;
            dataGridViewCol.SortMode = DataGridViewColumnSortMode.Programmatic;
            // Every column starts ascending, so the first click on any header sorts it ascending.
            dataGridViewCol.Tag = new ColInfoType()
            {
                col_type = col,
                is_ascending = true,
                for_child = for_child
            };
            return dataGridViewCol;
        }

        /// <summary>
        /// Returns today's local date as four-digit year, month and day, separated by hyphens.
        /// </summary>
        public static string get_label_date()
        {
            return DateTime.Today.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// In every grid, column 0 is the Tree column, because fold, unfold and the tree-cell click
        /// all read and write Cells[0]. Columns added with for_child true hold values that belong
        /// to child rows, so sorting on them reorders children inside their group.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            labelVersion.Text = "Version : r" + VersionInfo.SvnVersion;
            labelVersion.Text = get_label_date() + " / r" + VersionInfo.SvnVersion;
            // Licensed
            dataGridViewLic.Columns.Add(getDataCol(Column_Type.Tree, false));
            // In the licenses grid, only the license number, start date and expiry date columns
            // are flagged for child rows.
            dataGridViewLic.Columns.Add(getDataCol(Column_Type.Feature_Name, false));
            dataGridViewLic.Columns.Add(getDataCol(Column_Type.Feature_Version, false));
            dataGridViewLic.Columns.Add(getDataCol(Column_Type.Feature_Number, false));
            dataGridViewLic.Columns.Add(getDataCol(Column_Type.License_Exp_Date, false));
            dataGridViewLic.Columns.Add(getDataCol(Column_Type.License_Type, false));
            dataGridViewLic.Columns.Add(getDataCol(Column_Type.License_State, false));
            dataGridViewLic.Columns.Add(getDataCol(Column_Type.License_Number, true));
            dataGridViewLic.Columns.Add(getDataCol(Column_Type.License_Start_Date, true));
            dataGridViewLic.Columns.Add(getDataCol(Column_Type.License_Exp_Date, true));
            dataGridViewLic.Columns.Add(getDataCol(Column_Type.Pub_Info, false));
            dataGridViewLic.Columns.Add(getDataCol(Column_Type.Priv_Info, false));
            // All four grids share the same two handlers, which find the grid to act on through
            // sender.
            dataGridViewLic.CellClick += dataGridView_CellClick;
            dataGridViewLic.ColumnHeaderMouseClick += DataGridView_ColumnHeaderMouseClick;
            // Licensed > Clients
            dataGridViewLicCli.Columns.Add(getDataCol(Column_Type.Tree, false));
            // In the licenses-with-clients grid, the client name, host, start and deadline columns
            // are flagged for child rows.
            dataGridViewLicCli.Columns.Add(getDataCol(Column_Type.Feature_Name, false));
            dataGridViewLicCli.Columns.Add(getDataCol(Column_Type.Feature_Version, false));
            dataGridViewLicCli.Columns.Add(getDataCol(Column_Type.Feature_Number, false));
            dataGridViewLicCli.Columns.Add(getDataCol(Column_Type.License_Exp_Date, false));
            dataGridViewLicCli.Columns.Add(getDataCol(Column_Type.Client_Number, false));
            dataGridViewLicCli.Columns.Add(getDataCol(Column_Type.Client_Name, true));
            dataGridViewLicCli.Columns.Add(getDataCol(Column_Type.Client_Host, true));
            dataGridViewLicCli.Columns.Add(getDataCol(Column_Type.Client_Start, true));
            dataGridViewLicCli.Columns.Add(getDataCol(Column_Type.Client_End, true));
            dataGridViewLicCli.CellClick += dataGridView_CellClick;
            dataGridViewLicCli.ColumnHeaderMouseClick += DataGridView_ColumnHeaderMouseClick;
            // Clients
            dataGridViewCli.Columns.Add(getDataCol(Column_Type.Tree, false));
            // The clients grid flags no column for child rows, so every sort here reorders whole
            // groups.
            dataGridViewCli.Columns.Add(getDataCol(Column_Type.Client_Name, false));
            dataGridViewCli.Columns.Add(getDataCol(Column_Type.Client_Host, false));
            dataGridViewCli.Columns.Add(getDataCol(Column_Type.Client_Start, false));
            dataGridViewCli.Columns.Add(getDataCol(Column_Type.Client_End, false));
            dataGridViewCli.Columns.Add(getDataCol(Column_Type.Feature_Name, false));
            dataGridViewCli.Columns.Add(getDataCol(Column_Type.Feature_Version, false));
            dataGridViewCli.Columns.Add(getDataCol(Column_Type.Feature_Number, false));
            dataGridViewCli.Columns.Add(getDataCol(Column_Type.License_Exp_Date, false));
            dataGridViewCli.CellClick += dataGridView_CellClick;
            dataGridViewCli.ColumnHeaderMouseClick += DataGridView_ColumnHeaderMouseClick;
            // Clients > Licensed
            dataGridViewCliLic.Columns.Add(getDataCol(Column_Type.Tree, false));
            // In the clients-with-licenses grid, the feature columns are flagged for child rows.
            dataGridViewCliLic.Columns.Add(getDataCol(Column_Type.Client_Name, false));
            dataGridViewCliLic.Columns.Add(getDataCol(Column_Type.Client_Host, false));
            dataGridViewCliLic.Columns.Add(getDataCol(Column_Type.Client_Start, false));
            dataGridViewCliLic.Columns.Add(getDataCol(Column_Type.Client_End, false));
            dataGridViewCliLic.Columns.Add(getDataCol(Column_Type.Feature_Name, true));
            dataGridViewCliLic.Columns.Add(getDataCol(Column_Type.Feature_Version, true));
            dataGridViewCliLic.Columns.Add(getDataCol(Column_Type.Feature_Number, true));
            dataGridViewCliLic.Columns.Add(getDataCol(Column_Type.License_Exp_Date, true));
            dataGridViewCliLic.CellClick += dataGridView_CellClick;
            dataGridViewCliLic.ColumnHeaderMouseClick += DataGridView_ColumnHeaderMouseClick;
        }
        /// <summary>
        /// An empty hostname returns before anything changes. Otherwise the hostname is added to
        /// the list once; the combo box is Sorted, so it takes its alphabetical place.
        /// </summary>
        private void doRefresh()
        {
            string hostname = comboBoxHostname.Text;
            if (hostname.Length == 0)
            {
                return;
            }
            if (!comboBoxHostname.Items.Contains(hostname))
            {
                comboBoxHostname.Items.Add(hostname);
            }
            comboBoxHostname.SelectedItem = hostname;
            // The wait cursor covers the Lserv calls, which run on the UI thread. initialize_rms
            // comes first, then the four walker calls, then finalize_rms.
            Cursor = Cursors.WaitCursor;
            Lserv.initialize_rms(hostname);
            Lserv.do_lic_walker(dataGridViewLic);
            // The check box is read only here, so toggling it has no effect until the next
            // refresh.
            Lserv.do_lic_cli_walker(dataGridViewLicCli, checkBoxOnlyLicenses.Checked);
            Lserv.do_cli_walker(dataGridViewCli);
            Lserv.do_cli_lic_walker(dataGridViewCliLic);
            Lserv.finalize_rms();
            Cursor = Cursors.Default;

        }

        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            doRefresh();
        }

        /// <summary>
        /// Makes every row visible, including untagged ones. It sets each parent's tree icon to
        /// unfold and stores "unfold" in the cell Tag, which is the state the tree-cell click
        /// reads.
        /// </summary>
        private void unfold_all(DataGridView dataGridView)
        {
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                row.Visible = true;
                if (row.Tag != null && ((TagRow)row.Tag).node == Node_Type.Parent)
                {
                    row.Cells[0].Value = Properties.Resources.tree_unfold;
                    row.Cells[0].Tag = "unfold";
                }
            }
        }

        /// <summary>
        /// Hides only Child rows; Single and Parent rows are shown. Untagged rows keep their
        /// current visibility. Each parent's cell Tag becomes "fold", so the next click on it
        /// unfolds.
        /// </summary>
        private void fold_all(DataGridView dataGridView)
        {
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                if (row.Tag != null)
                {
                    TagRow tagRow = (TagRow)row.Tag;
                    row.Visible = (tagRow.node != Node_Type.Child);
                    if (tagRow.node == Node_Type.Parent)
                    {
                        row.Cells[0].Value = Properties.Resources.tree_fold;
                        row.Cells[0].Tag = "fold";
                    }
                }
            }
        }

        /// <summary>
        /// Unfolds all four grids, whichever tab is showing.
        /// </summary>
        private void buttonUnfold_Click(object sender, EventArgs e)
        {
            unfold_all(dataGridViewLic);
            unfold_all(dataGridViewLicCli);
            unfold_all(dataGridViewCli);
            unfold_all(dataGridViewCliLic);
        }

        /// <summary>
        /// Folds all four grids, whichever tab is showing.
        /// </summary>
        private void buttonFold_Click(object sender, EventArgs e)
        {
            fold_all(dataGridViewLic);
            fold_all(dataGridViewLicCli);
            fold_all(dataGridViewCli);
            fold_all(dataGridViewCliLic);
        }

        /// <summary>
        /// Negative indexes come from header clicks, which are handled by the header handler
        /// instead. Only clicks in column 0 on a parent row do anything.
        /// </summary>
        private void dataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }
            if (e.ColumnIndex == 0)
            {
                DataGridView dataGridView = (DataGridView)sender;
                DataGridViewRow row = dataGridView.Rows[e.RowIndex];
                DataGridViewCell cell = row.Cells[e.ColumnIndex];
                if (row.Tag == null)
                {
                    return;
                }
                if (((TagRow)row.Tag).node == Node_Type.Parent)
                {
                    // A cell Tag of "fold" means the group is now folded, so this click unfolds
                    // it. A null Tag or "unfold" means this click folds it, so the first click on
                    // a fresh parent folds it.
                    bool unfold = cell.Tag != null && ((string)cell.Tag == "fold");                // Swap
                    cell.Value = unfold ? Properties.Resources.tree_unfold : Properties.Resources.tree_fold ;
                    cell.Tag = unfold ? "unfold" : "fold";
                    // Walks down from the clicked row and changes only the run of Child rows
                    // directly below it. For example, with a parent at row 3, children at rows 4
                    // and 5, and the next parent at row 6, the walk sets rows 4 and 5 and stops at
                    // row 6.
                    for (int i = e.RowIndex + 1; i < dataGridView.Rows.Count; i++)
                    {
                        DataGridViewRow r2 = dataGridView.Rows[i];
                        if (r2.Tag == null)
                        {
                            Console.WriteLine(i);
                            return;
                        }
                        if (((TagRow)r2.Tag).node == Node_Type.Child)
                        {
                            r2.Visible = unfold;
                        }
                        else
                        {
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sort entry for one group or one child. info is the sort key text, index is the row's
        /// position before sorting, and children_indexes lists the group's child row positions in
        /// their new order.
        /// </summary>
        internal struct RowInfo
        {
            internal String info;
            internal int index;
            internal List<int> children_indexes;
        }
        /// <summary>
        /// Sorts the list in place with List.Sort, which is not stable, so rows with equal keys may
        /// change places. Tree, License_State and any other unlisted type leave the list as it is.
        /// </summary>
        private void sortByColumnType(List<RowInfo> rowInfos, Column_Type colType, bool is_ascending)
        {
            switch (colType)
            {
                case Column_Type.Feature_Name:
                case Column_Type.Feature_Exp_Date:
                case Column_Type.License_Type:
                case Column_Type.License_Start_Date:
                case Column_Type.License_Exp_Date:
                case Column_Type.Client_Name:
                case Column_Type.Client_Host:
                case Column_Type.Client_Start:
                case Column_Type.Client_End:
                case Column_Type.Pub_Info:
                case Column_Type.Priv_Info:
                    // These columns compare as text with String.Compare, which uses the current
                    // culture. Dates and times therefore sort correctly only if their text puts
                    // the larger units first.
                    rowInfos.Sort((x, y) =>
                    {
                        return is_ascending ?
                            String.Compare(x.info, y.info) :
                            String.Compare(y.info, x.info);
                    });
                    break;
                case Column_Type.Feature_Version:
                    rowInfos.Sort((x, y) =>
                    {
                        // Equal strings give 0 at once, so no parsing is done.
                        if (x.info == y.info)
                        {
                            return is_ascending ?
                                x.info.CompareTo(y.info) :
                                y.info.CompareTo(x.info);
                        }
                        // The pattern is digits, a dot, digits, and an optional underscore with
                        // any suffix. For example, "3.1_b" gives 3, 1 and "b", and "3.1" gives an
                        // empty suffix. If either side fails to match, that pair falls back to a
                        // plain text compare.
                        Match m_x = Regex.Match(x.info, @"^(\d+)\.(\d+)(?:_(.*))?$");
                        Match m_y = Regex.Match(y.info, @"^(\d+)\.(\d+)(?:_(.*))?$");
                        if (!m_x.Success || !m_y.Success)
                        {
                            return is_ascending ?
                                x.info.CompareTo(y.info) :
                                y.info.CompareTo(x.info);
                        }
                        // The groups hold only digits, so parsing fails only when a digit run is
                        // too large for int, and then int.Parse throws.
                        int x1 = int.Parse(m_x.Groups[1].Value);
                        int y1 = int.Parse(m_y.Groups[1].Value);
                        int x2 = int.Parse(m_x.Groups[2].Value);
                        int y2 = int.Parse(m_y.Groups[2].Value);
                        string xa = m_x.Groups[3].Value;
                        string ya = m_y.Groups[3].Value;

                        // Compares the numbers before the suffix, so "10.2" sorts after "9.15"
                        // ascending, where a text compare would put it first. An empty suffix
                        // sorts before any non-empty suffix in ascending order.
                        if (x1 != y1)
                        {
                            return is_ascending ?
                                x1.CompareTo(y1) :
                                y1.CompareTo(x1);
                        }
                        else
                        {
                            if (x2 != y2)
                            {
                                return is_ascending ?
                                    x2.CompareTo(y2) :
                                    y2.CompareTo(x2);
                            }
                            else
                            {
                                return is_ascending ?
                                    xa.CompareTo(ya) :
                                    ya.CompareTo(xa);
                            }
                        }
                    });
                    break;
                case Column_Type.Feature_Number:
                case Column_Type.License_Number:
                case Column_Type.Client_Number:
                    // Compares as integers when both keys parse; for example, "10" comes after
                    // "9". If either key fails to parse, the pair is compared as text.
                    rowInfos.Sort((x, y) =>
                    {
                        if (int.TryParse(x.info, out int x1)
                                && int.TryParse(y.info, out int y1))
                        {
                            return is_ascending ? x1.CompareTo(y1) : y1.CompareTo(x1);
                        }
                        return is_ascending ?
                            x.info.CompareTo(y.info) :
                            y.info.CompareTo(x.info);
                    });
                    break;
                case Column_Type.Tree:
                case Column_Type.License_State:
                default:
                    break;
            }
        }
        /// <summary>
        /// Groups the rows, sorts either the groups or the children inside each group, then
        /// rebuilds the grid in the new order. Each child must come after some Single or Parent
        /// row. A child before any such row would index -1 and throw.
        /// </summary>
        private void sortRows(DataGridView gridView, ColInfoType colInfo, int colIndex)
        {
            List<RowInfo> rowInfos = new List<RowInfo>();
            foreach (DataGridViewRow row in gridView.Rows)
            {
                if (row.Tag != null)
                {
                    DataGridViewCell cell = row.Cells[colIndex];
                    TagRow tagRow = (TagRow)row.Tag;
                    // Each Single or Parent row starts a new group. Child rows go into the most
                    // recent group.
                    if (
                        tagRow.node == Node_Type.Single ||
                        tagRow.node == Node_Type.Parent
                        )
                    {
                        // Sort parent rows.
                        RowInfo rowInfo = new RowInfo()
                        {
                            info =
                                (colInfo.col_type == Column_Type.License_Type
                                ? cell.ToolTipText : cell.Value.ToString()),
                            index = row.Index,
                            children_indexes = new List<int>()
                        };
                        rowInfos.Add(rowInfo);
                    }
                    else if (tagRow.node == Node_Type.Child)
                    {
                        // RowInfo is a struct, so the indexer returns a copy. The Add still works
                        // because the copy holds a reference to the same list.
                        rowInfos[rowInfos.Count - 1].children_indexes.Add(row.Index);
                    }
                }
            }
            // Only the column's for_child flag decides which level is sorted. Parent order is left
            // as it is when children are sorted.
            if (!colInfo.for_child)
            {
                // Sort the parent rows by chosen column.
                sortByColumnType(rowInfos, colInfo.col_type, colInfo.is_ascending);
            }
            else
            {
                // Sort the child rows by chosen column.
                foreach (var rowInfo in rowInfos)
                {
                    List<RowInfo> ChildrowInfos = new List<RowInfo>();
                    foreach (int childRowIndex in rowInfo.children_indexes)
                    {
                        RowInfo childRowInfo = new RowInfo()
                        {
                            info = gridView.Rows[childRowIndex].Cells[colIndex].Value.ToString(),
                            index = childRowIndex
                        };
                        ChildrowInfos.Add(childRowInfo);
                    }
                    sortByColumnType(ChildrowInfos, colInfo.col_type, colInfo.is_ascending);
                    // Clearing and refilling the same list object updates the stored group, even
                    // though rowInfo is a struct copy in the foreach.
                    rowInfo.children_indexes.Clear();
                    foreach (var childRowInfo in ChildrowInfos)
                    {
                        rowInfo.children_indexes.Add(childRowInfo.index);
                    }
                }
            }
            // Set new order to the rows.
            List<object> rows = new List<object>();
            foreach (RowInfo rowInfo in rowInfos)
            {
                rows.Add(gridView.Rows[rowInfo.index]);
                foreach (int childRowIndex in rowInfo.children_indexes)
                {
                    rows.Add(gridView.Rows[childRowIndex]);
                }
            }
            // The same row objects are added back, so their tags, visibility and cell values carry
            // over. Rows with a null Tag were never collected, so they are not added back.
            gridView.Rows.Clear();
            foreach (DataGridViewRow row in rows)
            {
                gridView.Rows.Add(row);
            }
        }
        /// <summary>
        /// Sorts with the direction stored in the column, shows that direction as the column's
        /// glyph, and clears every other column's glyph.
        /// </summary>
        private void DataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView gridView = (DataGridView)sender;
            if (gridView.Columns[e.ColumnIndex].Tag == null)
            {
                return;
            }
            ColInfoType colInfo = (ColInfoType)gridView.Columns[e.ColumnIndex].Tag;
            sortRows(gridView, colInfo, e.ColumnIndex);
            foreach (DataGridViewColumn innerColumn in gridView.Columns)
            {
                if (innerColumn.Index == e.ColumnIndex)
                {
                    innerColumn.HeaderCell.SortGlyphDirection =
                        colInfo.is_ascending ?
                        SortOrder.Ascending : SortOrder.Descending;
                }
                else
                {
                    innerColumn.HeaderCell.SortGlyphDirection = SortOrder.None;
                }
            }
            // ColInfoType is a struct, so the flipped copy must be written back to Tag or the next
            // click would sort the same way again. With the default, the first click sorts
            // ascending and the second descending. Other columns keep their own stored direction.
            colInfo.is_ascending = !colInfo.is_ascending;
            gridView.Columns[e.ColumnIndex].Tag = colInfo;
        }

        /// <summary>
        /// Pressing Enter in the hostname box runs the same refresh as the Refresh button.
        /// </summary>
        private void comboBoxHostname_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                doRefresh();
            }
        }

        /// <summary>
        /// Disposes the components container when present, then lets the base class dispose the
        /// form and its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended and the grids and splitter are held in BeginInit while properties
        /// are set. They are resumed and ended afterwards, so layout runs once. The tab order here
        /// sets the order of the four tabs. The only-licenses check box sits in the lower panel of
        /// the split container, below the licenses-with-clients grid.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Form1));
            label1 = new Label();
            comboBoxHostname = new ComboBox();
            labelVersion = new Label();
            buttonRefresh = new Button();
            buttonUnfold = new Button();
            buttonFold = new Button();
            tabControl = new TabControl();
            tabLic = new TabPage();
            dataGridViewLic = new DataGridView();
            tabLicCli = new TabPage();
            splitContainer1 = new SplitContainer();
            dataGridViewLicCli = new DataGridView();
            checkBoxOnlyLicenses = new CheckBox();
            tabCli = new TabPage();
            dataGridViewCli = new DataGridView();
            tabCliLic = new TabPage();
            dataGridViewCliLic = new DataGridView();
            tabControl.SuspendLayout();
            tabLic.SuspendLayout();
            ((ISupportInitialize)dataGridViewLic).BeginInit();
            tabLicCli.SuspendLayout();
            ((ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            ((ISupportInitialize)dataGridViewLicCli).BeginInit();
            tabCli.SuspendLayout();
            ((ISupportInitialize)dataGridViewCli).BeginInit();
            tabCliLic.SuspendLayout();
            ((ISupportInitialize)dataGridViewCliLic).BeginInit();
            SuspendLayout();
            //
            // label1
            //
            label1.AutoSize = true;
            label1.Location = new Point(15, 17);
            label1.Margin = new Padding(4, 0, 4, 0);
            label1.Name = "label1";
            label1.Size = new Size(76, 17);
            label1.TabIndex = 0;
            label1.Text = "Hostname:";
            //
            // comboBoxHostname
            //
            comboBoxHostname.FormattingEnabled = true;
            comboBoxHostname.Location = new Point(113, 15);
            comboBoxHostname.Margin = new Padding(4);
            comboBoxHostname.Name = "comboBoxHostname";
            comboBoxHostname.Size = new Size(140, 24);
            comboBoxHostname.Sorted = true;
            comboBoxHostname.TabIndex = 2;
            comboBoxHostname.Text = "licserver.example";
            comboBoxHostname.KeyDown += comboBoxHostname_KeyDown;
            //
            // labelVersion
            //
            labelVersion.AutoSize = true;
            labelVersion.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            labelVersion.Location = new Point(865, 18);
            labelVersion.Margin = new Padding(4, 0, 4, 0);
            labelVersion.Name = "labelVersion";
            labelVersion.Size = new Size(87, 13);
            labelVersion.TabIndex = 3;
            labelVersion.Text = "Version build info";
            //
            // buttonRefresh
            //
            buttonRefresh.Location = new Point(357, 6);
            buttonRefresh.Margin = new Padding(4);
            buttonRefresh.Name = "buttonRefresh";
            buttonRefresh.Size = new Size(88, 39);
            buttonRefresh.TabIndex = 4;
            buttonRefresh.Text = "Refresh";
            buttonRefresh.UseVisualStyleBackColor = true;
            buttonRefresh.Click += buttonRefresh_Click;
            //
            // buttonUnfold
            //
            buttonUnfold.Location = new Point(469, 6);
            buttonUnfold.Margin = new Padding(4);
            buttonUnfold.Name = "buttonUnfold";
            buttonUnfold.Size = new Size(88, 39);
            buttonUnfold.TabIndex = 5;
            buttonUnfold.Text = "Unfold All";
            buttonUnfold.UseVisualStyleBackColor = true;
            buttonUnfold.Click += buttonUnfold_Click;
            //
            // buttonFold
            //
            buttonFold.Location = new Point(580, 6);
            buttonFold.Margin = new Padding(4);
            buttonFold.Name = "buttonFold";
            buttonFold.Size = new Size(88, 39);
            buttonFold.TabIndex = 6;
            buttonFold.Text = "Fold All";
            buttonFold.UseVisualStyleBackColor = true;
            buttonFold.Click += buttonFold_Click;
            //
            // tabControl
            //
            tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tabControl.Appearance = TabAppearance.FlatButtons;
            tabControl.Controls.Add(tabLic);
            tabControl.Controls.Add(tabLicCli);
            tabControl.Controls.Add(tabCli);
            tabControl.Controls.Add(tabCliLic);
            tabControl.Location = new Point(0, 71);
            tabControl.Margin = new Padding(3, 2, 3, 2);
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            tabControl.Size = new Size(1084, 491);
            tabControl.TabIndex = 7;
            //
            // tabLic
            //
            tabLic.Controls.Add(dataGridViewLic);
            tabLic.Location = new Point(4, 28);
            tabLic.Margin = new Padding(3, 2, 3, 2);
            tabLic.Name = "tabLic";
            tabLic.Padding = new Padding(3, 2, 3, 2);
            tabLic.Size = new Size(1076, 459);
            tabLic.TabIndex = 0;
            tabLic.Text = "Licenses";
            tabLic.UseVisualStyleBackColor = true;
            //
            // dataGridViewLic
            //
            dataGridViewLic.AllowUserToAddRows = false;
            dataGridViewLic.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            dataGridViewLic.BackgroundColor = Color.White;
            dataGridViewLic.CellBorderStyle = DataGridViewCellBorderStyle.SingleVertical;
            dataGridViewLic.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewLic.Dock = DockStyle.Fill;
            dataGridViewLic.Location = new Point(3, 2);
            dataGridViewLic.Margin = new Padding(3, 2, 3, 2);
            dataGridViewLic.Name = "dataGridViewLic";
            dataGridViewLic.RightToLeft = RightToLeft.No;
            dataGridViewLic.RowHeadersVisible = false;
            dataGridViewLic.RowHeadersWidth = 20;
            dataGridViewLic.Size = new Size(1070, 455);
            dataGridViewLic.TabIndex = 1;
            //
            // tabLicCli
            //
            tabLicCli.Controls.Add(splitContainer1);
            tabLicCli.Location = new Point(4, 28);
            tabLicCli.Margin = new Padding(3, 2, 3, 2);
            tabLicCli.Name = "tabLicCli";
            tabLicCli.Padding = new Padding(3, 2, 3, 2);
            tabLicCli.Size = new Size(1076, 459);
            tabLicCli.TabIndex = 1;
            tabLicCli.Text = "Licenses > Clients";
            tabLicCli.UseVisualStyleBackColor = true;
            //
            // splitContainer1
            //
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.Location = new Point(3, 2);
            splitContainer1.Margin = new Padding(3, 2, 3, 2);
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Orientation = Orientation.Horizontal;
            splitContainer1.Panel1.Controls.Add(dataGridViewLicCli);
            splitContainer1.Panel2.Controls.Add(checkBoxOnlyLicenses);
            splitContainer1.Size = new Size(1070, 455);
            splitContainer1.SplitterDistance = 409;
            splitContainer1.TabIndex = 1;
            //
            // dataGridViewLicCli
            //
            dataGridViewLicCli.AllowUserToAddRows = false;
            dataGridViewLicCli.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            dataGridViewLicCli.BackgroundColor = Color.White;
            dataGridViewLicCli.CellBorderStyle = DataGridViewCellBorderStyle.SingleVertical;
            dataGridViewLicCli.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewLicCli.Dock = DockStyle.Fill;
            dataGridViewLicCli.Location = new Point(0, 0);
            dataGridViewLicCli.Margin = new Padding(3, 2, 3, 2);
            dataGridViewLicCli.Name = "dataGridViewLicCli";
            dataGridViewLicCli.RowHeadersVisible = false;
            dataGridViewLicCli.RowHeadersWidth = 51;
            dataGridViewLicCli.Size = new Size(1070, 409);
            dataGridViewLicCli.TabIndex = 0;
            //
            // checkBoxOnlyLicenses
            //
            checkBoxOnlyLicenses.AutoSize = true;
            checkBoxOnlyLicenses.Location = new Point(3, 6);
            checkBoxOnlyLicenses.Margin = new Padding(3, 2, 3, 2);
            checkBoxOnlyLicenses.Name = "checkBoxOnlyLicenses";
            checkBoxOnlyLicenses.Size = new Size(153, 21);
            checkBoxOnlyLicenses.TabIndex = 0;
            checkBoxOnlyLicenses.Text = "Used Only Licenses";
            checkBoxOnlyLicenses.UseVisualStyleBackColor = true;
            //
            // tabCli
            //
            tabCli.Controls.Add(dataGridViewCli);
            tabCli.Location = new Point(4, 28);
            tabCli.Margin = new Padding(3, 2, 3, 2);
            tabCli.Name = "tabCli";
            tabCli.Padding = new Padding(3, 2, 3, 2);
            tabCli.Size = new Size(1076, 459);
            tabCli.TabIndex = 2;
            tabCli.Text = "Clients";
            tabCli.UseVisualStyleBackColor = true;
            //
            // dataGridViewCli
            //
            dataGridViewCli.AllowUserToAddRows = false;
            dataGridViewCli.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            dataGridViewCli.BackgroundColor = Color.White;
            dataGridViewCli.CellBorderStyle = DataGridViewCellBorderStyle.SingleVertical;
            dataGridViewCli.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCli.Dock = DockStyle.Fill;
            dataGridViewCli.Location = new Point(3, 2);
            dataGridViewCli.Margin = new Padding(3, 2, 3, 2);
            dataGridViewCli.Name = "dataGridViewCli";
            dataGridViewCli.RowHeadersVisible = false;
            dataGridViewCli.RowHeadersWidth = 51;
            dataGridViewCli.Size = new Size(1070, 455);
            dataGridViewCli.TabIndex = 0;
            //
            // tabCliLic
            //
            tabCliLic.Controls.Add(dataGridViewCliLic);
            tabCliLic.Location = new Point(4, 28);
            tabCliLic.Margin = new Padding(3, 2, 3, 2);
            tabCliLic.Name = "tabCliLic";
            tabCliLic.Padding = new Padding(3, 2, 3, 2);
            tabCliLic.Size = new Size(1076, 459);
            tabCliLic.TabIndex = 3;
            tabCliLic.Text = "Clients > Licenses";
            tabCliLic.UseVisualStyleBackColor = true;
            //
            // dataGridViewCliLic
            //
            dataGridViewCliLic.AllowUserToAddRows = false;
            dataGridViewCliLic.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            dataGridViewCliLic.BackgroundColor = Color.White;
            dataGridViewCliLic.CellBorderStyle = DataGridViewCellBorderStyle.SingleVertical;
            dataGridViewCliLic.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCliLic.Dock = DockStyle.Fill;
            dataGridViewCliLic.Location = new Point(3, 2);
            dataGridViewCliLic.Margin = new Padding(3, 2, 3, 2);
            dataGridViewCliLic.Name = "dataGridViewCliLic";
            dataGridViewCliLic.RowHeadersVisible = false;
            dataGridViewCliLic.RowHeadersWidth = 51;
            dataGridViewCliLic.Size = new Size(1070, 455);
            dataGridViewCliLic.TabIndex = 0;
            //
            // Form1
            //
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1084, 561);
            Controls.Add(tabControl);
            Controls.Add(buttonFold);
            Controls.Add(buttonUnfold);
            Controls.Add(buttonRefresh);
            Controls.Add(labelVersion);
            Controls.Add(comboBoxHostname);
            Controls.Add(label1);
            Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(4);
            Name = "Form1";
            Text = "License Server Status";
            tabControl.ResumeLayout(false);
            tabLic.ResumeLayout(false);
            ((ISupportInitialize)dataGridViewLic).EndInit();
            tabLicCli.ResumeLayout(false);
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            splitContainer1.Panel2.PerformLayout();
            ((ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            ((ISupportInitialize)dataGridViewLicCli).EndInit();
            tabCli.ResumeLayout(false);
            ((ISupportInitialize)dataGridViewCli).EndInit();
            tabCliLic.ResumeLayout(false);
            ((ISupportInitialize)dataGridViewCliLic).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
