/*
 * Drives the shown main form through reflection to check how cluster spots reach the spot list,
 * the grid-square labels, the entry boxes and the large spots window. Other tests cover the
 * outgoing cluster connection, the partial-call lookup and the rig link. Each test creates its
 * form before spotting, and Spot feeds a parsed line to the shared MainWorker.telnetWorker. Static
 * switches such as TelnetWorker.Enabled, SpotsKept and SCPEnabled are turned back off right after
 * use, because every later test shares them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace ZalleDor.Tests
{
    public class SpotTests : TestSupport
    {
        static void Spot(string line)
        {
            MainWorker.telnetWorker.AddSpot(TelnetWorker.ParseSpot(line));
        }

        /// <summary>
        /// The index into MainWorker.lblSecAbbr is the same index used into MainWorker.lblSecCtl.
        /// It is -1 for a grid that has no label.
        /// </summary>
        static int Square(string grid)
        {
            return Array.IndexOf(MainWorker.lblSecAbbr, grid);
        }

        [Fact]
        public void ASpotNamingAnUnworkedGridIsNeededAndItsLabelClickAndHoverFindIt()
        {
            Form1 form = NewForm();
            Spot("DX de K1ABC:     50125.0 W1AW         FN42 loud                      1234Z");
            ListViewItem row = Get<ListView>(form, "lvDXSpot").Items[0];
            // The columns hold time, call, frequency in MHz, comment and the needed flag. FN42 has
            // not been worked, so the row is flagged and the FN42 label takes the needed colour.
            Assert.Equal(new[] { "1234", "W1AW", "50.125", "FN42 loud", "Needed Spot!" }, row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
            Label fn42 = MainWorker.lblSecCtl[Square("FN42")];
            Assert.Equal(Variables.MultiplierColorNeededSpot, fn42.ForeColor);

            // OnMouseHover and OnClick are protected Control methods, so they are raised through
            // Call. Hovering shows the call, grid and frequency; clicking copies the call into the
            // entry box.
            Call(fn42, "OnMouseHover", EventArgs.Empty);
            Assert.Equal("W1AW: FN42 on 50.125!", Get<Label>(form, "lblPossibleDuplicates").Text);
            Call(fn42, "OnClick", EventArgs.Empty);
            Assert.Equal("W1AW", Get<TextBox>(form, "txtEntryCall").Text);
        }

        [Fact]
        public void TheLargeSpotsWindowDrawsEachRowInItsOwnFontAndItsClickFillsTheCall()
        {
            Form1 form = NewForm();
            Spot("DX de K1ABC: 50125.0 W1AW FN42 1234Z");
            Spot("DX de K1ABC: 50130.0 K2XYZ FN20 1235Z");
            Spot("DX de K1ABC: 50135.0 N3ABC FM29 1236Z");
            // The menu handler is called with a null sender, and the window it opens is then found
            // by its title.
            Call(form, "largeDXSpotsFormToolStripMenuItem_Click", null, EventArgs.Empty);
            ListView list = Application.OpenForms.Cast<Form>().Single(f => f.Text == "DX Spots").Controls.OfType<ListView>().Single();
            Assert.All(list.Items.Cast<ListViewItem>().SelectMany(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>()), s => Assert.Equal(list.Font, s.Font));
            // Row 2 holds the first spot sent, so this window lists the newest spot first.
            list.Items[2].Selected = true;
            Call(list, "OnClick", EventArgs.Empty);
            Assert.Equal("W1AW", Get<TextBox>(form, "txtEntryCall").Text);
        }

        [Fact]
        public void NeededSpotRules()
        {
            Form1 form = NewForm();
            // FN42 is marked as a worked 6 m multiplier before any spot arrives.
            OtherMultiplierLists.OtherMultipliers6.Add("FN42");
            Spot("DX de K1ABC: 50125.0 W1AW FN42 loud 1234Z");
            Spot("DX de K1ABC: 50130.0 W2AW FN20 pse spot 1235Z");
            Spot("DX de K1ABC: 144200.0 W3AW FN20 loud 1236Z");
            ListView spots = Get<ListView>(form, "lvDXSpot");
            // Column 4 is the needed flag. The three spots cover a worked grid, a spot whose
            // comment asks for a spot, and a grid on band 2 while the current band is 6. Exactly
            // one of them is flagged, and the FN20 label keeps the remaining colour.
            Assert.Equal(new[] { "Needed Spot!", "", "" }, spots.Items.Cast<ListViewItem>().Select(i => i.SubItems[4].Text));
            Assert.Equal(Variables.MultiplierColorRemaining, MainWorker.lblSecCtl[Square("FN20")].ForeColor);
        }

        [Fact]
        public void ASpotClickFillsTheBoxesAndOneWithNoFrequencyKeepsTheBand()
        {
            Form1 form = NewForm();
            ListView spots = Get<ListView>(form, "lvDXSpot");
            Spot("DX de K1ABC: 144050.0 W1AW FN42 1234Z");
            spots.Items[0].Selected = true;
            Call(form, "lvDXSpot_Click", null, EventArgs.Empty);
            Assert.Equal("W1AW", Get<TextBox>(form, "txtEntryCall").Text);
            // Clicking a 144.050 spot sets band 2 and mode CW, and shows the frequency formatted
            // as N5 in the current culture.
            Assert.Equal("2", Variables.currentBand);
            Assert.Equal("CW", Get<TextBox>(form, "txtEntryMode").Text);
            Assert.Equal((144.05).ToString("N5"), Get<TextBox>(form, "txtEntryFrequency").Text);

            // With no readable frequency in the row, the click leaves the band as it was.
            spots.Items[0].SubItems[2].Text = "?";
            Call(form, "lvDXSpot_Click", null, EventArgs.Empty);
            Assert.Equal("2", Variables.currentBand);
        }

        [Fact]
        public void PastTheSpotsKeptTheOldestLeavesAndItsRedLabelGoesBack()
        {
            Form1 form = NewForm();
            // With only one spot kept, the second spot pushes out the first. The limit is put back
            // straight away because it is static.
            TelnetWorker.SpotsKept = 1;
            Spot("DX de K1ABC: 50125.0 W1AW FN42 1234Z");
            Spot("DX de K1ABC: 50126.0 W2AW 1235Z");
            TelnetWorker.SpotsKept = 100;
            Assert.Equal("W2AW", DXSpotsList.DXSpotslist.Single().dxCall);
            Assert.Single(Get<ListView>(form, "lvDXSpot").Items);
            // FN42's label returns to the remaining colour once its only spot is gone.
            Assert.Equal(Variables.MultiplierColorRemaining, MainWorker.lblSecCtl[Square("FN42")].ForeColor);
        }

        [Fact]
        public void SpotLastAndSpotOnEntrySendTheContactToTheClusterAndJumpFillsTheNextSpot()
        {
            // Port 0 lets the operating system pick a free port for a fake cluster.
            TcpListener cluster = new TcpListener(IPAddress.Loopback, 0);
            cluster.Start();
            TelnetWorker.Enabled = true;
            TelnetWorker.Host = "127.0.0.1";
            TelnetWorker.Port = ((IPEndPoint)cluster.LocalEndpoint).Port;
            Form1 form = NewForm();
            MainWorker.telnetWorker.OpenTelnet();
            // This blocks until OpenTelnet has connected.
            TcpClient app = cluster.AcceptTcpClient();
            StreamReader fromApp = new StreamReader(app.GetStream());
            // The open socket stays in use after Enabled is cleared.
            TelnetWorker.Enabled = false;
            Spot("DX de K1ABC: 50200.0 K9ZZZ EN52 1234Z");
            // With both switches on, Enter in the call box logs the contact, sends it to the
            // cluster and fills the call from the next spot.
            Variables.SpotStationsOnEntry = Variables.JumpToNextDXSpotOnEntry = true;
            Type(form, "txtEntryCall", "W1AW");
            Type(form, "txtEntryGrid", "FN42");
            Type(form, "txtEntryFrequency", "50.125");
            Key(form, "txtEntryCall", (char)13);
            Variables.SpotStationsOnEntry = Variables.JumpToNextDXSpotOnEntry = false;
            // 50.125 MHz goes out as 50125.0 kHz, in the form "DX frequency call grid".
            Assert.Equal("DX 50125.0 W1AW FN42", fromApp.ReadLine());
            Assert.Equal("K9ZZZ", Get<TextBox>(form, "txtEntryCall").Text);
            // The button resends the last logged contact in the same form.
            Call(form, "btnSpotLast_Click", null, EventArgs.Empty);
            Assert.Equal("DX 50125.0 W1AW FN42", fromApp.ReadLine());
            app.Close();
            cluster.Stop();
        }

        [Fact]
        public void SuperCheckPartialShowsTheCallsHoldingTheTypedText()
        {
            // The file starts with a "#" line, which the expected result shows is not treated as a
            // call.
            File.WriteAllLines(Dir + "/MASTER.SCP", new[] { "# calls", "W1AW", "K1W1X", "N2XYZ" });
            SuperCheckPartial.CallsFilePath = Dir + "/MASTER.SCP";
            SuperCheckPartial.SCPEnabled = true;
            SuperCheckPartial.OpenSCPFile();
            Form1 form = NewForm();
            Type(form, "txtEntryCall", "W1");
            SuperCheckPartial.SCPEnabled = false;
            // Partial text matches anywhere in a call, so K1W1X is included. The matches are
            // joined by spaces.
            Assert.Equal("W1AW K1W1X", Get<RichTextBox>(form, "rtbSuperCP").Text);
        }

        [Fact]
        public void ASpotClickTunesTheRigAndRiMessagesGoToTheRig()
        {
            int port = FreePort();
            // The test starts the rig-control daemon on a loopback port, then sleeps so it has
            // time to start listening before the connect.
            using (Process rig = Process.Start(new ProcessStartInfo("rigctld", "-m 1 -T 127.0.0.1 -t " + port) { UseShellExecute = false }))
            {
                System.Threading.Thread.Sleep(1500);
                RigInterface.RigctldAddress = "127.0.0.1:" + port;
                RigInterface.Connect();
                RigInterface.RigctldAddress = "";
                Form1 form = NewForm();
                Spot("DX de K1ABC: 144200.0 W1AW FN42 1234Z");
                Get<ListView>(form, "lvDXSpot").Items[0].Selected = true;
                Call(form, "lvDXSpot_Click", null, EventArgs.Empty);
                // The "f" command reads the rig frequency in Hz, so 144.2 MHz is 144200000.
                Assert.Equal("144200000", RigInterface.Command("f"));
                // A macro starting with "RI:" goes to the rig; this one holds a frequency set and
                // a mode set. The test checks that the frequency takes effect and that the
                // dialogue label stays empty.
                CW.F4String = "RI:F 50125000;M USB 2400";
                Variables.currentMode = "CW";
                frmCWMini mini = new frmCWMini(Get<TextBox>(form, "txtEntryCall"), Get<Label>(form, "lblSmallDialogue"));
                mini.Show(form);
                mini.Controls.OfType<Button>().Single(b => b.Text == "F4").PerformClick();
                CW.F4String = "?";
                Assert.Equal("50125000", RigInterface.Command("f"));
                Assert.Equal("", Get<Label>(form, "lblSmallDialogue").Text);
                RigInterface.Disconnect();
                rig.Kill();
            }
        }

        /// <summary>
        /// Binds port 0, reads the port the operating system assigned, then releases it for the
        /// caller to reuse.
        /// </summary>
        internal static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }
}
