/*
 * Menu, label and form-level event handlers for the main contest-logging window, sharing state
 * with the rest of the partial class through QSOList, Variables, MainWorker and the fileTimer
 * field. Several dialog-opening handlers disable fileTimer first and enable it again afterwards,
 * so the timer never ticks during the operation the user is in. Resize, resize-end, resize and
 * title-bar double-click events all pass a maximized-or-not flag to FormResize and then call
 * ResizeCleanup to put back controls that the resize moved. Band menu handlers set the current
 * band string before running the shared band-change routine. Networking helpers build
 * tag-delimited check messages whose direction depends on whether this instance is a client or a
 * server.
 */
using Telvalin;
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// User interface for Amateur Contest Log
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// Rescores every logged contact for the selected contest, then rebuilds all state derived
        /// from the log. fileTimer is off for the whole operation and is turned back on whether the
        /// user answers Yes or No.
        /// </summary>
        private void resetPointsForCurrentContestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            if (MessageBox.Show("Proceeding will recalculate your QSO points for your currently selected contest.\r\n\r\n" +
                "Are you sure you would like to proceed?", "Are You Sure?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                for (int i = 0; i < QSOList.QSOlist.Count; i++)
                {
                    // Each contact is rescored from its band, the received and sent grids and its
                    // own mode. An empty log skips the loop, but the save and reload below still
                    // run.
                    QSOList.QSOlist[i].fldPoints = OtherMultiplierLists.ScoreContact(QSOList.QSOlist[i].fldBand, QSOList.QSOlist[i].fldGridR, QSOList.QSOlist[i].fldGridS, QSOList.QSOlist[i].fldMode);
                }

                // Saving comes before reopening the log file, so the reload reads the newly
                // computed points rather than the old ones.
                MainWorker.SaveCompleteQSOList();

                MainWorker.OpenLogFile(MainWorker.userPathFile);
                MainWorker.WriteEditDeleteFile(MainWorker.userPathFile, false);

                // Multiplier lists, section coloring, score labels and the main list are all
                // rebuilt from the reloaded log. This is why they run only after OpenLogFile.
                UpdateMultiplierListsOnLoad();
                ColorSectionsWorkedOnLoad();

                UpdateScoreLabels();

                MainWorker.ListCallsInMainList(this, listView1, -1);
            }
            fileTimer.Enabled = true;
        }


        #region Networking Stuff
        /// <summary>
        /// Only a networked client polls. It sends a bare check request to the server each time the
        /// timer ticks, and a server or a standalone instance sends nothing.
        /// </summary>
        private void tmrTCPCheckRequest_Tick(object sender, EventArgs e)
        {
            if (NetworkLogging.TCPNetworkLogging && NetworkLogging.TCPNetworkClient)
                NBaC.SendFromClientToServer("<BOR><NTWK><CHECK>");
        }
        /// <summary>
        /// Server-side counterpart of the client poll. It tells connected clients the current
        /// record count and the last loaded primary key increment so they can tell whether their
        /// copy of the log is stale.
        /// </summary>
        private void TellTCPClientsAboutFileChange()
        {
            if (NetworkLogging.TCPNetworkLogging && !NetworkLogging.TCPNetworkClient)
            {
                // For example, with CCounter 42 and a last key increment of 7, the payload holds
                // <COUNT>42</COUNT><LAST>7</LAST> between the sender and the <EOR> terminator.
                string xmlmsg = "<BOR><NTWK><FROM>" + NetworkBandAndChat.thisClientName + "</FROM>";
                xmlmsg += "<TRANSACTION>CHECK</TRANSACTION><XMLDATA><COUNT>" + MainWorker.CCounter.ToString() + "</COUNT><LAST>" + MainWorker.LastLoadedPrimaryKeyNumberIncrement.ToString() + "</LAST></XMLDATA>";
                xmlmsg += "<EOR>";
                NBaC.SendFromServerToClients(xmlmsg);
            }
        }
        #endregion Networking Stuff


        #region Online Menu Stuff
        /// <summary>
        /// Plays a beep and shows a Yes/No message. Only Yes opens the web page, and No leaves
        /// without further action.
        /// </summary>
        private void donateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Media.SystemSounds.Beep.Play();
            if (MessageBox.Show("In response to the often asked question, for which Pat and I are extremely grateful...\r\n\r\n" +
                "'I know your upgrades are free, but I also realize how much time and effort coding enhancements and new programs takes and that your pricing policy doesn't fully reflect that. Can I send you something to show my appreciation for your continued efforts?'\r\n\r\n" +
                "Yes, thanks so much, your continued support in any amount is very welcome and deeply appreciated!\r\n\r\n" +
                "Please click Yes to easily donate on line, or send cash, a check or money order, payable to Telvalin Inc. to:\r\n\r\nAlex Sample, FENVIDEX\r\n100 Example Rd\r\nSampletown, ST, 00000\r\n\r\n" +
                "Thanks so much for your continued support!", "Thanks so much for your continued support!", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                MiscellaneousFunctions.OpenWebPage("http://www.fenvidex.example/donations.html");
            }
        }

        /// <summary>
        /// Lets Enter on the DX spot list do the same as a mouse click on it.
        /// </summary>
        private void lvDXSpot_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 13)
            {
                // Marking the key as handled stops the control from doing its own Enter processing
                // before the click handler runs.
                e.Handled = true;
                lvDXSpot_Click(sender, e);
            }
        }

        private void webUploadContestStatusToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            frmWebContestUploaderOther frmWebContestUploaderOther = new frmWebContestUploaderOther();
            frmWebContestUploaderOther.ShowDialog();
            fileTimer.Enabled = true;
        }
        #endregion Online Menu Stuff


        #region Settings
        /// <summary>
        /// Flips the check state by hand and then refreshes the time labels, so the displayed rate
        /// changes at once to match the new setting.
        /// </summary>
        private void qSOsHrRateThisPCOnlyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!qSOsHrRateThisPCOnlyToolStripMenuItem.Checked)
            {
                qSOsHrRateThisPCOnlyToolStripMenuItem.Checked = true;
            }
            else
            {
                qSOsHrRateThisPCOnlyToolStripMenuItem.Checked = false;
            }
            UpdateTimeLabels();
        }

        /// <summary>
        /// Copies every stored field of the most recently logged contact back into the entry boxes,
        /// which gives the user a quick re-edit or re-log of the last QSO.
        /// </summary>
        private void recallToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Focus moves to the call box first, so the call box is focused even when the log is
            // empty and nothing is copied.
            txtEntryCall.Focus();
            if (QSOList.QSOlist.Count > 0)
            {
                // Index of the newest contact. The Count > 0 check above keeps this from becoming
                // -1.
                int ccount = QSOList.QSOlist.Count - 1;
                txtEntryCall.Text = QSOList.QSOlist[ccount].fldCall;
                txtEntryAge.Text = QSOList.QSOlist[ccount].fldAge;
                txtEntryARCI.Text = QSOList.QSOlist[ccount].fldARCI;
                txtEntryBand.Text = QSOList.QSOlist[ccount].fldBand;
                txtEntryCategory.Text = QSOList.QSOlist[ccount].fldCategory;
                txtEntryCheck.Text = QSOList.QSOlist[ccount].fldCheck;
                txtEntryClass.Text = QSOList.QSOlist[ccount].fldClass;
                txtEntryComments.Text = QSOList.QSOlist[ccount].fldComments;
                txtEntryContinent.Text = QSOList.QSOlist[ccount].fldContinent;
                txtEntryCountryWorked.Text = QSOList.QSOlist[ccount].fldCountryWorked;
                txtEntryCountyR.Text = QSOList.QSOlist[ccount].fldCountyR;
                txtEntryCQZone.Text = QSOList.QSOlist[ccount].fldCQZone;
                txtEntryDate.Text = QSOList.QSOlist[ccount].fldDateStr;
                txtEntryFists.Text = QSOList.QSOlist[ccount].fldFists;
                txtEntryFrequency.Text = QSOList.QSOlist[ccount].fldFrequency;
                txtEntryGrid.Text = QSOList.QSOlist[ccount].fldGridR;
                txtEntryIARUzone.Text = QSOList.QSOlist[ccount].fldIARUZone;
                txtEntryIOTA.Text = QSOList.QSOlist[ccount].fldIOTA;
                txtEntryITUz.Text = QSOList.QSOlist[ccount].fldITUZone;
                txtEntryLightHouse.Text = QSOList.QSOlist[ccount].fldLightHouse;
                txtEntryMode.Text = QSOList.QSOlist[ccount].fldMode;
                txtEntryNameR.Text = QSOList.QSOlist[ccount].fldNameR;
                txtEntryOther1.Text = QSOList.QSOlist[ccount].fldOther1;
                txtEntryOther2.Text = QSOList.QSOlist[ccount].fldOther2;
                txtEntryOther3.Text = QSOList.QSOlist[ccount].fldOther3;
                txtEntryOther4.Text = QSOList.QSOlist[ccount].fldOther4;
                txtEntryOther5.Text = QSOList.QSOlist[ccount].fldOther5;
                txtEntryOther6.Text = QSOList.QSOlist[ccount].fldOther6;
                txtEntryOther7.Text = QSOList.QSOlist[ccount].fldOther7;
                txtEntryOther8.Text = QSOList.QSOlist[ccount].fldOther8;
                // Points are stored as a number, so this is the only field that needs converting
                // to text.
                txtEntryPoints.Text = QSOList.QSOlist[ccount].fldPoints.ToString();
                txtEntryPower.Text = QSOList.QSOlist[ccount].fldPower;
                txtEntryPrecedence.Text = QSOList.QSOlist[ccount].fldPrecedence;
                txtEntryPrefix.Text = QSOList.QSOlist[ccount].fldPrefix;
                txtEntryPropMode.Text = QSOList.QSOlist[ccount].fldPropMode;
                txtEntryQSLConfByR.Text = QSOList.QSOlist[ccount].fldQSLConfByR;
                txtEntryQSLConfByS.Text = QSOList.QSOlist[ccount].fldQSLConfByS;
                txtEntryQTHGroup.Text = QSOList.QSOlist[ccount].fldQTHGroup;
                txtEntryRSTR.Text = QSOList.QSOlist[ccount].fldRstR;
                txtEntryRSTS.Text = QSOList.QSOlist[ccount].fldRstS;
                txtEntrySatName.Text = QSOList.QSOlist[ccount].fldSatName;
                txtEntrySection.Text = QSOList.QSOlist[ccount].fldSection;
                txtEntrySerialNoR.Text = QSOList.QSOlist[ccount].fldSerialNoR;
                txtEntrySPC.Text = QSOList.QSOlist[ccount].fldSPC;
                txtEntrySpcNum.Text = QSOList.QSOlist[ccount].fldSPCNum;
                txtEntryState.Text = QSOList.QSOlist[ccount].fldState;
            }
        }

        /// <summary>
        /// Rewrites a numeric bearing label as compass-point letters when that display option is
        /// on.
        /// </summary>
        private void lblFormBearing_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // The length test guards the Substring below, which starts at index 9, just after
                // the nine characters of "Bearing: ". For example, "Bearing: 45" yields "45".
                if (Variables.BearingAsCompassPoint && lblFormBearing.Text.Length > 8)
                {
                    double bearingDbl = 0;
                    // A label of exactly nine characters gives an empty substring, which does not
                    // parse, so the text is left alone.
                    if (Double.TryParse(lblFormBearing.Text.Substring(9, lblFormBearing.Text.Length - 9), out bearingDbl))
                    {
                        // Setting the text fires this handler again with the new letter form. The
                        // chain continues only while the text after the prefix still parses as a
                        // number.
                        FormFunctions.SetTextToControl(this, lblFormBearing, "Bearing: " + MiscellaneousFunctions.ConvertBearingToLetters(bearingDbl), 0, true);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Opens the settings dialog modally. After it closes, the handler opens the separate
        /// results window only if the feature is enabled, the separate-form option is chosen and no
        /// such window is already showing.
        /// </summary>
        private void superCheckPartialToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmSuperCPSettings fscps = new frmSuperCPSettings();
            fscps.ShowDialog();
            if (!SuperCheckPartial.currentlyShowingForm && SuperCheckPartial.SCPEnabled && SuperCheckPartial.showResultsOnSeperateForm)
            {
                // The results window receives the call entry box, and the main form is set as its
                // owner. Focus then goes back to the call box so typing can continue.
                frmSCP frmExternal = new frmSCP(txtEntryCall);
                frmExternal.Owner = this;
                frmExternal.Show();
                txtEntryCall.Focus();
            }
        }

        /// <summary>
        /// Resets main-list column widths by deleting the saved widths file. The default button is
        /// No, so pressing Enter without choosing cancels.
        /// </summary>
        private void widthsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Are you sure that you want to reset your column widths to default?", "Are You Sure?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // The save flag is cleared even when no widths file exists.
                NeedToSaveColumnWidth = false;
                if (ApplicationPath.FileExists(MainWorker.userPathSettings + "\\MainListColumnWidth.xml"))
                {
                    ApplicationPath.DeleteFile(MainWorker.userPathSettings + "\\MainListColumnWidth.xml");
                    // Widths only return to the defaults after a restart, and the user is told
                    // this only when a file was actually deleted.
                    MessageBox.Show("Please close and restart this program to complete the default reset.", "Please Close and Restart", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// Same as the width reset but for column order. It has no save flag to clear.
        /// </summary>
        private void orderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Are you sure that you want to reset your column order to default?", "Are You Sure?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                if (ApplicationPath.FileExists(MainWorker.userPathSettings + "\\MainListColumnOrder.xml"))
                {
                    ApplicationPath.DeleteFile(MainWorker.userPathSettings + "\\MainListColumnOrder.xml");
                    MessageBox.Show("Please close and restart this program to complete the default reset.", "Please Close and Restart", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }
        #endregion Settings


        #region Form Size and Resize Functions
        /// <summary>
        /// Starts FormResize's tracking of a manual drag-resize. ResizeEnd finishes it.
        /// </summary>
        private void Form1_ResizeBegin(object sender, EventArgs e)
        {
            FormResize.UserManualResizeBegin(this);
        }

        private void Form1_ResizeEnd(object sender, EventArgs e)
        {
            // A userFormSize of 1 chooses the maximized layout. It differs from the normal call
            // only in the fourth argument.
            if (Variables.userFormSize == 1)      //maximized?
            {
                FormResize.UserManualResizeEnd(this, true, true, true, true);   //full expanded maximize for out new screen size
            }
            else
            { 
                FormResize.UserManualResizeEnd(this, true, true, false, true);
            }
            // Cleanup runs after FormResize has repositioned everything, so the controls it
            // corrects are not moved again afterwards.
            ResizeCleanup();
            NeedToSaveColumnWidth = false;
        }

        private void btnSpotLast_Click(object sender, EventArgs e)
        {
            MainWorker.SpotLast(lblDialogue);
            txtEntryCall.Focus();
        }

        /// <summary>
        /// Opens the checklist page. Any exception from opening it is shown to the user as a
        /// message rather than propagating.
        /// </summary>
        private void preContestChecklistToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                MiscellaneousFunctions.OpenWebPage("http://www.fenvidex.example/help/contestchecklist.html");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Unable to Retrieve Web Page", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        #endregion Form Size and Resize Functions


        private void applicationProgramInterfaceAPIToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmN3FJPTCP frmN3FJPTCP = new frmN3FJPTCP();
            frmN3FJPTCP.ShowDialog();
        }

        private void historyFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmHistoryFile hf = new frmHistoryFile();
            hf.ShowDialog();
        }

        /// <summary>
        /// Sends the string "TRUE" through the client's AddDirect call. This handler does nothing
        /// else.
        /// </summary>
        private void transferViaAPIToolStripMenuItem_Click(object sender, EventArgs e)
        {
            N3FJPAPIClient.AddDirect("TRUE");
        }

        /// <summary>
        /// Shown modelessly, so the graph window stays open alongside the log.
        /// </summary>
        private void dXSpotsSummaryGraphToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmDXSpottingGraph2 frmDXSpottingGraph = new frmDXSpottingGraph2();
            frmDXSpottingGraph.Show();
        }


        /// <summary>
        /// Clicking the dialogue label logs the contact, but only when something has been typed in
        /// the call box.
        /// </summary>
        private void lblDialogue_Click(object sender, EventArgs e)
        {
            if (txtEntryCall.TextLength > 0)
            {
                LogTheContact();
            }
        }

        private void lblFormBearing_Click(object sender, EventArgs e)
        {
            MainWorker.LabelBearingLongPath(lblFormBearing);
        }

        /// <summary>
        /// Puts a one-line summary of the current entry on the clipboard, in the form "Trying:
        /// call, country, frequency, band mode!". A clipboard failure is silently ignored.
        /// </summary>
        private void lblEntryCall_Click(object sender, EventArgs e)
        {
            try      //this is for a crash with tablet mode and older NT630 systems
            { 
                Clipboard.SetText("Trying: " + txtEntryCall.Text + ", " + txtEntryCountryWorked.Text + ", " + txtEntryFrequency.Text + ", " + txtEntryBand.Text + " " + txtEntryMode.Text + "!");
            }
            catch { }
        }

        /// <summary>
        /// Refreshes the operating-time display after the clock update and then returns focus to
        /// the call box.
        /// </summary>
        private void lblOperatingTime_Click(object sender, EventArgs e)
        {
            MainWorker.UpdateOpTimeClockToRobotQuestion();
            UpdateTotalOperatingTime();
            txtEntryCall.Focus();
        }


        #region Bands Menu
        /// <summary>
        /// Each band item handler follows the same order: set Variables.currentBand, run the shared
        /// band-change actions, then check the clicked item. The band string is set first so the
        /// shared routine sees the new value.
        /// </summary>
        private void cm24GHzToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "1.25cm";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, cm24GHzToolStripMenuItem, true);
        }

        private void mm47GHzToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "6mm";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mm47GHzToolStripMenuItem, true);
        }

        private void mm75GHzToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "4mm";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mm75GHzToolStripMenuItem, true);
        }

        private void mm12225GHzToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "2.5mm";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mm12225GHzToolStripMenuItem, true);
        }

        private void mm134GHzToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "2mm";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mm134GHzToolStripMenuItem, true);
        }

        private void mm241GHzToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "1mm";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mm241GHzToolStripMenuItem, true);
        }

        private void mmLightToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Variables.currentBand = ".5mm";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mmLightToolStripMenuItem, true);
        }

        /// <summary>
        /// Switches the form into a mode with an extra band list. It shows the 160 to 6 meter band
        /// menu items, hides and unchecks the bands/modes view box, and turns on duplicate logging
        /// and RST recording.
        /// </summary>
        private void ShowSolarEclipseBands()
        {
            lblDialogue.Text = "Solar Eclipse QP bands are now in the Band's menu list.  Allow Duplicates enabled for 10 minute rule (warning will appear but QSO will be accepted.";

            mnuBand160.Visible = true;
            mnuBand80.Visible = true;
            mnuBand40.Visible = true;
            mnuBand20.Visible = true;
            mnuBand15.Visible = true;
            mnuBand10.Visible = true;
            mnuBand6.Visible = true;

            chkViewBandsModes.Checked = false;
            chkViewBandsModes.Visible = false;
            MainWorker.AllowDuplicates = true;
            // The menu check marks are set from the values just assigned, so the menus match the
            // new state.
            allowDuplicatesToolStripMenuItem.Checked = MainWorker.AllowDuplicates;
            Variables.RecordRST = true;
            recordRSTToolStripMenuItem.Checked = true;
        }
        #endregion Bands Menu


        /// <summary>
        /// Reuses the other upload handler, so both menu items open the same uploader dialog with
        /// the same timer handling.
        /// </summary>
        private void n3FJPHTMLFormattedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            webUploadContestStatusToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// fileTimer is paused for the lifetime of the modal upload dialog and resumed when it
        /// closes.
        /// </summary>
        private void otherOnlineScoreSitesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            frmWebContestUploaderOther frmQRZupload = new frmWebContestUploaderOther();
            frmQRZupload.ShowDialog();
            fileTimer.Enabled = true;
        }

        private void spotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MainWorker.ToggleSpotStationsOnEntry(this, lblDialogue, spotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem);
        }

        private void jumpToNextSpotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MainWorker.ToggleJumpToNextDXSpotOnEntry(this, lblDialogue, jumpToNextSpotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem);
        }

        /// <summary>
        /// The band map receives the entry boxes it works with and is owned by the main form. It
        /// stays open modelessly while focus returns to the call box.
        /// </summary>
        private void bandMapToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmBandMap frmExternal = new frmBandMap(txtEntryCall, txtEntryFrequency, txtEntryDate, txtEntryTimeOn, txtEntryBand, txtEntryMode, txtEntryNameR, txtEntryComments, txtEntryState, txtEntryCountyR);
            frmExternal.Owner = this;
            frmExternal.Show();
            txtEntryCall.Focus();
        }

        private void largeDXSpotsFormToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowSeparateDXForm();
        }

        private void modeOverrideRTTYIsDigitalDefaultUseToRecordOtherModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmModeOverride frmExternal = new frmModeOverride(lblDialogue, lblRecentContacts);
            frmExternal.ShowDialog();
        }

        private void shortcutListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MainWorker.DisplayShortcutListForm(this);
        }

        /// <summary>
        /// Ignored while LoadingForm1 is set, so resize events raised during form construction do
        /// not trigger layout changes or cleanup.
        /// </summary>
        private void Form1_Resize(object sender, EventArgs e)
        {
            if (!LoadingForm1)
            {
                if (Variables.userFormSize == 1)      //maximized?
                {
                    // MouseButtons is the form's current mouse-button state, passed along with the
                    // layout flags.
                    FormResize.FormMaximizeButtonEvent(this, MouseButtons, true, true, true);
                }
                else
                {
                    FormResize.FormMaximizeButtonEvent(this, MouseButtons, true, false, false);
                }
                ResizeCleanup();
            }
        }

        /// <summary>
        /// Trap WM_NCLBUTTONDBLCLK Window message
        /// </summary>
        /// <param name="m">the window message</param>
        /// <remarks> WM_NCLBUTTONDBLCLK is received when the form is double-clicked in the title bar</remarks>
        protected override void WndProc(ref Message m)
        {
            // A double-click on the title bar is handled entirely here: FormResize applies the
            // layout and ResizeCleanup corrects the controls.
            if (m.Msg == WM_NCLBUTTONDBLCLK)
            {
                if (Variables.userFormSize == 1)      //maximized?
                {
                    FormResize.FormDoubleClickEvent(this, true);
                }
                else
                {
                    FormResize.FormDoubleClickEvent(this, false);
                }
                ResizeCleanup();
                // The message is not passed to base.WndProc, so Windows' own maximize or restore
                // on title-bar double-click does not happen. Result is set to zero.
                m.Result = IntPtr.Zero;
            }
            else
            {
                // Every other message goes through normal processing.
                base.WndProc(ref m);
            }
        }

        // Verify the primary screen's dimensions are accurately set.
        private bool CheckFormWidthAndHeight()
        {
            // Returns true at once when the form already matches the primary screen's working
            // area. Otherwise the user decides whether to resize.
            if (Width != Screen.PrimaryScreen.WorkingArea.Width || Height != Screen.PrimaryScreen.WorkingArea.Height)
            {
                if (MessageBox.Show("The height and width of the form must match the height and width of your primary screen's working area.\r\n\r\n" +
                    "Form Height = " + Height + "\r\n" + "Screen Height = " + Screen.PrimaryScreen.WorkingArea.Height + "\r\n\r\n" +
                    "Form Width = " + Width + "\r\n" + "Screen Width = " + Screen.PrimaryScreen.WorkingArea.Width + "\r\n\r\n" +
                    "Do you wish to set AC Log to your screen dimensions now?", "Correct Dimensions", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Placeholder sender and event arguments, needed only so the resize event
                    // handlers can be called directly.
                    object sender = new object();
                    EventArgs e = new EventArgs();

                    // The form is moved to the working area's origin before resizing, so the new
                    // width and height line up with the primary screen.
                    Left = Screen.PrimaryScreen.WorkingArea.Left;                 //hard sets the screen to your current display and primary monitor
                    Top = Screen.PrimaryScreen.WorkingArea.Top;

                    // Wrapping the size change in ResizeBegin and ResizeEnd repeats what a manual
                    // drag does, so FormResize and ResizeCleanup run as they would after a user
                    // resize.
                    Form1_ResizeBegin(sender, e);
                    Width = Screen.PrimaryScreen.WorkingArea.Width;
                    Height = Screen.PrimaryScreen.WorkingArea.Height;
                    Form1_ResizeEnd(sender, e);
                    // Pumps pending messages so the resized form is drawn before the user is asked
                    // whether it looks right.
                    System.Windows.Forms.Application.DoEvents();
             
                    if (MessageBox.Show("Form size updated.  Do you wish to proceed?\r\n\r\nIf the form is accurately filling your monitor, please click Yes to continue.  Otherwise, " +
                        "your customizations may not display properly after you close and restart AC Log.", "Proceed?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // Settings are saved only after the user confirms. Declining either prompt
                        // returns false and leaves the settings unsaved.
                        MainWorker.SaveSettings();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        // This can't be involved in the creation of the form or major clipping will occur.
        private void ResizeCleanup()
        {
            // Some controls will still move even though we stated autosize false or anchor in constructor so re-position those here now.
            menuStrip1.Top = 0;
            // These controls are aligned vertically to lblRecentContacts, and the Find button is
            // given an offset of 2 with the last argument false, unlike the others.
            FormResize.PositionControlOnControlVerticalOffset(radioButtonLast20, lblRecentContacts, 0, true);
            FormResize.PositionControlOnControlVerticalOffset(radioButtonAl, lblRecentContacts, 0, true);
            FormResize.PositionControlOnControlVerticalOffset(chkListCurrentBandOnly, lblRecentContacts, 0, true);
            FormResize.PositionControlOnControlVerticalOffset(btnFind, lblRecentContacts, 2, false);
            FormResize.PositionControlOnControlVerticalOffset(chkAnyPortionOfCall, label4, 0, true);

            if (Variables.userFormSize == 1)      //maximized?
            {
                // The menu font is scaled down only in the maximized layout.
                FormResize.ScaleDownFontToContrlSize(menuStrip1);
            }
        }

        /// <summary>
        /// The light and dark reset handlers differ only in which palette is restored. Both need
        /// the user's confirmation, then reapply colors to the controls and recolor the worked
        /// sections.
        /// </summary>
        private void resetColorsToLightThemeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (DarkMode.VerifyResetMessage(lblDialogue))
            {
                DarkMode.ResetLightThemeColors();
                AssignColors(false);
                ColorSectionsWorkedOnLoad();
            }
        }

        private void resetColorsToDarkThemeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (DarkMode.VerifyResetMessage(lblDialogue))
            {
                DarkMode.ResetDarkThemeColors();
                AssignColors(false);
                ColorSectionsWorkedOnLoad();
            }
        }

        /// <summary>
        /// The form is only constructed here, with the main form passed in. This handler neither
        /// shows nor keeps a reference to it.
        /// </summary>
        private void grayLineMapToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SolarTerminatorForm stfrm = new SolarTerminatorForm(this);
        }

        private void askJulietChatbotToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Juliet jform = new Juliet(this);
        }

        #region Unmanaged
        private void thirdPartyAcknowledgementsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ThirdPartyAcknowledgementsForm tpaFrm = new ThirdPartyAcknowledgementsForm(this);
        }
        #endregion


        #region Dispose stuff that;s under solarTerminatorStuffToolStripMenuItem because the namespace won't compile otherwise
        /// <summary>
        /// Clean up any resources being used
        /// <param name="disposing">true if managed resources shoud be disposed; otherwise false</param>
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer component container when called from Dispose rather than from
            // a finalizer, then lets the base form release its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
