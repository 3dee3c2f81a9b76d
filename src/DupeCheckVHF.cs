/*
 * Checks whether a VHF contest contact repeats an earlier one. It does this either by counting
 * matching rows in the Access log file through SQL or by scanning the in-memory QSOList.QSOlist. A
 * match needs the same call, band and sent grid, and also the same received grid when one is
 * given. The list checks cut grids to four characters except in "ARRL-10 GHz", but the SQL path
 * compares them whole. RemoveAllDuplicatesFromFile strips repeats from the list and then writes
 * the database file back from it, so whatever the list holds becomes the file's contents. Other
 * methods fill the shared QSOListTemp for display, build partial-call hint strings and map contest
 * names to Cabrillo names.
 */
namespace ZalleDor
{
    using System;
    using System.Data;
    using System.Linq;
    using System.Windows.Forms;

    internal class DupeCheckVHF
    {
        /// <summary>
        /// Held by CheckifDupe around the whole query, so only one thread at a time opens the log
        /// file and runs a count.
        /// </summary>
        private static object DupeCheckLock = new object();

        /// <summary>
        /// An empty GridR selects the query that ignores the received grid; any other value adds it
        /// to the match. A null GridR throws on Length. The result is the matching row count, or -1
        /// after an error box has been shown.
        /// </summary>
        public static int DupeCheckFromFile(string CallToCheck, string GridR, string GridS)
        {
            int dupecheck;

            if (GridR.Length == 0)
            {
                dupecheck = NoGrid(CallToCheck, Variables.currentBand, GridS);
            }
            else
            {
                dupecheck = Grid(CallToCheck, Variables.currentBand, GridR, GridS);
            }
            return dupecheck;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted SQL literal, e.g. AB'C
        /// becomes AB''C. Null becomes an empty literal.
        /// </summary>
        private static string SqlText(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        private static int NoGrid(string CallToCheck, string BandToCheck, string GridS)
        {
            // The band is always Variables.currentBand here, and grids are compared exactly as
            // stored, with no four-character cut.
            string SQLCommand = "SELECT COUNT(*) FROM tblcontacts where fldCall = '" + SqlText(CallToCheck) + "' and fldBand = '" + SqlText(BandToCheck) + "' and fldGridS = '" + SqlText(GridS) + "'";

            return CheckifDupe(SQLCommand);
        }

        private static int Grid(string CallToCheck, string BandToCheck, string GridR, string GridS)
        {
            string SQLCommand = "SELECT COUNT(*) FROM tblcontacts where fldCall = '" + SqlText(CallToCheck) + "' and fldBand = '" + SqlText(BandToCheck) + "' and fldGridR = '" + SqlText(GridR) + "' and fldGridS = '" + SqlText(GridS) + "'";

            return CheckifDupe(SQLCommand);
        }

        /// <summary>
        /// Returns COUNT(*) from the first result row. If the file is missing, or the query yields
        /// no rows, control leaves the lock and reaches the "Unable to connect" message. Exceptions
        /// show the "Dupe Check Error" box instead. Both paths return -1, so callers must read a
        /// negative value as failure, not as zero matches.
        /// </summary>
        private static int CheckifDupe(string SQLCommand)
        {
            lock (DupeCheckLock)
            {
                if (ApplicationPath.FileExists(MainWorker.userPathFile))
                {
                    try
                    {
                        DataSet ds;
                        string sConnection = "Provider=Microsoft.Jet.OLEDB.4.0; Ole DB Services=-4; Data Source=" + MainWorker.userPathFile;

                        ds = AccessDatabaseManager.GetDatasetResetCounter(sConnection, SQLCommand);

                        // Only the first row is read. The return inside the loop ends the method,
                        // and with no rows it falls through to the error below.
                        foreach (DataRow dr in ds.Tables[0].Rows) //should be only(?) one row
                        {
                            return Convert.ToInt32(dr[0]);
                        }
                    }
                    catch
                    {
                        MessageBox.Show("Dupe Check Error.  Error accessing\r\n\r\n" + MainWorker.userPathFile, "Dupe Check Error.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return -1;
                    }
                }
            }

            // Reached both when the file does not exist and when the query returned no rows.
            MessageBox.Show("Unable to connect to " + MainWorker.userPathFile, "Unable to read database.", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return -1;
        }

        /// <summary>
        /// Compares every record i with every later record j and removes the later one of each
        /// matching pair, so the earliest of each group survives. The reduced list is then written
        /// out record by record, in list order, to the file created by
        /// MainWorker.CreateNewAccessDatabase. The progress bar runs twice: once over the scan and
        /// once over the writes.
        /// </summary>
        public static void RemoveAllDuplicatesFromFile(ProgressBar p)
        {
            p.Value = 0;
            p.Maximum = QSOList.QSOlist.Count;
            p.Visible = true;
            // As in the list checks, grids are cut to four characters, except in ARRL-10 GHz,
            // where full locators are compared.
            bool cut = Variables.userOther1 != "ARRL-10 GHz";

            for (int i = 0; i < QSOList.QSOlist.Count; i++)
            {
                // Removals shrink the list, so the maximum is reset on each pass to keep Value
                // below it.
                p.Maximum = QSOList.QSOlist.Count;
                p.Value = i;
                for (int j = i + 1; j < QSOList.QSOlist.Count; j++)
                {
                    string fldGridR = QSOList.QSOlist[j].fldGridR;
                    // Only grids longer than three characters are cut, e.g. "FN31pr" becomes
                    // "FN31". Shorter grids are compared whole, and a null grid would throw here.
                    if (cut && fldGridR.Length > 3)
                    {
                        fldGridR = fldGridR.Substring(0, 4);
                    }

                    string iGridR = QSOList.QSOlist[i].fldGridR;
                    if (cut && iGridR.Length > 3)
                    {
                        iGridR = iGridR.Substring(0, 4);
                    }

                    string fldGridS = QSOList.QSOlist[j].fldGridS;
                    if (cut && fldGridS.Length > 3)
                    {
                        fldGridS = fldGridS.Substring(0, 4);
                    }

                    string iGridS = QSOList.QSOlist[i].fldGridS;
                    if (cut && iGridS.Length > 3)
                    {
                        iGridS = iGridS.Substring(0, 4);
                    }

                    if ((QSOList.QSOlist[j].fldCall == QSOList.QSOlist[i].fldCall)
                        && ((QSOList.QSOlist[j].fldBand == QSOList.QSOlist[i].fldBand))
                        && (fldGridR == iGridR)
                        && (fldGridS == iGridS))
                    {
                        QSOList.QSOlist.RemoveAt(j);  //delete the second one
                        // The record after the removed one slides into index j. Stepping back
                        // makes the loop's j++ test it instead of skipping it.
                        j--;  //adjust for deleting one.
                    }
                }
            }

            MainWorker.CreateNewAccessDatabase(MainWorker.userPathFile);

            int a = 0;
            p.Value = 0;
            p.Maximum = QSOList.QSOlist.Count;

            foreach (VariablesQSORecord qso in QSOList.QSOlist)
            {
                p.Value = a;
                MainWorker.AddRecord(qso, 1);
                a++;
            }

            // Closes the connection left open by the AddRecord calls above.
            AccessDatabaseManager.CloseMDBConnection();

            p.Visible = false;
        }

        /// <summary>
        /// Exact, case-sensitive call match with no band or grid filter. Matches go into the shared
        /// temp list, which ListCallsInTempList then shows in the given ListView.
        /// </summary>
        public static void ListPrevousContacts(string CallToCheck, ListView l)
        {
            QSOListTemp.QSOlistTemp.Clear();

            foreach (VariablesQSORecord q in QSOList.QSOlist)
            {
                if (q.fldCall == CallToCheck)
                {
                    QSOListTemp.QSOlistTemp.Add(q);
                }
            }

            MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
        }

        /// <summary>
        /// A single word matches any call containing it, e.g. "W1" finds "KW1X". Several
        /// space-separated words must each equal a whole call. Words are scanned last to first, so
        /// results are grouped in that order, and a record matched by two words is added twice.
        /// Empty input leaves the temp list untouched. Any exception is swallowed, and the list
        /// view is then not refreshed.
        /// </summary>
        public static void ListPrevousContactsIncludingPartials(string CallToCheck, ListView l)
        {
            string[] Calls;
            bool EntireCall = true;

            try
            {
                if (CallToCheck.Length > 0)
                {
                    Calls = CallToCheck.Split(' ');
                    if (Calls.Count() > 1)
                        EntireCall = false;

                    QSOListTemp.QSOlistTemp.Clear();

                    for (int i = Calls.Count() - 1; i > -1; i--)
                    {
                        foreach (VariablesQSORecord q in QSOList.QSOlist)
                        {
                            if (EntireCall)
                            {
                                if (q.fldCall.IndexOf(Calls[i]) > -1)
                                {
                                    QSOListTemp.QSOlistTemp.Add(q);
                                }
                            }
                            else
                            {
                                if (q.fldCall == Calls[i])
                                {
                                    QSOListTemp.QSOlistTemp.Add(q);
                                }
                            }
                        }
                    }
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds a space-separated hint string of logged calls on the current band with the same
        /// sent grid. The received grid is passed empty, so it is ignored. With AnyPortionOfCall
        /// false the typed text must be a prefix, e.g. "K1" lists "K1ABC"; with true it may appear
        /// anywhere. Calls shorter than the typed text are skipped. Scanning stops once the string
        /// passes 130 characters, so the result can exceed that by one call.
        /// </summary>
        public static string PossibleDupesFromList(string CallToCheck, bool AnyPortionOfCall, string GridS)
        {
            string report = "";

            if (CallToCheck.Length > 0)
            {
                foreach (VariablesQSORecord q in QSOList.QSOlist)
                {
                    if (OtherCriteriaForDupesFromList(q, CallToCheck, "", GridS))
                    {
                        if (q.fldCall.Length >= CallToCheck.Length)
                        {
                            if (!AnyPortionOfCall)
                            {
                                if (CallToCheck.CompareTo(q.fldCall.Substring(0, CallToCheck.Length)) == 0)
                                {
                                    report = report + q.fldCall + " ";
                                }

                                if (report.Length > 130)
                                    break;
                            }
                            else
                            {
                                if (q.fldCall.IndexOf(CallToCheck) > -1)
                                {
                                    report = report + q.fldCall + " ";
                                }
                                if (report.Length > 130)
                                    break;
                            }
                        }
                    }
                }
            }

            return report;
        }

        /// <summary>
        /// Counts every record with the exact call that passes the grid rules on the supplied band
        /// rather than the current band. An empty call gives 0.
        /// </summary>
        public static int DupeCheckForEdit(string CallToCheck, string band, string GridR, string GridS)
        {
            int matches = 0;

            if (CallToCheck.Length > 0)
            {
                foreach (VariablesQSORecord q in QSOList.QSOlist)
                {
                    if ((q.fldCall == CallToCheck) && (OtherCriteriaForDupesFromList(q, CallToCheck, GridR, GridS, band)))
                    {
                        matches++;
                    }
                }
            }

            return matches;
        }

        /// <summary>
        /// Describes only the first matching record, or returns an empty string when none match or
        /// the call is empty.
        /// </summary>
        public static string DupeCheckFromList(string CallToCheck, string GridR, string GridS)
        {
            string report = "";

            if (CallToCheck.Length > 0)
            {
                foreach (VariablesQSORecord q in QSOList.QSOlist)
                {
                    if ((OtherCriteriaForDupesFromList(q, CallToCheck, GridR, GridS))
                        && (q.fldCall == CallToCheck))
                    {
                        string c = q.fldCall + " at ";
                        string d = q.fldDateStr;
                        string h = q.fldTimeOnStr;
                        DateTime dts = Convert.ToDateTime("1900-01-01");
                        // Date and time are joined with a space and parsed. On success they are
                        // shown as e.g. "6/09 14:05". On failure the raw date string is used and
                        // the time is left out.
                        if (DateTime.TryParse(d + ' ' + h, out dts))
                        {
                            d = dts.ToString("M/dd H:mm");
                        }

                        string b = q.fldBand + " " + q.fldModeContest;

                        int idNumber = q.fldPrimaryKey;

                        // When no received grid was given, the match ignored it. So the record
                        // repeats the contact only if the station has not moved grid, hence the
                        // rover wording.
                        if (GridR.Length > 0)
                        {
                            report = "Duplicate!  " + c + d + " on " + b + ", Rec# " + idNumber.ToString();
                        }
                        else
                        {
                            report = "Duplicate if not Rover!  " + c + d + " on " + b + ", Rec# " + idNumber.ToString();
                        }
                        break;
                    }
                }
            }

            return report;
        }

        /// <summary>
        /// Cuts both the supplied and stored grids to four characters unless the contest is
        /// "ARRL-10 GHz". It then requires a matching band and sent grid, and a matching received
        /// grid only when the supplied GridR is non-empty. CallToCheck is not compared here, so
        /// callers test the call themselves. For example, a supplied "FN31pr" matches a stored
        /// "FN31ab" outside 10 GHz.
        /// </summary>
        private static bool OtherCriteriaForDupesFromList(VariablesQSORecord qso, string CallToCheck, string GridR, string GridS, string band = null)
        {
            bool dupe = false;

            if (Variables.userOther1 != "ARRL-10 GHz")
            {
                if (GridS.Length > 3)
                {
                    GridS = GridS.Substring(0, 4);
                }

                if (GridR.Length > 3)
                {
                    GridR = GridR.Substring(0, 4);
                }
            }

            string fldGridR = qso.fldGridR;

            if (Variables.userOther1 != "ARRL-10 GHz")
            {
                if (fldGridR.Length > 3)
                {
                    fldGridR = fldGridR.Substring(0, 4);
                }
            }

            string fldGridS = qso.fldGridS;

            if (Variables.userOther1 != "ARRL-10 GHz")
            {
                if (fldGridS.Length > 3)
                {
                    fldGridS = fldGridS.Substring(0, 4);
                }
            }

            if (GridR.Length == 0)
            {
                // The band is the one given, else the current band.
                if ((qso.fldBand == (band ?? Variables.currentBand)) && (fldGridS == GridS))
                {
                    dupe = true;
                }
            }
            else
            {
                if ((qso.fldBand == (band ?? Variables.currentBand)) && (fldGridR == GridR) && (fldGridS == GridS))
                {
                    dupe = true;
                }
            }

            return dupe;
        }

        /// <summary>
        /// Exact, case-sensitive lookup from a display contest name to its Cabrillo contest name.
        /// Any unlisted name returns an empty string.
        /// </summary>
        public static string ContestCabrilloLookup(string ContestName)
        {
            if (ContestName == "ARRL January VHF Sweepstakes")
            {
                return "ARRL-VHF-JAN";
            }
            else if (ContestName == "ARRL June VHF QSO Party")
            {
                return "ARRL-VHF-JUN";
            }
            else if (ContestName == "ARRL UHF Contest")
            {
                return "ARRL-UHF-AUG";
            }
            else if (ContestName == "ARRL September VHF QSO Party")
            {
                return "ARRL-VHF-SEP";
            }
            else if (ContestName == "CQ-VHF-DIGI")
            {
                return "CQ-VHF-DIGI";
            }
            else if (ContestName == "CQ-VHF-SSBCW")
            {
                return "CQ-VHF-SSBCW";
            }
            else if (ContestName == "CQ World Wide VHF")
            {
                return "CQ-VHF";
            }
            else if (ContestName == "ARRL-222")  //ARRL 222
            {
                return "ARRL-222";
            }
            else if (ContestName == "ARRL-10 GHz")
            {
                return "ARRL-10G";
            }
            else if (ContestName == "Solar Eclipse QSO Party")
            {
                return "ECLIPSE-QSO";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Folds the three CQ VHF variants into one name for scoring. Every other name is returned
        /// unchanged.
        /// </summary>
        public static string CQVHFForScoring(string q)
        {
            if ((q == "CQ-VHF-DIGI") || (q == "CQ-VHF-SSBCW") || (q == "CQ World Wide VHF"))
            {
                return "CQ World Wide VHF";
            }
            else
            {
                return q;
            }
        }
    }
}
