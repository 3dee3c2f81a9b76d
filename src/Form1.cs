/*
 * Handles the main logging form's events for DX spots, band and mode stepping, the startup
 * sequence, CW timing and menu toggles. Clicking a spot or a section label copies a call into the
 * entry box and, if the rig is being polled, retunes it through RigInterface. NeededSpotCheck
 * compares a spot's comment with the section abbreviations in MainWorker.lblSecAbbr and with that
 * band's multiplier list, then colours the matching label and plays a sound. Several handlers turn
 * fileTimer off while a modal dialog is open and turn it back on afterwards. Most handlers finish
 * by putting focus back on txtEntryCall so the operator can keep typing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Media;

namespace ZalleDor
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Fills the entry boxes from the selected DX spot row. The call comes from sub-item 1, the
        /// frequency from sub-item 2 and the dialogue text from sub-items 1, 3 and 2. The rig is
        /// retuned, and mode and band are set from the frequency. Any exception is swallowed, so a
        /// row with fewer than four sub-items leaves the form partly updated and reports nothing.
        /// </summary>
        private void lvDXSpot_Click(object sender, EventArgs e)
        {
            try
            {
                // The old entry is cleared before anything else, so clicking a spot always starts
                // a fresh entry, even when no row is selected.
                ClearLocalAllEntryTextBoxes();
                txtEntryCall.Focus();
                lblDialogue.BackColor = Color.FromArgb(0, 192, 192);
                if (lvDXSpot.SelectedItems.Count > 0)
                {
                    txtEntryCall.Text = lvDXSpot.SelectedItems[0].SubItems[1].Text;
                    // Putting the caret after the last character lets the operator keep typing
                    // onto the call without overwriting it.
                    txtEntryCall.SelectionLength = 0;
                    txtEntryCall.SelectionStart = txtEntryCall.TextLength;
                    lblDialogue.Text = lvDXSpot.SelectedItems[0].SubItems[1].Text + ": " + lvDXSpot.SelectedItems[0].SubItems[3].Text + " on " + lvDXSpot.SelectedItems[0].SubItems[2].Text + "!";
                    double freqToTuneTo = 0;
                    // If the frequency does not parse, freqToTuneTo stays 0. The rig is then not
                    // tuned, the frequency box is not filled, and the band and mode stay as they
                    // are.
                    if (!double.TryParse(lvDXSpot.SelectedItems[0].SubItems[2].Text, out freqToTuneTo) || freqToTuneTo <= 0)
                        return;
                    // The rig is retuned only while it is being polled. Without polling, the form
                    // fields are still filled from the spot.
                    if (RigInterface.PollingRig && freqToTuneTo > 0.0)
                        RigInterface.ChangeFrequency(freqToTuneTo, true, false);

                    // SSB is the starting guess that is passed to DetermineMode.
                    string bm = "SSB";  //bm = bandmode, all for main form but bm to be inexact, only automate SSB or CW
                    bm = RigInterface.DetermineMode(freqToTuneTo, bm, false); //determine mode (separate function for tuning window also, not sure if applicable here since this just fills the main form box)
                    // Any mode except CW collapses to SSB, so the mode box only ever gets "CW" or
                    // "SSB" here, apart from the 160 case below.
                    if (bm != "CW")
                        bm = "SSB";  //don't have RTTY, DIGI or FM in this software, so default to SSB or CW
                    Variables.currentBand = BandSectionStateLookup.BandFromFrequency(freqToTuneTo.ToString());  //want to know the band, not let it default to wrong one since mode 50 is the same as mode 52 on many rigs (VHF vs UHF)
                    // On band "160" the mode already in Variables.currentMode is kept, whatever
                    // the frequency says.
                    if (Variables.currentBand == "160")  //keep the current mode on 160
                        bm = Variables.currentMode;
                    Variables.currentMode = bm;
                    FormFunctions.SetTextToControl(this, txtEntryMode, bm, 0, true);
                    FormFunctions.SetTextToControl(this, txtEntryBand, Variables.currentBand, 0, true);
                    // CompletedBandMapClicking runs after mode and band are written to their boxes
                    // and before the frequency box is filled.
                    CompletedBandMapClicking();

                    // The frequency is written with five decimals, for example 14.025 becomes
                    // "14.02500". With the "N" format it also gets the culture's group separators.
                    if (freqToTuneTo > 0.0)
                        FormFunctions.SetTextToControl(this, txtEntryFrequency, freqToTuneTo.ToString("N5"), 0, true);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Saves the filter flag first and then rebuilds listView1, so the new list follows the new
        /// setting.
        /// </summary>
        private void chkListCurrentBandOnly_CheckedChanged(object sender, EventArgs e)
        {
            MainWorker.ListCurrentBandOnly = chkListCurrentBandOnly.Checked;
            MainWorker.ListCallsInMainList(this, listView1, -1);
            txtEntryCall.Focus();
        }

        /// <summary>
        /// Asks for part of a call and lists every earlier contact that matches it.
        /// </summary>
        private void btnFind_Click(object sender, EventArgs e)
        {
            // fileTimer is stopped while the modal input box is open and restarted afterwards,
            // whether the user cancels or not.
            fileTimer.Enabled = false;
            string input = "";
            SystemSounds.Asterisk.Play();
            // Nothing is searched when the user cancels or leaves the box empty. Otherwise the
            // text is upper-cased before the search.
            if (InputBox.Display("Call Sign Search", "Please enter any part of the call sign you are searching for such as the suffix, prefix or whole call.  All partial matches will be returned.", ref input) != DialogResult.Cancel)
                if (input.Length > 0)
                    DupeCheckVHF.ListPrevousContactsIncludingPartials(input.ToUpper(), listView1);
            fileTimer.Enabled = true;
            txtEntryCall.Focus();
        }

        private void listPreviousContactsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Flips the menu check in code and then copies the new state into
            // Variables.ListPreviousMatchesOnCallTab.
            if (listPreviousContactsToolStripMenuItem.Checked)
                listPreviousContactsToolStripMenuItem.Checked = false;
            else
                listPreviousContactsToolStripMenuItem.Checked = true;
            Variables.ListPreviousMatchesOnCallTab = listPreviousContactsToolStripMenuItem.Checked;
        }

        private void configureToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MainWorker.telnetWorker.ShowDXSpottingForm();
        }

        /// <summary>
        /// A one-shot startup step. It runs once the form has loaded, so dialogs and owned windows
        /// open over a form that is already shown.
        /// </summary>
        private void tmrOnStartAfterLoad_Tick(object sender, EventArgs e)
        {
            Application.DoEvents();
            // The timer turns itself off straight away so the startup steps run only once.
            tmrOnStartAfterLoad.Enabled = false;
            lblDialogue.Text = "";
            Application.DoEvents();
            bool shutdown = false;
            // When the saved password status differs from the value compared here, the splash
            // dialog is shown before anything else starts.
            if (Variables.userPasswordStatus != "5.3")
            {
                fileTimer.Enabled = false;
                frmSplash f = new frmSplash();
                // Any result other than Abort saves the settings and restarts fileTimer. Abort
                // ends the program.
                if (f.ShowDialog() != System.Windows.Forms.DialogResult.Abort)
                {
                    MainWorker.SaveSettings();
                    fileTimer.Enabled = true;
                }
                else
                {
                    // Application.Exit returns to this method, so this flag is what stops the
                    // remaining startup steps from running.
                    shutdown = true;
                    System.Windows.Forms.Application.Exit();
                }
            }

            if (!shutdown)
            {
                // The telnet connection opens before the optional setup form, so DX spots can
                // already arrive while the setup form is open.
                MainWorker.telnetWorker.OpenTelnet();
                if (Variables.userShowSettingsFormOnStartup)
                {
                    Application.DoEvents();
                    ShowSetupForm();
                }
                // The SCP settings must be loaded before SCPEnabled and showResultsOnSeperateForm
                // are read just below.
                SuperCheckPartial.LoadSettings();
                if (SuperCheckPartial.SCPEnabled)
                    SuperCheckPartial.OpenSCPFile();
                if (SuperCheckPartial.SCPEnabled && SuperCheckPartial.showResultsOnSeperateForm)
                {
                    // Each owned window is shown without blocking. Focus is then returned to the
                    // call box because a newly shown window takes it.
                    frmSCP f = new frmSCP(this.txtEntryCall);
                    f.Owner = this;
                    f.Show();
                    txtEntryCall.Focus();
                }
                // rtbSuperCP takes the exact position and size of lblPossibleDuplicates, so the
                // two overlap in the same spot.
                rtbSuperCP.Location = lblPossibleDuplicates.Location;
                rtbSuperCP.Size = lblPossibleDuplicates.Size;
                // The band map opens only if the DX spot list is visible. It gets the entry boxes
                // so it can fill them directly.
                if (Variables.ShowBandMapOnStart && lvDXSpot.Visible)
                {
                    frmBandMap f = new frmBandMap(this.txtEntryCall, this.txtEntryFrequency, this.txtEntryDate, this.txtEntryTimeOn, this.txtEntryBand, this.txtEntryMode, this.txtEntryNameR, this.txtEntryComments, this.txtEntryState, this.txtEntryCountyR);
                    f.Owner = this;
                    f.Show();
                    txtEntryCall.Focus();
                }
                if (Variables.ShowFrequencyChangeFormOnStart)
                {
                    frmFrequencyChange f = new frmFrequencyChange(txtEntryCall);
                    f.Owner = this;
                    f.Show();
                    txtEntryCall.Focus();
                }
                if (CW.ShowMiniOnStartup)
                {
                    frmCWMini f = new frmCWMini(txtEntryCall, lblSmallDialogue);
                    f.Owner = this;
                    f.Show();
                    txtEntryCall.Focus();
                }
                if (Variables.ShowSeparateDXFormOnStart && lvDXSpot.Visible)
                    ShowSeparateDXForm();
                if (Variables.DisplayDXSpotsSumGraphOnStartUp)
                {
                    // Reuses the menu handler, passing on this timer's sender and event arguments.
                    dXSpotsSummaryGraphToolStripMenuItem_Click(sender, e);
                    txtEntryCall.Focus();
                }
                if (Variables.ShowBands)  //binded to a few things concerning mode string on load so mode letter shows on lbl
                    chkViewBandsModes.Checked = true;
                lblDialogue.Text = "Ready to begin!\r\n\r\nPlease select your band and mode from the menu options!";
                // When the solar eclipse option is selected, the band view for that event is
                // shown.
                if (Variables.userOther1 == "Solar Eclipse QSO Party")  //this is the only way the mask is balanced, so no need to restore to default masks
                    ShowSolarEclipseBands();

                // MainWorker's startup work runs last, after every window and setting above has
                // been set up.
                MainWorker.OnStartAfterLoad(this, lblDialogue, lblPossibleDuplicates, lblOperatingTime, lblBand, lblMode, lblRecentContacts, lblScore);  //Calling this here so it can first finish loading the form, then run this option
            }
        }

        /// <summary>
        /// Returns "Needed Spot!" when the spot comment names a section (from
        /// MainWorker.lblSecAbbr) that is not yet in the multiplier list for the spot's band, else
        /// "". Only the first needed section out of 255 is acted on, because the loop returns on
        /// the first one; sections already worked on that band are passed over.
        /// </summary>
        private string NeededSpotCheck(VariablesDXSpotRecord dx)
        {
            // The comment is upper-cased so the section match does not depend on letter case.
            string lastSpot = dx.dxComments.ToUpper();
            string needed = "";
            // A comment containing any of these words (for example "PSE QSL" or "SPOTTED") ends
            // the check at once. It returns "" and plays neither sound.
            if (lastSpot.IndexOf("NEED") > -1 || lastSpot.IndexOf("SPOT") > -1 || lastSpot.IndexOf("POST") > -1 || lastSpot.IndexOf("PSE") > -1 || lastSpot.IndexOf("PLEASE") > -1)
                return needed;

            // Reads indexes 0 to 254 of MainWorker.lblSecAbbr and lblSecCtl, so both arrays must
            // have at least 255 entries.
            for (int i = 0; i < 255; i++)
            {
                bool neededFound = false;
                // The band is worked out again from the spot's frequency on every pass. The switch
                // below needs it to pick a multiplier list.
                string multBand = BandSectionStateLookup.BandFromFrequency(dx.dxFrequency);
                if (StringFunctions.InStringSpaceBeginningEndCheck(lastSpot, MainWorker.lblSecAbbr[i]))
                {
                    // Only these band strings have a multiplier list. For example, if the band
                    // comes back as "2" and the comment holds a section missing from
                    // OtherMultipliers2, that section is needed. Any other band string never marks
                    // a section as needed.
                    switch (multBand)
                    {
                        case "6":
                            if (!OtherMultiplierLists.OtherMultipliers6.Contains(MainWorker.lblSecAbbr[i]))
                                neededFound = true;
                            break;
                        case "2":
                            if (!OtherMultiplierLists.OtherMultipliers2.Contains(MainWorker.lblSecAbbr[i]))
                                neededFound = true;
                            break;
                        case "1.25":
                            if (!OtherMultiplierLists.OtherMultipliers125.Contains(MainWorker.lblSecAbbr[i]))
                                neededFound = true;
                            break;
                        case "70":
                            if (!OtherMultiplierLists.OtherMultipliers70.Contains(MainWorker.lblSecAbbr[i]))
                                neededFound = true;
                            break;
                        case "33":
                            if (!OtherMultiplierLists.OtherMultipliers33.Contains(MainWorker.lblSecAbbr[i]))
                                neededFound = true;
                            break;
                        case "23":
                            if (!OtherMultiplierLists.OtherMultipliers23.Contains(MainWorker.lblSecAbbr[i]))
                                neededFound = true;
                            break;
                        case "13":
                            if (!OtherMultiplierLists.OtherMultipliers13.Contains(MainWorker.lblSecAbbr[i]))
                                neededFound = true;
                            break;
                        case "9":
                            if (!OtherMultiplierLists.OtherMultipliers9.Contains(MainWorker.lblSecAbbr[i]))
                                neededFound = true;
                            break;
                        case "6cm":
                            if (!OtherMultiplierLists.OtherMultipliers6cm.Contains(MainWorker.lblSecAbbr[i]))
                                neededFound = true;
                            break;
                        case "3":
                            if (!OtherMultiplierLists.OtherMultipliers3.Contains(MainWorker.lblSecAbbr[i]))
                                neededFound = true;
                            break;
                    }
                }

                if (neededFound)
                {
                    // The dialogue text and the needed-spot sound both depend on
                    // PlayNeededSpotAudio. The label colouring and the return value do not.
                    if(MainWorker.telnetWorker.PlayNeededSpotAudio())
                    { 
                        FormFunctions.SetTextToControl(this, lblDialogue, "Needed Spot: " + MainWorker.lblSecAbbr[i] + "!\r\n" + dx.dxCall + ": " + dx.dxFrequency + "\r\n\r\nClick the section label " + MainWorker.lblSecAbbr[i] + " to tune your rig automatically!", 0, true);
                        MainWorker.PlayNeededSpotSound();
                    }
                    if (multBand == Variables.currentBand)//don't highlight the red if spot is on a different band tab
                        MainWorker.lblSecCtl[i].ForeColor = Variables.MultiplierColorNeededSpot;
                    return "Needed Spot!";
                }
            }
            // Reached only when no named section was needed, so a needed spot never also plays the
            // general DX sound.
            if (MainWorker.telnetWorker.PlayDXAudio())
                MainWorker.PlayDXSound();
            return "";  //done checking spots, i is at not found on any, and above it rang a needed spot if it found one, this function doesn't do any automation other than playing a sound at the end
        }

        /// <summary>
        /// Puts back the "remaining" colour on the first section named in t whose label is still in
        /// the needed-spot colour. Sections named in t whose label has another colour are passed
        /// over.
        /// </summary>
        private void RemoveOldSpotCheck(string t)
        {
            // Upper-casing t makes the match with the section abbreviations case-insensitive.
            t = t.ToUpper();
            for (int i = 0; i < 255; i++)
            {
                if (StringFunctions.InStringSpaceBeginningEndCheck(t, MainWorker.lblSecAbbr[i]))
                {
                    if (MainWorker.lblSecCtl[i].ForeColor == Variables.MultiplierColorNeededSpot)
                    {
                        MainWorker.lblSecCtl[i].ForeColor = Variables.MultiplierColorRemaining;  //disable the needed spot
                        return;  //exit processing old spot
                    }
                }
            }
        }
        /// <summary>
        /// Finds the newest spot whose comment names sec, copies its call into the entry box and
        /// retunes the rig if it is being polled. If no spot matches, nothing changes.
        /// </summary>
        private void TuneToLastSpotAfterLblSectionClick(string sec)
        {
            for (int x = DXSpotsList.DXSpotslist.Count - 1; x > -1; x--)  //if multiple of same section in spot list, get the most recent spot
            {
                // Only the spot comment is upper-cased, so sec must already be in upper case to
                // match.
                if (StringFunctions.InStringSpaceBeginningEndCheck(DXSpotsList.DXSpotslist[x].dxComments.ToUpper(), sec))
                {
                    double multFreq = 0;
                    // A matching spot whose frequency does not parse is skipped, and the search
                    // moves on to older spots.
                    if (double.TryParse(DXSpotsList.DXSpotslist[x].dxFrequency, out multFreq))
                    {
                        txtEntryCall.Text = DXSpotsList.DXSpotslist[x].dxCall;
                        txtEntryCall.Focus();
                        txtEntryCall.SelectionLength = 0;
                        txtEntryCall.SelectionStart = txtEntryCall.TextLength;
                        lblDialogue.Text = DXSpotsList.DXSpotslist[x].dxCall + ": " + sec + " on " + DXSpotsList.DXSpotslist[x].dxFrequency + "!";
                        // DoEvents lets the new call and dialogue text paint before the rig
                        // command, which may take some time.
                        Application.DoEvents();
                        if (RigInterface.PollingRig)
                            RigInterface.ChangeFrequency(multFreq, true, false);
                        return;  //exit out of for loop after once, calling function has exited when this one is finished, this is just so no propogation of the button click when jumping from textbox to lists happens here
                    }
                }
            }
        }

        /// <summary>
        /// Does the same newest-first search as TuneToLastSpotAfterLblSectionClick, but only writes
        /// the spot summary into lblPossibleDuplicates. It never retunes the rig. Any exception
        /// ends it quietly and leaves the label as it was.
        /// </summary>
        private void DisplaySpotOnMouseHover(string sec)
        {
            try
            {
                for (int x = DXSpotsList.DXSpotslist.Count - 1; x > -1; x--)  //if multiple of same section in spot list, get the most recent spot
                {
                    if (StringFunctions.InStringSpaceBeginningEndCheck(DXSpotsList.DXSpotslist[x].dxComments.ToUpper(), sec))
                    {
                        double multFreq = 0;
                        if (double.TryParse(DXSpotsList.DXSpotslist[x].dxFrequency, out multFreq))
                        {
                            string spotStr = DXSpotsList.DXSpotslist[x].dxCall + ": " + sec + " on " + DXSpotsList.DXSpotslist[x].dxFrequency + "!";
                            lblPossibleDuplicates.Text = spotStr;
                            return;  //exit out of processing spot information
                        }
                    }
                }
            }
            catch { }
        }
        private void lvDXSpot_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The information message appears only when duplicates are switched on, not when they are
        /// switched off. The final state is then copied to MainWorker.AllowDuplicates.
        /// </summary>
        private void allowDuplicatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (allowDuplicatesToolStripMenuItem.Checked)
                allowDuplicatesToolStripMenuItem.Checked = false;
            else
            {
                allowDuplicatesToolStripMenuItem.Checked = true;
                MessageBox.Show("With Allow Duplicates enabled, you will still be alerted to duplicates, but you will be able to log them from the main form.\r\n\r\n", "Allow Duplicates Enabled", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            MainWorker.AllowDuplicates = allowDuplicatesToolStripMenuItem.Checked;
        }

        private void cWSetupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // CW sending stops and the port closes before the CW setup form opens without
            // blocking, so the setup form can use the port settings.
            CW.StopSendingNow();
            CW.ClosePort();
            frmCW f = new frmCW();
            f.Show();
        }

        /// <summary>
        /// Sends the F1 CW string once the delay runs out, or handles it as a rig command.
        /// </summary>
        private void CWtimerDelay_Tick(object sender, EventArgs e)
        {
            try
            {
                // In CW mode, with a polled rig that is not "None", a string starting with "RI:"
                // goes to APIProcessCWCommands and is not keyed. The method then returns early, so
                // LooptimerDelay is left as it is. The Length check guards the Substring call.
                if (Variables.currentMode == "CW" && RigInterface.RigName != "None"  && RigInterface.PollingRig && CW.F1String.Length > 2 && CW.F1String.Substring(0, 3) == "RI:")  //send QSY commands to radio
                {
                    CW.APIProcessCWCommands(CW.F1String);
                    Application.DoEvents();
                    return;
                }
                // For every other string, LooptimerDelay is turned off first, and the buffer is
                // sent only in CW mode.
                LooptimerDelay.Enabled = false;
                if (Variables.currentMode == "CW")
                {
                    CW.SendBuffer(CW.F1String, lblSmallDialogue);
                    // Keying option 3 also starts tmrWinkeyStatus after the send.
                    if (CW.KeyingOption == 3)
                        tmrWinkeyStatus.Enabled = true;
                }
            }
            catch { }
        }

        private void txtEntryRSTS_TextChanged(object sender, EventArgs e)
        {
            // Copies every edit of the sent RST box into CW.RSTSentField, so the CW module always
            // has the current text.
            CW.RSTSentField = txtEntryRSTS.Text;
        }

        private void label3_Click(object sender, EventArgs e)
        {

        }

        private void phoneSetupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmPhone f = new frmPhone();
            f.Show();
        }

        private void txtEntryOther7_TextChanged(object sender, EventArgs e)
        {

        }

        private void WMPlayer_Enter(object sender, EventArgs e)
        {

        }

        private void setupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            lblDialogue.Text = ""; //only remove dialogue once setup screen closes, but this can't hurt, disables the 1 sec startup dialogue
            ShowSetupForm();          
        }

        /// <summary>
        /// Opens the setup dialog as a modal window and then refreshes everything on the form that
        /// depends on the settings.
        /// </summary>
        private void ShowSetupForm()
        {
            // The latitude and longitude are saved before the dialog opens, so any change made in
            // it can be detected afterwards.
            double mapLat = Variables.userLatitude;
            double mapLon = Variables.userLongitude;
            frmSetupSpecific f = new frmSetupSpecific();
            fileTimer.Enabled = false;
            f.ShowDialog();

            // The map centre and grid labels are updated only when the location actually changed.
            if (mapLat != Variables.userLatitude || mapLon != Variables.userLongitude)  //changed grid square from stock, only reset lbl directions if new square set in this form
            {
                MapCenterLatitude = Variables.userLatitude;
                MapCenterLongitude = Variables.userLongitude;
                UpdateGridLabels();
            }
            // Exchange labels come first, then multiplier lists, then section colours and scores.
            // The colouring needs the multiplier lists that were just updated.
            PopulateExchangeLabels();
            UpdateMultiplierListsOnLoad();
            ColorSectionsWorkedOnLoad();
            UpdateScoreLabels();
            if (Variables.userOther1 == "Solar Eclipse QSO Party")  //this is the only way the mask is balanced, no need to restore to default masks
                ShowSolarEclipseBands();
            else
                chkViewBandsModes.Visible = true;
            fileTimer.Enabled = true;  //should remain enabled throughout setup form after startup setup
        }

        private void colorsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The colour and font dialog is refused while DX spotting is on or the form size is
            // not 1. A message explains why.
            if (MainWorker.telnetWorker.TelnetEnabled() || Variables.userFormSize != 1)
            {
                MessageBox.Show("For best font size selection results, please first disable DX Spots and set your form size to 100% from the Settings > Appearance menu options.  Then restart this software and adjust the font to your preference.", "Please Disable DX Spotting and Set Form Size to 100% for Best Results", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The dialog opens only if CheckFormWidthAndHeight returns true. fileTimer is off
            // while it is open.
            if (CheckFormWidthAndHeight())
            {
                fileTimer.Enabled = false;
                frmColorSelect f = new frmColorSelect();
                f.ShowDialog();
                this.txtEntryCall.Focus();
                // The chosen colours are applied before the list colours and fonts. Section
                // colours are applied last.
                AssignColors(true);
                UpdateCustomizedColorsAndFonts();
                ColorSectionsWorkedOnLoad();  //After Map is displayed, fonts get read over with hte stock colors
                fileTimer.Enabled = true;
            }
        }
        /// <summary>
        /// Copies the saved colours and fonts onto both list views and the form.
        /// </summary>
        private void UpdateCustomizedColorsAndFonts()
        {
            listView1.ForeColor = Variables.MainListForecolor;
            listView1.BackColor = Variables.MainListBackcolor;
            listView1.Font = Variables.MainListFont;
            lvDXSpot.ForeColor = Variables.DXListForecolor;
            lvDXSpot.BackColor = Variables.DXListBackcolor;
            lvDXSpot.Font = Variables.DXListFont;
            this.BackColor = Variables.FormColor;
            // The focused text box gets the active back colour again, so it still looks focused
            // after the form colour changes.
            if (this.ActiveControl is TextBox)
                this.ActiveControl.BackColor = Variables.ActiveTextBoxBackColor;
        }

        /// <summary>
        /// A left click steps the band up. Any other button, right or middle, steps it down.
        /// </summary>
        private void lblBand_MouseClick(object sender, MouseEventArgs e)  //increment band up or down when labels are clicked
        {
            if (e.Button == MouseButtons.Left)
                IncrementBandUp();
            else
                IncrementBandDown();
        }

        /// <summary>
        /// Calls the menu handler for the next band up, based on Variables.currentBand. The next
        /// click then reads whatever band that handler left there. A band string not listed here
        /// does nothing.
        /// </summary>
        private void IncrementBandUp()  //split incremental mouse click out of module level which can handle this better like rig polling, etc, use simple ifs like this to go up/down bands and modes
        {
            
            switch (Variables.currentBand)
            {
                case "160":
                    mnuBand80_Click(lblBand, null);
                    break;
                case "80":
                    mnuBand40_Click(lblBand, null);
                    break;
                // 60 goes up to 40, and 80 also goes up to 40, so stepping up never lands on 60.
                // In the same way 30 and 17 are skipped on the way up, and so is 12, because 15
                // goes up to 10.
                case "60":
                    mnuBand40_Click(lblBand, null);
                    break;
                case "40":
                    mnuBand20_Click(lblBand, null);
                    break;
                case "30":
                    mnuBand20_Click(lblBand, null);
                    break;
                case "20":
                    mnuBand15_Click(lblBand, null);
                    break;
                case "17":
                    mnuBand15_Click(lblBand, null);
                    break;
                case "15":
                    mnuBand10_Click(lblBand, null);
                    break;
                case "12":
                    mnuBand10_Click(lblBand, null);
                    break;
                case "10":
                    mnuBand6_Click(lblBand, null);
                    break;
                // With the solar eclipse option, 6 wraps round to 160, so the cycle stays on 160
                // to 6. Otherwise it goes on into the VHF and microwave bands.
                case "6":
                    if (Variables.userOther1 == "Solar Eclipse QSO Party")
                        mnuBand160_Click(lblBand, null);
                    else
                        mnuBand2_Click(lblBand, null);
                    break;
                case "2":
                    mnuBand125_Click(lblBand, null);
                    break;
                case "1.25":
                    mnuBand70_Click(lblBand, null);
                    break;
                case "70":
                    mnuBand33_Click(lblBand, null);
                    break;
                case "33":
                    mnuBand23_Click(lblBand, null);
                    break;
                case "23":
                    mnuBand13_Click(lblBand, null);
                    break;
                case "13":
                    mnuBand9_Click(lblBand, null);
                    break;
                case "9":
                    mnuBand6cm_Click(lblBand, null);
                    break;
                case "6cm":
                    mnuBand3_Click(lblBand, null);
                    break;
                case "3":
                    cm24GHzToolStripMenuItem_Click(lblBand, null);
                    break;
                case "1.25cm":
                    mm47GHzToolStripMenuItem_Click(lblBand, null);
                    break;
                case "6mm":
                    mm75GHzToolStripMenuItem_Click(lblBand, null);
                    break;
                case "4mm":
                    mm12225GHzToolStripMenuItem_Click(lblBand, null);
                    break;
                case "2.5mm":
                    mm134GHzToolStripMenuItem_Click(lblBand, null);
                    break;
                case "2mm":
                    mm241GHzToolStripMenuItem_Click(lblBand, null);
                    break;
                case "1mm":
                    mmLightToolStripMenuItem_Click(lblBand, null);
                    break;
                // The top band, ".5mm", wraps round to 6 instead of 160.
                case ".5mm":
                    mnuBand6_Click(lblBand, null);
                    break;
            }
        }

        /// <summary>
        /// Steps down and mirrors IncrementBandUp. Bands skipped on the way up (60, 30, 17, 12) are
        /// not reached going down either, and an unlisted band does nothing.
        /// </summary>
        private void IncrementBandDown()  //split incremental mouse click out of module level which can handle this better like rig polling, etc, use simple ifs like this to go up/down bands and modes
        {
            switch (Variables.currentBand)
            {
                // 160 wraps round to 6, the top of the solar eclipse cycle.
                case "160":
                    mnuBand6_Click(lblBand, null);
                    break;
                case "80":
                    mnuBand160_Click(lblBand, null);
                    break;
                case "60":
                    mnuBand80_Click(lblBand, null);
                    break;
                case "40":
                    mnuBand80_Click(lblBand, null);
                    break;
                case "30":
                    mnuBand40_Click(lblBand, null);
                    break;
                case "20":
                    mnuBand40_Click(lblBand, null);
                    break;
                case "17":
                    mnuBand20_Click(lblBand, null);
                    break;
                case "15":
                    mnuBand20_Click(lblBand, null);
                    break;
                case "12":
                    mnuBand15_Click(lblBand, null);
                    break;
                case "10":
                    mnuBand15_Click(lblBand, null);
                    break;
                // Without the solar eclipse option, 6 wraps round to the light band, the top of
                // the full list. With it, 6 steps down to 10.
                case "6":
                    if (Variables.userOther1 != "Solar Eclipse QSO Party")
                        mmLightToolStripMenuItem_Click(lblBand, null);
                    else
                        mnuBand10_Click(lblBand, null);
                    break;
                case "2":
                    mnuBand6_Click(lblBand, null);
                    break;
                case "1.25":
                    mnuBand2_Click(lblBand, null);
                    break;
                case "70":
                    mnuBand125_Click(lblBand, null);
                    break;
                case "33":
                    mnuBand70_Click(lblBand, null);
                    break;
                case "23":
                    mnuBand33_Click(lblBand, null);
                    break;
                case "13":
                    mnuBand23_Click(lblBand, null);
                    break;
                case "9":
                    mnuBand13_Click(lblBand, null);
                    break;
                case "6cm":
                    mnuBand9_Click(lblBand, null);
                    break;
                case "3":
                    mnuBand6cm_Click(lblBand, null);
                    break;
                case "1.25cm":
                    mnuBand3_Click(lblBand, null);
                    break;
                case "6mm":
                    cm24GHzToolStripMenuItem_Click(lblBand, null);
                    break;
                case "4mm":
                    mm47GHzToolStripMenuItem_Click(lblBand, null);
                    break;
                case "2.5mm":
                    mm75GHzToolStripMenuItem_Click(lblBand, null);
                    break;
                case "2mm":
                    mm12225GHzToolStripMenuItem_Click(lblBand, null);
                    break;
                case "1mm":
                    mm134GHzToolStripMenuItem_Click(lblBand, null);
                    break;
                case ".5mm":
                    mm241GHzToolStripMenuItem_Click(lblBand, null);
                    break;
            }
        }

        private void lblMode_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                IncrementModeUp();
            else
                IncrementModeDown();
        }

        /// <summary>
        /// RigInterface.PH_CWorDig reduces the current mode to "CW", "PH" or "DIG". Going up, the
        /// cycle is CW to PH to DIG and back to CW. Any other result changes nothing.
        /// </summary>
        private void IncrementModeUp()  //split incremental mouse click out of module level which can handle this better like rig polling, etc, use simple ifs like this to go up/down bands and modes
        {
            switch (RigInterface.PH_CWorDig(Variables.currentMode))
            {
                case "CW":
                    mnuModePH_Click(lblMode, null);
                    break;
                case "PH":
                    mnuModeDIG_Click(lblMode, null);
                    break;
                case "DIG":
                    mnuModeCW_Click(lblMode, null);
                    break;
            }
        }

        /// <summary>
        /// Steps the mode in the opposite direction: CW to DIG to PH and back to CW.
        /// </summary>
        private void IncrementModeDown()  //split incremental mouse click out of module level which can handle this better like rig polling, etc, use simple ifs like this to go up/down bands and modes
        {
            switch (RigInterface.PH_CWorDig(Variables.currentMode))
            {
                case "CW":
                    mnuModeDIG_Click(lblMode, null);
                    break;
                case "PH":
                    mnuModeCW_Click(lblMode, null);
                    break;
                case "DIG":
                    mnuModePH_Click(lblMode, null);
                    break;
            }
        }

        /// <summary>
        /// The date and time entry boxes and their labels are visible only while PostContestMode is
        /// on.
        /// </summary>
        private void postContestModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!PostContestMode)
            {
                PostContestMode = true;
                txtEntryDate.Visible = true;
                txtEntryTimeOn.Visible = true;
                lblEntryDate.Visible = true;
                lblEntryTimeOn.Visible = true;
                postContestModeToolStripMenuItem.Checked = true;
            }
            else
            {
                PostContestMode = false;
                txtEntryDate.Visible = false;
                txtEntryTimeOn.Visible = false;
                lblEntryDate.Visible = false;
                lblEntryTimeOn.Visible = false;
                postContestModeToolStripMenuItem.Checked = false;
            }
        }

        private void txtEntryDate_TextChanged(object sender, EventArgs e)
        {

        }

        private void txtEntryTimeOn_TextChanged(object sender, EventArgs e)
        {

        }

        private void txtEntryDate_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Backspace (character 8) returns before any filtering, so deleting always works.
            if (e.KeyChar == (char)8)
                return;
            ThisFormTxtEntryKeypressGeneric(sender, e);
            // If the generic handler zeroes KeyChar, the key has already been consumed and is not
            // passed to the date/time filter.
            if (e.KeyChar > (char)0)
                StringFunctions.NumberForceDateTime(e, true);
        }

        /// <summary>
        /// Filters keys in the same way as txtEntryDate_KeyPress: backspace passes straight
        /// through, and a key the generic handler zeroes is skipped.
        /// </summary>
        private void txtEntryTimeOn_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)8)
                return;
            ThisFormTxtEntryKeypressGeneric(sender, e);
            if (e.KeyChar > (char)0)
                StringFunctions.NumberForceDateTime(e, true);
        }
    }
}
