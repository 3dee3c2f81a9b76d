/*
 * Connects the program to a radio and a CW keyer. RigInterface keeps one TCP connection to
 * rigctld, polls its frequency every second into strFrequency from a timer thread, and serializes
 * every command with RigLock. CW turns the F1-F4 messages into keyer text and sends it through
 * Winkey, which owns the port and a background reader that tracks WKStatus; messages starting with
 * "RI:" become rigctld commands instead. The settings forms copy their fields into these static
 * classes and call MainWorker.SaveSettings, while frmCWMini and frmFrequencyChange are small
 * windows that drive CW and RigInterface.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// The radio, through Hamlib's rigctld network protocol.
    /// </summary>
    public static class RigInterface
    {
        // rigctld's "host:port"; blank for no rig.
        public static string RigctldAddress = "";

        /// <summary>
        /// Set once connected and cleared by Disconnect or by the first failed command; Command
        /// returns "" while it is false.
        /// </summary>
        public static bool PollingRig { get; private set; }
        /// <summary>
        /// MHz with five decimals, e.g. "14.02500"; empty until the first successful read.
        /// </summary>
        public static string strFrequency { get; private set; } = "";
        public static string RigName { get { return RigctldAddress.Trim().Length == 0 ? "None" : "rigctld " + RigctldAddress; } }

        static TcpClient client;
        static StreamReader reader;
        static System.Threading.Timer poll;
        static readonly object RigLock = new object();

        public static void Connect()
        {
            // Disconnect first stops any earlier timer and socket, so repeated Connect calls leave
            // only one poll running.
            Disconnect();
            if (RigName == "None")
                return;
            try
            {
                string[] parts = RigctldAddress.Trim().Split(':');
                // "localhost:4533" gives host localhost and port 4533; with no colon the port is
                // 4532. A port that does not parse throws, and the catch disconnects.
                client = new TcpClient(parts[0], parts.Length > 1 ? int.Parse(parts[1]) : 4532);
                reader = new StreamReader(client.GetStream());
                PollingRig = true;
                // One read right away so strFrequency is filled before the timer's first tick, due
                // 1000 ms later.
                ReadFrequency();
                // Fires every 1000 ms on a thread-pool thread, which is why Command takes RigLock.
                poll = new System.Threading.Timer(s => ReadFrequency(), null, 1000, 1000);
            }
            catch
            {
                Disconnect();
            }
        }

        public static void Disconnect()
        {
            PollingRig = false;
            if (poll != null)
                poll.Dispose();
            if (client != null)
                client.Close();
            poll = null;
            client = null;
        }

        /// <summary>
        /// Sends one rigctld command and returns its first answer line.
        /// </summary>
        public static string Command(string command)
        {
            // The timer thread and the UI both call this; without the lock one caller could read
            // the answer line meant for the other.
            lock (RigLock)
            {
                if (!PollingRig)
                    return "";
                try
                {
                    byte[] bytes = System.Text.Encoding.ASCII.GetBytes(command.Trim() + "\n");
                    client.GetStream().Write(bytes, 0, bytes.Length);
                    // A closed stream makes ReadLine return null, which comes back as "".
                    return reader.ReadLine() ?? "";
                }
                catch
                {
                    // After any failure the link counts as gone: later calls return "" until
                    // Connect runs again.
                    PollingRig = false;
                    return "";
                }
            }
        }

        static void ReadFrequency()
        {
            double hz;
            // InvariantCulture parses rigctld's dot decimals on any locale; "14025000" becomes
            // "14.02500". An empty or non-numeric answer leaves strFrequency unchanged.
            if (double.TryParse(Command("f"), NumberStyles.Float, CultureInfo.InvariantCulture, out hz))
                strFrequency = (hz / 1000000).ToString("0.00000");
        }

        /// <summary>
        /// Tunes the rig. readBack true (every caller) makes strFrequency the new frequency at
        /// once; setMode false (every caller) leaves the rig's mode as it is.
        /// </summary>
        public static void ChangeFrequency(double mhz, bool readBack, bool setMode)
        {
            // MHz to whole Hz: 14.025 sends "F 14025000". Command reads and discards the answer
            // line.
            Command("F " + Math.Round(mhz * 1000000).ToString(CultureInfo.InvariantCulture));
            if (readBack)
                strFrequency = mhz.ToString("0.00000");
        }

        /// <summary>
        /// Each row is a lower bound (inclusive) and an upper bound (exclusive), in MHz.
        /// </summary>
        static readonly double[,] CWSegments = { { 1.8, 1.84 }, { 3.5, 3.6 }, { 7.0, 7.125 }, { 10.1, 10.15 }, { 14.0, 14.15 }, { 18.068, 18.11 }, { 21.0, 21.2 }, { 24.89, 24.93 }, { 28.0, 28.3 },
            { 50.0, 50.1 }, { 144.0, 144.1 }, { 222.0, 222.1 }, { 432.0, 432.1 }, { 902.0, 902.1 }, { 1296.0, 1296.1 } };

        /// <summary>
        /// "CW" inside the CW segments of the band plan, else the mode given. askRig is false from
        /// the only caller: the band plan alone decides.
        /// </summary>
        public static string DetermineMode(double mhz, string mode, bool askRig)
        {
            for (int i = 0; i < CWSegments.GetLength(0); i++)
                if (mhz >= CWSegments[i, 0] && mhz < CWSegments[i, 1])
                    return "CW";
            return mode;
        }

        public static string PH_CWorDig(string mode)
        {
            // Matching is case-sensitive: "ssb", "RTTY" and "" all give DIG.
            switch (mode)
            {
                case "CW":
                    return "CW";
                case "SSB":
                case "USB":
                case "LSB":
                case "FM":
                case "AM":
                case "PH":
                    return "PH";
                default:
                    return "DIG";
            }
        }
    }

    /// <summary>
    /// CW keying through a Winkeyer (KeyingOption 3; 0 is no keyer).
    /// </summary>
    public static class CW
    {
        public static int KeyingOption = 0;
        public static string SerialPortName = "";
        public static int Speed = 25;
        // {RST} in a message stands for the sent RST.
        public static string F1String = "CQ TEST";
        public static string F2String = "{RST}";
        public static string F3String = "TU";
        public static string F4String = "?";
        public static bool RepeatOn = false;
        public static double RepeatDelay = 3;
        public static bool ShowMiniOnStartup = false;

        public static string RSTSentField { get; set; } = "";

        public static string Message(int n)
        {
            // n must be 1 to 4; any other value throws IndexOutOfRangeException.
            return new[] { F1String, F2String, F3String, F4String }[n - 1];
        }

        /// <summary>
        /// Keys text; a message that starts with "RI:" goes to the rig instead.
        /// </summary>
        public static void SendBuffer(string text, Label label)
        {
            // Checked before the keyer setting so rig commands work with no keyer set up.
            if (text.StartsWith("RI:"))
            {
                APIProcessCWCommands(text);
                return;
            }
            // With RSTSentField "599", "{RST} TU" becomes "599 TU".
            text = text.Replace("{RST}", RSTSentField);
            if (KeyingOption != 3)
            {
                label.Text = "No CW keyer is set up (Settings > CW Setup).";
                return;
            }
            try
            {
                // Open does nothing while a port is already open, so a changed port or speed takes
                // effect only after ClosePort.
                Winkey.Open(SerialPortName, Speed);
                Winkey.SendText(text);
                label.Text = "Sending: " + text;
            }
            catch (Exception ex)
            {
                label.Text = "CW keyer: " + ex.Message;
            }
        }

        public static void StopSendingNow()
        {
            Winkey.ClearBuffer();
        }

        public static void ClosePort()
        {
            Winkey.Close();
        }

        /// <summary>
        /// "RI:" followed by rigctld commands separated by ";" goes to the rig.
        /// </summary>
        public static void APIProcessCWCommands(string message)
        {
            // "RI:F 14025000;;M CW 0" sends two commands; the empty piece between the semicolons
            // is skipped.
            if (message.StartsWith("RI:"))
                foreach (string command in message.Substring(3).Split(';'))
                    if (command.Trim().Length > 0)
                        RigInterface.Command(command);
        }
    }

    /// <summary>
    /// The Winkeyer protocol over a serial port.
    /// </summary>
    public static class Winkey
    {
        // 0 while the keyer is idle, not 0 while it is busy.
        public static int WKStatus { get; private set; }
        static SerialPort serial;
        static Stream input, output;

        public static void Open(string portName, int speed)
        {
            if (output != null)
                return;
            try
            {
                // 1200 baud, 8 data bits, no parity, two stop bits.
                serial = new SerialPort(portName, 1200, Parity.None, 8, StopBits.Two);
                serial.Open();
                // A serial port reads and writes through its one BaseStream.
                input = output = serial.BaseStream;
            }
            catch (IOException) when (File.Exists(portName))
            {
                // A pseudo-terminal (socat's) refuses the modem-line settings that SerialPort
                // makes, so it is opened as a plain file.
                serial = null;
                // Two separate FileStreams, one read-only and one write-only, share the device
                // through FileShare.ReadWrite.
                input = new FileStream(portName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                output = new FileStream(portName, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
            }
            // These setup writes go out in either branch, before the reader thread starts; the
            // speed is sent as a single byte.
            Write(0x00, 0x02);
            Write(0x02, (byte)speed);
            // A local copy: the reader keeps its own stream after Close sets input to null, and
            // ends when closing that stream makes ReadByte fail or return -1.
            Stream reading = input;
            new Thread(() => Read(reading)) { IsBackground = true }.Start();
        }

        static void Write(params byte[] bytes)
        {
            output.Write(bytes, 0, bytes.Length);
            // Flush pushes a FileStream's buffer to the device at once.
            output.Flush();
        }

        static void Read(Stream reading)
        {
            try
            {
                int b;
                while ((b = reading.ReadByte()) > -1)
                    if ((b & 0xC0) == 0xC0)
                        WKStatus = b & 0x04;
            }
            catch { }
        }

        public static void SendText(string text)
        {
            // Marked busy before writing, so a check right after SendText sees busy until the
            // reader gets a status byte.
            WKStatus = 0x04;
            // Upper-cased and sent as ASCII, one byte per character.
            Write(System.Text.Encoding.ASCII.GetBytes(text.ToUpper()));
        }

        public static void ClearBuffer()
        {
            if (output != null)
                Write(0x0A);
            // WKStatus goes to 0 even when no port is open.
            WKStatus = 0;
        }

        public static void Close()
        {
            if (output != null)
            {
                // Written before the streams close so these bytes still reach the device.
                Write(0x00, 0x03);
                output.Close();
                input.Close();
                if (serial != null)
                    serial.Close();
            }
            // Nulled so the next Open opens the port again.
            input = output = null;
        }
    }

    public class frmCW : SettingsForm
    {
        readonly ComboBox keyer;
        readonly TextBox portName, speed, delay;
        readonly TextBox[] messages = new TextBox[4];
        readonly CheckBox repeat, mini;

        public frmCW() : base("CW Setup")
        {
            keyer = AddRow("Keyer", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 270 });
            keyer.Items.AddRange(new object[] { "None", "Winkeyer" });
            // Only KeyingOption 3 selects the second entry; any other value shows None and is
            // saved back as 0.
            keyer.SelectedIndex = CW.KeyingOption == 3 ? 1 : 0;
            portName = AddText("Serial port", CW.SerialPortName);
            speed = AddText("Speed (WPM)", CW.Speed.ToString());
            for (int i = 0; i < 4; i++)
                messages[i] = AddText("F" + (i + 1) + " message", CW.Message(i + 1));
            AddRow(null, new Label { Text = "{RST} in a message stands for the sent RST; \"RI:\" and rigctld commands separated by \";\" go to the rig.", Width = 430, Height = 32 });
            repeat = AddCheck("Repeat F1 until Esc", CW.RepeatOn);
            delay = AddText("Repeat delay (seconds)", CW.RepeatDelay.ToString());
            mini = AddCheck("Show the small CW window at start", CW.ShowMiniOnStartup);
            AddOkCancel();
        }

        protected override bool Save()
        {
            int wpm;
            double seconds;
            // Both numbers are checked before any setting changes, so a bad entry leaves every CW
            // setting as it was.
            if (!int.TryParse(speed.Text, out wpm) || !double.TryParse(delay.Text, out seconds))
            {
                MessageBox.Show("Please enter numbers for the speed and the delay.", "CW Setup");
                return false;
            }
            CW.KeyingOption = keyer.SelectedIndex == 1 ? 3 : 0;
            CW.SerialPortName = portName.Text.Trim();
            CW.Speed = wpm;
            CW.RepeatDelay = seconds;
            CW.F1String = messages[0].Text;
            CW.F2String = messages[1].Text;
            CW.F3String = messages[2].Text;
            CW.F4String = messages[3].Text;
            CW.RepeatOn = repeat.Checked;
            CW.ShowMiniOnStartup = mini.Checked;
            MainWorker.SaveSettings();
            try
            {
                // Opening here shows a bad port name at once, while the settings are already
                // saved.
                if (CW.KeyingOption == 3)
                    Winkey.Open(CW.SerialPortName, CW.Speed);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Unable to open the keyer's port");
            }
            return true;
        }
    }

    /// <summary>
    /// F1-F4 buttons that send the CW messages, and Stop.
    /// </summary>
    public class frmCWMini : Form
    {
        public frmCWMini(TextBox txtEntryCall, Label lblSmallDialogue)
        {
            Text = "CW";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ClientSize = new System.Drawing.Size(330, 40);
            for (int i = 1; i <= 5; i++)
            {
                // A per-pass copy: the for variable i is shared by all the closures, so without n
                // every button would see 6 after the loop ends.
                int n = i;
                // Left positions 5, 69, 133, 197 and 261 set the five 60-pixel buttons side by
                // side.
                Button b = new Button { Text = n < 5 ? "F" + n : "Stop", Left = 5 + (i - 1) * 64, Top = 8, Width = 60 };
                b.Click += (s, e) =>
                {
                    if (n < 5)
                        CW.SendBuffer(CW.Message(n), lblSmallDialogue);
                    else
                        ((Form1)txtEntryCall.FindForm()).StopCWRepeat();
                    txtEntryCall.Focus();
                };
                Controls.Add(b);
            }
        }
    }

    /// <summary>
    /// The voice keyer: a .wav file for each of F1-F4.
    /// </summary>
    public class frmPhone : SettingsForm
    {
        public static string WavF1 = "", WavF2 = "", WavF3 = "", WavF4 = "";
        readonly TextBox[] files = new TextBox[4];

        public frmPhone() : base("Phone Setup")
        {
            for (int i = 0; i < 4; i++)
                files[i] = AddFile("F" + (i + 1) + " message", Wav(i + 1), "Sound files (*.wav)|*.wav");
            AddOkCancel();
        }

        static string Wav(int n)
        {
            return new[] { WavF1, WavF2, WavF3, WavF4 }[n - 1];
        }

        protected override bool Save()
        {
            WavF1 = files[0].Text;
            WavF2 = files[1].Text;
            WavF3 = files[2].Text;
            WavF4 = files[3].Text;
            MainWorker.SaveSettings();
            return true;
        }

        public static void PlayMessage(int n, Label lblDialogue)
        {
            string file = Wav(n);
            // An unset message is "", which File.Exists reports as missing, so the label ends with
            // an empty path.
            if (!File.Exists(file))
            {
                lblDialogue.Text = "No voice message file for F" + n + ": " + file;
                return;
            }
            // SoundPlayer.Play returns at once and plays on another thread.
            new System.Media.SoundPlayer(file).Play();
            lblDialogue.Text = "Playing F" + n + ".";
        }
    }

    public class frmFrequencyChange : Form
    {
        public frmFrequencyChange(TextBox txtEntryCall)
        {
            Text = "Frequency Change (MHz)";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ClientSize = new System.Drawing.Size(260, 60);
            TextBox box = new TextBox { Left = 8, Top = 8, Width = 240 };
            Label answer = new Label { Left = 8, Top = 34, Width = 240 };
            box.KeyPress += (s, e) =>
            {
                // Only Enter acts; Handled keeps the key from reaching the box.
                if (e.KeyChar != (char)13)
                    return;
                e.Handled = true;
                double mhz;
                // Checked first so nothing is sent while Command would only return "".
                if (!RigInterface.PollingRig)
                    answer.Text = "No rig is polled.";
                else if (double.TryParse(box.Text, out mhz))
                {
                    RigInterface.ChangeFrequency(mhz, true, false);
                    answer.Text = "Tuned to " + box.Text + " MHz.";
                    box.Clear();
                    txtEntryCall.Focus();
                }
                else
                    answer.Text = "Please enter a frequency in MHz.";
            };
            Controls.Add(box);
            Controls.Add(answer);
        }
    }

    /// <summary>
    /// The mode recorded in place of the digital default RTTY.
    /// </summary>
    public class frmModeOverride : SettingsForm
    {
        readonly TextBox mode;
        readonly Label lblDialogue;

        public frmModeOverride(Label lblDialogue, Label lblRecentContacts) : base("Digital Mode Override")
        {
            this.lblDialogue = lblDialogue;
            mode = AddText("Digital mode to record", Variables.DigitalMode);
            AddRow(null, new Label { Text = "Empty goes back to RTTY.", Width = 430 });
            AddOkCancel();
        }

        protected override bool Save()
        {
            // Blank or spaces restore RTTY; "psk31 " is stored as "PSK31".
            Variables.DigitalMode = mode.Text.Trim().Length == 0 ? "RTTY" : mode.Text.Trim().ToUpper();
            MainWorker.SaveSettings();
            lblDialogue.Text = "Digital contacts are now recorded as " + Variables.DigitalMode + ".";
            return true;
        }
    }
}
