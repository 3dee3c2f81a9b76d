/*
 * Keeps a DX cluster connection and turns its lines into spots for the rest of the program.
 * OpenTelnet connects over TCP and starts a background reader. The reader answers a "login:"
 * prompt with LoginCall, parses spot lines with ParseSpot, and posts each spot to the UI thread
 * through the attached form. AddSpot then keeps the shared DXSpotsList and the attached ListView
 * in step, oldest-first and newest-first respectively, and raises SpotsChanged. The band map and
 * the graph redraw on that event and unsubscribe when they close. The settings dialog writes the
 * static fields, and OK reconnects with them.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// The DX cluster connection: logs in, reads the spots on a background thread and puts them
    /// into DXSpotsList and the main window's spot list.
    /// </summary>
    public class TelnetWorker
    {
        /// <summary>
        /// Static settings shared by every instance: frmDXSpotting.Save writes them, OpenTelnet
        /// reads Enabled, Host and Port, and AddSpot reads SpotsKept.
        /// </summary>
        public static bool Enabled = false;
        public static string Host = "";
        public static int Port = 7300;
        public static string LoginCall = "";
        public static bool PlayDXAudioOn = false;
        public static bool PlayNeededSpotAudioOn = true;
        /// <summary>
        /// AddSpot treats values below 1 as 1 through Math.Max, so at least the newest spot always
        /// stays.
        /// </summary>
        public static int SpotsKept = 100;

        /// <summary>
        /// Raised on the UI thread at the end of each AddSpot, after trimming, so handlers see the
        /// final list.
        /// </summary>
        public event Action SpotsChanged;
        public bool Connected { get { return client != null && client.Connected; } }

        TcpClient client;
        Form owner;
        ListView spotList;
        /// <summary>
        /// Returns the text for the Status column of each new spot.
        /// </summary>
        Func<VariablesDXSpotRecord, string> neededSpotCheck;
        /// <summary>
        /// Receives the comment of each spot dropped by trimming, after it has left both lists.
        /// </summary>
        Action<string> removeOldSpotCheck;

        /// <summary>
        /// The window, its spot list and its two checks that each spot goes through.
        /// </summary>
        public void Attach(Form form, ListView list, Func<VariablesDXSpotRecord, string> needed, Action<string> removeOld)
        {
            // Must run before spots arrive: Read drops spots while owner is null, and AddSpot uses
            // spotList and both delegates without null checks.
            owner = form;
            spotList = list;
            neededSpotCheck = needed;
            removeOldSpotCheck = removeOld;
        }

        public bool TelnetEnabled() { return Enabled; }
        public bool PlayDXAudio() { return PlayDXAudioOn; }
        public bool PlayNeededSpotAudio() { return PlayNeededSpotAudioOn; }

        public void OpenTelnet()
        {
            // Closing the old client makes its reader's ReadByte fail, so that thread leaves
            // through the empty catch before the new one starts.
            if (client != null)
                client.Close();
            client = null;
            // When disabled or the host is blank, the method returns with no connection, so saving
            // settings with the cluster off also disconnects.
            if (!Enabled || Host.Trim().Length == 0)
                return;
            try
            {
                client = new TcpClient(Host.Trim(), Port);
                // The thread captures this local rather than the field, so it keeps reading its
                // own client even after a later OpenTelnet replaces the field.
                TcpClient reading = client;
                // Background thread, so an open connection does not keep the process running after
                // the window closes.
                new Thread(() => Read(reading)) { IsBackground = true }.Start();
            }
            catch (Exception ex)
            {
                // A failed connect leaves client null, so Connected reports false; nothing
                // retries.
                client = null;
                MessageBox.Show(ex.Message, "Unable to connect to the DX cluster", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Reads one byte at a time and casts each byte straight to a char, so only single-byte
        /// text arrives intact. LF ends a line and CR is dropped.
        /// </summary>
        void Read(TcpClient reading)
        {
            StringBuilder line = new StringBuilder();
            try
            {
                NetworkStream stream = reading.GetStream();
                int b;
                while ((b = stream.ReadByte()) > -1)
                {
                    if (b == '\n')
                    {
                        string text = line.ToString().Trim();
                        line.Clear();
                        VariablesDXSpotRecord spot = ParseSpot(text);
                        // BeginInvoke runs AddSpot on the UI thread, which owns the ListView.
                        // Lines that are not spots are ignored.
                        if (spot != null && owner != null)
                            owner.BeginInvoke((Action)(() => AddSpot(spot)));
                    }
                    else if (b != '\r')
                        line.Append((char)b);
                    // Checked after every byte because the login prompt arrives without a line
                    // end. Clearing the buffer keeps the same prompt from sending the call twice.
                    if (line.ToString().TrimEnd().EndsWith("login:", StringComparison.OrdinalIgnoreCase))
                    {
                        line.Clear();
                        Send(LoginCall);
                    }
                }
            }
            catch { }
        }

        public void Send(string text)
        {
            // ASCII bytes with CRLF appended.
            byte[] bytes = Encoding.ASCII.GetBytes(text + "\r\n");
            client.GetStream().Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// The groups are spotter (optional colon), frequency (digits with an optional decimal
        /// part), call, a lazy comment, and an optional trailing four-digit time before Z.
        /// </summary>
        static readonly Regex SpotLine = new Regex(@"^DX de ([^:\s]+):?\s+(\d+(?:\.\d+)?)\s+(\S+)\s*(.*?)\s*(?:(\d{4})Z)?$", RegexOptions.IgnoreCase);

        /// <summary>
        /// A "DX de SPOTTER: FREQ CALL COMMENT HHMMZ" line (FREQ in kHz) as a record (MHz), or
        /// null for any other line.
        /// </summary>
        public static VariablesDXSpotRecord ParseSpot(string line)
        {
            // Example: "DX de SPOTTER: 14025.0 CALL CQ 1234Z" yields spotter SPOTTER, call CALL,
            // comment "CQ" and time "1234". 14025.0 / 1000 formatted "0.000##" gives "14.025", and
            // 50313.5 gives "50.3135". With no time, the current UTC HHmm is used.
            Match m = SpotLine.Match(line.Trim());
            if (!m.Success)
                return null;
            return new VariablesDXSpotRecord
            {
                dxSpotter = m.Groups[1].Value,
                dxFrequency = (double.Parse(m.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture) / 1000).ToString("0.000##"),
                dxCall = m.Groups[3].Value.ToUpper(),
                dxComments = m.Groups[4].Value,
                dxTime = m.Groups[5].Value.Length > 0 ? m.Groups[5].Value : DateTime.UtcNow.ToString("HHmm")
            };
        }

        /// <summary>
        /// Adds a spot, newest at the top of the list; past SpotsKept the oldest leaves.
        /// </summary>
        public void AddSpot(VariablesDXSpotRecord spot)
        {
            // DXSpotsList grows at its end (oldest at index 0), while the ListView gains each spot
            // at the top. The ListView's last item therefore always matches DXSpotsList[0], and
            // the loop removes both together. Example: with SpotsKept 100, the 101st spot removes
            // one pair.
            DXSpotsList.DXSpotslist.Add(spot);
            spotList.Items.Insert(0, new ListViewItem(new[] { spot.dxTime, spot.dxCall, spot.dxFrequency, spot.dxComments, neededSpotCheck(spot) }));
            while (DXSpotsList.DXSpotslist.Count > Math.Max(SpotsKept, 1))
            {
                string comment = DXSpotsList.DXSpotslist[0].dxComments;
                DXSpotsList.DXSpotslist.RemoveAt(0);
                spotList.Items.RemoveAt(spotList.Items.Count - 1);
                removeOldSpotCheck(comment);
            }
            if (SpotsChanged != null)
                SpotsChanged();
        }

        /// <summary>
        /// Modal dialog. OK reconnects with the saved settings, or disconnects when the cluster was
        /// turned off; Cancel leaves the connection as it is.
        /// </summary>
        public void ShowDXSpottingForm()
        {
            using (frmDXSpotting f = new frmDXSpotting())
                if (f.ShowDialog() == DialogResult.OK)
                    OpenTelnet();
        }
    }

    /// <summary>
    /// The DX spotting settings window.
    /// </summary>
    public class frmDXSpotting : SettingsForm
    {
        readonly CheckBox enabled, dxAudio, neededAudio, bandMap, separate, graph, frequency;
        readonly TextBox host, port, call, kept;

        public frmDXSpotting() : base("DX Spotting")
        {
            // Each control starts from the current static value, so Cancel changes nothing.
            enabled = AddCheck("Connect to the DX cluster", TelnetWorker.Enabled);
            host = AddText("Cluster host", TelnetWorker.Host);
            port = AddText("Port", TelnetWorker.Port.ToString());
            call = AddText("Login call", TelnetWorker.LoginCall);
            kept = AddText("Spots kept", TelnetWorker.SpotsKept.ToString());
            dxAudio = AddCheck("Play a sound for each spot", TelnetWorker.PlayDXAudioOn);
            neededAudio = AddCheck("Play a sound for needed spots", TelnetWorker.PlayNeededSpotAudioOn);
            bandMap = AddCheck("Show the band map at start", Variables.ShowBandMapOnStart);
            separate = AddCheck("Show the large DX spots window at start", Variables.ShowSeparateDXFormOnStart);
            graph = AddCheck("Show the DX spots graph at start", Variables.DisplayDXSpotsSumGraphOnStartUp);
            frequency = AddCheck("Show the frequency change window at start", Variables.ShowFrequencyChangeFormOnStart);
            AddOkCancel();
        }

        protected override bool Save()
        {
            int p, k;
            // If either number fails to parse, the method returns false before writing anything,
            // so no partial settings are stored.
            if (!int.TryParse(port.Text, out p) || !int.TryParse(kept.Text, out k))
            {
                MessageBox.Show("Please enter numbers for the port and the spots kept.", "DX Spotting");
                return false;
            }
            TelnetWorker.Enabled = enabled.Checked;
            TelnetWorker.Host = host.Text.Trim();
            TelnetWorker.Port = p;
            // The login call is stored trimmed and upper case; OpenTelnet sends it as stored.
            TelnetWorker.LoginCall = call.Text.Trim().ToUpper();
            TelnetWorker.SpotsKept = k;
            TelnetWorker.PlayDXAudioOn = dxAudio.Checked;
            TelnetWorker.PlayNeededSpotAudioOn = neededAudio.Checked;
            Variables.ShowBandMapOnStart = bandMap.Checked;
            Variables.ShowSeparateDXFormOnStart = separate.Checked;
            Variables.DisplayDXSpotsSumGraphOnStartUp = graph.Checked;
            Variables.ShowFrequencyChangeFormOnStart = frequency.Checked;
            // Reconnecting is left to ShowDXSpottingForm after OK; this method only stores the
            // settings.
            MainWorker.SaveSettings();
            return true;
        }
    }

    /// <summary>
    /// The spots of the current band sorted by frequency; a click fills the boxes it was given.
    /// </summary>
    public class frmBandMap : Form
    {
        /// <summary>
        /// Items are the spot records themselves; the Format handler below turns them into text.
        /// </summary>
        readonly ListBox spots = new ListBox { Dock = DockStyle.Fill, Font = new Font("Courier New", 10F), FormattingEnabled = true };

        public frmBandMap(TextBox call, TextBox frequency, TextBox date, TextBox time, TextBox band, TextBox mode, TextBox name, TextBox comments, TextBox state, TextBox county)
        {
            Text = "Band Map";
            ClientSize = new Size(320, 480);
            Controls.Add(spots);
            // The delegate is kept in a variable so the same instance can be removed on close.
            // Otherwise the long-lived worker would keep calling a closed form.
            Action refresh = () => FillSpots();
            MainWorker.telnetWorker.SpotsChanged += refresh;
            FormClosed += (s, e) => MainWorker.telnetWorker.SpotsChanged -= refresh;
            // Refills on activation because the current band may have changed while the form was
            // in the background.
            Activated += (s, e) => FillSpots();
            spots.Click += (s, e) =>
            {
                VariablesDXSpotRecord spot = spots.SelectedItem as VariablesDXSpotRecord;
                if (spot == null)
                    return;
                double mhz;
                // A frequency that fails to parse leaves mhz at 0.
                double.TryParse(spot.dxFrequency, out mhz);
                Variables.currentBand = BandSectionStateLookup.BandFromFrequency(spot.dxFrequency);
                Variables.currentMode = RigInterface.DetermineMode(mhz, "SSB", false);
                call.Text = spot.dxCall;
                frequency.Text = spot.dxFrequency;
                band.Text = Variables.currentBand;
                mode.Text = Variables.currentMode;
                // The rig is retuned only while it is being polled; the entry boxes are filled
                // either way.
                if (RigInterface.PollingRig)
                    RigInterface.ChangeFrequency(mhz, true, false);
                call.Focus();
            };
            // The frequency is right-aligned to 11 characters so the calls line up in the
            // monospaced font. Example: "14.025" gets five leading spaces.
            spots.Format += (s, e) => { VariablesDXSpotRecord r = (VariablesDXSpotRecord)e.ListItem; e.Value = r.dxFrequency.PadLeft(11) + "  " + r.dxCall; };
            FillSpots();
        }

        void FillSpots()
        {
            spots.Items.Clear();
            // Keeps only spots whose frequency maps to the current band, in ascending frequency.
            spots.Items.AddRange(DXSpotsList.DXSpotslist.Where(r => BandSectionStateLookup.BandFromFrequency(r.dxFrequency) == Variables.currentBand)
                .OrderBy(r => double.Parse(r.dxFrequency)).Cast<object>().ToArray());
        }
    }

    /// <summary>
    /// A bar graph of the number of spots on each band.
    /// </summary>
    public class frmDXSpottingGraph2 : Form
    {
        public frmDXSpottingGraph2()
        {
            Text = "DX Spots Summary";
            ClientSize = new Size(600, 320);
            // Double buffering avoids flicker when SpotsChanged repaints, and ResizeRedraw
            // repaints the whole client area on resize.
            DoubleBuffered = true;
            ResizeRedraw = true;
            Action refresh = () => Invalidate();
            MainWorker.telnetWorker.SpotsChanged += refresh;
            FormClosed += (s, e) => MainWorker.telnetWorker.SpotsChanged -= refresh;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Bands appear in order of their first spot in DXSpotsList; spots with no band are
            // grouped under "?".
            var bands = DXSpotsList.DXSpotslist.GroupBy(r => BandSectionStateLookup.BandFromFrequency(r.dxFrequency)).Select(g => new { Band = g.Key.Length > 0 ? g.Key : "?", Count = g.Count() }).ToList();
            if (bands.Count == 0)
            {
                e.Graphics.DrawString("No spots yet.", Font, Brushes.Black, 10, 10);
                return;
            }
            // Example: in a 600×320 client with 3 bands, each column is (600 − 20) / 3 = 193 px
            // wide and the bars can reach 260 px.
            int max = bands.Max(b => b.Count), width = (ClientSize.Width - 20) / bands.Count, height = ClientSize.Height - 60;
            for (int i = 0; i < bands.Count; i++)
            {
                // Bars scale to the largest band. Example: 5 spots with max 10 and height 260 give
                // a 130 px bar, drawn up from the baseline at y 290, with its count 16 px above
                // the bar's top.
                int bar = height * bands[i].Count / max, x = 10 + i * width;
                e.Graphics.FillRectangle(Brushes.SteelBlue, x + 4, 30 + height - bar, width - 8, bar);
                e.Graphics.DrawString(bands[i].Count.ToString(), Font, Brushes.Black, x + 4, 14 + height - bar);
                e.Graphics.DrawString(bands[i].Band, Font, Brushes.Black, x + 4, ClientSize.Height - 24);
            }
        }
    }
}
