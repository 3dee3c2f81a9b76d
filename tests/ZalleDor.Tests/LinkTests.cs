using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telvalin;
using Xunit;

namespace ZalleDor.Tests
{
    public class LinkTests : TestSupport
    {
        /// <summary>
        /// Processes window messages and sleeps 50 ms per round until done returns true or times
        /// rounds have run, so the default of 100 waits about five seconds at most. It never fails
        /// by itself; the assertion after it reports a timeout.
        /// </summary>
        static void Pump(Func<bool> done, int times = 100)
        {
            for (int i = 0; i < times && !done(); i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Appends to the log file and to QSOList separately, because later steps either read the
        /// list directly or reload it from the file.
        /// </summary>
        static void Log(VariablesQSORecord q)
        {
            MainWorker.AddRecord(q, 0);
            QSOList.QSOlist.Add(q);
        }

        [Fact]
        public void TheServerAnswersCheckAndAClientBehindReloadsTheLog()
        {
            NetworkLogging.TCPNetworkLogging = true;
            NetworkLogging.TCPNetworkClient = false;
            // A fresh port for each run keeps this server from clashing with a listener left by
            // another test.
            NetworkLogging.Port = SpotTests.FreePort();
            Form1 form = NewForm();
            form.StartNetwork();
            Log(Qso("W1AW", "6", "FN42"));
            using (TcpClient client = new TcpClient("127.0.0.1", NetworkLogging.Port))
            {
                byte[] check = System.Text.Encoding.ASCII.GetBytes("<BOR><NTWK><CHECK>\n");
                client.GetStream().Write(check, 0, check.Length);
                // ReadLineAsync completes on the newline that ends the server's reply. Pumping
                // meanwhile lets a handler that runs on the UI thread answer.
                Task<string> reply = new StreamReader(client.GetStream()).ReadLineAsync();
                Pump(() => reply.IsCompleted);
                // The log holds exactly one contact, so the reply counts one and reports one as
                // the last serial.
                Assert.Contains("<TRANSACTION>CHECK</TRANSACTION><XMLDATA><COUNT>1</COUNT><LAST>1</LAST>", reply.Result);
            }
            form.Close();
            // Server mode is turned off before client mode is turned on, so the form never acts as
            // both in the steps that follow.
            NetworkLogging.TCPNetworkLogging = false;

            NetworkLogging.TCPNetworkClient = true;
            // Clearing the list and the counter makes the client's count of zero disagree with the
            // server's count of one.
            QSOList.QSOlist.Clear();
            MainWorker.CCounter = 0;
            Call(form, "NetworkMessage", "<BOR><NTWK><FROM>server</FROM><TRANSACTION>CHECK</TRANSACTION><XMLDATA><COUNT>1</COUNT><LAST>1</LAST></XMLDATA><EOR>");
            // Client mode is reset before the assertion, so a failure cannot leave it on for later
            // tests.
            NetworkLogging.TCPNetworkClient = false;
            // The list was empty before the message, so this contact can only have come back
            // through the reload.
            Assert.Equal("W1AW", QSOList.QSOlist.Single().fldCall);
        }

        [Fact]
        public void TransferViaApiSendsEachContactAsAnAddDirectCommand()
        {
            // Port 0 lets the OS pick a free port, which is then handed to the API client.
            TcpListener peer = new TcpListener(IPAddress.Loopback, 0);
            peer.Start();
            N3FJPAPIClient.Address = "127.0.0.1";
            N3FJPAPIClient.Port = ((IPEndPoint)peer.LocalEndpoint).Port;
            // ReadToEnd finishes only when the application closes its connection, so Result holds
            // everything that was sent.
            Task<string> received = Task.Run(() => new StreamReader(peer.AcceptTcpClient().GetStream()).ReadToEnd());
            Form1 form = NewForm();
            Log(Qso("W1AW", "6", "FN42"));
            // Answering dismisses the dialog the transfer raises with OK, so the call can return.
            Answering(DialogResult.OK, () => Call(form, "transferViaAPIToolStripMenuItem_Click", null, EventArgs.Empty));
            peer.Stop();
            // The contact must arrive wrapped in the direct-add command with duplicate exclusion
            // on, and its call and received grid must appear as XML fields.
            Assert.StartsWith("<CMD><ADDDIRECT><EXCLUDEDUPES>TRUE</EXCLUDEDUPES>", received.Result);
            Assert.Contains("<fldCall>W1AW</fldCall>", received.Result);
            Assert.Contains("<fldGridR>FN42</fldGridR>", received.Result);
        }

        [Fact]
        public void UploadPostsTheClaimedScoreAndShowsTheBoardsAnswer()
        {
            int port = SpotTests.FreePort();
            HttpListener board = new HttpListener();
            board.Prefixes.Add("http://127.0.0.1:" + port + "/");
            board.Start();
            // Serves one request: it captures the posted body, answers "thanks", and the test
            // expects Upload to return that answer text.
            Task<string> posted = Task.Run(() =>
            {
                HttpListenerContext c = board.GetContext();
                string body = new StreamReader(c.Request.InputStream).ReadToEnd();
                byte[] answer = System.Text.Encoding.UTF8.GetBytes("thanks");
                c.Response.OutputStream.Write(answer, 0, answer.Length);
                c.Response.Close();
                return body;
            });
            NewForm();
            Log(Qso("W1AW", "6", "FN42"));
            Log(Qso("K2XYZ", "2", "FN20"));
            OtherMultiplierLists.AddToList("6", "FN42", "FN31");
            OtherMultiplierLists.AddToList("2", "FN20", "FN31");
            // With every contact worth one point, the claimed score of 4 asserted below comes from
            // the two contacts together with the multiplier lists filled above.
            QSOList.QSOlist.ForEach(q => q.fldPoints = 1);
            frmWebContestUploaderOther.BoardUrl = "http://127.0.0.1:" + port + "/";
            frmWebContestUploaderOther.UserCall = "N0CALL";
            Assert.Equal("thanks", frmWebContestUploaderOther.Upload());
            board.Stop();
            Assert.Contains("<Contest>ARRL-VHF-JUN</Contest>", posted.Result);
            Assert.Contains("<ClaimedScore>4</ClaimedScore>", posted.Result);
            // An empty board URL makes Upload return a prompt instead of posting, which is why
            // nothing else has to be listening by then.
            frmWebContestUploaderOther.BoardUrl = "";
            Assert.StartsWith("Please enter", frmWebContestUploaderOther.Upload());
        }

        [Fact]
        public void RemoveAllDuplicatesKeepsDifferentLocatorsInTheTenGigahertzContest()
        {
            // In this contest the six-character locator is part of duplicate checking, so the
            // FN42cd contact is not a duplicate of the two FN42ab ones.
            Variables.userOther1 = "ARRL-10 GHz";
            Form1 form = NewForm();
            Log(Qso("W1AW", "3", "FN42ab"));
            Log(Qso("W1AW", "3", "FN42ab"));
            Log(Qso("W1AW", "3", "FN42cd"));
            Answering(DialogResult.Yes, () => Call(form, "removeAllDuplicatesToolStripMenuItem_Click", null, EventArgs.Empty));
            // Reloading from the file shows that the removal rewrote the file, not just the list.
            MainWorker.OpenLogFile(MainWorker.userPathFile);
            Assert.Equal(new[] { "FN42ab", "FN42cd" }, QSOList.QSOlist.Select(q => q.fldGridR));
        }

        [Fact]
        public void AnEditWarnsOfADuplicateOnItsNewBandAndRewritesTheLog()
        {
            NewForm();
            Log(Qso("W1AW", "6", "FN42"));
            Log(Qso("W1AW", "2", "FN42"));
            frmEditContact edit = new frmEditContact(QSOList.QSOlist[1]);
            // Moving the second contact onto the first one's band with the same grid creates a
            // duplicate.
            Get<TextBox>(edit, "band").Text = "6";
            bool saved = true;
            // Answering No to the duplicate warning must make Save return false. The flag starts
            // true so that a Save that never runs also fails.
            Answering(DialogResult.No, () => saved = (bool)Call(edit, "Save"));
            Assert.False(saved);
            // A different grid on the same band is a new contact, so this Save goes through
            // without a warning.
            Get<TextBox>(edit, "gridR").Text = "FN43";
            Assert.True((bool)Call(edit, "Save"));
            MainWorker.OpenLogFile(MainWorker.userPathFile);
            Assert.Equal("6 FN43", QSOList.QSOlist[1].fldBand + " " + QSOList.QSOlist[1].fldGridR);
        }

        [Fact]
        public void TheWatchListDescriptionShowsForAListedCall()
        {
            // The watch list is read from an ACLog folder next to the settings folder, which is
            // why the file is written there.
            MainWorker.userPathSettings = Dir + "/VHFfan/VHF";
            Directory.CreateDirectory(Dir + "/VHFfan/ACLog");
            // The quoted description holds a comma, and the test checks that it reaches the label
            // whole.
            File.WriteAllText(Dir + "/VHFfan/ACLog/WatchList.txt", "W1AW,\"Club station, Newington\"\r\n");
            Form1 form = NewForm();
            WatchList.OpenWatchListFile();
            Type(form, "txtEntryCall", "W1AW");
            Call(form, "txtEntryCall_Leave", null, EventArgs.Empty);
            Assert.Equal("Club station, Newington", Get<Label>(form, "lblSmallDialogue").Text);
        }

        [Fact]
        public void SetupRefusesABadGridAndTakesAGoodOne()
        {
            frmSetupSpecific setup = new frmSetupSpecific();
            // An out-of-range grid makes Save show a message, which OK dismisses, and return
            // false.
            Get<TextBox>(setup, "grid").Text = "XX99";
            bool saved = true;
            Answering(DialogResult.OK, () => saved = (bool)Call(setup, "Save"));
            Assert.False(saved);
            // Lowercase input is accepted and stored with its field letters upper-cased, and the
            // longitude is derived from the same grid.
            Get<TextBox>(setup, "grid").Text = "em12kx";
            Assert.True((bool)Call(setup, "Save"));
            Assert.Equal("EM12kx", Variables.userGrid);
            Assert.Equal(GridFunctions.ConvertGridToLongitude("EM12kx"), Variables.userLongitude);
        }

        [Fact]
        public void TheGrayLineMapPinsEachGridTyped()
        {
            Form1 form = NewForm();
            // Opening the map first lets the grid typed next be pinned under the typed call.
            Call(form, "grayLineMapToolStripMenuItem_Click", null, EventArgs.Empty);
            Type(form, "txtEntryCall", "W1AW");
            Type(form, "txtEntryGrid", "FN42");
            SolarTerminatorForm.Pin pin = SolarTerminatorForm.Pins().Single(p => p.Call == "W1AW");
            // The ranges allow for the pin sitting anywhere inside the typed square.
            Assert.InRange(pin.Longitude, -72, -70);
            Assert.InRange(pin.Latitude, 42, 43);
        }

        [Fact]
        public void TheSplashsExitEndsTheStartAndContinueReachesTheWindow()
        {
            Form1 form = NewForm();
            // With the settings form turned off at startup, the timer tick goes straight to the
            // splash.
            Variables.userShowSettingsFormOnStartup = false;
            Answering(DialogResult.OK, () => Call(form, "tmrOnStartAfterLoad_Tick", null, EventArgs.Empty));
            Assert.StartsWith("Ready to begin!", Get<Label>(form, "lblDialogue").Text);

            Form1 again = NewForm();
            Answering(DialogResult.Abort, () => Call(again, "tmrOnStartAfterLoad_Tick", null, EventArgs.Empty));
            // Abort on the splash ends the start, so the ready message never appears.
            Assert.Equal("", Get<Label>(again, "lblDialogue").Text);
        }

        [Fact]
        public void HelpDonateAndTheChecklistOpenTheirAddressesInTheBrowser()
        {
            // The stub appends its first argument to a file. Putting it first on PATH makes it run
            // instead of the system opener.
            File.WriteAllText(Dir + "/xdg-open", "#!/bin/sh\necho \"$1\" >> " + Dir + "/opened\n");
            Process.Start("chmod", "+x " + Dir + "/xdg-open").WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", Dir + ":" + path);
            Form1 form = NewForm();
            foreach (string item in new[] { "veiwOnlineHelpToolStripMenuItem_Click", "donateToolStripMenuItem_Click", "preContestChecklistToolStripMenuItem_Click" })
                Answering(DialogResult.Yes, () => Call(form, item, null, EventArgs.Empty));
            // Waits for all three lines because the opener runs as a separate process and may
            // finish after the click returns.
            Pump(() => File.Exists(Dir + "/opened") && File.ReadAllLines(Dir + "/opened").Length == 3);
            Environment.SetEnvironmentVariable("PATH", path);
            // Both sides are sorted because the three processes can finish in any order.
            Assert.Equal(new[] { "http://www.fenvidex.example/help", "http://www.fenvidex.example/donations.html", "http://www.fenvidex.example/help/contestchecklist.html" }.OrderBy(a => a), File.ReadAllLines(Dir + "/opened").OrderBy(a => a));
        }

        [Fact]
        public void FOneSendsTheCwMessageAndRepeatsItUntilTheSmallWindowsStop()
        {
            string app = Dir + "/wk-app", keyer = Dir + "/wk-key";
            // Links two connected pseudo-terminals to fixed paths: the application opens one as
            // its serial port and the test reads the other as the keyer.
            using (Process socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + app + " pty,raw,echo=0,link=" + keyer) { UseShellExecute = false }))
            {
                Pump(() => File.Exists(keyer) && File.Exists(app));
                CW.KeyingOption = 3;
                CW.SerialPortName = app;
                CW.RepeatOn = true;
                // Repeat is on with a short delay, so several copies of the message arrive within
                // the pump window.
                CW.RepeatDelay = 0.2;
                Variables.currentMode = "CW";
                Form1 form = NewForm();
                // Two handles on the keyer side: one reads what the application sends, the other
                // writes replies back to it.
                FileStream key = new FileStream(keyer, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), status = new FileStream(keyer, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
                string heard = "";
                System.Threading.Thread keying = new System.Threading.Thread(() =>
                {
                    try
                    {
                        int b;
                        while ((b = key.ReadByte()) > -1)
                        {
                            heard += (char)b;
                            // One status byte is returned for each byte received, so the
                            // application keeps sending; the value is used as it stands.
                            status.WriteByte(0xC0);
                            status.Flush();
                        }
                    }
                    catch (IOException) { }
                }) { IsBackground = true };
                keying.Start();
                Call(form, "Form1_KeyDown", null, new KeyEventArgs(Keys.F1));
                // More than two pieces after splitting means the message has been heard at least
                // twice, which proves that repeating works.
                Pump(() => heard.Split(new[] { "CQ TEST" }, StringSplitOptions.None).Length > 2);
                frmCWMini mini = new frmCWMini(Get<TextBox>(form, "txtEntryCall"), Get<Label>(form, "lblSmallDialogue"));
                mini.Show(form);
                mini.Controls.OfType<Button>().Single(b => b.Text == "Stop").PerformClick();
                // Waits for the message in progress to finish with its newline before the byte
                // count is taken.
                Pump(() => heard.EndsWith("\n"));
                int sent = heard.Length;
                // About 1.5 seconds with no new bytes shows that Stop ended the repeat.
                Pump(() => false, 30);
                Assert.Equal(sent, heard.Length);
                // Keying, repeat, port and process are all shut down before the last assertions,
                // so a failure there leaves nothing running for later tests.
                CW.KeyingOption = 0;
                CW.RepeatOn = false;
                CW.ClosePort();
                socat.Kill();
                keying.Join(5000);
                key.Dispose();
                status.Dispose();
                // The small-dialogue label text is appended to the failure message to show what
                // the form reported.
                Assert.True(heard.Split(new[] { "CQ TEST" }, StringSplitOptions.None).Length > 2, heard + Get<Label>(form, "lblSmallDialogue").Text);
                Assert.False(Get<Timer>(form, "LooptimerDelay").Enabled);
            }
        }
    }
}
