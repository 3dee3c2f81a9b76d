/*
 * Keeps the contest log's grid multiplier lists and the grid map on the main form in step with the
 * logged contacts and the current band. UpdateMultiplierListsOnLoad rebuilds every list from the
 * whole log, and UpdateMultiplierListsSingle then extends them one contact at a time. The per-band
 * list boxes and the 15 by 17 grid-square map share one screen area, and
 * chkViewBandsModes_CheckedChanged shows one and hides the other. The map's labels are created
 * once by CreateGridLabelControls and later relabelled in place by UpdateGridLabels, which depends
 * on both walking the same columns and rows. The remaining handlers cover RST defaults, grid entry
 * feedback, Winkeyer repeat timing and band hover statistics.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public partial class Form1 : Form
    {
        // Menus
        private void veiwOnlineHelpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Asks the user first and opens the online help page only on Yes; No or closing the
            // box leaves everything as it is.
            if (MessageBox.Show("If you are just getting started with FENVIDEX's VHF Contest Log and you need additional help, "
                + "you'll find the online help resources useful, but please don’t begin there!\r\n\r\n"
                + "First, please enter some test contacts, try some of the settings and see what happens.\r\n\r\n"
                + "After using FENVIDEX's VHF Contest Log for just a few minutes, I hope that you will find the basic features very easy and intuitive.\r\n\r\n"
                + "The best way to learn is by experience.  Once you get the feel of the software, you'll likely find that you won't need any "
                + "additional help at all!\r\n\r\n"
                + "To enter a contact, just type the data in the appropriate fields and press enter.\r\n\r\n"
                + "You can move from one field to the next by pressing space bar or tab.\r\n\r\n"
                + "To edit or delete a contact, just click on it and then click the appropriate command button that appears.\r\n\r\n"
                + "To clear all the fields at once, press Esc.\r\n\r\n"
                + "After the contest, to submit your entry, just click File > Write Cabrillo (Contest Submittal) from the menu options, complete the form that "
                + "appears and e-mail the file that is created.\r\n\r\n"
                + "After experimenting, to clear your test data and start a new contest, click File > New.\r\n\r\n"
                + "If you would like to proceed to the online help page now for lots more details, please click Yes.", "Proceed To Online Help?  Much of what you need to know is right here!", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                MiscellaneousFunctions.OpenWebPage("http://www.fenvidex.example/help");
            }
        }

        /// <summary>
        /// Rebuilds all multiplier state from the full contact list, so it has to run after QSOList
        /// holds the loaded log. Calling it twice gives the same result, because the lists are
        /// cleared first and rover grids are added only when missing.
        /// </summary>
        private void UpdateMultiplierListsOnLoad()
        {
            // Recreate multiplier lists based upon records
            OtherMultiplierLists.ClearMultiplierLists();
            for (int c = 0; c < QSOList.QSOlist.Count; c++)
            {
                // Update grid lists from database
                OtherMultiplierLists.AddToList(QSOList.QSOlist[c].fldBand, QSOList.QSOlist[c].fldGridR, QSOList.QSOlist[c].fldGridS);

                // Update Rover grid list
                string tmpRoverGrid = QSOList.QSOlist[c].fldGridS;
                // Rover grids are kept as four-character squares, so "FN31pr" is stored as "FN31".
                // A value of three characters or fewer is stored exactly as logged.
                if (tmpRoverGrid.Length > 3) { tmpRoverGrid = tmpRoverGrid.Substring(0, 4); }

                // The Contains check keeps each activated grid in the list only once, however many
                // contacts were made from it.
                if (!OtherMultiplierLists.RoverGridsActivated.Contains(tmpRoverGrid))
                {
                    OtherMultiplierLists.RoverGridsActivated.Add(tmpRoverGrid);
                }
            }

            // Update grid codes for every band
            OtherMultiplierLists.RefreshListboxForCurrentBand(this, lstGridW6, "6");
            // Only the ten bands that have a list box on the form are refreshed here. HF and
            // millimetre-band entries are rebuilt by AddToList above but have no visible list to
            // update.
            OtherMultiplierLists.RefreshListboxForCurrentBand(this, lstGridW2, "2");
            OtherMultiplierLists.RefreshListboxForCurrentBand(this, lstGridW125, "1.25");
            OtherMultiplierLists.RefreshListboxForCurrentBand(this, lstGridW70, "70");
            OtherMultiplierLists.RefreshListboxForCurrentBand(this, lstGridW33, "33");
            OtherMultiplierLists.RefreshListboxForCurrentBand(this, lstGridW23, "23");
            OtherMultiplierLists.RefreshListboxForCurrentBand(this, lstGridW13, "13");
            OtherMultiplierLists.RefreshListboxForCurrentBand(this, lstGridW9, "9");
            OtherMultiplierLists.RefreshListboxForCurrentBand(this, lstGridW6cm, "6cm");
            OtherMultiplierLists.RefreshListboxForCurrentBand(this, lstGridW3, "3");
        }

        /// <summary>
        /// The incremental form of UpdateMultiplierListsOnLoad for one newly logged contact. It
        /// files the contact under Variables.currentBand, not under the contact's own fldBand, so
        /// it must be called while the band the contact was made on is still selected.
        /// </summary>
        private void UpdateMultiplierListsSingle(VariablesQSORecord qso)
        {
            // Update Rover grid list
            string tmpRoverGrid = qso.fldGridS;
            if (tmpRoverGrid.Length > 3) { tmpRoverGrid = tmpRoverGrid.Substring(0, 4); }
            if (!OtherMultiplierLists.RoverGridsActivated.Contains(tmpRoverGrid))
            {
                OtherMultiplierLists.RoverGridsActivated.Add(tmpRoverGrid);
            }

            // Update lists for HF bands
            if (Variables.currentBand == "160" || Variables.currentBand == "80" || Variables.currentBand == "40" ||
                Variables.currentBand == "20" || Variables.currentBand == "15" || Variables.currentBand == "10") { OtherMultiplierLists.AddSingleToList(Variables.currentBand, qso.fldGridR, this, null); }

            // Update lists for each VHF band
            if (Variables.currentBand == "6") { OtherMultiplierLists.AddSingleToList(Variables.currentBand, qso.fldGridR, this, lstGridW6); }
            // At most one of these band tests can match, so each contact updates exactly one
            // band's list.
            if (Variables.currentBand == "2") { OtherMultiplierLists.AddSingleToList(Variables.currentBand, qso.fldGridR, this, lstGridW2); }
            if (Variables.currentBand == "1.25") { OtherMultiplierLists.AddSingleToList(Variables.currentBand, qso.fldGridR, this, lstGridW125); }
            if (Variables.currentBand == "70") { OtherMultiplierLists.AddSingleToList(Variables.currentBand, qso.fldGridR, this, lstGridW70); }
            if (Variables.currentBand == "33") { OtherMultiplierLists.AddSingleToList(Variables.currentBand, qso.fldGridR, this, lstGridW33); }
            if (Variables.currentBand == "23") { OtherMultiplierLists.AddSingleToList(Variables.currentBand, qso.fldGridR, this, lstGridW23); }
            if (Variables.currentBand == "13") { OtherMultiplierLists.AddSingleToList(Variables.currentBand, qso.fldGridR, this, lstGridW13); }
            if (Variables.currentBand == "9") { OtherMultiplierLists.AddSingleToList(Variables.currentBand, qso.fldGridR, this, lstGridW9); }
            if (Variables.currentBand == "6cm") { OtherMultiplierLists.AddSingleToList(Variables.currentBand, qso.fldGridR, this, lstGridW6cm); }
            if (Variables.currentBand == "3") { OtherMultiplierLists.AddSingleToList(Variables.currentBand, qso.fldGridR, this, lstGridW3); }

            // Update lists for each VHF+ band
            if (Variables.currentBand == "1.25cm" || Variables.currentBand == "6mm" || Variables.currentBand == "4mm" ||
                Variables.currentBand == "2.5mm" || Variables.currentBand == "2mm" || Variables.currentBand == "1mm")
            {
                ListBox dummyList = new ListBox(); // this prevents updating the visible list, which would crash
                OtherMultiplierLists.AddSingleToList(Variables.currentBand, qso.fldGridR, this, dummyList);
            }

            // Create 4 character grids again
            string tmpUserGrid = Variables.userGrid;
            // The master list entry needs the first four characters of both the user's grid and
            // the partner's grid. If either is missing or shorter than four characters, the master
            // list is left unchanged for this contact.
            if (tmpUserGrid != null && tmpUserGrid.Length > 3)
            {
                tmpUserGrid = tmpUserGrid.Substring(0, 4);
                string tmpPartnerGrid = qso.fldGridR;
                if (tmpPartnerGrid != null && tmpPartnerGrid.Length > 3)
                {
                    tmpPartnerGrid = tmpPartnerGrid.Substring(0, 4);

                    // Get Full QSO grid string
                    string tmpFullGridString = Variables.currentBand + "-" + tmpPartnerGrid + "-" + tmpUserGrid;

                    // Add to master grid list, if not already
                    if (!OtherMultiplierLists.MasterMultiplierList.Contains(tmpFullGridString))
                    {
                        OtherMultiplierLists.MasterMultiplierList.Add(tmpFullGridString);
                    }            
                }
            }
        }

        /// <summary>
        /// This handler and the Phone and Digital handlers below share one pattern. The file timer
        /// is stopped while the modal input box is open and started again afterwards, so timer
        /// ticks cannot act while the user is typing.
        /// </summary>
        private void cWToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Disable timer for the duration of displaying the message box and updating the control
            fileTimer.Enabled = false;

            // Get current RST Default
            string strRST = Variables.RSTDefaultCW;

            System.Media.SystemSounds.Beep.Play();
            // Message box with inputbox
            InputBox.Display("CW RST Default?", "Please enter the RST default you would like to use for CW.", ref strRST);
            // InputBox writes the user's text back through the ref argument. An empty reply keeps
            // the previous default instead of clearing it.
            if (strRST.Length > 0) { Variables.RSTDefaultCW = strRST; }

            // Re-Enable filewatcher
            fileTimer.Enabled = true;
        }

        private void phoneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Disable timer for the duration of displaying the message box and updating the control
            fileTimer.Enabled = false;

            // Get current RST Default
            string strRST = Variables.RSTDefaultPH;

            // Message box with inputbox
            System.Media.SystemSounds.Beep.Play();
            // Phone reports have only two digits (readability and strength), which is why this
            // prompt asks for RS instead of RST.
            InputBox.Display("Phone RS Default?", "Please enter the RS default you would like to use for Phone.", ref strRST);
            if (strRST.Length > 0) { Variables.RSTDefaultPH = strRST; }

            // Re-Enable filewatcher
            fileTimer.Enabled = true;
        }

        private void digitalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Disable timer for the duration of displaying the message box and updating the control
            fileTimer.Enabled = false;

            // Get current RST Default
            string strRST = Variables.RSTDefaultDIG;

            // Message box with inputbox
            System.Media.SystemSounds.Beep.Play();
            // The reply is stored in the digital default, which txtEntryRSTR_Enter and
            // txtEntryRSTS_Enter use whenever RigInterface classifies the mode as "DIG".
            InputBox.Display("Digital RST Default?", "Please enter the RST default you would like to use for Digital.", ref strRST);
            if (strRST.Length > 0) { Variables.RSTDefaultDIG = strRST; }

            // Re-Enable filewatcher
            fileTimer.Enabled = true;
        }

        /// <summary>
        /// Runs when focus reaches the received-RST box. It first does the second-field check on
        /// the call sign. It then skips past the field, or fills both the received and the sent RST
        /// with the default for the current mode.
        /// </summary>
        private void txtEntryRSTR_Enter(object sender, EventArgs e)
        {
            // Figure out if this is a second field entry
            MainWorker.SecondFieldEntry(this, txtEntryCall, lblDialogue, lblPossibleDuplicates, lblSmallDialogue);

            // Move past this if not recording RST
            if (Variables.RecordRST == false || (txtEntryRSTR.Text.Length > 0 && Variables.LeapOverRSTFields == true))
            {
                // The focus move is posted with BeginInvoke, so it runs after the current Enter
                // event and focus change have finished, not in the middle of them. The arguments
                // move forward through tab stops, include nested controls and wrap at the end.
                BeginInvoke((MethodInvoker)(() => SelectNextControl(txtEntryRSTR, true, true, true, true)));
            }

            // Fill with default
            else
            {
                // Fill with default
                if (txtEntryRSTR.Text.Length == 0)
                {
                    // PH_CWorDig sorts the current mode into "CW", "PH" or "DIG". For any other
                    // result none of the three lines matches and the field stays empty.
                    if (RigInterface.PH_CWorDig(Variables.currentMode) == "CW") { txtEntryRSTR.Text = Variables.RSTDefaultCW; }
                    if (RigInterface.PH_CWorDig(Variables.currentMode) == "PH") { txtEntryRSTR.Text = Variables.RSTDefaultPH; }
                    if (RigInterface.PH_CWorDig(Variables.currentMode) == "DIG") { txtEntryRSTR.Text = Variables.RSTDefaultDIG; }

                    // If filled with default, also turn to next field
                    if (Variables.LeapOverRSTFields == true)
                    {
                        // The field is skipped only when it was empty and has just received the
                        // default. A report the operator typed in keeps the cursor here.
                        BeginInvoke((MethodInvoker)(() => SelectNextControl(txtEntryRSTR, true, true, true, true)));
                    }
                }

                // Fill Sent RST also
                if (txtEntryRSTS.TextLength == 0)
                {
                    // The sent box is filled here as well, so when the leap-over setting jumps
                    // past both fields, the sent report still gets the default.
                    if (RigInterface.PH_CWorDig(Variables.currentMode) == "CW") { txtEntryRSTS.Text = Variables.RSTDefaultCW; }
                    if (RigInterface.PH_CWorDig(Variables.currentMode) == "PH") { txtEntryRSTS.Text = Variables.RSTDefaultPH; }
                    if (RigInterface.PH_CWorDig(Variables.currentMode) == "DIG") { txtEntryRSTS.Text = Variables.RSTDefaultDIG; }
                }
            }
        }

        /// <summary>
        /// Same skip-or-fill logic as txtEntryRSTR_Enter, applied only to the sent report, and
        /// without the second-field check.
        /// </summary>
        private void txtEntryRSTS_Enter(object sender, EventArgs e)
        {
            // Move past this if not recording RST
            if (Variables.RecordRST == false || (txtEntryRSTS.Text.Length > 0 && Variables.LeapOverRSTFields == true))
            {
                BeginInvoke((MethodInvoker)(() => SelectNextControl(txtEntryRSTS, true, true, true, true)));
            }

            // Fill with default
            else
            {
                if (txtEntryRSTS.Text.Length == 0)
                {
                    if (RigInterface.PH_CWorDig(Variables.currentMode) == "CW") { txtEntryRSTS.Text = Variables.RSTDefaultCW; }
                    if (RigInterface.PH_CWorDig(Variables.currentMode) == "PH") { txtEntryRSTS.Text = Variables.RSTDefaultPH; }
                    if (RigInterface.PH_CWorDig(Variables.currentMode) == "DIG") { txtEntryRSTS.Text = Variables.RSTDefaultDIG; }

                    // If filled with default, also turn to next field
                    if (Variables.LeapOverRSTFields == true)
                    {
                        BeginInvoke((MethodInvoker)(() => SelectNextControl(txtEntryRSTS, true, true, true, true)));
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the menu tick and Variables.LeapOverRSTFields in step. The RST Enter handlers read
        /// only the variable, so both must change together.
        /// </summary>
        private void leapOverRSTFieldToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Just toggle value

            // Switch to off
            if (Variables.LeapOverRSTFields == true)
            {
                leapOverRSTFieldToolStripMenuItem.Checked = false;
                Variables.LeapOverRSTFields = false;
            }

            // Switch to on
            else
            {
                leapOverRSTFieldToolStripMenuItem.Checked = true;
                Variables.LeapOverRSTFields = true;
            }
        }

        /// <summary>
        /// Turning RST recording off also turns leap-over off and greys out its menu item, because
        /// skipping fields has no meaning when RST is not recorded. Turning RST recording back on
        /// makes the item clickable again but leaves leap-over off.
        /// </summary>
        private void recordRSTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Switch to off
            if (Variables.RecordRST == true)
            {
                Variables.RecordRST = false;
                recordRSTToolStripMenuItem.Checked = false;

                // Also, since this is turned off, turn "leap over RST fields" off as well
                leapOverRSTFieldToolStripMenuItem.Checked = false;
                Variables.LeapOverRSTFields = false;
                leapOverRSTFieldToolStripMenuItem.Enabled = false;
            }

            // Switch to on
            else
            {
                Variables.RecordRST = true;
                recordRSTToolStripMenuItem.Checked = true;
                leapOverRSTFieldToolStripMenuItem.Enabled = true;
            }
            // Redraws the exchange labels so they match the new RecordRST setting.
            PopulateExchangeLabels();
        }

        private void lstCountryWorked_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void txtEntrySpcNum_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shows the "new" marker only when the first four characters of the entered grid are a
        /// complete grid square not yet worked on the current band. With two or three characters
        /// the marker stays hidden, because foundCompleteGrid is never set.
        /// </summary>
        private void CheckForNewLabelDisplay()
        {
            FormFunctions.SetControlVisibility(this, lblNew, false);

            if (FormFunctions.ReadControlTextLength(this, txtEntryGrid) > 1)
            {
                int gridLocation = -1;
                bool foundCompleteGrid = false;
                if (FormFunctions.ReadControlTextLength(this, txtEntryGrid) > 3)
                {
                    // Only the four-character square counts, so "FN31pr" is checked as "FN31".
                    string tmpGrid = txtEntryGrid.Text.Substring(0, 4);
                    foundCompleteGrid = true;
                    // HF and millimetre bands are checked against their multiplier lists with
                    // Contains. A hit sets the found marker to 1.
                    if (Variables.currentBand == "160" && OtherMultiplierLists.OtherMultipliers160.Contains(tmpGrid)) gridLocation = 1;
                    if (Variables.currentBand == "80" && OtherMultiplierLists.OtherMultipliers80.Contains(tmpGrid)) gridLocation = 1;
                    if (Variables.currentBand == "40" && OtherMultiplierLists.OtherMultipliers40.Contains(tmpGrid)) gridLocation = 1;
                    if (Variables.currentBand == "20" && OtherMultiplierLists.OtherMultipliers20.Contains(tmpGrid)) gridLocation = 1;
                    if (Variables.currentBand == "15" && OtherMultiplierLists.OtherMultipliers15.Contains(tmpGrid)) gridLocation = 1;
                    if (Variables.currentBand == "10" && OtherMultiplierLists.OtherMultipliers10.Contains(tmpGrid)) gridLocation = 1;
                    // VHF bands are checked by searching their visible list box. FindString
                    // returns the index of the first item that begins with the text, ignoring
                    // case, or -1 (ListBox.NoMatches) when no item does.
                    if (Variables.currentBand == "6") gridLocation = lstGridW6.FindString(tmpGrid);
                    if (Variables.currentBand == "2") gridLocation = lstGridW2.FindString(tmpGrid);
                    if (Variables.currentBand == "1.25") gridLocation = lstGridW125.FindString(tmpGrid);
                    if (Variables.currentBand == "70") gridLocation = lstGridW70.FindString(tmpGrid);
                    if (Variables.currentBand == "33") gridLocation = lstGridW33.FindString(tmpGrid);
                    if (Variables.currentBand == "23") gridLocation = lstGridW23.FindString(tmpGrid);
                    if (Variables.currentBand == "13") gridLocation = lstGridW13.FindString(tmpGrid);
                    if (Variables.currentBand == "9") gridLocation = lstGridW9.FindString(tmpGrid);
                    if (Variables.currentBand == "6cm") gridLocation = lstGridW6cm.FindString(tmpGrid);
                    if (Variables.currentBand == "3") gridLocation = lstGridW3.FindString(tmpGrid);
                    if (Variables.currentBand == "1.25cm" && OtherMultiplierLists.OtherMultipliers125cm.Contains(tmpGrid)) gridLocation = 1;
                    if (Variables.currentBand == "6mm" && OtherMultiplierLists.OtherMultipliers6mm.Contains(tmpGrid)) gridLocation = 1;
                    if (Variables.currentBand == "4mm" && OtherMultiplierLists.OtherMultipliers4mm.Contains(tmpGrid)) gridLocation = 1;
                    if (Variables.currentBand == "2.5mm" && OtherMultiplierLists.OtherMultipliers25mm.Contains(tmpGrid)) gridLocation = 1;
                    if (Variables.currentBand == "2mm" && OtherMultiplierLists.OtherMultipliers2mm.Contains(tmpGrid)) gridLocation = 1;
                    if (Variables.currentBand == "1mm" && OtherMultiplierLists.OtherMultipliers1mm.Contains(tmpGrid)) gridLocation = 1;
                }

                // Worked example: on band "2" with "FN31pr" entered, a list item starting with
                // "FN31" gives an index of 0 or more and the marker stays hidden. If no item
                // matches, the marker is shown. A band with no test above also leaves -1 and shows
                // the marker.
                if (gridLocation > -1) return; // already worked! grid was found
                if (foundCompleteGrid) { FormFunctions.SetControlVisibility(this, lblNew, true); } // not worked! And we have a complete grid
            }
        }

        /// <summary>
        /// Esc and the Clear button go through the same reset, EscReset.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            EscReset();
        }

        /// <summary>
        /// Polls the Winkeyer while a CW message is set to repeat. When the keyer is no longer
        /// busy, this timer stops itself and hands over to LooptimerDelay, which waits the repeat
        /// gap.
        /// </summary>
        private void tmrWinkeyStatus_Tick(object sender, EventArgs e)
        {
            try
            {
                // Forces a 50 ms polling interval whatever interval the timer was started with.
                if (tmrWinkeyStatus.Interval != 50) { tmrWinkeyStatus.Interval = 50; }

                // If repeating has been turned off, the timer stops itself and does nothing more.
                if (CW.RepeatOn == false) { tmrWinkeyStatus.Enabled = false; return; }

                // Message is finished if winkeyer is not busy
                if (Winkey.WKStatus == 0)
                {
                    // re-enable message
                    tmrWinkeyStatus.Enabled = false;
                    // CW.RepeatDelay is in seconds and the timer needs milliseconds, so a delay of
                    // 2.5 gives 2500.
                    LooptimerDelay.Interval = Convert.ToInt32(CW.RepeatDelay * 1000);
                    LooptimerDelay.Enabled = true;
                }
            }

            catch { }
        }

        private void lstGridW6_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void txtEntryNameR_TextChanged(object sender, EventArgs e)
        {
        }

        private void lblBand_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Every band header is first reset to the background of lblRecentContacts, and then only
        /// the current band's header is painted crimson. On HF and millimetre bands no header is
        /// highlighted.
        /// </summary>
        private void ColorDXLabelHeadersForCurrentBand()
        {
            lbl6.BackColor = lblRecentContacts.BackColor;
            lbl2.BackColor = lblRecentContacts.BackColor;
            lbl125.BackColor = lblRecentContacts.BackColor;
            lbl70.BackColor = lblRecentContacts.BackColor;
            lbl33.BackColor = lblRecentContacts.BackColor;
            lbl23.BackColor = lblRecentContacts.BackColor;
            lbl13.BackColor = lblRecentContacts.BackColor;
            lbl9.BackColor = lblRecentContacts.BackColor;
            lbl6cm.BackColor = lblRecentContacts.BackColor;
            lbl3.BackColor = lblRecentContacts.BackColor;

            if (Variables.currentBand == "6") { lbl6.BackColor = System.Drawing.Color.Crimson; }
            if (Variables.currentBand == "2") { lbl2.BackColor = System.Drawing.Color.Crimson; }
            if (Variables.currentBand == "1.25") { lbl125.BackColor = System.Drawing.Color.Crimson; }
            if (Variables.currentBand == "70") { lbl70.BackColor = System.Drawing.Color.Crimson; }
            if (Variables.currentBand == "33") { lbl33.BackColor = System.Drawing.Color.Crimson; }
            if (Variables.currentBand == "23") { lbl23.BackColor = System.Drawing.Color.Crimson; }
            if (Variables.currentBand == "13") { lbl13.BackColor = System.Drawing.Color.Crimson; }
            if (Variables.currentBand == "9") { lbl9.BackColor = System.Drawing.Color.Crimson; }
            if (Variables.currentBand == "6cm") { lbl6cm.BackColor = System.Drawing.Color.Crimson; }
            if (Variables.currentBand == "3") { lbl3.BackColor = System.Drawing.Color.Crimson; }
        }

        /// <summary>
        /// This handler and the other header clicks below share one pattern. Each sets the band,
        /// runs the common band-change actions, ticks the matching band menu item and returns focus
        /// to the call-sign box, ready for the next contact.
        /// </summary>
        private void lbl6_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "6";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand6, true);
            txtEntryCall.Focus();
        }

        private void lbl2_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "2";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand2, true);
            txtEntryCall.Focus();
        }

        private void lbl125_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "1.25";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand125, true);
            txtEntryCall.Focus();
        }

        private void lbl70_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "70";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand70, true);
            txtEntryCall.Focus();
        }

        private void lbl33_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "33";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand33, true);
            txtEntryCall.Focus();
        }

        private void lbl23_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "23";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand23, true);
            txtEntryCall.Focus();
        }

        private void lbl13_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "13";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand13, true);
            txtEntryCall.Focus();
        }

        private void lbl9_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "9";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand9, true);
            txtEntryCall.Focus();
        }

        private void lbl6cm_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "6cm";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand6cm, true);
            txtEntryCall.Focus();
        }

        private void lbl3_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "3";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand3, true);
            txtEntryCall.Focus();
        }

        /// <summary>
        /// Shared by every band list box. It copies the clicked grid into the grid entry box, which
        /// fires txtEntryGrid_TextChanged. It then clears the highlight, so the list shows no
        /// lasting selection.
        /// </summary>
        private void ProcessLstGridClick(object sender)
        {
            ListBox clickedListbox = (ListBox)sender;
            // An empty list has no item to copy, so in that case the click only moves focus.
            if (clickedListbox.Items.Count > 0)
            {
                txtEntryGrid.Text = clickedListbox.Text;
                clickedListbox.ClearSelected();
            }
            txtEntryCall.Focus();
        }

        private void lstGridW6_Click(object sender, EventArgs e)
        {
            ProcessLstGridClick(sender);
        }

        private void lstGridW2_Click(object sender, EventArgs e)
        {
            ProcessLstGridClick(sender);
        }

        private void lstGridW125_Click(object sender, EventArgs e)
        {
            ProcessLstGridClick(sender);
        }

        private void lstGridW70_Click(object sender, EventArgs e)
        {
            ProcessLstGridClick(sender);
        }

        private void lstGridW33_Click(object sender, EventArgs e)
        {
            ProcessLstGridClick(sender);
        }

        private void lstGridW23_Click(object sender, EventArgs e)
        {
            ProcessLstGridClick(sender);
        }

        private void lstGridW13_Click(object sender, EventArgs e)
        {
            ProcessLstGridClick(sender);
        }

        private void lstGridW9_Click(object sender, EventArgs e)
        {
            ProcessLstGridClick(sender);
        }

        private void lstGridW6cm_Click(object sender, EventArgs e)
        {
            ProcessLstGridClick(sender);
        }

        private void lstGridW3_Click(object sender, EventArgs e)
        {
            ProcessLstGridClick(sender);
        }

        /// <summary>
        /// Builds the 255 map labels once, in column-major order. Each label stores its grid text
        /// in MainWorker.lblSecAbbr at the same index as the control in lblSecCtl.
        /// </summary>
        private void CreateGridLabelControls()
        {
            // Set the map center to the user's position if needed
            if (MapCenterLatitude == -999)
            {
                MapCenterLatitude = Variables.userLatitude;
                MapCenterLongitude = Variables.userLongitude;
            }

            // Label for each grid
            for (int c = 0; c < 15; c++)
            {
                // The 15 x 17 map makes 255 labels. The loop in chkViewBandsModes_CheckedChanged indexes
                // exactly 255 entries of MainWorker.lblSecCtl, so changing either bound here must
                // change that count too.
                for (int r = 0; r < 17; r++)
                {
                    var lblGrid = new Label();
                    lblGrid.Name = "lblSecGrid" + c.ToString() + r.ToString();
                    lblGrid.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, this.Font.Unit);
                    // Grid columns step 2 degrees of longitude and rows 1 degree of latitude,
                    // which matches one four-character grid square. Column 7 and row 8 are the map
                    // centre, so c=0 lands 14 degrees west of the centre (the left of the map) and
                    // c=14 lands 14 degrees east. Likewise r=0 lands 8 degrees north and r=16
                    // lands 8 degrees south.
                    lblGrid.Text = GridFunctions.DetermineGridsquareFromLongAndLat(MapCenterLongitude + (c - 7) * -2, MapCenterLatitude + (r - 8) * -1);
                    // Each cell is 79 by 30 pixels, inset 10 pixels from labelSectionTop. For
                    // example, c=2 and r=3 place the label 168 pixels right of and 100 pixels
                    // below labelSectionTop's corner.
                    lblGrid.Left = labelSectionTop.Left + (c * 79) + 10;
                    lblGrid.Top = labelSectionTop.Top + (r * 30) + 10;
                    lblGrid.Width = 79;
                    lblGrid.Height = 30;
                    lblGrid.ForeColor = System.Drawing.Color.DarkRed;
                    lblGrid.BackColor = this.BackColor;
                    lblGrid.Visible = true;
                    // The click and hover handlers read the label's Text when the event fires, so
                    // they follow the grid names that UpdateGridLabels writes in later.
                    lblGrid.Click += (sender, e) => TuneToLastSpotAfterLblSectionClick(((Label)sender).Text);
                    lblGrid.MouseHover += (sender, e) => DisplaySpotOnMouseHover(((Label)sender).Text);
                    MainWorker.lblSecCtl[MainWorker.SectionCounter] = lblGrid;
                    // The post-increment comes after both arrays are written, so the control and
                    // its grid text share one index before the counter moves on.
                    MainWorker.lblSecAbbr[MainWorker.SectionCounter++] = lblGrid.Text;
                    this.Controls.Add(lblGrid);
                }
            }
        }

        /// <summary>
        /// Renames the existing map labels for the current centre instead of creating new ones. It
        /// then clears all map colours and recolours worked grids. Here cnt equals c*17 + r, so c=2
        /// and r=3 is index 37.
        /// </summary>
        private void UpdateGridLabels()
        {
            txtEntryCall.Focus();

            // Color Grids worked
            int cnt = 0;

            // Sets the same -999 default as CreateGridLabelControls, in case the map is redrawn
            // before a centre has been set.
            if (MapCenterLatitude == -999)
            {
                MapCenterLatitude = Variables.userLatitude;
                MapCenterLongitude = Variables.userLongitude;
            }

            // Label for each grid
            for (int c = 0; c < 15; c++)
            {
                for (int r = 0; r < 17; r++)
                {
                    // Uses the same longitude and latitude formula as CreateGridLabelControls. The
                    // two must stay identical, or labels and their grids would drift apart.
                    string tmpGrid = GridFunctions.DetermineGridsquareFromLongAndLat(MapCenterLongitude + (c - 7) * -2, MapCenterLatitude + (r - 8) * -1);
                    MainWorker.lblSecCtl[cnt].Text = tmpGrid;
                    MainWorker.lblSecAbbr[cnt] = tmpGrid;

                    cnt += 1;
                }
            }

            // Clear colors
            OtherMultiplierLists.ResetSectionColors(this);

            // Apply colors
            OtherMultiplierLists.ColorSectionsOnLoad(this);
        }

        /// <summary>
        /// Each arrow button shifts the map by exactly one grid square: 1 degree of latitude, or 2
        /// degrees of longitude.
        /// </summary>
        private void btnNorth_Click(object sender, EventArgs e)
        {
            MapCenterLatitude += 1;
            UpdateGridLabels();
            txtEntryCall.Focus();
        }

        private void btnWest_Click(object sender, EventArgs e)
        {
            // In this code longitude grows toward the west, as the label formula shows, so moving
            // west adds 2.
            MapCenterLongitude += 2;
            UpdateGridLabels();
            txtEntryCall.Focus();
        }

        private void btnEast_Click(object sender, EventArgs e)
        {
            // Moving east subtracts 2 because longitude grows toward the west here.
            MapCenterLongitude -= 2;
            UpdateGridLabels();
            txtEntryCall.Focus();
        }

        private void btnSouth_Click(object sender, EventArgs e)
        {
            MapCenterLatitude -= 1;
            UpdateGridLabels();
            txtEntryCall.Focus();
        }

        /// <summary>
        /// Switches the shared screen area between the per-band list view and the grid map. The map
        /// labels are always set opposite to the checkbox.
        /// </summary>
        private void chkViewBandsModes_CheckedChanged(object sender, EventArgs e)
        {
            txtEntryCall.Focus();

            // Put value in variable
            Variables.ShowBands = chkViewBandsModes.Checked;

            // Show multiplier lists for each band
            lstGridW6.Visible = chkViewBandsModes.Checked;
            lstGridW2.Visible = chkViewBandsModes.Checked;
            lstGridW125.Visible = chkViewBandsModes.Checked;
            lstGridW70.Visible = chkViewBandsModes.Checked;
            lstGridW33.Visible = chkViewBandsModes.Checked;
            lstGridW23.Visible = chkViewBandsModes.Checked;
            lstGridW13.Visible = chkViewBandsModes.Checked;
            lstGridW9.Visible = chkViewBandsModes.Checked;
            lstGridW6cm.Visible = chkViewBandsModes.Checked;
            lstGridW3.Visible = chkViewBandsModes.Checked;
            lbl6.Visible = chkViewBandsModes.Checked;
            lbl2.Visible = chkViewBandsModes.Checked;
            lbl125.Visible = chkViewBandsModes.Checked;
            lbl70.Visible = chkViewBandsModes.Checked;
            lbl33.Visible = chkViewBandsModes.Checked;
            lbl23.Visible = chkViewBandsModes.Checked;
            lbl13.Visible = chkViewBandsModes.Checked;
            lbl9.Visible = chkViewBandsModes.Checked;
            lbl6cm.Visible = chkViewBandsModes.Checked;
            lbl3.Visible = chkViewBandsModes.Checked;
            lblStatus6.Visible = chkViewBandsModes.Checked;
            lblStatus2.Visible = chkViewBandsModes.Checked;
            lblStatus125.Visible = chkViewBandsModes.Checked;
            lblStatus70.Visible = chkViewBandsModes.Checked;
            lblStatus33.Visible = chkViewBandsModes.Checked;
            lblStatus23.Visible = chkViewBandsModes.Checked;
            lblStatus13.Visible = chkViewBandsModes.Checked;
            lblStatus9.Visible = chkViewBandsModes.Checked;
            lblStatus6cm.Visible = chkViewBandsModes.Checked;
            lblStatus3.Visible = chkViewBandsModes.Checked;

            // Show grid labels
            for (int a = 0; a < 255; a++)
            {
                // Checked shows the band lists and hides the whole map; unchecked does the
                // reverse.
                if (chkViewBandsModes.Checked) { MainWorker.lblSecCtl[a].Visible = false; }
                else { MainWorker.lblSecCtl[a].Visible = true; }
            }

            // Message Box
            if (chkViewBandsModes.Checked && DupeCheckVHF.CQVHFForScoring(Variables.userOther1) == "CQ World Wide VHF" && OtherMultiplierLists.RoverGridsActivated.Count > 1 && ShowMessageboxBandList == false)
            {
                // The notice appears at most once, and only in the CQ World Wide VHF contest when
                // more than one grid has been activated. ShowMessageboxBandList records that it
                // has been seen. The file timer is paused while the modal box is open.
                fileTimer.Enabled = false;
                MessageBox.Show("For CQ World Wide VHF, since grid multipliers are counted for every grid you activate, only multipliers " +
                    "worked in your current grid as entered in Setup are listed.", "Displaying Multipliers in Current Grid", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                ShowMessageboxBandList = true;

                fileTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Refreshes the "new" marker on every edit. Once the entry holds at least four characters,
        /// it also shows the bearing and distance to the user and can plot the station on the world
        /// map. Any exception, such as one raised while converting a partly typed grid, is
        /// discarded and the labels keep their earlier values.
        /// </summary>
        private void txtEntryGrid_TextChanged(object sender, EventArgs e)
        {
            try
            {
                CheckForNewLabelDisplay();

                // Old grid to distance function
                if (txtEntryGrid.TextLength > 3)
                {
                    // Calculate latitude and longitude
                    double dtmpLat = GridFunctions.ConvertGridToLatitude(txtEntryGrid.Text);
                    // The partner's position comes first in the argument lists below, so the
                    // bearing and distance are measured from the partner's grid to the user.
                    double dtmpLon = GridFunctions.ConvertGridToLongitude(txtEntryGrid.Text);

                    // Calculate Reverse bearing
                    lblFormBearing.Text = "Bearing: " + MainWorker.CalculateBearing(dtmpLat, dtmpLon, Variables.userLatitude, Variables.userLongitude).ToString("N0");

                    // Calculate distance
                    lblFormMiles.Text = "Miles: " + MainWorker.CalculateDistance(dtmpLat, dtmpLon, Variables.userLatitude, Variables.userLongitude).ToString("N0");

                    // Calculate km if 10G
                    if (Variables.userOther1 == "ARRL-10 GHz" || Variables.userOther1 == "ARRL-222")
                    {
                        // In these two contests, once the grid has six or more characters, the
                        // miles text is replaced by a kilometre score from ScoreDistanceARRL10G.
                        if (txtEntryGrid.TextLength > 5)
                        {
                            // The score is measured against the user's grid as entered in Setup,
                            // not against the stored latitude and longitude.
                            lblFormMiles.Text = "Kilometers: " + OtherMultiplierLists.ScoreDistanceARRL10G(Variables.currentBand, txtEntryGrid.Text, Variables.userGrid).ToString();
                        }
                    }

                    // Plot on world map
                    if (TelvalinExtensions.IsWorldMapActive && txtEntryCall.TextLength > 0 && txtEntryGrid.Text.Length > 3)
                    {
                        if (txtEntryGrid.TextLength == 4)
                        {
                            // A four-character square alone would convert to one corner of the
                            // square. Adding the subsquare letters "ll" picks a point near its
                            // middle, which gives a better pin position.
                            dtmpLat = GridFunctions.ConvertGridToLatitude(txtEntryGrid.Text + "ll");
                            dtmpLon = GridFunctions.ConvertGridToLongitude(txtEntryGrid.Text + "ll");
                        }
                        // The longitude is negated because this code counts west as positive,
                        // while the map expects the usual sign.
                        MiscellaneousFunctions.PlotLocationOnWorldMap(dtmpLat, dtmpLon * -1, txtEntryCall.Text, true, 900000, false, false, false, "red-pin.png", RigInterface.strFrequency, Variables.currentBand, Variables.currentMode);
                    }
                }
            }
            catch { }
        }
        
        /// <summary>
        /// Writes hover statistics for one band into lblPossibleDuplicates: the number of grids
        /// worked and the number of logged contacts on that band. For example, it might show "Band
        /// = 2", "Grids = 14" and "QSOs = 37" on three lines.
        /// </summary>
        private void GridAndSectionCount(string band)
        {
            string gridCount = "";
            int QSOCount = 0;
            for (int i = 0; i < QSOList.QSOlist.Count; i++)
            {
                // The contact count scans the whole log on each hover. The grid count reads the
                // size of the band's multiplier list.
                if (QSOList.QSOlist[i].fldBand == band) { QSOCount += 1; }

            }
            // Only the ten VHF list bands are mapped. For any other band the grid count stays
            // empty.
            if (band == "6") gridCount = OtherMultiplierLists.OtherMultipliers6.Count.ToString();
            if (band == "2") gridCount = OtherMultiplierLists.OtherMultipliers2.Count.ToString();
            if (band == "1.25") gridCount = OtherMultiplierLists.OtherMultipliers125.Count.ToString();
            if (band == "70") gridCount = OtherMultiplierLists.OtherMultipliers70.Count.ToString();
            if (band == "33") gridCount = OtherMultiplierLists.OtherMultipliers33.Count.ToString();
            if (band == "23") gridCount = OtherMultiplierLists.OtherMultipliers23.Count.ToString();
            if (band == "13") gridCount = OtherMultiplierLists.OtherMultipliers13.Count.ToString();
            if (band == "9") gridCount = OtherMultiplierLists.OtherMultipliers9.Count.ToString();
            if (band == "6cm") gridCount = OtherMultiplierLists.OtherMultipliers6cm.Count.ToString();
            if (band == "3") gridCount = OtherMultiplierLists.OtherMultipliers3.Count.ToString();


            lblPossibleDuplicates.Text = "Band = " + band + "\r\nGrids = " + gridCount + "\r\nQSOs = " + QSOCount.ToString();
        }
        /// <summary>
        /// This handler and the other header hovers below share one pattern: each passes its band
        /// name to GridAndSectionCount.
        /// </summary>
        private void lbl6_MouseHover(object sender, EventArgs e)
        {
            GridAndSectionCount("6");
        }

        private void lbl2_MouseHover(object sender, EventArgs e)
        {
            GridAndSectionCount("2");
        }

        private void lbl125_MouseHover(object sender, EventArgs e)
        {
            GridAndSectionCount("1.25");
        }

        private void lbl70_MouseHover(object sender, EventArgs e)
        {
            GridAndSectionCount("70");
        }

        private void lbl33_MouseHover(object sender, EventArgs e)
        {
            GridAndSectionCount("33");
        }

        private void lbl23_MouseHover(object sender, EventArgs e)
        {
            GridAndSectionCount("23");
        }

        private void lbl13_MouseHover(object sender, EventArgs e)
        {
            GridAndSectionCount("13");
        }

        private void lbl9_MouseHover(object sender, EventArgs e)
        {
            GridAndSectionCount("9");
        }

        private void lbl6cm_MouseHover(object sender, EventArgs e)
        {
            GridAndSectionCount("6cm");
        }

        private void lbl3_MouseHover(object sender, EventArgs e)
        {
            GridAndSectionCount("3");
        }
    }
}
