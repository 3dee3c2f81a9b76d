/*
 * Main window logic for start-up, band and mode selection, the entry boxes, logging and window
 * state. The constructor loads settings first, then builds the band menu map and the spot columns.
 * It attaches the telnet worker, restores menu checks, opens the log and refreshes every view;
 * LoadingForm1 stays true until all of this is done. Logging checks for duplicates, scores the
 * contact, stores it in the file and in QSOList, and then refreshes labels, the list and network
 * clients. fileTimer reloads the log whenever the file's stamp changes, and it is paused during
 * edits and duplicate removal.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Telvalin;

namespace ZalleDor
{
    public partial class Form1 : Form
    {
        // -999: the map centre is not set yet.
        double MapCenterLatitude = -999;
        double MapCenterLongitude = -999;
        /// <summary>
        /// When true, logging takes date and time from the entry boxes instead of the clock, and
        /// clearing the entry boxes keeps them.
        /// </summary>
        bool PostContestMode = false;
        bool ShowMessageboxBandList = false;
        /// <summary>
        /// Form1_FormClosing writes the column widths only while this is true.
        /// </summary>
        bool NeedToSaveColumnWidth = true;
        /// <summary>
        /// Set to false as the constructor's last step.
        /// </summary>
        bool LoadingForm1 = true;
        /// <summary>
        /// The Windows message for a double click in the non-client area, such as the title bar.
        /// </summary>
        const int WM_NCLBUTTONDBLCLK = 0x00A3;
        internal NetworkBandAndChat NBaC;
        /// <summary>
        /// Keys are the band strings used in Variables.currentBand. SelectBand indexes directly, so
        /// a key missing from the map throws; ShowBandAndMode checks first.
        /// </summary>
        readonly Dictionary<string, ToolStripMenuItem> bandItems;

        public Form1()
        {
            InitializeComponent();
            // Settings must load before anything below reads Variables or MainWorker options.
            MainWorker.LoadSettings();
            bandItems = new Dictionary<string, ToolStripMenuItem> {
                { "160", mnuBand160 }, { "80", mnuBand80 }, { "40", mnuBand40 }, { "20", mnuBand20 }, { "15", mnuBand15 }, { "10", mnuBand10 },
                { "6", mnuBand6 }, { "2", mnuBand2 }, { "1.25", mnuBand125 }, { "70", mnuBand70 }, { "33", mnuBand33 }, { "23", mnuBand23 },
                { "13", mnuBand13 }, { "9", mnuBand9 }, { "6cm", mnuBand6cm }, { "3", mnuBand3 }, { "1.25cm", cm24GHzToolStripMenuItem },
                { "6mm", mm47GHzToolStripMenuItem }, { "4mm", mm75GHzToolStripMenuItem }, { "2.5mm", mm12225GHzToolStripMenuItem },
                { "2mm", mm134GHzToolStripMenuItem }, { "1mm", mm241GHzToolStripMenuItem }, { ".5mm", mmLightToolStripMenuItem } };
            // Column order matches the subitems AddSpot writes: time, call, frequency, comments,
            // status.
            foreach (string c in new[] { "Time", "Call", "Frequency", "Comments", "Status" })
                lvDXSpot.Columns.Add(c, c == "Comments" ? 300 : 80);
            MainWorker.SectionCounter = 0;
            CreateGridLabelControls();
            UpdateGridLabels();
            NBaC = new NetworkBandAndChat(this);
            NBaC.MessageReceived += NetworkMessage;
            // Attached after the columns exist; from this point spots can reach lvDXSpot.
            MainWorker.telnetWorker.Attach(this, lvDXSpot, NeededSpotCheck, RemoveOldSpotCheck);

            allowDuplicatesToolStripMenuItem.Checked = MainWorker.AllowDuplicates;
            recordRSTToolStripMenuItem.Checked = Variables.RecordRST;
            leapOverRSTFieldToolStripMenuItem.Checked = Variables.LeapOverRSTFields;
            leapOverRSTFieldToolStripMenuItem.Enabled = Variables.RecordRST;
            listPreviousContactsToolStripMenuItem.Checked = Variables.ListPreviousMatchesOnCallTab;
            spotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem.Checked = Variables.SpotStationsOnEntry;
            jumpToNextSpotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem.Checked = Variables.JumpToNextDXSpotOnEntry;
            radioButtonAl.Checked = MainWorker.ListAllContacts;
            chkListCurrentBandOnly.Checked = MainWorker.ListCurrentBandOnly;

            // The log opens before the multiplier lists, scores and list views that read from it.
            MainWorker.OpenLogFile(MainWorker.userPathFile);
            UpdateMultiplierListsOnLoad();
            ShowBandAndMode();
            UpdateScoreLabels();
            UpdateTimeLabels();
            MainWorker.ListCallsInMainList(this, listView1, -1);
            LoadColumnLayout();
            PopulateExchangeLabels();
            AssignColors(true);
            ColorSectionsWorkedOnLoad();
            fileTimer.Enabled = true;
            LoadingForm1 = false;
        }

        #region Bands and modes
        /// <summary>
        /// mnuBandChangeActions unchecks every band item first, so after the next line only the
        /// chosen band stays checked.
        /// </summary>
        void SelectBand(string band)
        {
            Variables.currentBand = band;
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, bandItems[band], true);
        }

        private void mnuBand160_Click(object sender, EventArgs e) { SelectBand("160"); }
        private void mnuBand80_Click(object sender, EventArgs e) { SelectBand("80"); }
        private void mnuBand40_Click(object sender, EventArgs e) { SelectBand("40"); }
        private void mnuBand20_Click(object sender, EventArgs e) { SelectBand("20"); }
        private void mnuBand15_Click(object sender, EventArgs e) { SelectBand("15"); }
        private void mnuBand10_Click(object sender, EventArgs e) { SelectBand("10"); }
        private void mnuBand6_Click(object sender, EventArgs e) { SelectBand("6"); }
        private void mnuBand2_Click(object sender, EventArgs e) { SelectBand("2"); }
        private void mnuBand125_Click(object sender, EventArgs e) { SelectBand("1.25"); }
        private void mnuBand70_Click(object sender, EventArgs e) { SelectBand("70"); }
        private void mnuBand33_Click(object sender, EventArgs e) { SelectBand("33"); }
        private void mnuBand23_Click(object sender, EventArgs e) { SelectBand("23"); }
        private void mnuBand13_Click(object sender, EventArgs e) { SelectBand("13"); }
        private void mnuBand9_Click(object sender, EventArgs e) { SelectBand("9"); }
        private void mnuBand6cm_Click(object sender, EventArgs e) { SelectBand("6cm"); }
        private void mnuBand3_Click(object sender, EventArgs e) { SelectBand("3"); }

        private void mnuBandChangeActions()
        {
            foreach (ToolStripMenuItem item in bandItems.Values)
                FormFunctions.SetMenuItemSafe(this, item, false);
            FormFunctions.SetTextToControl(this, lblBand, Variables.currentBand, 0, true);
            FormFunctions.SetTextToControl(this, txtEntryBand, Variables.currentBand, 0, true);
            ColorDXLabelHeadersForCurrentBand();
            OtherMultiplierLists.ColorSectionsOnLoad(this);
            CheckForNewLabelDisplay();
            // The contact list shows only current-band contacts in this mode, so it has to be
            // rebuilt on every band change.
            if (MainWorker.ListCurrentBandOnly)
                MainWorker.ListCallsInMainList(this, listView1, -1);
        }

        void SelectMode(string mode)
        {
            Variables.currentMode = mode;
            ShowMode();
        }

        void ShowMode()
        {
            // Each menu item is checked by the mode group, not the exact mode. The PH item stores
            // "SSB" but is checked when the group is "PH".
            string group = RigInterface.PH_CWorDig(Variables.currentMode);
            mnuModeCW.Checked = group == "CW";
            mnuModePH.Checked = group == "PH";
            mnuModeDIG.Checked = group == "DIG";
            lblMode.Text = Variables.currentMode;
            txtEntryMode.Text = Variables.currentMode;
        }

        void ShowBandAndMode()
        {
            mnuBandChangeActions();
            if (bandItems.ContainsKey(Variables.currentBand))
                bandItems[Variables.currentBand].Checked = true;
            ShowMode();
        }

        private void mnuModeCW_Click(object sender, EventArgs e) { SelectMode("CW"); }
        private void mnuModePH_Click(object sender, EventArgs e) { SelectMode("SSB"); }
        /// <summary>
        /// Uses the configured digital mode rather than a fixed name.
        /// </summary>
        private void mnuModeDIG_Click(object sender, EventArgs e) { SelectMode(Variables.DigitalMode); }
        #endregion

        #region Keys and entry
        /// <summary>
        /// Enter logs, Esc clears, space moves to the next entry box (each consumes its key by
        /// setting KeyChar to 0); letters become upper case.
        /// </summary>
        private void ThisFormTxtEntryKeypressGeneric(object sender, KeyPressEventArgs e)
        {
            // Space is typed normally in the comments box and moves focus only in the other boxes.
            if (e.KeyChar == (char)13 || e.KeyChar == (char)27 || (e.KeyChar == ' ' && sender != txtEntryComments))
            {
                // The key is saved before KeyChar is zeroed, because the branches below need it.
                char key = e.KeyChar;
                e.KeyChar = (char)0;
                e.Handled = true;
                if (key == (char)13)
                    LogTheContact();
                else if (key == (char)27)
                    EscReset();
                else
                {
                    // Focus moves to the next visible box after the sender, and back to the call
                    // box when none follows. Example: with RST hidden, space in the call box jumps
                    // to the grid box; from the time box it wraps to the call box.
                    TextBox[] order = { txtEntryCall, txtEntryRSTR, txtEntryRSTS, txtEntryGrid, txtEntryBand, txtEntryMode, txtEntryFrequency, txtEntryComments, txtEntryDate, txtEntryTimeOn };
                    (order.Skip(Array.IndexOf(order, sender) + 1).FirstOrDefault(b => b.Visible) ?? txtEntryCall).Focus();
                }
            }
            else
                e.KeyChar = char.ToUpper(e.KeyChar);
        }

        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode < Keys.F1 || e.KeyCode > Keys.F4)
                return;
            // F1 to F4 map to message numbers 1 to 4.
            int n = e.KeyCode - Keys.F1 + 1;
            e.Handled = true;
            if (RigInterface.PH_CWorDig(Variables.currentMode) == "PH")
                frmPhone.PlayMessage(n, lblDialogue);
            else if (Variables.currentMode == "CW")
            {
                // While repeat is on, F1 starts LooptimerDelay at 1 ms instead of sending
                // directly. StopCWRepeat turns that timer off again.
                if (n == 1 && CW.RepeatOn)
                {
                    LooptimerDelay.Interval = 1;
                    LooptimerDelay.Enabled = true;
                }
                else
                    CW.SendBuffer(CW.Message(n), lblSmallDialogue);
            }
        }

        private void txtEntryCall_Leave(object sender, EventArgs e)
        {
            MainWorker.SecondFieldEntry(this, txtEntryCall, lblDialogue, lblPossibleDuplicates, lblSmallDialogue);
        }

        private void txtEntryCall_TextChanged(object sender, EventArgs e)
        {
            lblPossibleDuplicates.Text = DupeCheckVHF.PossibleDupesFromList(txtEntryCall.Text, chkAnyPortionOfCall.Checked, Variables.userGrid);
            // The partial-check box shows only when the check is enabled and its results are not
            // on a separate form.
            rtbSuperCP.Visible = SuperCheckPartial.SCPEnabled && !SuperCheckPartial.showResultsOnSeperateForm;
            if (rtbSuperCP.Visible)
                rtbSuperCP.Text = string.Join(" ", SuperCheckPartial.Search(txtEntryCall.Text));
        }

        private void radioButtonLast20_CheckedChanged(object sender, EventArgs e)
        {
            MainWorker.ListAllContacts = radioButtonAl.Checked;
            MainWorker.ListCallsInMainList(this, listView1, -1);
        }
        #endregion

        #region Logging
        private void LogTheContact()
        {
            // The call is trimmed and upper-cased before the duplicate check and the record.
            string call = txtEntryCall.Text.Trim().ToUpper(), grid = txtEntryGrid.Text.Trim();
            if (call.Length == 0)
            {
                lblDialogue.Text = "Please enter a call sign to log.";
                txtEntryCall.Focus();
                return;
            }
            string dupe = "";
            // 0 means no duplicate, a negative value means the file could not be checked, and a
            // positive value takes the report from the list. Without AllowDuplicates, the method
            // stops here and leaves the boxes filled.
            int found = DupeCheckVHF.DupeCheckFromFile(call, grid, Variables.userGrid);
            if (found != 0)
            {
                dupe = found < 0 ? "The log file could not be checked for duplicates." : DupeCheckVHF.DupeCheckFromList(call, grid, Variables.userGrid);
                if (!MainWorker.AllowDuplicates)
                {
                    lblDialogue.Text = dupe;
                    return;
                }
            }
            DateTime now = DateTime.UtcNow;
            VariablesQSORecord q = new VariablesQSORecord
            {
                fldCall = call,
                fldBand = Variables.currentBand,
                fldMode = Variables.currentMode,
                fldModeContest = RigInterface.PH_CWorDig(Variables.currentMode),
                fldGridR = grid,
                fldGridS = Variables.userGrid,
                fldRstR = Variables.RecordRST ? txtEntryRSTR.Text : "",
                fldRstS = Variables.RecordRST ? txtEntryRSTS.Text : "",
                fldComments = txtEntryComments.Text,
                fldFrequency = txtEntryFrequency.TextLength > 0 ? txtEntryFrequency.Text : RigInterface.strFrequency,
                fldDateStr = PostContestMode && txtEntryDate.TextLength > 0 ? txtEntryDate.Text : now.ToString("yyyy-MM-dd"),
                fldTimeOnStr = PostContestMode && txtEntryTimeOn.TextLength > 0 ? txtEntryTimeOn.Text : now.ToString("HH:mm"),
                fldComputerName = NetworkBandAndChat.thisClientName
            };
            // Points are set before AddRecord so the stored record carries them. The contact then
            // joins QSOList, so the multiplier and score updates below include it.
            q.fldPoints = OtherMultiplierLists.ScoreContact(q.fldBand, q.fldGridR, q.fldGridS);
            MainWorker.AddRecord(q, 0);
            QSOList.QSOlist.Add(q);
            UpdateMultiplierListsSingle(q);
            OtherMultiplierLists.ColorSectionsSingle(this, grid);
            UpdateScoreLabels();
            UpdateTimeLabels();
            MainWorker.ListCallsInMainList(this, listView1, -1);
            TellTCPClientsAboutFileChange();
            if (Variables.SpotStationsOnEntry)
                MainWorker.SpotLast(lblSmallDialogue);
            // EscReset clears lblDialogue, so the result message is written after it.
            // JumpToNextSpot also runs after it, so the boxes it fills are not cleared.
            EscReset();
            lblDialogue.Text = (dupe.Length > 0 ? dupe + "\r\n" : "") + "Logged " + call + " " + grid + " on " + q.fldBand + " " + q.fldMode + " for " + q.fldPoints + " points.";
            if (Variables.JumpToNextDXSpotOnEntry)
                JumpToNextSpot();
        }

        /// <summary>
        /// Fills the boxes from the newest spot of the current band whose call is not yet logged
        /// on it, as a click on that spot does.
        /// </summary>
        void JumpToNextSpot()
        {
            // Scans DXSpotsList from newest to oldest and skips calls already logged on the
            // current band.
            for (int i = DXSpotsList.DXSpotslist.Count - 1; i > -1; i--)
            {
                VariablesDXSpotRecord spot = DXSpotsList.DXSpotslist[i];
                if (BandSectionStateLookup.BandFromFrequency(spot.dxFrequency) == Variables.currentBand && !QSOList.QSOlist.Any(q => q.fldCall == spot.dxCall && q.fldBand == Variables.currentBand))
                {
                    lvDXSpot.SelectedItems.Clear();
                    // DXSpotsList is oldest-first and lvDXSpot is newest-first, so the matching
                    // item is Count − 1 − i. Example: with 10 spots, i = 9 selects item 0. This
                    // relies on AddSpot keeping both lists the same length.
                    lvDXSpot.Items[DXSpotsList.DXSpotslist.Count - 1 - i].Selected = true;
                    lvDXSpot_Click(lvDXSpot, EventArgs.Empty);
                    return;
                }
            }
        }

        private void EscReset()
        {
            ClearLocalAllEntryTextBoxes();
            lblDialogue.Text = "";
            lblPossibleDuplicates.Text = "";
            lblSmallDialogue.Text = "";
            lblFormBearing.Text = "Bearing:";
            lblFormMiles.Text = "Miles:";
            lblNew.Visible = false;
            StopCWRepeat();
            txtEntryCall.Focus();
        }

        /// <summary>
        /// Clears the keyer and ends an F1 repeat (Esc, and the small CW window's Stop).
        /// </summary>
        internal void StopCWRepeat()
        {
            CW.StopSendingNow();
            LooptimerDelay.Enabled = false;
            tmrWinkeyStatus.Enabled = false;
        }

        private void ClearLocalAllEntryTextBoxes()
        {
            // Only text boxes placed directly on the form and named with the txtEntry prefix are
            // cleared. Band and mode always stay, and date and time stay in post-contest mode.
            foreach (TextBox box in Controls.OfType<TextBox>().Where(b => b.Name.StartsWith("txtEntry")))
                if (box != txtEntryBand && box != txtEntryMode && !(PostContestMode && (box == txtEntryDate || box == txtEntryTimeOn)))
                    box.Clear();
        }

        private void CompletedBandMapClicking()
        {
            ShowBandAndMode();
            // A non-empty duplicate report for the filled call and grid replaces the dialogue
            // text.
            string report = DupeCheckVHF.DupeCheckFromList(txtEntryCall.Text, txtEntryGrid.Text, Variables.userGrid);
            if (report.Length > 0)
                lblDialogue.Text = report;
        }

        private void removeAllDuplicatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Remove every duplicate contact from the log?", "Remove All Duplicates", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            // The timer is paused so a tick cannot reload the log while the file is being
            // rewritten.
            fileTimer.Enabled = false;
            int before = QSOList.QSOlist.Count;
            // The progress bar is placed over lblSmallDialogue and disposed once removal ends.
            using (ProgressBar p = new ProgressBar { Bounds = lblSmallDialogue.Bounds })
            {
                Controls.Add(p);
                p.BringToFront();
                DupeCheckVHF.RemoveAllDuplicatesFromFile(p);
            }
            MainWorker.WriteEditDeleteFile(MainWorker.userPathFile, true);
            ReloadLog();
            // Example: 250 contacts before and 240 after gives "10 duplicates removed."
            lblDialogue.Text = (before - QSOList.QSOlist.Count) + " duplicates removed.";
            fileTimer.Enabled = true;
        }

        private void listView1_Click(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count == 0)
                return;
            // The row's first column holds the primary key as text; a row with no matching record
            // is ignored.
            VariablesQSORecord q = QSOList.QSOlist.FirstOrDefault(r => r.fldPrimaryKey.ToString() == listView1.SelectedItems[0].Text);
            if (q == null)
                return;
            // The timer is paused while the modal editor is open, and the log reloads only when
            // the editor returns OK.
            fileTimer.Enabled = false;
            using (frmEditContact f = new frmEditContact(q))
                if (f.ShowDialog(this) == DialogResult.OK)
                    ReloadLog();
            fileTimer.Enabled = true;
            txtEntryCall.Focus();
        }

        /// <summary>
        /// Same refresh steps as at start-up: read the file, then multipliers, section colours,
        /// labels and the list.
        /// </summary>
        void ReloadLog()
        {
            MainWorker.OpenLogFile(MainWorker.userPathFile);
            UpdateMultiplierListsOnLoad();
            ColorSectionsWorkedOnLoad();
            UpdateScoreLabels();
            UpdateTimeLabels();
            MainWorker.ListCallsInMainList(this, listView1, -1);
        }

        private void fileTimer_Tick(object sender, EventArgs e)
        {
            // Any change of the file's stamp since the last load triggers a full reload.
            if (MainWorker.FileStamp(MainWorker.userPathFile) != MainWorker.LogFileStamp)
                ReloadLog();
        }
        #endregion

        #region Labels
        private void UpdateScoreLabels()
        {
            lblScore.Text = MainWorker.ScoreText();
            // The three arrays are parallel by index. Example: index 3 pairs lblStatus70 with
            // TotalContacts70 and band "70" and shows text such as "12 Q / 5 M".
            Label[] status = { lblStatus6, lblStatus2, lblStatus125, lblStatus70, lblStatus33, lblStatus23, lblStatus13, lblStatus9, lblStatus6cm, lblStatus3 };
            int[] contacts = { OtherMultiplierLists.TotalContacts6, OtherMultiplierLists.TotalContacts2, OtherMultiplierLists.TotalContacts125, OtherMultiplierLists.TotalContacts70,
                OtherMultiplierLists.TotalContacts33, OtherMultiplierLists.TotalContacts23, OtherMultiplierLists.TotalContacts13, OtherMultiplierLists.TotalContacts9,
                OtherMultiplierLists.TotalContacts6cm, OtherMultiplierLists.TotalContacts3 };
            string[] bands = { "6", "2", "1.25", "70", "33", "23", "13", "9", "6cm", "3" };
            for (int i = 0; i < bands.Length; i++)
                status[i].Text = contacts[i] + " Q / " + OtherMultiplierLists.TotalMultipliersThisBand(bands[i]) + " M";
        }

        private void UpdateTimeLabels()
        {
            lblOperatingTime.Text = MainWorker.TimeText(qSOsHrRateThisPCOnlyToolStripMenuItem.Checked);
        }

        private void UpdateTotalOperatingTime()
        {
            UpdateTimeLabels();
        }

        private void PopulateExchangeLabels()
        {
            lblEntryCall.Text = "Call";
            // For the ARRL-10 GHz value of userOther1, the grid label asks for six characters.
            lblEntryGrid.Text = Variables.userOther1 == "ARRL-10 GHz" ? "Grid (6)" : "Grid";
            lblEntryRSTS.Text = "RST S";
            lblEntryRSTR.Text = "RST R";
            // The RST labels and boxes are shown only when RST is recorded.
            lblEntryRSTS.Visible = txtEntryRSTS.Visible = lblEntryRSTR.Visible = txtEntryRSTR.Visible = Variables.RecordRST;
        }

        private void ColorSectionsWorkedOnLoad()
        {
            OtherMultiplierLists.ColorSectionsOnLoad(this);
        }

        /// <summary>
        /// Applies the Variables colours to the window, its labels, entry boxes and lists;
        /// applyFonts also gives the lists their fonts (false after a theme reset, which changes
        /// colours only).
        /// </summary>
        private void AssignColors(bool applyFonts)
        {
            BackColor = Variables.FormColor;
            // Text is white on dark backgrounds (brightness below 0.5) and black otherwise.
            Color text = Variables.FormColor.GetBrightness() < 0.5 ? Color.White : Color.Black;
            foreach (Control c in Controls)
            {
                // Section labels in lblSecCtl and lblNew keep their own colours, which the section
                // colouring sets. Only controls directly on the form are visited.
                if (c is Label && !MainWorker.lblSecCtl.Contains(c) && c != lblNew)
                    c.ForeColor = text;
                else if (c is CheckBox || c is RadioButton)
                    c.ForeColor = text;
                else if (c is TextBox || c is ListBox || c is RichTextBox)
                {
                    c.BackColor = Variables.MainListBackcolor;
                    c.ForeColor = Variables.MainListForecolor;
                }
            }
            listView1.ForeColor = Variables.MainListForecolor;
            listView1.BackColor = Variables.MainListBackcolor;
            lvDXSpot.ForeColor = Variables.DXListForecolor;
            lvDXSpot.BackColor = Variables.DXListBackcolor;
            if (applyFonts)
            {
                listView1.Font = Variables.MainListFont;
                lvDXSpot.Font = Variables.DXListFont;
            }
        }

        /// <summary>
        /// A larger window of the spots, kept up to date; a click fills the main window.
        /// </summary>
        private void ShowSeparateDXForm()
        {
            Form f = new Form { Text = "DX Spots", ClientSize = new Size(800, 500), Owner = this };
            ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, Font = new Font("Arial", 12F) };
            foreach (ColumnHeader c in lvDXSpot.Columns)
                list.Columns.Add(c.Text, c.Width + 40);
            Action refresh = () =>
            {
                list.Items.Clear();
                // Rows are copied in lvDXSpot's order, so a row index here is the same index in
                // lvDXSpot, which the click handler relies on.
                list.Items.AddRange(lvDXSpot.Items.Cast<ListViewItem>().Select(i => new ListViewItem(i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text).ToArray())).ToArray());
            };
            MainWorker.telnetWorker.SpotsChanged += refresh;
            // Unsubscribes on close so the worker stops refreshing a closed window.
            f.FormClosed += (s, e) => MainWorker.telnetWorker.SpotsChanged -= refresh;
            list.Click += (s, e) =>
            {
                if (list.SelectedIndices.Count == 0)
                    return;
                lvDXSpot.SelectedItems.Clear();
                lvDXSpot.Items[list.SelectedIndices[0]].Selected = true;
                lvDXSpot_Click(list, e);
            };
            f.Controls.Add(list);
            refresh();
            f.Show();
        }
        #endregion

        #region Network and closing
        internal void StartNetwork()
        {
            // Stops first so that restarting after a settings change never leaves two listeners.
            NBaC.Stop();
            try
            {
                if (NetworkLogging.TCPNetworkLogging)
                    NBaC.Start();
            }
            catch (Exception ex)
            {
                lblDialogue.Text = "Network logging could not start: " + ex.Message;
            }
            // The check-request timer runs only when this PC is a network client.
            tmrTCPCheckRequest.Enabled = NetworkLogging.TCPNetworkLogging && NetworkLogging.TCPNetworkClient;
        }

        private void NetworkMessage(string message)
        {
            // The server answers any message containing <CHECK> by telling clients the file
            // changed. A client reloads when the CHECK transaction's COUNT or LAST differs from
            // its own values.
            if (!NetworkLogging.TCPNetworkClient && message.Contains("<CHECK>"))
                TellTCPClientsAboutFileChange();
            else if (NetworkLogging.TCPNetworkClient && NetworkBandAndChat.Tag(message, "TRANSACTION") == "CHECK"
                && (NetworkBandAndChat.Tag(message, "COUNT") != MainWorker.CCounter.ToString() || NetworkBandAndChat.Tag(message, "LAST") != MainWorker.LastLoadedPrimaryKeyNumberIncrement.ToString()))
                ReloadLog();
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            MainWorker.SaveSettings();
            if (NeedToSaveColumnWidth)
                new XElement("Widths", listView1.Columns.Cast<ColumnHeader>().Select(c => new XElement("Width", c.Width))).Save(MainWorker.userPathSettings + "\\MainListColumnWidth.xml");
            NBaC.Stop();
            RigInterface.Disconnect();
            CW.ClosePort();
        }

        private void listView1_ColumnReordered(object sender, ColumnReorderedEventArgs e)
        {
            // ColumnReordered fires before DisplayIndex values change, so the save is deferred
            // with BeginInvoke until the new order has been applied.
            BeginInvoke((Action)(() => new XElement("Order", listView1.Columns.Cast<ColumnHeader>().Select(c => new XElement("Index", c.DisplayIndex))).Save(MainWorker.userPathSettings + "\\MainListColumnOrder.xml")));
        }

        void LoadColumnLayout()
        {
            string widths = MainWorker.userPathSettings + "\\MainListColumnWidth.xml", order = MainWorker.userPathSettings + "\\MainListColumnOrder.xml";
            // The nth stored value goes to column n, and values beyond the column count are
            // ignored. A missing file leaves the designer defaults.
            if (File.Exists(widths))
                foreach (var w in XElement.Load(widths).Elements().Select((x, i) => new { Width = (int)x, Column = i }).Where(w => w.Column < listView1.Columns.Count))
                    listView1.Columns[w.Column].Width = w.Width;
            if (File.Exists(order))
                foreach (var o in XElement.Load(order).Elements().Select((x, i) => new { Index = (int)x, Column = i }).Where(o => o.Column < listView1.Columns.Count))
                    listView1.Columns[o.Column].DisplayIndex = o.Index;
        }
        #endregion
    }
}
