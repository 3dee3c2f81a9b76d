/*
 * Builds the program's secondary windows and window helpers around the settings in Variables. The
 * Setup, colour, history file and contact edit windows derive from SettingsForm and lay out their
 * rows with its Add helpers. They change Variables or the log in their Save override, which
 * validates first and then saves; only the contact editor's Delete button writes outside Save.
 * FormResize keeps a reference size for each form and scales child controls by the ratio of new
 * size to old. SolarTerminatorForm shades night from the sun's computed position and draws pins
 * from a shared static list. Juliet posts questions as JSON and reads an "answer" field, and
 * frmHistoryFile looks up a call's grid in a comma-separated text file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace ZalleDor
{
    /// <summary>
    /// The start-up splash of an unregistered copy: Continue closes it with OK, Exit with Abort.
    /// </summary>
    public class frmSplash : Form
    {
        /// <summary>
        /// The dialog result comes from each button's DialogResult, so no click handlers are
        /// needed, and Enter chooses Continue because it is the AcceptButton.
        /// </summary>
        public frmSplash()
        {
            Text = "VHF Contest Log";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(380, 150);
            Controls.Add(new Label { Text = "VHF Contest Log " + Application.ProductVersion + "\r\n\r\nThis copy is not registered.", Left = 20, Top = 20, Width = 340, Height = 70, Font = new Font("Arial", 11F) });
            Button go = new Button { Text = "Continue", Left = 170, Top = 105, Width = 90, DialogResult = DialogResult.OK };
            Button exit = new Button { Text = "Exit", Left = 270, Top = 105, Width = 90, DialogResult = DialogResult.Abort };
            Controls.Add(go);
            Controls.Add(exit);
            AcceptButton = go;
        }
    }

    /// <summary>
    /// The Setup window: contest, grid, log file, rig and network logging.
    /// </summary>
    public class frmSetupSpecific : SettingsForm
    {
        /// <summary>
        /// userOther1 is matched against these exact strings, so renaming an entry leaves a saved
        /// contest unselected until the user picks it again.
        /// </summary>
        public static readonly string[] Contests = { "ARRL January VHF Sweepstakes", "ARRL June VHF QSO Party", "ARRL UHF Contest", "ARRL September VHF QSO Party",
            "CQ-VHF-DIGI", "CQ-VHF-SSBCW", "CQ World Wide VHF", "ARRL-222", "ARRL-10 GHz", "Solar Eclipse QSO Party" };
        readonly ComboBox contest, network;
        readonly TextBox grid, logFile, rig, server, port, pcName;
        readonly CheckBox showAtStart, compass;

        public frmSetupSpecific() : base("Setup")
        {
            contest = AddRow("Contest", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 270 });
            contest.Items.AddRange(Contests);
            contest.SelectedItem = Variables.userOther1;
            grid = AddText("Your grid (4 or 6)", Variables.userGrid);
            logFile = AddFile("Log file", MainWorker.userPathFile, "Log files (*.mdb)|*.mdb|All files (*.*)|*.*");
            rig = AddText("rigctld address", RigInterface.RigctldAddress);
            AddRow(null, new Label { Text = "host:port of Hamlib's rigctld, blank for no rig", Width = 430 });
            network = AddRow("Network logging", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 270 });
            network.Items.AddRange(new object[] { "Off", "This PC is the server", "This PC is a client" });
            // Maps the two network flags to one list index: logging off gives 0, server gives 1
            // and client gives 2. Save turns the index back into the same two flags.
            network.SelectedIndex = !Telvalin.NetworkLogging.TCPNetworkLogging ? 0 : Telvalin.NetworkLogging.TCPNetworkClient ? 2 : 1;
            server = AddText("Server address", Telvalin.NetworkLogging.ServerAddress);
            port = AddText("Port", Telvalin.NetworkLogging.Port.ToString());
            pcName = AddText("This PC's name", Telvalin.NetworkBandAndChat.thisClientName);
            showAtStart = AddCheck("Show Setup at start", Variables.userShowSettingsFormOnStartup);
            compass = AddCheck("Bearing as compass points", Variables.BearingAsCompassPoint);
            AddOkCancel();
        }

        /// <summary>
        /// Checks the grid and then the port before it assigns anything, so a rejected entry
        /// returns false with every setting unchanged.
        /// </summary>
        protected override bool Save()
        {
            string g = grid.Text.Trim();
            int p;
            if (!GridFunctions.IsGrid(g))
            {
                MessageBox.Show("\"" + g + "\" is not a grid square: please enter 4 or 6 characters such as FN31 or FN31pr.", "Setup", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            if (!int.TryParse(port.Text, out p))
            {
                MessageBox.Show("Please enter a number for the port.", "Setup");
                return false;
            }
            // Normalises the case from the fifth character on, so "fn31PR" becomes "FN31pr"; for a
            // four-character grid, Substring(4) gives "". Substring(0, 4) needs at least four
            // characters, and here only the IsGrid check above stands between it and shorter
            // input.
            Variables.userGrid = g.Substring(0, 4).ToUpper() + g.Substring(4).ToLower();
            // The position is derived from the normalised grid, so after a Setup save userLatitude
            // and userLongitude correspond to the stored userGrid.
            Variables.userLatitude = GridFunctions.ConvertGridToLatitude(Variables.userGrid);
            Variables.userLongitude = GridFunctions.ConvertGridToLongitude(Variables.userGrid);
            // SelectedItem is null when the saved contest was not one of Contests, and in that
            // case the old name is kept.
            Variables.userOther1 = contest.SelectedItem == null ? Variables.userOther1 : contest.SelectedItem.ToString();
            Variables.userShowSettingsFormOnStartup = showAtStart.Checked;
            Variables.BearingAsCompassPoint = compass.Checked;
            MainWorker.userPathFile = logFile.Text.Trim();
            RigInterface.RigctldAddress = rig.Text.Trim();
            Telvalin.NetworkLogging.TCPNetworkLogging = network.SelectedIndex > 0;
            Telvalin.NetworkLogging.TCPNetworkClient = network.SelectedIndex == 2;
            Telvalin.NetworkLogging.ServerAddress = server.Text.Trim();
            Telvalin.NetworkLogging.Port = p;
            Telvalin.NetworkBandAndChat.thisClientName = pcName.Text.Trim();
            // The settings are written first; then the rig connection and the network of each open
            // Form1 are restarted, so they use the new address, port and role.
            MainWorker.SaveSettings();
            RigInterface.Connect();
            foreach (Form1 f in Application.OpenForms.OfType<Form1>())
                f.StartNetwork();
            return true;
        }
    }

    /// <summary>
    /// A button for each colour and font of Variables.
    /// </summary>
    public class frmColorSelect : SettingsForm
    {
        /// <summary>
        /// Holds each field's pending value, so Cancel leaves Variables as it was; only Save copies
        /// these values into the static fields.
        /// </summary>
        readonly Dictionary<FieldInfo, object> chosen = new Dictionary<FieldInfo, object>();

        public frmColorSelect() : base("Colors and Fonts")
        {
            // GetFields with no flags returns public fields only, so the property
            // userPasswordStatus and any non-public field get no row. Each row is labelled with
            // the field's name.
            foreach (FieldInfo f in typeof(Variables).GetFields().Where(f => f.FieldType == typeof(Color) || f.FieldType == typeof(Font)))
            {
                FieldInfo field = f;
                chosen[field] = field.GetValue(null);
                // A colour button shows its current colour as its background. A font button only
                // shows "Font...", since the button can't preview a font.
                Button b = AddRow(field.Name, new Button { Text = field.FieldType == typeof(Font) ? "Font..." : "", Width = 120 });
                if (field.FieldType == typeof(Color))
                    b.BackColor = (Color)chosen[field];
                b.Click += (s, e) =>
                {
                    if (field.FieldType == typeof(Color))
                    {
                        // On OK, the assignment expression stores the new colour in chosen and
                        // paints the button with that same value.
                        using (ColorDialog d = new ColorDialog { Color = (Color)chosen[field] })
                            if (d.ShowDialog(this) == DialogResult.OK)
                                b.BackColor = (Color)(chosen[field] = d.Color);
                    }
                    else
                        using (FontDialog d = new FontDialog { Font = (Font)chosen[field] })
                            if (d.ShowDialog(this) == DialogResult.OK)
                                chosen[field] = d.Font;
                };
            }
            AddOkCancel();
        }

        protected override bool Save()
        {
            // SetValue with a null target sets the static field. Every field is written, whether
            // or not it changed.
            foreach (var c in chosen)
                c.Key.SetValue(null, c.Value);
            MainWorker.SaveSettings();
            return true;
        }
    }

    public static class DarkMode
    {
        /// <summary>
        /// Only asks and reports the answer; the caller uses the returned bool to decide whether to
        /// call a reset method.
        /// </summary>
        public static bool VerifyResetMessage(Label lblDialogue)
        {
            bool yes = MessageBox.Show("Reset every color to this theme?", "Reset Colors", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
            lblDialogue.Text = yes ? "Colors reset." : "Colors kept.";
            return yes;
        }

        /// <summary>
        /// After a reset, the main list and the DX list share the same forecolor and backcolor. The
        /// fonts are left alone and the result is saved at once.
        /// </summary>
        static void SetColors(Color form, Color text, Color list, Color listText, Color active, Color remaining, Color worked, Color needed)
        {
            Variables.FormColor = form;
            Variables.MainListForecolor = Variables.DXListForecolor = listText;
            Variables.MainListBackcolor = Variables.DXListBackcolor = list;
            Variables.ActiveTextBoxBackColor = active;
            Variables.MultiplierColorRemaining = remaining;
            Variables.MultiplierColorWorked = worked;
            Variables.MultiplierColorNeededSpot = needed;
            MainWorker.SaveSettings();
        }

        public static void ResetLightThemeColors()
        {
            // These light values are the same as the initial values of the matching fields in
            // Variables.
            SetColors(SystemColors.Control, Color.Black, Color.White, Color.Black, Color.LightYellow, Color.Gray, Color.Blue, Color.Red);
        }

        public static void ResetDarkThemeColors()
        {
            SetColors(Color.FromArgb(40, 40, 44), Color.White, Color.FromArgb(30, 30, 30), Color.Gainsboro, Color.FromArgb(70, 70, 40), Color.DimGray, Color.DeepSkyBlue, Color.OrangeRed);
        }
    }

    /// <summary>
    /// Scales a window's controls when its size changes.
    /// </summary>
    public static class FormResize
    {
        // The size that each form's controls were last laid out for.
        static readonly Dictionary<Form, Size> sizes = new Dictionary<Form, Size>();
        /// <summary>
        /// The window state seen at the last maximize-button check, used to detect a change to or
        /// from maximized.
        /// </summary>
        static readonly Dictionary<Form, FormWindowState> states = new Dictionary<Form, FormWindowState>();

        /// <summary>
        /// Keeps the size the controls are laid out for until ResizeEnd scales from it: under Mono
        /// a window manager's maximize raises Resize before ResizeBegin.
        /// </summary>
        public static void UserManualResizeBegin(Form form)
        {
            // Records a size only when none is kept yet, so a Resize raised before ResizeBegin
            // can't overwrite the size the controls were laid out for.
            if (!sizes.ContainsKey(form))
                sizes[form] = form.ClientSize;
        }

        /// <summary>
        /// Scales by the new size over the one kept: positions, sizes and, with
        /// fonts (the maximized layout), the fonts; keepNewSize makes the new size the reference.
        /// </summary>
        public static void UserManualResizeEnd(Form form, bool positions, bool controlSizes, bool fonts, bool keepNewSize)
        {
            Size old;
            // With no size kept for the form nothing is scaled, but keepNewSize still records the
            // current size for the next resize.
            if (sizes.TryGetValue(form, out old))
                ScaleControls(form, old, positions, controlSizes, fonts);
            if (keepNewSize)
                sizes[form] = form.ClientSize;
        }

        /// <summary>
        /// Scales when the window was maximized or restored since the last call; while a mouse
        /// button is held (a drag) ResizeEnd does it instead.
        /// </summary>
        public static void FormMaximizeButtonEvent(Form form, MouseButtons buttons, bool positions, bool controlSizes, bool fonts)
        {
            FormWindowState state;
            // The first call for a form only records its state. Later calls scale when the state
            // has changed, no mouse button is held and the window is not minimized.
            if (states.TryGetValue(form, out state) && state != form.WindowState && buttons == MouseButtons.None && form.WindowState != FormWindowState.Minimized)
                UserManualResizeEnd(form, positions, controlSizes, fonts, true);
            states[form] = form.WindowState;
            // Stores a size only if none is kept; after the scaling above, the kept size is
            // already the new one.
            UserManualResizeBegin(form);
        }

        /// <summary>
        /// A double-click on the title bar: maximize or restore, and scale (fonts too with fonts).
        /// </summary>
        public static void FormDoubleClickEvent(Form form, bool fonts)
        {
            UserManualResizeBegin(form);
            // Toggles between maximized and normal, and records the state so the next
            // FormMaximizeButtonEvent does not scale a second time.
            form.WindowState = form.WindowState == FormWindowState.Maximized ? FormWindowState.Normal : FormWindowState.Maximized;
            states[form] = form.WindowState;
            // The ResizeBegin call above kept the size from before the toggle as the reference.
            // Positions and sizes are always scaled here, fonts only when fonts is true.
            UserManualResizeEnd(form, true, true, fonts, true);
        }

        static void ScaleControls(Form form, Size old, bool positions, bool controlSizes, bool fonts)
        {
            // A zero reference size would divide by zero, and an unchanged size needs no work.
            if (old.Width == 0 || old.Height == 0 || old == form.ClientSize)
                return;
            // Example: from 400x300 to 800x450, x is 2 and y is 1.5. A control at (10, 20) sized
            // 100x30 moves to (20, 30) and becomes 200x45, and a 10 pt font becomes 15 pt by the
            // smaller ratio. The int casts truncate, so repeated scaling can drift by a pixel.
            float x = (float)form.ClientSize.Width / old.Width, y = (float)form.ClientSize.Height / old.Height;
            form.SuspendLayout();
            foreach (Control c in form.Controls)
            {
                // The menu strip keeps its own layout. Only the form's direct children are scaled;
                // controls inside containers are not scaled one by one.
                if (c is MenuStrip)
                    continue;
                if (positions)
                    c.Location = new Point((int)(c.Left * x), (int)(c.Top * y));
                if (controlSizes)
                    c.Size = new Size((int)(c.Width * x), (int)(c.Height * y));
                // Scaled fonts never go below 6 pt.
                if (fonts)
                    c.Font = new Font(c.Font.FontFamily, Math.Max(6F, c.Font.Size * Math.Min(x, y)), c.Font.Style);
            }
            form.ResumeLayout();
        }

        /// <summary>
        /// Lines control up with anchor's top plus offset; centre puts it on anchor's middle.
        /// </summary>
        public static void PositionControlOnControlVerticalOffset(Control control, Control anchor, int offset, bool centre)
        {
            // Example: with the anchor at Top 100 and Height 30, a control of Height 20 and offset
            // 0, centre gives Top 105 and no centre gives 100.
            control.Top = anchor.Top + offset + (centre ? (anchor.Height - control.Height) / 2 : 0);
        }

        /// <summary>
        /// Shrinks the menu's font until its items fit its width.
        /// </summary>
        public static void ScaleDownFontToContrlSize(MenuStrip menu)
        {
            // Each pass takes off 0.5 pt and lays the menu out again so the item widths reflect
            // the new font. It stops at 6 pt even if the items still overflow; starting from 9 pt
            // that is at most six passes.
            while (menu.Font.Size > 6 && menu.Items.Cast<ToolStripItem>().Sum(i => i.Width) > menu.Width)
            {
                menu.Font = new Font(menu.Font.FontFamily, menu.Font.Size - 0.5F);
                menu.PerformLayout();
            }
        }
    }

    /// <summary>
    /// The gray line map: the day and night sides now, the user's position and the pins placed by
    /// MiscellaneousFunctions.PlotLocationOnWorldMap. A plain background stands in for map art.
    /// </summary>
    public class SolarTerminatorForm : Form
    {
        /// <summary>
        /// Until is compared with DateTime.UtcNow, so it must be a UTC time; a pin is drawn only
        /// until then.
        /// </summary>
        public class Pin
        {
            public double Latitude, Longitude;
            public string Call, Text;
            public DateTime Until;
        }

        /// <summary>
        /// Static, so pins can be added while no map is open; those not yet expired appear when a
        /// map opens. Every access takes a lock on this list.
        /// </summary>
        static readonly List<Pin> pins = new List<Pin>();
        /// <summary>
        /// The map window that is open, or null. AddPin uses it to ask for a repaint, and
        /// FormClosed clears it.
        /// </summary>
        static SolarTerminatorForm open;

        public SolarTerminatorForm(Form owner)
        {
            Text = "Gray Line Map";
            ClientSize = new Size(720, 360);
            DoubleBuffered = true;
            ResizeRedraw = true;
            // open and IsWorldMapActive are set here and cleared again in FormClosed.
            open = this;
            TelvalinExtensions.IsWorldMapActive = true;
            // Repaints every minute so the night area follows the sun.
            Timer clock = new Timer { Interval = 60000, Enabled = true };
            clock.Tick += (s, e) => Invalidate();
            FormClosed += (s, e) =>
            {
                clock.Dispose();
                open = null;
                TelvalinExtensions.IsWorldMapActive = false;
            };
            Show(owner);
        }

        public static void AddPin(Pin pin, bool replaceSameCall)
        {
            lock (pins)
            {
                // With replaceSameCall, each call keeps only its newest pin. Calls match exactly
                // and case-sensitively.
                if (replaceSameCall)
                    pins.RemoveAll(p => p.Call == pin.Call);
                pins.Add(pin);
            }
            if (open != null)
                open.Invalidate();
        }

        public static List<Pin> Pins()
        {
            // Returns a new list of the unexpired pins, so OnPaint can iterate it outside the
            // lock. Expired pins are skipped but stay in the list.
            lock (pins)
                return pins.Where(p => p.Until > DateTime.UtcNow).ToList();
        }

        /// <summary>
        /// True where the sun is below the horizon at utc (longitude east-positive).
        /// </summary>
        public static bool IsNight(double lat, double lon, DateTime utc)
        {
            // Approximate solar declination in radians: about -23 degrees on day 1 (cosine of
            // about 0.19 rad) and +23.44 near day 172 (angle near pi).
            double declination = -23.44 * Math.Cos(2 * Math.PI / 365 * (utc.DayOfYear + 10)) * Math.PI / 180;
            // The longitude where it is local noon: 0 at 12:00 UTC, -90 (90 west) at 18:00 and 180
            // at 00:00.
            double sunLon = (12 - utc.TimeOfDay.TotalHours) * 15;
            double la = lat * Math.PI / 180, hour = (lon - sunLon) * Math.PI / 180;
            // The sine of the sun's elevation; a value below zero means night. Example: latitude 0
            // and longitude 0 at 00:00 UTC give an hour angle of -180 degrees and a cosine of -1,
            // so the sum is -cos(declination), which is below zero.
            return Math.Sin(la) * Math.Sin(declination) + Math.Cos(la) * Math.Cos(declination) * Math.Cos(hour) < 0;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            float w = ClientSize.Width, h = ClientSize.Height;
            // Equirectangular mapping with east-positive longitude: X(-180) is 0 and X(180) is w;
            // Y(90) is 0 and Y(-90) is h.
            Func<double, float> X = lon => (float)((lon + 180) / 360 * w);
            Func<double, float> Y = lat => (float)((90 - lat) / 180 * h);
            g.Clear(Color.LightSteelBlue);
            // Tests 2-degree cells at their centres (odd degrees), which makes 90 by 180 IsNight
            // calls per paint. Each rectangle spans lon-1 to lon+1 and lat+1 down to lat-1, with a
            // pixel added each way so neighbouring cells leave no gaps.
            using (Brush night = new SolidBrush(Color.FromArgb(110, 0, 0, 40)))
                for (int lat = 89; lat > -90; lat -= 2)
                    for (int lon = -179; lon < 180; lon += 2)
                        if (IsNight(lat, lon, DateTime.UtcNow))
                            g.FillRectangle(night, X(lon - 1), Y(lat + 1), w / 180 + 1, h / 90 + 1);
            for (int lon = -180; lon <= 180; lon += 30)
                g.DrawLine(Pens.White, X(lon), 0, X(lon), h);
            for (int lat = -90; lat <= 90; lat += 30)
                g.DrawLine(Pens.White, 0, Y(lat), w, Y(lat));
            // userLongitude is west-positive, so it is negated to match the east-positive scale of
            // X.
            g.FillEllipse(Brushes.Green, X(-Variables.userLongitude) - 4, Y(Variables.userLatitude) - 4, 8, 8);
            foreach (Pin p in Pins())
            {
                g.FillEllipse(Brushes.Red, X(p.Longitude) - 4, Y(p.Latitude) - 4, 8, 8);
                g.DrawString(p.Text, Font, Brushes.Black, X(p.Longitude) + 5, Y(p.Latitude) - 6);
            }
        }
    }

    /// <summary>
    /// The chat window: each question goes as JSON to the chat service's URL.
    /// </summary>
    public class Juliet : Form
    {
        /// <summary>
        /// While this is empty, Ask returns a prompt instead of calling the service.
        /// </summary>
        public static string ServiceUrl = "";

        public Juliet(Form owner)
        {
            Text = "Ask Juliet";
            ClientSize = new Size(520, 380);
            TextBox url = new TextBox { Text = ServiceUrl, Left = 10, Top = 10, Width = 500 };
            TextBox talk = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Left = 10, Top = 40, Width = 500, Height = 290 };
            TextBox question = new TextBox { Left = 10, Top = 342, Width = 410 };
            Button send = new Button { Text = "Send", Left = 430, Top = 340, Width = 80 };
            send.Click += (s, e) =>
            {
                // The URL box is copied into ServiceUrl and the settings are saved before each
                // question is asked.
                ServiceUrl = url.Text.Trim();
                MainWorker.SaveSettings();
                talk.AppendText("You: " + question.Text + "\r\nJuliet: " + Ask(question.Text) + "\r\n\r\n");
                question.Clear();
            };
            Controls.AddRange(new Control[] { url, talk, question, send });
            AcceptButton = send;
            Show(owner);
        }

        /// <summary>
        /// Returns text in every case: the answer, a prompt when no URL is set, or an error
        /// message.
        /// </summary>
        public static string Ask(string question)
        {
            if (ServiceUrl.Length == 0)
                return "Please enter the chat service's URL at the top.";
            try
            {
                using (HttpClient http = new HttpClient())
                {
                    // Sends {"question": "..."} as UTF-8 JSON, with the anonymous object's
                    // property name as the JSON key. A non-success status throws from
                    // EnsureSuccessStatusCode.
                    string reply = http.PostAsync(ServiceUrl, new StringContent(JsonConvert.SerializeObject(new { question }), Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
                    // The reply must be a JSON object with an "answer" string; a missing key or a
                    // non-string answer throws and is reported by the catch below.
                    return (string)JsonConvert.DeserializeObject<Dictionary<string, object>>(reply)["answer"];
                }
            }
            catch (Exception ex)
            {
                // Task.Result wraps failures in an AggregateException, so the inner exception
                // carries the useful message.
                return "The chat service could not be reached: " + (ex.InnerException ?? ex).Message;
            }
        }
    }

    public class ThirdPartyAcknowledgementsForm : Form
    {
        public ThirdPartyAcknowledgementsForm(Form owner)
        {
            Text = "Third Party Acknowledgements";
            ClientSize = new Size(480, 240);
            Controls.Add(new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                Dock = DockStyle.Fill,
                Text = "Newtonsoft.Json, copyright James Newton-King, MIT licence.\r\n\r\n" +
                    "Mono.Data.Sqlite, part of Mono, MIT licence.\r\n\r\nSQLite, in the public domain."
            });
            Show(owner);
        }
    }

    /// <summary>
    /// The history file: "CALL,GRID" lines that fill an empty grid box when the call is left.
    /// </summary>
    public class frmHistoryFile : SettingsForm
    {
        readonly CheckBox on;
        readonly TextBox file;

        public frmHistoryFile() : base("History File")
        {
            on = AddCheck("Fill the grid from the history file", Variables.HistoryFileOn);
            file = AddFile("History file", Variables.HistoryFilePath, "Text files (*.txt)|*.txt|All files (*.*)|*.*");
            AddOkCancel();
        }

        protected override bool Save()
        {
            Variables.HistoryFileOn = on.Checked;
            Variables.HistoryFilePath = file.Text.Trim();
            MainWorker.SaveSettings();
            return true;
        }

        public static string LookUpGrid(string call)
        {
            // A missing file or an empty path gives "", the same as no match.
            if (!File.Exists(Variables.HistoryFilePath))
                return "";
            // Reads line by line and stops at the first line whose first comma-separated part,
            // trimmed and upper-cased, equals call. Because call is not normalised here, it must
            // be passed in upper case. Lines without a comma are skipped. Example: the line "w1aw,
            // FN31 " with call "W1AW" gives "FN31".
            string[] found = File.ReadLines(Variables.HistoryFilePath).Select(l => l.Split(',')).FirstOrDefault(p => p.Length > 1 && p[0].Trim().ToUpper() == call);
            return found == null ? "" : found[1].Trim();
        }
    }
}

namespace ZalleDor
{
    /// <summary>
    /// Edits or deletes one contact of the log (a click on it in the main list).
    /// </summary>
    public class frmEditContact : SettingsForm
    {
        /// <summary>
        /// The log's own record object: edits change it in place, and Delete finds it in the list
        /// by reference.
        /// </summary>
        readonly VariablesQSORecord record;
        readonly TextBox call, band, mode, gridR, gridS, date, time, comments;

        public frmEditContact(VariablesQSORecord record) : base("Edit Contact, Rec# " + record.fldPrimaryKey)
        {
            this.record = record;
            call = AddText("Call", record.fldCall);
            band = AddText("Band", record.fldBand);
            mode = AddText("Mode", record.fldMode);
            gridR = AddText("Grid received", record.fldGridR);
            gridS = AddText("Grid sent", record.fldGridS);
            date = AddText("Date", record.fldDateStr);
            time = AddText("Time", record.fldTimeOnStr);
            comments = AddText("Comments", record.fldComments);
            // Delete works apart from Save: it removes the record, rewrites the log and closes the
            // window with OK.
            Button delete = AddRow(null, new Button { Text = "Delete", Width = 80 });
            delete.Click += (s, e) =>
            {
                if (MessageBox.Show("Delete " + record.fldCall + " from the log?", "Delete Contact", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;
                QSOList.QSOlist.Remove(record);
                Rewrite(true);
                DialogResult = DialogResult.OK;
            };
            AddOkCancel();
        }

        protected override bool Save()
        {
            // Saves the fields the duplicate check reads so a declined duplicate can be put back.
            // The other fields are assigned only after the check passes.
            string[] old = { record.fldCall, record.fldBand, record.fldGridR, record.fldGridS };
            record.fldCall = call.Text.Trim().ToUpper();
            record.fldBand = band.Text.Trim();
            record.fldGridR = gridR.Text.Trim();
            record.fldGridS = gridS.Text.Trim();
            // The edited contact is one of the matches, so a duplicate makes more than one.
            if (DupeCheckVHF.DupeCheckForEdit(record.fldCall, record.fldBand, record.fldGridR, record.fldGridS) > 1
                && MessageBox.Show("The edited contact is a duplicate. Save it anyway?", "Duplicate", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                record.fldCall = old[0];
                record.fldBand = old[1];
                record.fldGridR = old[2];
                record.fldGridS = old[3];
                return false;
            }
            // fldModeContest is derived again from the mode, and the points are scored again from
            // band, grids and mode, so both follow the edit.
            record.fldMode = mode.Text.Trim().ToUpper();
            record.fldModeContest = RigInterface.PH_CWorDig(record.fldMode);
            record.fldDateStr = date.Text.Trim();
            record.fldTimeOnStr = time.Text.Trim();
            record.fldComments = comments.Text;
            record.fldPoints = OtherMultiplierLists.ScoreContact(record.fldBand, record.fldGridR, record.fldGridS, record.fldMode);
            Rewrite(false);
            return true;
        }

        /// <summary>
        /// Saves the whole list, then writes the edit/delete file with the log path and whether
        /// this was a deletion.
        /// </summary>
        static void Rewrite(bool deleted)
        {
            MainWorker.SaveCompleteQSOList();
            MainWorker.WriteEditDeleteFile(MainWorker.userPathFile, deleted);
        }
    }
}
