/*
 * Fills four DataGridView tables from a native licensing library, with initialize_rms expected to
 * run first and finalize_rms last. Each walker clears its grid, then passes callbacks to a native
 * walker; the code relies on a feature's callback coming before those of its licenses or clients.
 * The tree views then scan the grid bottom-up, counting the Child rows under each feature to make
 * the feature a foldable Parent, merge a lone license into it, or remove an unused feature. Every
 * row carries a Form1.TagRow marking it Single, Parent or Child, and Parent rows get the unfold
 * image and tag in column zero.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace LStatus2024
{
    class Lserv
    {
        /// <summary>
        /// Bindings to the functions exported by the DLL named in C_RMSW_Dll, all declared with the
        /// Cdecl convention and ANSI strings.
        /// </summary>
        private static class MyNativeMethods
        {
            private const string C_RMSW_Dll = "rms_legw.dll";

            /// <summary>
            /// p_file_name takes a pointer to an ANSI string that the caller allocates, which is
            /// why initialize_rms marshals it by hand.
            /// </summary>
            [DllImport(C_RMSW_Dll, EntryPoint = "RMSW_initialize", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            public static extern int initialize(int p_trace_level, int p_timeout_interval, int p_broadcast_interval,
                int p_control_remote_session, IntPtr p_file_name, out int p_lib_checker);

            [DllImport(C_RMSW_Dll, EntryPoint = "RMSW_finalize", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            public static extern int finalize();

            /// <summary>
            /// The grid code assumes the feature callback for a feature fires before the license
            /// callbacks that belong to it.
            /// </summary>
            [DllImport(C_RMSW_Dll, EntryPoint = "RMSW_registered_licenses_walker", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            public static extern int registered_licenses_walker(OnFeatureDelegate p_on_feature_cb,
                OnLicenseDelegate p_on_license_cb);

            /// <summary>
            /// Shared by three walkers; each relies on a feature's callback arriving before its
            /// client callbacks.
            /// </summary>
            [DllImport(C_RMSW_Dll, EntryPoint = "RMSW_license_clients_walker", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            public static extern int license_clients_walker(OnFeatureDelegate p_on_feature_cb,
                OnClientDelegate p_on_client_cb);
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnFeatureDelegate(string f_name, string f_version, int num, string exp_date, string public_info, string private_info);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnLicenseDelegate(string f_name, string f_version, int num, int state, string start_date, string exp_date);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnClientDelegate(string f_name, string f_version, string user_name, string host_name, string start_time, string end_time);

        /// <summary>
        /// The variable is set before the native call, so it is already in the process environment
        /// when initialize runs.
        /// </summary>
        public static void initialize_rms(string hostname)
        {
            Console.WriteLine("initialize_rms : " + hostname);
            Environment.SetEnvironmentVariable("LSFORCEHOST", hostname);
            int lib_checker;
            // The ANSI copy lives in unmanaged memory and is freed as soon as initialize returns.
            IntPtr plat_file = Marshal.StringToHGlobalAnsi("");
            MyNativeMethods.initialize(7, 8, 0, 1, plat_file, out lib_checker);
            Marshal.FreeHGlobal(plat_file);
        }

        /// <summary>
        /// Ends the native session opened by initialize_rms.
        /// </summary>
        public static void finalize_rms()
        {
            Console.WriteLine("finalize_rms");
            MyNativeMethods.finalize();
        }

        /// <summary>
        /// Builds the license tree: a feature row (fold image, name, version, count, expiry, type
        /// image, then blank state, license count and dates, then public and private info),
        /// followed by one Child row per license, then restructures it bottom-up.
        /// </summary>
        public static void do_lic_walker(DataGridView dataGridViewLic)
        {
            dataGridViewLic.Rows.Clear();

            MyNativeMethods.registered_licenses_walker(
                new OnFeatureDelegate((f_name, f_version, num, exp_date, pub_info, pri_info) =>
                {
                    var row = new DataGridViewRow();

                    var type = Properties.Resources.no_image;
                    var type_str = "";
                    // Named wins over Dev, so a feature with NAMEDUSER; in its private info and a
                    // name ending in _dev shows as Named; a name like tool_de is Dev; with neither
                    // match, the blank image and an empty tooltip stay.
                    if (pri_info.Contains("NAMEDUSER;"))
                    {
                        type = Properties.Resources.named_license;
                        type_str = "Named";
                    }
                    else if (f_name.EndsWith("_dev") || f_name.EndsWith("_de"))
                    {
                        type = Properties.Resources.dev_license;
                        type_str = "Dev";
                    }

                    row.CreateCells(dataGridViewLic,
                        Properties.Resources.no_image,
                        f_name,
                        f_version,
                        num,
                        exp_date,
                        type,
                        Properties.Resources.no_image,
                        "",
                        "",
                        "",
                        pub_info,
                        pri_info
                    );

                    // Column 5 holds the type image, so its tooltip carries the matching text.
                    row.Cells[5].ToolTipText = type_str;
                    row.Tag = new Form1.TagRow { node = Form1.Node_Type.Single };
                    dataGridViewLic.Rows.Add(row);
                }),
                new OnLicenseDelegate((f_name, f_version, num, state, start_date, exp_date) =>
                {
                    var row = new DataGridViewRow();

                    // Only state 1 counts as active; any other value gets the red ball and
                    // Inactive.
                    var state_image = state == 1 ? Properties.Resources.green_ball : Properties.Resources.red_ball;

                    // The child leaves the feature columns blank and puts its data in columns 6 to
                    // 9, the columns the merge step copies into a feature with a single license.
                    row.CreateCells(dataGridViewLic,
                        Properties.Resources.tree_child,
                        "", 
                        "", 
                        "", 
                        "", 
                        Properties.Resources.no_image,
                        state_image,
                        num,
                        start_date,
                        exp_date,
                        "",
                        ""
                    );
                    row.Cells[6].ToolTipText = state == 1 ? "Active" : "Inactive";
                    row.Tag = new Form1.TagRow { node = Form1.Node_Type.Child };
                    dataGridViewLic.Rows.Add(row);
                })
            );

            // c counts Child rows seen since the last feature row; walking upward, they are the
            // licenses of the next feature reached. Example: rows F1, L, F2, L, L give c=2 at F2,
            // making it a Parent, then c=1 at F1, merging its license. Removing row i+1 going
            // backwards shifts only rows already visited, so i stays valid.
            int c = 0;
            for (int i = dataGridViewLic.Rows.Count - 1; i >= 0; i--)
            {
                var row = dataGridViewLic.Rows[i];
                if (row.Tag != null)  // is a valid node
                {
                    if (((Form1.TagRow)row.Tag).node == Form1.Node_Type.Child)  // a child
                    {
                        c++;
                        continue;
                    }
                    else  // a parent or a single node
                    {
                        // A feature with exactly one license keeps it inline: the state, count
                        // and dates of the child row just after it, already counted, move into the
                        // feature row, the child row is dropped and the feature stays Single.
                        // With several licenses the feature becomes a foldable Parent; with none
                        // it stays Single.
                        if (c == 1)
                        {
                            // i+1 is the lone child, since children are added directly after their
                            // feature.
                            var child = dataGridViewLic.Rows[i + 1];
                            for (int col = 6; col <= 9; col++)
                            {
                                row.Cells[col].Value = child.Cells[col].Value;
                            }
                            row.Cells[6].ToolTipText = child.Cells[6].ToolTipText;
                            dataGridViewLic.Rows.RemoveAt(i + 1);
                        }
                        else if (c > 1)
                        {
                            // A Parent gets the unfold image with the string tag unfold in column
                            // zero, the marker for its fold state.
                            row.Tag = new Form1.TagRow { node = Form1.Node_Type.Parent };
                            row.Cells[0].Value = Properties.Resources.tree_unfold;
                            row.Cells[0].Tag = "unfold";
                        }
                        // Reset so the next feature upward counts only its own children.
                        c = 0;
                        continue;
                    }
                }

            }
        }

        /// <summary>
        /// Builds the feature-to-client tree: a feature row with 0 in column 5, then one Child row
        /// per session with user, host, start and end in columns 6 to 9; with show_only_used set,
        /// features without sessions are removed.
        /// </summary>
        public static void do_lic_cli_walker(DataGridView dataGridViewLicCli, bool show_only_used)
        {
            dataGridViewLicCli.Rows.Clear();

            MyNativeMethods.license_clients_walker(
                new OnFeatureDelegate((f_name, f_version, num, exp_date, pub_info, pri_info) =>
                {
                    var row = new DataGridViewRow();
                    row.CreateCells(dataGridViewLicCli,
                        Properties.Resources.no_image,
                        f_name,
                        f_version,
                        num,
                        exp_date,
                        0,
                        "",
                        "",
                        "",
                        ""
                    );

                    row.Tag = new Form1.TagRow { node = Form1.Node_Type.Single };
                    dataGridViewLicCli.Rows.Add(row);
                }),
                new OnClientDelegate((f_name, f_version, user_name, host_name, start_time, end_time) =>
                {
                    var row = new DataGridViewRow();
                    row.CreateCells(dataGridViewLicCli,
                        Properties.Resources.tree_child,
                        "",
                        "", 
                        "",
                        "", 
                        "",
                        user_name,
                        host_name,
                        start_time,
                        end_time
                    );

                    row.Tag = new Form1.TagRow { node = Form1.Node_Type.Child };
                    dataGridViewLicCli.Rows.Add(row);
                })
            );

            // Same upward scan as do_lic_walker, but any feature with at least one session becomes
            // a Parent, even with just one, and column 5 gets the count, so rows F, C, C yield a
            // Parent showing 2.
            int num_sessions = 0;
            for (int i = dataGridViewLicCli.Rows.Count - 1; i >= 0; i--)
            {
                var row = dataGridViewLicCli.Rows[i];
                if (row.Tag != null)  // is a valid node
                {
                    if (((Form1.TagRow)row.Tag).node == Form1.Node_Type.Child)  // found a child
                    {
                        num_sessions++;
                        continue;
                    }
                    else  // found a parent or a single node
                    {
                        if(num_sessions > 0)
                        {
                            row.Tag = new Form1.TagRow { node = Form1.Node_Type.Parent };
                            row.Cells[0].Value = Properties.Resources.tree_unfold;
                            row.Cells[0].Tag = "unfold";
                            row.Cells[5].Value = num_sessions;
                        } else {
                            // Removing row i during the upward scan shifts only rows already
                            // visited, so the loop index stays valid.
                            if (show_only_used)
                                dataGridViewLicCli.Rows.RemoveAt(i);
                        }
                        num_sessions = 0;
                        continue;
                    }
                }

            }
        }

        /// <summary>
        /// Flat list with one row per client session, each repeating its feature's name and version
        /// plus the count and expiry from the latest feature callback.
        /// </summary>
        public static void do_cli_walker(DataGridView dataGridViewCli)
        {
            // Captured by both lambdas: the feature callback overwrites them and every later
            // client callback reads them. A client arriving before any feature would get 0 and an
            // empty date.
            int curr_lic_num = 0;
            string curr_exp_date = "";

            dataGridViewCli.Rows.Clear();

            MyNativeMethods.license_clients_walker(
                new OnFeatureDelegate((f_name, f_version, num, exp_date, public_info, private_info) =>
                {
                    curr_lic_num = num;
                    curr_exp_date = exp_date;
                }),
                new OnClientDelegate((f_name, f_version, user_name, host_name, start_time, end_time) =>
                {
                    var row = new DataGridViewRow();
                    row.CreateCells(dataGridViewCli,
                        Properties.Resources.no_image,
                        user_name,
                        host_name,
                        start_time,
                        end_time,
                        f_name,
                        f_version,
                        curr_lic_num,
                        curr_exp_date);
                    // Every row is Single; this view has no tree.
                    row.Tag = new Form1.TagRow { node = Form1.Node_Type.Single };
                    dataGridViewCli.Rows.Add(row);
                })
            );
        }

        /// <summary>
        /// One user and host pair, the times of its first session and the features it appeared
        /// under. The struct is copied out of the dictionary, but features is a list reference, so
        /// adding through clients[key] reaches the stored list.
        /// </summary>
        internal struct ClientType
        {
            internal string user_name;
            internal string host_name;
            internal string start_time;
            internal string end_time;
            internal List<List<object>> features;

            internal ClientType(string user_name, string host_name
                , string start_time
                , string end_time
                , List<List<object>> features)
            {
                this.user_name = user_name;
                this.host_name = host_name;
                this.start_time = start_time;
                this.end_time = end_time;
                this.features = features;
            }
        }

        /// <summary>
        /// Inverts the walk into a client-to-feature tree: sessions are grouped by user and host,
        /// and each group becomes a Parent row followed by one Child row per feature that client
        /// appeared under.
        /// </summary>
        public static void do_cli_lic_walker(DataGridView dataGridViewCliLic)
        {
            // curr_feature holds the latest feature callback's data, clients maps each user and
            // host key to its entry, and ordered_keys keeps first-seen order for output instead of
            // relying on Dictionary enumeration order.
            List<object> curr_feature = new List<object>();
            Dictionary<string, ClientType> clients = new Dictionary<string, ClientType>();
            List<string> ordered_keys = new List<string>();

            dataGridViewCliLic.Rows.Clear();

            MyNativeMethods.license_clients_walker(
                new OnFeatureDelegate((f_name, f_version, num, exp_date, public_info, private_info) =>
                {
                    // A new list each time, not a cleared one, so entries already stored for
                    // earlier clients keep their own feature.
                    curr_feature = new List<object> { f_name, f_version, num, exp_date };
                }),
                new OnClientDelegate((f_name, f_version, user_name, host_name, start_time, end_time) =>
                {
                    // NUL can't occur in the native strings, so it keeps user and host apart.
                    var key = user_name + "\0" + host_name;
                    if (!ordered_keys.Contains(key)) {
                        ordered_keys.Add(key);
                    }
                    // The first session for a key supplies the start and end times; later sessions
                    // of the same user and host only add their feature. Example: alice on h1 under
                    // features A and B gives one Parent with A's session times and Child rows A
                    // and B.
                    if (!clients.ContainsKey(key))
                    {
                        var features = new List<List<object>>();
                        features.Add(curr_feature);
                        clients[key] = new ClientType(user_name, host_name, start_time, end_time, features);
                    }
                    else
                    {
                        clients[key].features.Add(curr_feature);
                    }
                })
            );

            // Rows are written only after the walk, because grouping needs every session first.
            foreach(var key in ordered_keys)
            {
                var client = clients[key];
                var row = new DataGridViewRow();
                row.CreateCells(dataGridViewCliLic,
                    Properties.Resources.tree_unfold,
                    client.user_name,
                    client.host_name,
                    client.start_time,
                    client.end_time, 
                    "",
                    "",
                    "",
                    ""
                    );

                // Each client row is a Parent with the unfold tag, since every entry holds at
                // least one feature.
                row.Tag = new Form1.TagRow { node = Form1.Node_Type.Parent };
                row.Cells[0].Tag = "unfold";
                dataGridViewCliLic.Rows.Add(row);

                foreach (var feature in client.features)
                {
                    var row2 = new DataGridViewRow();
                    // A feature entry holds name, version, count and expiry, shown in columns 5 to
                    // 8.
                    row2.CreateCells(dataGridViewCliLic,
                        Properties.Resources.tree_child,
                        "", "", 
                        "", 
                        "", 
                        feature[0],
                        feature[1],
                        feature[2],
                        feature[3]
                        );

                    row2.Tag = new Form1.TagRow { node = Form1.Node_Type.Child };
                    dataGridViewCliLic.Rows.Add(row2);
                }
            }
        }
    }
}
