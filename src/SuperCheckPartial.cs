/*
 * Keeps a list of callsigns loaded from a text file and finds the ones that contain what the
 * operator types. OpenSCPFile reads the file into the in-memory list, dropping blank and # lines,
 * and Search scans that list. frmSCP subscribes to the call box's TextChanged and refills its list
 * on each change, and frmSuperCPSettings stores the settings and reloads the file when the feature
 * is on.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Super Check Partial: the calls file (one call per line, # starts a comment) and its search.
    /// </summary>
    public static class SuperCheckPartial
    {
        public static bool SCPEnabled = false;
        public static bool showResultsOnSeperateForm = false;
        /// <summary>
        /// Set when the class is first used, from MainWorker.userPathSettings as it is at that
        /// moment.
        /// </summary>
        public static string CallsFilePath = MainWorker.userPathSettings + "\\MASTER.SCP";

        // True while frmSCP is open.
        public static bool currentlyShowingForm { get; set; }
        static List<string> calls = new List<string>();

        public static void LoadSettings()
        {
            MainWorker.LoadSettings(typeof(SuperCheckPartial));
        }

        public static void OpenSCPFile()
        {
            // Cleared first, so a missing file leaves an empty list and every Search returns
            // nothing.
            calls.Clear();
            if (!File.Exists(CallsFilePath))
            {
                MessageBox.Show("The Super Check Partial file was not found:\r\n\r\n" + CallsFilePath, "Super Check Partial", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // Lines are trimmed and upper-cased before the blank and # tests, so "  #note" is
            // dropped and "w1aw" is stored as "W1AW".
            calls = File.ReadAllLines(CallsFilePath).Select(l => l.Trim().ToUpper()).Where(l => l.Length > 0 && !l.StartsWith("#")).ToList();
        }

        /// <summary>
        /// The calls holding the typed text, in file order; none under 2 characters.
        /// </summary>
        public static List<string> Search(string text)
        {
            text = text.Trim().ToUpper();
            // Substring match anywhere in the call: "1A" finds "W1AW"; a single character returns
            // an empty list.
            return text.Length < 2 ? new List<string>() : calls.Where(c => c.Contains(text)).ToList();
        }
    }

    /// <summary>
    /// The matches in their own window, following the call box; a double-click takes a call.
    /// </summary>
    public class frmSCP : Form
    {
        readonly ListBox matches = new ListBox { Dock = DockStyle.Fill, MultiColumn = true, ColumnWidth = 90 };

        public frmSCP(TextBox txtEntryCall)
        {
            Text = "Super Check Partial";
            ClientSize = new System.Drawing.Size(460, 220);
            Controls.Add(matches);
            SuperCheckPartial.currentlyShowingForm = true;
            System.EventHandler follow = (s, e) =>
            {
                matches.Items.Clear();
                matches.Items.AddRange(SuperCheckPartial.Search(txtEntryCall.Text).ToArray());
            };
            txtEntryCall.TextChanged += follow;
            FormClosed += (s, e) =>
            {
                // Unhooked on close, or the call box would keep refilling a closed form's list.
                txtEntryCall.TextChanged -= follow;
                SuperCheckPartial.currentlyShowingForm = false;
            };
            matches.DoubleClick += (s, e) =>
            {
                if (matches.SelectedItem != null)
                {
                    txtEntryCall.Text = matches.SelectedItem.ToString();
                    txtEntryCall.Focus();
                }
            };
            // Fills the list once for whatever is already typed.
            follow(null, null);
        }
    }

    public class frmSuperCPSettings : SettingsForm
    {
        readonly CheckBox enabled, separate;
        readonly TextBox file;

        public frmSuperCPSettings() : base("Super Check Partial")
        {
            enabled = AddCheck("Super Check Partial on", SuperCheckPartial.SCPEnabled);
            separate = AddCheck("Show the matches in their own window", SuperCheckPartial.showResultsOnSeperateForm);
            file = AddFile("Calls file", SuperCheckPartial.CallsFilePath, "SCP files (*.scp)|*.scp|All files (*.*)|*.*");
            AddOkCancel();
        }

        protected override bool Save()
        {
            SuperCheckPartial.SCPEnabled = enabled.Checked;
            SuperCheckPartial.showResultsOnSeperateForm = separate.Checked;
            SuperCheckPartial.CallsFilePath = file.Text.Trim();
            MainWorker.SaveSettings();
            // Reloads only when on; turning it off keeps the last loaded list in memory.
            if (SuperCheckPartial.SCPEnabled)
                SuperCheckPartial.OpenSCPFile();
            return true;
        }
    }
}
