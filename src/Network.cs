/*
 * Holds the program's network links: a TCP line link that lets several PCs share one contest, a
 * sender that pushes every logged contact to a companion logging program, and a score uploader.
 * NetworkLogging's static fields choose between server and client. NetworkBandAndChat.Start reads
 * them, then either listens and reads every accepted client on its own thread or keeps one
 * connection to the server open, passing each received line to MessageReceived on the owner's UI
 * thread. N3FJPAPIClient and frmWebContestUploaderOther read QSOList.QSOlist to build their
 * messages, and the two settings forms store their values and call MainWorker.SaveSettings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using ZalleDor;

namespace Telvalin
{
    /// <summary>
    /// Network logging settings: several PCs logging one contest into one log file.
    /// </summary>
    public static class NetworkLogging
    {
        public static bool TCPNetworkLogging = false;
        // false: this PC is the server.
        public static bool TCPNetworkClient = false;
        /// <summary>
        /// Host name or IP address that a client connects to; it is not read when this PC is the
        /// server.
        /// </summary>
        public static string ServerAddress = "";
        /// <summary>
        /// The port the server listens on and clients connect to, so every PC on the link needs the
        /// same value.
        /// </summary>
        public static int Port = 1101;
    }

    /// <summary>
    /// The TCP link between the networked PCs. Messages are single lines of tagged text; what
    /// comes in is handed to MessageReceived on the owner's thread.
    /// </summary>
    public class NetworkBandAndChat
    {
        public static string thisClientName = Environment.MachineName;
        /// <summary>
        /// Raised once per received line, always through owner.BeginInvoke, so handlers run on the
        /// UI thread and may touch controls.
        /// </summary>
        public event Action<string> MessageReceived;

        readonly Control owner;
        TcpListener listener;
        /// <summary>
        /// Sockets of the accepted clients on the server; every access locks the list because
        /// Accept, each Read thread and the senders use it from different threads.
        /// </summary>
        readonly List<TcpClient> clients = new List<TcpClient>();
        TcpClient server;
        /// <summary>
        /// volatile so the Accept and KeepConnected loops see Stop's change made on another thread.
        /// </summary>
        volatile bool running;

        public NetworkBandAndChat(Control owner)
        {
            this.owner = owner;
        }

        public void Start()
        {
            // Stop runs first so a restart closes the old listener and connections before the port
            // is bound again.
            Stop();
            running = true;
            if (NetworkLogging.TCPNetworkClient)
                new Thread(KeepConnected) { IsBackground = true }.Start();
            else
            {
                listener = new TcpListener(IPAddress.Any, NetworkLogging.Port);
                listener.Start();
                new Thread(Accept) { IsBackground = true }.Start();
            }
        }

        public void Stop()
        {
            running = false;
            if (listener != null)
                listener.Stop();
            listener = null;
            lock (clients)
            {
                clients.ForEach(c => c.Close());
                clients.Clear();
            }
            if (server != null)
                server.Close();
            server = null;
        }

        void Accept()
        {
            try
            {
                while (running)
                {
                    // Blocks until a client connects; Stop's listener.Stop makes this throw, and
                    // the empty catch turns that into the end of the thread.
                    TcpClient client = listener.AcceptTcpClient();
                    lock (clients)
                        clients.Add(client);
                    // Each client gets its own reader thread so one silent client does not hold up
                    // the others.
                    new Thread(() => Read(client)) { IsBackground = true }.Start();
                }
            }
            catch { }
        }

        // A client connects to the server, and again after a drop.
        void KeepConnected()
        {
            while (running)
            {
                try
                {
                    server = new TcpClient(NetworkLogging.ServerAddress, NetworkLogging.Port);
                    // Read returns only when the connection ends or fails, so the loop then waits
                    // and reconnects.
                    Read(server);
                }
                catch { }
                // The wait also follows a failed connect, so an unreachable server is retried
                // every 2 seconds until Stop clears running.
                Thread.Sleep(2000);
            }
        }

        void Read(TcpClient client)
        {
            try
            {
                StreamReader reader = new StreamReader(client.GetStream());
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // A fresh variable each pass: line is declared outside the loop, so a lambda
                    // capturing it could see a later line by the time BeginInvoke runs.
                    string message = line;
                    if (MessageReceived != null)
                        owner.BeginInvoke((Action)(() => MessageReceived(message)));
                }
            }
            catch { }
            // Runs after the stream ends or fails, so a dropped client stops receiving broadcasts.
            lock (clients)
                clients.Remove(client);
        }

        static void Write(TcpClient client, string message)
        {
            try
            {
                // The trailing newline is the message boundary that ReadLine on the other side
                // splits on.
                byte[] bytes = Encoding.UTF8.GetBytes(message + "\n");
                client.GetStream().Write(bytes, 0, bytes.Length);
            }
            catch { }
        }

        public void SendFromClientToServer(string message)
        {
            if (server != null && server.Connected)
                Write(server, message);
        }

        public void SendFromServerToClients(string message)
        {
            // Holding the lock keeps Accept and Read from changing the list during ForEach; a
            // failed write to one client is swallowed and the others still get the message.
            lock (clients)
                clients.ForEach(c => Write(c, message));
        }

        /// <summary>
        /// The text between &lt;tag&gt; and &lt;/tag&gt; in a message, or "".
        /// </summary>
        public static string Tag(string message, string tag)
        {
            // Example: "<BAND>20</BAND>" with tag "BAND" gives start 0 and end 8, so Substring(6,
            // 2) returns "20"; a missing opening tag, or a closing tag before it, returns "".
            int start = message.IndexOf("<" + tag + ">"), end = message.IndexOf("</" + tag + ">");
            return start < 0 || end < start ? "" : message.Substring(start + tag.Length + 2, end - start - tag.Length - 2);
        }
    }

    /// <summary>
    /// Sends the log to the companion logging program's API.
    /// </summary>
    public static class N3FJPAPIClient
    {
        public static string Address = "";
        public static int Port = 1100;

        public static void AddDirect(string excludeDupes)
        {
            MessageBox.Show(Transfer(excludeDupes), "Transfer via API", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// One add-direct command a contact; returns what is said to the user.
        /// </summary>
        public static string Transfer(string excludeDupes)
        {
            try
            {
                // One connection carries every contact; a failure at any point, including the
                // connect, lands in the catch.
                using (TcpClient client = new TcpClient(Address, Port))
                {
                    NetworkStream stream = client.GetStream();
                    foreach (VariablesQSORecord q in QSOList.QSOlist)
                    {
                        StringBuilder command = new StringBuilder("<CMD><ADDDIRECT><EXCLUDEDUPES>" + excludeDupes + "</EXCLUDEDUPES>");
                        // Each public field of VariablesQSORecord becomes a tag named after the
                        // field; HtmlEncode escapes characters such as < and & so a value cannot
                        // open or close a tag.
                        foreach (FieldInfo f in typeof(VariablesQSORecord).GetFields())
                            command.Append("<" + f.Name + ">" + WebUtility.HtmlEncode(Convert.ToString(f.GetValue(q))) + "</" + f.Name + ">");
                        byte[] bytes = Encoding.UTF8.GetBytes(command + "</CMD>\r\n");
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
                return QSOList.QSOlist.Count + " contacts were sent to " + Address + ":" + Port + ".";
            }
            catch (Exception ex)
            {
                return "The logging program could not be reached at " + Address + ":" + Port + ".\r\n\r\n" + ex.Message;
            }
        }
    }

    /// <summary>
    /// The API window: the companion program's address and port.
    /// </summary>
    public class frmN3FJPTCP : SettingsForm
    {
        readonly TextBox address, port;

        public frmN3FJPTCP() : base("Application Program Interface")
        {
            address = AddText("Program's address", N3FJPAPIClient.Address);
            port = AddText("Port", N3FJPAPIClient.Port.ToString());
            AddOkCancel();
        }

        protected override bool Save()
        {
            int p;
            if (!int.TryParse(port.Text, out p))
            {
                MessageBox.Show("Please enter a number for the port.", "API");
                return false;
            }
            N3FJPAPIClient.Address = address.Text.Trim();
            N3FJPAPIClient.Port = p;
            MainWorker.SaveSettings();
            return true;
        }
    }

    /// <summary>
    /// Posts the claimed score to a score board.
    /// </summary>
    public class frmWebContestUploaderOther : SettingsForm
    {
        public static string BoardUrl = "";
        public static string UserCall = "";
        readonly TextBox url, call, answer;

        public frmWebContestUploaderOther() : base("Web Score Upload")
        {
            url = AddText("Score board URL", BoardUrl);
            call = AddText("Your call", UserCall);
            Button upload = AddRow(null, new Button { Text = "Upload", Width = 80 });
            answer = AddRow(null, new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Width = 430, Height = 90 });
            // Saves first because Upload reads the static BoardUrl and UserCall, not the text
            // boxes.
            upload.Click += (s, e) => { Save(); answer.Text = Upload(); };
            AddOkCancel();
        }

        protected override bool Save()
        {
            BoardUrl = url.Text.Trim();
            UserCall = call.Text.Trim().ToUpper();
            MainWorker.SaveSettings();
            return true;
        }

        public static string ScoreXml()
        {
            return new XElement("Score",
                new XElement("Contest", DupeCheckVHF.ContestCabrilloLookup(Variables.userOther1)),
                new XElement("Call", UserCall),
                new XElement("QSOs", QSOList.QSOlist.Count),
                new XElement("Points", QSOList.QSOlist.Sum(q => q.fldPoints)),
                new XElement("Multipliers", OtherMultiplierLists.TotalMultipliers()),
                new XElement("ClaimedScore", MainWorker.ClaimedScore())).ToString();
        }

        /// <summary>
        /// Posts the score and returns the board's answer, or what went wrong.
        /// </summary>
        public static string Upload()
        {
            if (BoardUrl.Length == 0)
                return "Please enter the score board's URL.";
            try
            {
                using (HttpClient http = new HttpClient())
                {
                    // .Result blocks the calling thread, here the UI thread when run from the
                    // Upload button, until the board answers.
                    HttpResponseMessage response = http.PostAsync(BoardUrl, new StringContent(ScoreXml(), Encoding.UTF8, "application/xml")).Result;
                    // A success returns the board's body alone; any other status puts its number
                    // before the body, e.g. "The upload failed: 404".
                    return (response.IsSuccessStatusCode ? "" : "The upload failed: " + (int)response.StatusCode + "\r\n") + response.Content.ReadAsStringAsync().Result;
                }
            }
            catch (Exception ex)
            {
                // Failures thrown through .Result arrive wrapped in an AggregateException, so the
                // inner exception holds the useful message.
                return "The upload failed: " + (ex.InnerException ?? ex).Message;
            }
        }
    }
}
