using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Mono.Data.Sqlite;

namespace ZalleDor
{
    /// <summary>
    /// The program's worker: settings file, log file, main list, grid map labels and the
    /// bearing and distance sums.
    /// </summary>
    public static class MainWorker
    {
        public static string userPathSettings { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\Telvalin Software\\VHF";
        public static string userPathFile = userPathSettings + "\\LogData.mdb";
        public static bool AllowDuplicates = false;
        public static bool ListCurrentBandOnly = false;
        // Last 20 (false) or All (true) in the main list.
        public static bool ListAllContacts = false;

        public static int CCounter { get; set; }
        public static int LastLoadedPrimaryKeyNumberIncrement { get; set; }
        public static TimeSpan OperatingTime { get; set; }
        public static TelnetWorker telnetWorker = new TelnetWorker();
        public static Label[] lblSecCtl = new Label[255];
        public static string[] lblSecAbbr = Enumerable.Repeat("", 255).ToArray();
        public static int SectionCounter { get; set; }

        #region Settings
        // The classes whose public static fields of these types are the settings.
        static readonly Type[] SettingsHolders = { typeof(Variables), typeof(MainWorker), typeof(CW), typeof(frmPhone), typeof(RigInterface), typeof(SuperCheckPartial), typeof(TelnetWorker),
            typeof(Telvalin.NetworkLogging), typeof(Telvalin.NetworkBandAndChat), typeof(Telvalin.N3FJPAPIClient), typeof(Telvalin.frmWebContestUploaderOther), typeof(Juliet) };
        static readonly Type[] SettingTypes = { typeof(string), typeof(bool), typeof(int), typeof(double), typeof(Color), typeof(Font) };

        static IEnumerable<FieldInfo> SettingFields()
        {
            return SettingsHolders.SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static)).Where(f => !f.IsInitOnly && SettingTypes.Contains(f.FieldType));
        }

        public static void SaveSettings()
        {
            Directory.CreateDirectory(userPathSettings);
            XElement x = new XElement("Settings");
            foreach (FieldInfo f in SettingFields())
                x.Add(new XElement("Setting", new XAttribute("Name", f.DeclaringType.Name + "." + f.Name), TypeDescriptor.GetConverter(f.FieldType).ConvertToInvariantString(f.GetValue(null))));
            x.Save(userPathSettings + "\\Settings.xml");
        }

        /// <summary>
        /// Reads the settings file (only those of the class holder when it is given); a name
        /// missing from it keeps its default.
        /// </summary>
        public static void LoadSettings(Type holder = null)
        {
            Directory.CreateDirectory(userPathSettings);
            if (!File.Exists(userPathSettings + "\\Settings.xml"))
                return;
            Dictionary<string, string> saved = XElement.Load(userPathSettings + "\\Settings.xml").Elements("Setting").ToDictionary(e => (string)e.Attribute("Name"), e => e.Value);
            foreach (FieldInfo f in SettingFields().Where(f => holder == null || f.DeclaringType == holder))
            {
                string value;
                if (saved.TryGetValue(f.DeclaringType.Name + "." + f.Name, out value))
                {
                    try { f.SetValue(null, TypeDescriptor.GetConverter(f.FieldType).ConvertFromInvariantString(value)); }
                    catch { }
                }
            }
        }
        #endregion

        #region Log file
        static string Connection(string path)
        {
            return "Provider=Microsoft.Jet.OLEDB.4.0; Ole DB Services=-4; Data Source=" + path;
        }

        static readonly FieldInfo[] RecordFields = typeof(VariablesQSORecord).GetFields();

        public static void CreateNewAccessDatabase(string path)
        {
            AccessDatabaseManager.CloseMDBConnection();
            if (File.Exists(path))
                File.Delete(path);
            string columns = string.Join(", ", RecordFields.Where(f => f.Name != "fldPrimaryKey").Select(f => f.Name + (f.FieldType == typeof(int) ? " INTEGER" : " TEXT")));
            AccessDatabaseManager.Execute(Connection(path), "CREATE TABLE tblContacts (fldPrimaryKey INTEGER PRIMARY KEY, " + columns + ")");
            CCounter = 0;
            LastLoadedPrimaryKeyNumberIncrement = 0;
        }

        public static void OpenLogFile(string path)
        {
            if (!File.Exists(path))
                CreateNewAccessDatabase(path);
            DataSet ds = AccessDatabaseManager.GetDatasetResetCounter(Connection(path), "SELECT * FROM tblContacts ORDER BY fldPrimaryKey");
            QSOList.QSOlist.Clear();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                VariablesQSORecord q = new VariablesQSORecord();
                foreach (FieldInfo f in RecordFields)
                    if (dr.Table.Columns.Contains(f.Name) && dr[f.Name] != DBNull.Value)
                        f.SetValue(q, f.FieldType == typeof(int) ? (object)Convert.ToInt32(dr[f.Name]) : dr[f.Name].ToString());
                QSOList.QSOlist.Add(q);
            }
            CCounter = QSOList.QSOlist.Count;
            LastLoadedPrimaryKeyNumberIncrement = QSOList.QSOlist.Count > 0 ? QSOList.QSOlist.Max(q => q.fldPrimaryKey) : 0;
            LogFileStamp = FileStamp(path);
        }

        /// <summary>
        /// Stores the record. keepKey 1 keeps the record's own fldPrimaryKey; 0 takes the next key
        /// and writes it back into the record.
        /// </summary>
        public static void AddRecord(VariablesQSORecord record, int keepKey)
        {
            List<FieldInfo> fields = RecordFields.Where(f => keepKey == 1 || f.Name != "fldPrimaryKey").ToList();
            string sql = "INSERT INTO tblContacts (" + string.Join(", ", fields.Select(f => f.Name)) + ") VALUES (" + string.Join(", ", fields.Select(f => "@" + f.Name)) + ")";
            record.fldPrimaryKey = (int)AccessDatabaseManager.Execute(Connection(userPathFile), sql, fields.Select(f => new SqliteParameter("@" + f.Name, f.GetValue(record))).ToArray());
            CCounter++;
            LastLoadedPrimaryKeyNumberIncrement = Math.Max(LastLoadedPrimaryKeyNumberIncrement, record.fldPrimaryKey);
            LogFileStamp = FileStamp(userPathFile);
        }

        public static void SaveCompleteQSOList()
        {
            CreateNewAccessDatabase(userPathFile);
            foreach (VariablesQSORecord q in QSOList.QSOlist)
                AddRecord(q, 1);
            AccessDatabaseManager.CloseMDBConnection();
        }

        /// <summary>
        /// Records beside the log that it was rewritten, so every copy using the log reloads it.
        /// </summary>
        public static void WriteEditDeleteFile(string path, bool contactsDeleted)
        {
            File.WriteAllText(path + ".EditDelete.txt", DateTime.UtcNow.ToString("o") + "\r\n" + CCounter + "\r\n" + LastLoadedPrimaryKeyNumberIncrement + "\r\n" + contactsDeleted + "\r\n");
            LogFileStamp = FileStamp(path);
        }

        // The write times of the log and its edit/delete file when this copy last read or wrote them.
        public static string LogFileStamp { get; set; } = "";

        public static string FileStamp(string path)
        {
            return File.GetLastWriteTimeUtc(path).Ticks + "/" + File.GetLastWriteTimeUtc(path + ".EditDelete.txt").Ticks;
        }
        #endregion

        #region Lists
        static readonly string[] MainListColumns = { "Rec#", "Call", "Band", "Mode", "Grid R", "Grid S", "Date", "Time", "Points" };

        public static void ListCallsInMainList(Form form, ListView list, int count)
        {
            IEnumerable<VariablesQSORecord> shown = QSOList.QSOlist.Where(q => !ListCurrentBandOnly || q.fldBand == Variables.currentBand).Reverse();
            if (count < 0 && !ListAllContacts)
                count = 20;
            if (count >= 0)
                shown = shown.Take(count);
            FillList(list, shown, "Recent Contacts: ");
        }

        public static void ListCallsInTempList(ListView list, int count)
        {
            FillList(list, QSOListTemp.QSOlistTemp.Take(count), "Contacts Found: ");
        }

        static void FillList(ListView list, IEnumerable<VariablesQSORecord> records, string caption)
        {
            if (list.Columns.Count == 0)
                foreach (string c in MainListColumns)
                    list.Columns.Add(c, 70);
            list.BeginUpdate();
            list.Items.Clear();
            foreach (VariablesQSORecord q in records)
                list.Items.Add(new ListViewItem(new[] { q.fldPrimaryKey.ToString(), q.fldCall, q.fldBand, q.fldMode, q.fldGridR, q.fldGridS, q.fldDateStr, q.fldTimeOnStr, q.fldPoints.ToString() }));
            list.EndUpdate();
            Control label = FindControl(list.FindForm(), "lblRecentContacts");
            if (label != null)
                label.Text = caption + list.Items.Count;
        }

        static Control FindControl(Form form, string name)
        {
            return form == null ? null : form.Controls.Find(name, true).FirstOrDefault();
        }
        #endregion

        /// <summary>
        /// Runs when the cursor leaves the call box: the duplicate report, previous contacts, the
        /// watch-list description and, with the history file on, the grid.
        /// </summary>
        public static void SecondFieldEntry(Form form, TextBox txtEntryCall, Label lblDialogue, Label lblPossibleDuplicates, Label lblSmallDialogue)
        {
            string call = txtEntryCall.Text.Trim().ToUpper();
            if (call.Length == 0)
                return;
            Control grid = FindControl(form, "txtEntryGrid");
            if (grid != null && grid.Text.Length == 0 && Variables.HistoryFileOn)
                grid.Text = frmHistoryFile.LookUpGrid(call);
            string report = DupeCheckVHF.DupeCheckFromList(call, grid == null ? "" : grid.Text, Variables.userGrid);
            FormFunctions.SetTextToControl(form, lblDialogue, report.Length > 0 ? report : call + " is not a duplicate on " + Variables.currentBand + ".", 0, true);
            if (Variables.ListPreviousMatchesOnCallTab)
            {
                ListView main = FindControl(form, "listView1") as ListView;
                if (main != null)
                    DupeCheckVHF.ListPrevousContacts(call, main);
            }
            string note = WatchList.SearchWatchListBool(call) ? WatchList.SearchWatchList(call) : "";
            if (LoTWUsers.CheckIfInList(call))
                note += " (LoTW user)";
            FormFunctions.SetTextToControl(form, lblSmallDialogue, note, 0, true);
        }

        public static void OnStartAfterLoad(Form form, Label lblDialogue, Label lblPossibleDuplicates, Label lblOperatingTime, Label lblBand, Label lblMode, Label lblRecentContacts, Label lblScore)
        {
            WatchList.OpenWatchListFile();
            RigInterface.Connect();
            (form as Form1)?.StartNetwork();
            lblBand.Text = Variables.currentBand;
            lblMode.Text = Variables.currentMode;
            lblScore.Text = ScoreText();
            OperatingTime = CalculateOperatingTime();
            lblOperatingTime.Text = TimeText(false);
        }

        #region Score and time
        /// <summary>
        /// The claimed score, the one place that the score label and the web upload read it from.
        /// </summary>
        public static int ClaimedScore()
        {
            int points = QSOList.QSOlist.Sum(q => q.fldPoints);
            switch (Variables.userOther1)
            {
                case "ARRL-10 GHz":
                    return OtherMultiplierLists.ScoreQSOPointsARRL10G() + points;
                case "ARRL-222":
                case "Solar Eclipse QSO Party":
                    return points;
                default:
                    return points * OtherMultiplierLists.TotalMultipliers();
            }
        }

        public static string ScoreText()
        {
            return "QSOs: " + QSOList.QSOlist.Count + "  Points: " + QSOList.QSOlist.Sum(q => q.fldPoints) + "\r\nMults: " + OtherMultiplierLists.TotalMultipliers() + "  Score: " + ClaimedScore();
        }

        static DateTime ContactTime(VariablesQSORecord q)
        {
            DateTime t;
            return DateTime.TryParse(q.fldDateStr + " " + q.fldTimeOnStr, out t) ? t : DateTime.MinValue;
        }

        /// <summary>
        /// The on-air time from the contacts' times; a gap of 30 minutes or more is off time.
        /// </summary>
        public static TimeSpan CalculateOperatingTime()
        {
            List<DateTime> times = QSOList.QSOlist.Select(ContactTime).Where(t => t > DateTime.MinValue).OrderBy(t => t).ToList();
            TimeSpan total = TimeSpan.Zero;
            for (int i = 1; i < times.Count; i++)
                if (times[i] - times[i - 1] < TimeSpan.FromMinutes(30))
                    total += times[i] - times[i - 1];
            return total;
        }

        /// <summary>
        /// The operating time and the rate, of this PC only when thisPCOnly.
        /// </summary>
        public static string TimeText(bool thisPCOnly)
        {
            return "Op Time: " + (int)OperatingTime.TotalHours + ":" + OperatingTime.Minutes.ToString("00") + "    Rate: " + QSORate(thisPCOnly) + " QSOs in the last 60 minutes";
        }

        public static void UpdateOpTimeClockToRobotQuestion()
        {
            if (MessageBox.Show("Work out your operating time from the contacts in the log?\r\n\r\nA gap of 30 minutes or more counts as off time.", "Operating Time", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                OperatingTime = CalculateOperatingTime();
        }

        /// <summary>
        /// Contacts logged in the last 60 minutes, all of them or only those of this PC.
        /// </summary>
        public static int QSORate(bool thisPCOnly)
        {
            DateTime now = DateTime.UtcNow;
            return QSOList.QSOlist.Count(q => (!thisPCOnly || q.fldComputerName == Telvalin.NetworkBandAndChat.thisClientName) && now - ContactTime(q) <= TimeSpan.FromMinutes(60) && ContactTime(q) <= now);
        }
        #endregion

        #region Bearing and distance
        const double DegToRad = Math.PI / 180;

        /// <summary>
        /// Great-circle distance in miles. Longitudes are west-positive.
        /// </summary>
        public static double CalculateDistance(double lat1, double lon1, double lat2, double lon2)
        {
            double dLat = (lat2 - lat1) * DegToRad, dLon = (lon2 - lon1) * DegToRad;
            double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1 * DegToRad) * Math.Cos(lat2 * DegToRad) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 3958.8 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        /// <summary>
        /// The beam heading in degrees from the user's station to the station worked. Longitudes
        /// are west-positive.
        /// </summary>
        public static double CalculateBearing(double latWorked, double lonWorked, double latMine, double lonMine)
        {
            double p1 = latMine * DegToRad, p2 = latWorked * DegToRad, dLon = (lonMine - lonWorked) * DegToRad;
            double y = Math.Sin(dLon) * Math.Cos(p2);
            double x = Math.Cos(p1) * Math.Sin(p2) - Math.Sin(p1) * Math.Cos(p2) * Math.Cos(dLon);
            return (Math.Atan2(y, x) / DegToRad + 360) % 360;
        }

        /// <summary>
        /// A click shows the long path (short path + 180); the next click the short path again.
        /// </summary>
        public static void LabelBearingLongPath(Label label)
        {
            string[] paths = label.Tag as string[];
            if (paths != null && label.Text == paths[1])
            {
                label.Text = paths[0];
                return;
            }
            string shortPath = label.Text;
            string value = shortPath.Replace("Bearing:", "").Trim();
            double degrees;
            if (!double.TryParse(value, out degrees))
            {
                int point = Array.IndexOf(MiscellaneousFunctions.CompassPoints, value);
                if (point < 0)
                    return;
                degrees = point * 22.5;
            }
            label.Text = "Bearing: " + ((degrees + 180) % 360).ToString("N0");
            label.Tag = new[] { shortPath, label.Text };
        }
        #endregion

        #region DX spots
        public static void PlayDXSound()
        {
            SystemSounds.Asterisk.Play();
        }

        public static void PlayNeededSpotSound()
        {
            SystemSounds.Exclamation.Play();
        }

        public static void SpotLast(Label lblDialogue)
        {
            double mhz;
            if (QSOList.QSOlist.Count == 0)
                lblDialogue.Text = "The log is empty: there is no contact to spot.";
            else if (!telnetWorker.Connected)
                lblDialogue.Text = "DX spotting is not connected.";
            else
            {
                VariablesQSORecord q = QSOList.QSOlist[QSOList.QSOlist.Count - 1];
                if (!double.TryParse(q.fldFrequency, out mhz))
                    double.TryParse(RigInterface.strFrequency, out mhz);
                string spot = "DX " + (mhz * 1000).ToString("0.0") + " " + q.fldCall + " " + q.fldGridR;
                telnetWorker.Send(spot);
                lblDialogue.Text = "Spotted: " + spot;
            }
        }

        public static void ToggleSpotStationsOnEntry(Form form, Label lblDialogue, ToolStripMenuItem item)
        {
            Variables.SpotStationsOnEntry = !Variables.SpotStationsOnEntry;
            FormFunctions.SetMenuItemSafe(form, item, Variables.SpotStationsOnEntry);
            FormFunctions.SetTextToControl(form, lblDialogue, "Spot stations on entry is " + (Variables.SpotStationsOnEntry ? "on." : "off."), 0, true);
        }

        public static void ToggleJumpToNextDXSpotOnEntry(Form form, Label lblDialogue, ToolStripMenuItem item)
        {
            Variables.JumpToNextDXSpotOnEntry = !Variables.JumpToNextDXSpotOnEntry;
            FormFunctions.SetMenuItemSafe(form, item, Variables.JumpToNextDXSpotOnEntry);
            FormFunctions.SetTextToControl(form, lblDialogue, "Jump to the next spot on entry is " + (Variables.JumpToNextDXSpotOnEntry ? "on." : "off."), 0, true);
        }
        #endregion

        public static void DisplayShortcutListForm(Form form)
        {
            MessageBox.Show(form, "Enter: log the contact\r\nEsc: clear the entry boxes and stop CW\r\nSpace: next entry box\r\n" +
                "F1 - F4: send the CW message (CW) or play the voice message (phone)\r\nF1 with Repeat on: repeat the CW message until Esc",
                "Keyboard Shortcuts", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    /// <summary>
    /// The log file's connection. The log is an SQLite file opened through Mono.Data.Sqlite, which
    /// takes the Jet connection string and opens its Data Source.
    /// </summary>
    public static class AccessDatabaseManager
    {
        static SqliteConnection connection;

        static SqliteConnection Open(string sConnection)
        {
            if (connection == null || connection.ConnectionString != sConnection)
            {
                CloseMDBConnection();
                connection = new SqliteConnection(sConnection);
                connection.Open();
            }
            return connection;
        }

        public static DataSet GetDatasetResetCounter(string sConnection, string sql)
        {
            DataSet ds = new DataSet();
            using (SqliteDataAdapter da = new SqliteDataAdapter(sql, Open(sConnection)))
                da.Fill(ds);
            return ds;
        }

        /// <summary>
        /// Runs a command and returns the key of the last row inserted.
        /// </summary>
        public static long Execute(string sConnection, string sql, params SqliteParameter[] parameters)
        {
            using (SqliteCommand cmd = new SqliteCommand(sql, Open(sConnection)))
            {
                cmd.Parameters.AddRange(parameters);
                cmd.ExecuteNonQuery();
                cmd.CommandText = "SELECT last_insert_rowid()";
                cmd.Parameters.Clear();
                return Convert.ToInt64(cmd.ExecuteScalar());
            }
        }

        public static void CloseMDBConnection()
        {
            if (connection != null)
                connection.Dispose();
            connection = null;
        }
    }

    public static class ApplicationPath
    {
        public static bool FileExists(string path) { return File.Exists(path); }
        public static bool DirectoryExists(string path) { return Directory.Exists(path); }
        public static void DeleteFile(string path) { File.Delete(path); }
    }

    public static class FileFunctions
    {
        /// <summary>
        /// The file's lines; skipBlankLines leaves out the empty ones.
        /// </summary>
        public static List<string> ReadAsciiFile(string path, bool skipBlankLines)
        {
            return File.ReadAllLines(path).Where(l => !skipBlankLines || l.Trim().Length > 0).ToList();
        }
    }
}
