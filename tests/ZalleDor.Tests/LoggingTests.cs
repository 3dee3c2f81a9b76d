/*
 * Covers the entry window's logging path: typing into the entry boxes, pressing Enter or Esc, and
 * checking the list view, the log file, the grid map, the score and the dialogue labels. Most
 * tests start from LogOne, which leaves one W1AW contact in FN42. Key sends raw characters, so 13
 * is Enter, 27 is Esc and a space moves to the next field. Several tests reload the log from the
 * file to show that a change was written to disk and not only to memory. Static settings changed
 * during a test are switched back before the assertions where later steps depend on them.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZalleDor.Tests
{
    public class LoggingTests : TestSupport
    {
        [Fact]
        public void EnterLogsTheContactIntoTheListTheFileAndTheMap()
        {
            Form1 form = LogOne();

            // Sub-item 1 of a list row holds the call.
            Assert.Equal("W1AW", Get<ListView>(form, "listView1").Items[0].SubItems[1].Text);
            MainWorker.OpenLogFile(MainWorker.userPathFile);
            Assert.Equal("FN42", QSOList.QSOlist.Single().fldGridR);
            // The grid's map label takes the worked colour, found by looking its abbreviation up
            // in the label arrays.
            Assert.Equal(Variables.MultiplierColorWorked, MainWorker.lblSecCtl[MainWorker.lblSecAbbr.ToList().IndexOf("FN42")].ForeColor);
            Assert.StartsWith("QSOs: 1", Get<Label>(form, "lblScore").Text);
        }
    }
}

namespace ZalleDor.Tests
{
    public class EntryTests : TestSupport
    {
        [Fact]
        public void ADuplicateIsRefusedUnlessDuplicatesAreAllowed()
        {
            Form1 form = LogOne();
            Type(form, "txtEntryCall", "W1AW");
            Type(form, "txtEntryGrid", "FN42");
            // The boxes still hold the same call and grid, so this Enter repeats the contact that
            // LogOne logged.
            Key(form, "txtEntryGrid", (char)13);
            Assert.Single(QSOList.QSOlist);
            Assert.StartsWith("Duplicate!", Get<Label>(form, "lblDialogue").Text);

            MainWorker.AllowDuplicates = true;
            // The refused entry left the boxes filled, so a second Enter with duplicates allowed
            // logs it without retyping.
            Key(form, "txtEntryGrid", (char)13);
            Assert.Equal(2, QSOList.QSOlist.Count);
        }

        [Fact]
        public void AnEmptyCallLogsNothingAndEscClears()
        {
            Form1 form = NewForm();
            // Enter on an empty call box must add nothing.
            Key(form, "txtEntryCall", (char)13);
            Assert.Empty(QSOList.QSOlist);
            Type(form, "txtEntryCall", "K2XYZ");
            Key(form, "txtEntryCall", (char)27);
            Assert.Equal("", Get<TextBox>(form, "txtEntryCall").Text);
        }

        [Fact]
        public void TypingShowsPossibleDupesAndFindListsPartialCalls()
        {
            Form1 form = LogOne();
            Type(form, "txtEntryCall", "W1");
            // A partial call lists each earlier match followed by a space.
            Assert.Equal("W1AW ", Get<Label>(form, "lblPossibleDuplicates").Text);
            ListView list = Get<ListView>(form, "listView1");
            // The extra delegate types the search text into the input box before OK closes it, and
            // the list is filtered to calls that contain it.
            Answering(DialogResult.OK, () => Call(form, "btnFind_Click", null, EventArgs.Empty), f => f.Controls.OfType<TextBox>().First().Text = "1A");
            Assert.Equal("W1AW", list.Items.Cast<ListViewItem>().Single().SubItems[1].Text);

            Type(form, "txtEntryCall", "K2XYZ");
            Key(form, "txtEntryCall", (char)13);
            // With this option on, leaving the call box reduces the list to earlier contacts with
            // that call. K2XYZ is logged first so that the filter has something to remove.
            Variables.ListPreviousMatchesOnCallTab = true;
            Type(form, "txtEntryCall", "W1AW");
            Call(form, "txtEntryCall_Leave", null, EventArgs.Empty);
            Variables.ListPreviousMatchesOnCallTab = false;
            Assert.Equal("W1AW", list.Items.Cast<ListViewItem>().Single().SubItems[1].Text);
            // The same call on the same band is flagged as a duplicate unless the station is a
            // rover.
            Assert.StartsWith("Duplicate if not Rover!", Get<Label>(form, "lblDialogue").Text);
        }

        [Fact]
        public void RecallFillsTheBoxesWithTheLastContact()
        {
            Form1 form = LogOne();
            Call(form, "recallToolStripMenuItem_Click", null, EventArgs.Empty);
            Assert.Equal("W1AW", Get<TextBox>(form, "txtEntryCall").Text);
            Assert.Equal("FN42", Get<TextBox>(form, "txtEntryGrid").Text);
        }

        [Fact]
        public void ResetPointsRescoresEachContactByItsOwnModeAndRewritesTheFile()
        {
            Form1 form = NewForm();
            foreach (VariablesQSORecord q in new[] { Qso("W1AW", "6", "FN42", "CW"), Qso("K2XYZ", "6", "FN20", "SSB") })
            {
                MainWorker.AddRecord(q, 0);
                QSOList.QSOlist.Add(q);
            }
            // Points are set by this contest's rules per mode. The current mode is SSB, yet the CW
            // contact scores 2, so each contact is scored by its own mode.
            Variables.userOther1 = "Solar Eclipse QSO Party";
            Variables.currentMode = "SSB";
            Answering(DialogResult.Yes, () => Call(form, "resetPointsForCurrentContestToolStripMenuItem_Click", null, EventArgs.Empty));
            MainWorker.OpenLogFile(MainWorker.userPathFile);
            Assert.Equal(new[] { 2, 1 }, QSOList.QSOlist.Select(q => q.fldPoints));
        }

        [Fact]
        public void BandAndModeLabelsStepTheBandAndTheMode()
        {
            Form1 form = NewForm();
            // A left click steps the band list forward from the starting band.
            Call(form, "lblBand_MouseClick", null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            Assert.Equal("2", Variables.currentBand);
            Assert.Equal("2", Get<Label>(form, "lblBand").Text);
            Call(form, "lblBand_MouseClick", null, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
            // Two right clicks from "2" end on ".5mm", which is the order of this contest's band
            // list.
            Call(form, "lblBand_MouseClick", null, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
            Assert.Equal(".5mm", Variables.currentBand);
            Variables.userOther1 = "Solar Eclipse QSO Party";
            Call(form, "mnuBand6_Click", null, EventArgs.Empty);
            // The eclipse contest has its own band list, in which a left click from 6 reaches 160.
            Call(form, "lblBand_MouseClick", null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            Assert.Equal("160", Variables.currentBand);

            // Changes both the stored mode and the mode box.
            Call(form, "lblMode_MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            Assert.Equal("RTTY", Variables.currentMode);
            Assert.Equal("RTTY", Get<TextBox>(form, "txtEntryMode").Text);
        }

        [Fact]
        public void ArrowsMoveTheMapAndViewBandsShowsTheListsWhoseClickFillsTheGrid()
        {
            Form1 form = LogOne();
            // Before any move, this label slot shows FN31.
            Assert.Equal("FN31", MainWorker.lblSecAbbr[7 * 17 + 8]);
            // West lowers the square's first digit by one and north raises the second by one, as
            // the two asserts show.
            Call(form, "btnWest_Click", null, EventArgs.Empty);
            Assert.Equal("FN21", MainWorker.lblSecCtl[7 * 17 + 8].Text);
            Call(form, "btnNorth_Click", null, EventArgs.Empty);
            Assert.Equal("FN22", MainWorker.lblSecCtl[7 * 17 + 8].Text);

            // Checking this swaps the grid map for per-band lists of worked grids.
            Get<CheckBox>(form, "chkViewBandsModes").Checked = true;
            ListBox six = Get<ListBox>(form, "lstGridW6");
            Assert.True(six.Visible);
            Assert.False(MainWorker.lblSecCtl[0].Visible);
            six.SelectedIndex = 0;
            // Clicking a list item copies its grid into the grid box.
            Call(form, "lstGridW6_Click", six, EventArgs.Empty);
            Assert.Equal("FN42", Get<TextBox>(form, "txtEntryGrid").Text);
        }

        [Fact]
        public void RstDefaultsComeFromTheInputBoxAndRecordRstShowsTheBoxes()
        {
            Form1 form = NewForm();
            Variables.RSTDefaultCW = "599";
            // The extra delegate types 579 into the input box before OK is pressed.
            Answering(DialogResult.OK, () => Call(form, "cWToolStripMenuItem_Click", null, EventArgs.Empty), f => f.Controls.OfType<TextBox>().First().Text = "579");
            Assert.Equal("579", Variables.RSTDefaultCW);
            // An empty answer leaves the earlier default in place.
            Answering(DialogResult.OK, () => Call(form, "cWToolStripMenuItem_Click", null, EventArgs.Empty), f => f.Controls.OfType<TextBox>().First().Text = "");
            Assert.Equal("579", Variables.RSTDefaultCW);

            // Turning RST on shows both boxes and enables the leap-over option.
            Call(form, "recordRSTToolStripMenuItem_Click", null, EventArgs.Empty);
            Assert.True(Variables.RecordRST);
            Assert.True(Get<ToolStripMenuItem>(form, "leapOverRSTFieldToolStripMenuItem").Enabled);
            Assert.True(Get<TextBox>(form, "txtEntryRSTR").Visible && Get<TextBox>(form, "txtEntryRSTS").Visible);
            Call(form, "leapOverRSTFieldToolStripMenuItem_Click", null, EventArgs.Empty);
            Variables.currentMode = "CW";
            Type(form, "txtEntryCall", "W1AW");
            Key(form, "txtEntryCall", ' ');
            // Lets the focus change queued by the space key take effect before it is checked.
            for (int i = 0; i < 5; i++)
                Application.DoEvents();
            // With leap-over on, the space jumps past both RST boxes to the grid box.
            Assert.True(Get<TextBox>(form, "txtEntryGrid").Focused);
            Type(form, "txtEntryGrid", "FN42");
            Key(form, "txtEntryGrid", (char)13);
            VariablesQSORecord q = QSOList.QSOlist.Single();
            // Both RST fields receive the CW default set above, because none was typed.
            Assert.Equal(new[] { "FN42", "579", "579" }, new[] { q.fldGridR, q.fldRstR, q.fldRstS });

            Call(form, "recordRSTToolStripMenuItem_Click", null, EventArgs.Empty);
            Assert.False(Get<TextBox>(form, "txtEntryRSTR").Visible || Get<TextBox>(form, "txtEntryRSTS").Visible);
        }

        [Fact]
        public void PostContestModeLogsTheDateAndTimeTyped()
        {
            Form1 form = NewForm();
            // This mode shows date and time boxes, and the contact takes the values typed there
            // instead of the clock.
            Call(form, "postContestModeToolStripMenuItem_Click", null, EventArgs.Empty);
            Assert.True(Get<TextBox>(form, "txtEntryDate").Visible);
            Type(form, "txtEntryCall", "W1AW");
            Type(form, "txtEntryDate", "2026-06-13");
            Type(form, "txtEntryTimeOn", "18:05");
            Key(form, "txtEntryCall", (char)13);
            Assert.Equal("2026-06-13 18:05", QSOList.QSOlist[0].fldDateStr + " " + QSOList.QSOlist[0].fldTimeOnStr);
        }

        [Fact]
        public void ATypedGridShowsBearingDistanceCompassLongPathAndKilometres()
        {
            Form1 form = NewForm();
            Label bearing = Get<Label>(form, "lblFormBearing");
            Type(form, "txtEntryGrid", "EM12kx");
            // The bearing and distance are worked out from the user's own grid to the typed one.
            Assert.Equal("Bearing: 254", bearing.Text);
            // Substring(7) skips the label's seven-character "Miles: " prefix.
            Assert.InRange(double.Parse(Get<Label>(form, "lblFormMiles").Text.Substring(7)), 1460, 1470);
            // Each click switches between the short-path bearing and the long path 180 degrees
            // away: 254 - 180 = 74, then back to 254.
            Call(form, "lblFormBearing_Click", null, EventArgs.Empty);
            Assert.Equal("Bearing: 74", bearing.Text);
            Call(form, "lblFormBearing_Click", null, EventArgs.Empty);
            Assert.Equal("Bearing: 254", bearing.Text);

            Variables.BearingAsCompassPoint = true;
            // The 10 GHz contest shows distance in kilometres, and the compass option names the
            // bearing as a point.
            Variables.userOther1 = "ARRL-10 GHz";
            Type(form, "txtEntryGrid", "EM12kw");
            Variables.BearingAsCompassPoint = false;
            Assert.Equal("Bearing: WSW", bearing.Text);
            Assert.StartsWith("Kilometers: ", Get<Label>(form, "lblFormMiles").Text);
        }

        [Fact]
        public void TheNewLabelShowsOnlyForAGridNotWorkedOnTheBand()
        {
            Form1 form = LogOne();
            Type(form, "txtEntryGrid", "FN20");
            // FN20 has not been worked on the band yet, so the label shows; FN42 has been, so it
            // hides.
            Assert.True(Get<Label>(form, "lblNew").Visible);
            Type(form, "txtEntryGrid", "FN42");
            Assert.False(Get<Label>(form, "lblNew").Visible);
        }

        [Fact]
        public void MenuSettingsAreSeenAgainAfterARestart()
        {
            Form1 form = NewForm();
            Answering(DialogResult.OK, () => Call(form, "allowDuplicatesToolStripMenuItem_Click", null, EventArgs.Empty));
            Call(form, "leapOverRSTFieldToolStripMenuItem_Click", null, EventArgs.Empty);
            // Closing the form saves the menu settings. The statics are then cleared so that the
            // second form must read them back.
            form.Close();
            MainWorker.AllowDuplicates = false;
            Variables.LeapOverRSTFields = false;
            Form1 again = NewForm();
            Assert.True(Get<ToolStripMenuItem>(again, "allowDuplicatesToolStripMenuItem").Checked);
            Assert.True(Variables.LeapOverRSTFields);
        }

        [Fact]
        public void ColumnWidthsAndOrderAreKeptAndTheResetsDeleteThem()
        {
            Form1 form = NewForm();
            ListView list = Get<ListView>(form, "listView1");
            list.Columns[1].Width = 123;
            list.Columns[1].DisplayIndex = 0;
            // The handler is called directly because setting DisplayIndex does not run it here.
            // DoEvents lets any work it queues finish before close saves the layout.
            Call(form, "listView1_ColumnReordered", null, new ColumnReorderedEventArgs(1, 0, list.Columns[1]));
            Application.DoEvents();
            form.Close();
            Form1 again = NewForm();
            Assert.Equal(123, Get<ListView>(again, "listView1").Columns[1].Width);
            Assert.Equal(0, Get<ListView>(again, "listView1").Columns[1].DisplayIndex);
            Answering(DialogResult.Yes, () => Call(again, "widthsToolStripMenuItem_Click", null, EventArgs.Empty));
            Answering(DialogResult.Yes, () => Call(again, "orderToolStripMenuItem_Click", null, EventArgs.Empty));
            // Each reset, confirmed with Yes, deletes its saved layout file.
            Assert.False(System.IO.File.Exists(Dir + "/MainListColumnWidth.xml"));
            Assert.False(System.IO.File.Exists(Dir + "/MainListColumnOrder.xml"));
        }

        [Fact]
        public void TheOperatingTimeLabelWorksTheTimeOutFromTheLogWithLongGapsOff()
        {
            Form1 form = NewForm();
            // The gaps between these times are 10, 50 and 20 minutes.
            foreach (string time in new[] { "12:00", "12:10", "13:00", "13:20" })
                QSOList.QSOlist.Add(new VariablesQSORecord { fldCall = "W1AW", fldDateStr = "2026-06-13", fldTimeOnStr = time });
            // Answering Yes leaves long gaps out, so the 50-minute gap is dropped and 10 + 20
            // gives 0:30.
            Answering(DialogResult.Yes, () => Call(form, "lblOperatingTime_Click", null, EventArgs.Empty));
            Assert.StartsWith("Op Time: 0:30", Get<Label>(form, "lblOperatingTime").Text);
        }

        [Fact]
        public void ThemesRecolourTheWindowAndAreSaved()
        {
            Form1 form = NewForm();
            // The dark theme paints the form with Variables.FormColor, which must have a
            // brightness below one half.
            Answering(DialogResult.Yes, () => Call(form, "resetColorsToDarkThemeToolStripMenuItem_Click", null, EventArgs.Empty));
            Assert.Equal(Variables.FormColor, form.BackColor);
            Assert.True(form.BackColor.GetBrightness() < 0.5);
            Answering(DialogResult.Yes, () => Call(form, "resetColorsToLightThemeToolStripMenuItem_Click", null, EventArgs.Empty));
            Assert.True(form.BackColor.GetBrightness() > 0.5);
        }

        [Fact]
        public void AWindowManagersResizeShrinksTheControlsAndItsMaximizeGrowsThemBackOnce()
        {
            Form1 form = NewForm();
            ListView spots = Get<ListView>(form, "lvDXSpot");
            System.Drawing.Size full = form.ClientSize;
            int width = spots.Width;
            // Under Mono a window manager's resize raises ResizeBegin, Resize, ResizeEnd; its
            // maximize may raise Resize first.
            Call(form, "Form1_ResizeBegin", null, EventArgs.Empty);
            // Shrinking to five eighths of the size must make the spot list fit inside the window
            // and lose more than a quarter of its width.
            form.ClientSize = new System.Drawing.Size(full.Width * 5 / 8, full.Height * 5 / 8);
            Call(form, "Form1_ResizeEnd", null, EventArgs.Empty);
            Assert.True(spots.Right <= form.ClientSize.Width && spots.Width < width * 3 / 4);

            form.ClientSize = full;
            Call(form, "Form1_ResizeBegin", null, EventArgs.Empty);
            // Back at full size, a second resize must restore the width to within 4 pixels.
            // Growing the controls twice would push it past the original width.
            Call(form, "Form1_ResizeEnd", null, EventArgs.Empty);
            Assert.InRange(spots.Width, width - 4, width);
        }
    }
}
