/*
 * Loads a watch list of callsigns and descriptions from a comma-delimited text file into a shared
 * static list, then answers lookups against it. OpenWatchListFile must run before the search
 * methods can find anything, and each run that reaches the file empties the list first, so a
 * reload replaces the entries rather than adding to them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZalleDor
{
    public static class LoTWUsers
    {
        public static bool CheckIfInList(string call)
        {
            return false;
        }
    }
	public static class WatchList
    {
        public static void OpenWatchListFile()
        {

            string foldername = MainWorker.userPathSettings;
            // Derives the companion program's folder by replacing the last folder's name, "VHF",
            // with "ACLog".
            foldername = System.Text.RegularExpressions.Regex.Replace(foldername, @"VHF(?=[\\/]?$)", "ACLog");

            // Returning here skips the Clear below, so an earlier loaded list stays in place when
            // the derived folder is missing.
            if (ApplicationPath.DirectoryExists(foldername) == false)
                return;

            foldername += "\\WatchList.txt";

            try
            {
                // Clearing happens before the file check, so a missing WatchList.txt leaves the
                // list empty.
                WatchListRecords.WatchlistRecords.Clear();
                if (ApplicationPath.FileExists(foldername))
                {
                    foreach (string record in FileFunctions.ReadAsciiFile(foldername, true))
                    {
                        VariablesWatchListRecords individualRecords = new VariablesWatchListRecords();
                        // If any record throws, the catch below keeps the records already added
                        // and skips the rest of the file.
                        var parsedData = StringFunctions.ParseCommaDelimitedData(record);
                        individualRecords.Call = parsedData[0];
                        individualRecords.Description = parsedData[1];
                        WatchListRecords.WatchlistRecords.Add(individualRecords);
                    }
                }
            }
            catch (Exception er)
            {
                MessageBox.Show(er.Message, "Error Opening Watch List", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        public static string SearchWatchList(string Callsign)
        {
            // The match is exact and case-sensitive, so "k1abc" won't find "K1ABC"; Find returns
            // the first matching entry when a call appears twice.
            var foundRecord = WatchListRecords.WatchlistRecords.Find(c => c.Call == Callsign);
            if (foundRecord != null)
            {
                return foundRecord.Description;
            }
            // An empty result means no match, but it also comes back for a match whose description
            // is empty.
            return "";
        }

        public static bool SearchWatchListBool(string Callsign)
        {
            try
            {
                var foundRecord = WatchListRecords.WatchlistRecords.Find(c => c.Call == Callsign);
                if (foundRecord != null)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }

    public class WatchListRecords
    {
        /// <summary>
        /// Filled by OpenWatchListFile and read by both search methods.
        /// </summary>
        public static List<VariablesWatchListRecords> WatchlistRecords = new List<VariablesWatchListRecords>();
    }

    public class VariablesWatchListRecords
    {
        public string Call;
        public string Description;
    }
    public class DXSpotsListACLog
    {
        public static List<VariablesWatchListRecords> DXSpotslist = new List<VariablesWatchListRecords>();
    }

}
