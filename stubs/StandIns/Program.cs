// Stand-ins for what can't run here, one mode per argument:
//   winkeyer <serial device>  stands in for the Winkeyer CW keyer (a device), on one end of a socat pty pair
//   cluster <port>            stands in for a telnet DX cluster
//   api <port>                stands in for the companion logging program's API
//   board <port>              stands in for the web score board
//   chat <port>               stands in for the Juliet chat service (an outside AI service)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

static class StandIns
{
    static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: StandIns winkeyer <device> | cluster <port> | api <port> | board <port> | chat <port>");
            return 2;
        }
        switch (args[0])
        {
            case "winkeyer": Winkeyer(args[1]); break;
            case "cluster": Serve(int.Parse(args[1]), Cluster); break;
            case "api": Serve(int.Parse(args[1]), Api); break;
            case "board": Http(int.Parse(args[1]), Board); break;
            case "chat": Http(int.Parse(args[1]), Chat); break;
            default: return 2;
        }
        return 0;
    }

    // The Winkeyer: host open answers a version byte; speed is kept; text sends a busy status,
    // then idle after the time the text takes at that speed; clear buffer stops it.
    static void Winkeyer(string device)
    {
        // Separate streams for reading and writing: a FileStream drops its read-ahead on a write.
        using (FileStream input = new FileStream(device, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        using (FileStream port = new FileStream(device, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
        {
            int wpm = 20;
            var pending = new StringBuilder();
            Timer idle = new Timer(s => { lock (port) { port.WriteByte(0xC0); port.Flush(); } Console.WriteLine("keyed: " + pending); pending.Clear(); });
            int b;
            while ((b = input.ReadByte()) > -1)
            {
                if (b == 0x00)
                {
                    int sub = input.ReadByte();
                    if (sub == 0x02) lock (port) { port.WriteByte(23); port.Flush(); }
                    if (sub == 0x03) Console.WriteLine("host close");
                }
                else if (b == 0x02)
                    wpm = Math.Max(5, input.ReadByte());
                else if (b == 0x0A)
                {
                    idle.Change(0, Timeout.Infinite);
                    Console.WriteLine("buffer cleared");
                }
                else if (b >= 0x20)
                {
                    pending.Append((char)b);
                    lock (port) { port.WriteByte(0xC4); port.Flush(); }
                    // PARIS: 50 dot units a word, a dot is 1200 / wpm ms; a character is about 10 units.
                    idle.Change(pending.Length * 10 * 1200 / wpm, Timeout.Infinite);
                }
            }
        }
    }

    static void Serve(int port, Action<TcpClient> handle)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("listening on 127.0.0.1:" + port);
        while (true)
        {
            TcpClient c = listener.AcceptTcpClient();
            new Thread(() => { try { handle(c); } catch { } c.Close(); }) { IsBackground = true }.Start();
        }
    }

    static readonly List<StreamWriter> clusterClients = new List<StreamWriter>();

    // The DX cluster: asks login:, then sends every "DX <kHz> <call> <comment>" that a client sends
    // to all clients as a spot.
    static void Cluster(TcpClient c)
    {
        StreamReader reader = new StreamReader(c.GetStream());
        StreamWriter writer = new StreamWriter(c.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
        writer.Write("login: ");
        string login = (reader.ReadLine() ?? "").Trim().ToUpper();
        writer.WriteLine("Hello " + login + ", this is the DX cluster stand-in.");
        lock (clusterClients) clusterClients.Add(writer);
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            Match m = Regex.Match(line.Trim(), @"^DX\s+(\S+)\s+(\S+)\s*(.*)$", RegexOptions.IgnoreCase);
            if (!m.Success) continue;
            string spot = string.Format("DX de {0}: {1,10} {2,-12} {3,-30} {4:HHmm}Z", login, m.Groups[1].Value, m.Groups[2].Value.ToUpper(), m.Groups[3].Value, DateTime.UtcNow);
            Console.WriteLine(spot);
            lock (clusterClients) foreach (StreamWriter w in clusterClients) try { w.WriteLine(spot); } catch { }
        }
        lock (clusterClients) clusterClients.Remove(writer);
    }

    static readonly HashSet<string> apiContacts = new HashSet<string>();

    static string Tag(string text, string tag)
    {
        Match m = Regex.Match(text, "<" + tag + ">(.*?)</" + tag + ">");
        return WebUtility.HtmlDecode(m.Groups[1].Value);
    }

    // The API peer: keeps the contacts it is sent, skipping one it has (call, band, mode) when
    // EXCLUDEDUPES is TRUE.
    static void Api(TcpClient c)
    {
        StreamReader reader = new StreamReader(c.GetStream());
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            if (!line.Contains("<ADDDIRECT>")) continue;
            string key = Tag(line, "fldCall") + " " + Tag(line, "fldBand") + " " + Tag(line, "fldMode");
            lock (apiContacts)
            {
                if (Tag(line, "EXCLUDEDUPES") == "TRUE" && apiContacts.Contains(key)) { Console.WriteLine("skipped: " + key); continue; }
                apiContacts.Add(key);
            }
            Console.WriteLine("added: " + key + " " + Tag(line, "fldGridR"));
        }
    }

    static void Http(int port, Func<HttpListenerRequest, string, string> answer)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("listening on http://127.0.0.1:" + port + "/");
        while (true)
        {
            HttpListenerContext ctx = listener.GetContext();
            string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
            byte[] reply = Encoding.UTF8.GetBytes(answer(ctx.Request, body));
            ctx.Response.OutputStream.Write(reply, 0, reply.Length);
            ctx.Response.Close();
        }
    }

    static readonly Dictionary<string, string> scores = new Dictionary<string, string>();

    // The score board: keeps the newest score posted for each call; a GET lists them.
    static string Board(HttpListenerRequest request, string body)
    {
        lock (scores)
        {
            if (request.HttpMethod == "POST")
            {
                scores[Tag(body, "Call")] = body;
                Console.WriteLine("score: " + body);
                return "Score received for " + Tag(body, "Call") + ": " + Tag(body, "ClaimedScore");
            }
            return "<Scores>" + string.Join("", scores.Values) + "</Scores>";
        }
    }

    // The chat service: a stand-in that restates the question.
    static string Chat(HttpListenerRequest request, string body)
    {
        string question = Regex.Match(body, "\"question\"\\s*:\\s*\"((?:[^\"\\\\]|\\\\.)*)\"").Groups[1].Value;
        return "{\"answer\": \"This is the chat stand-in. You asked: " + question + "\"}";
    }
}
