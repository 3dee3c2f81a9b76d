/*
 * Holds the program-wide state as static members: the settings (band, mode, default reports,
 * display flags, grid and position, colours and fonts), the contact log in QSOList.QSOlist, a
 * second list in QSOListTemp, and received spots in DXSpotsList. The record classes give every
 * string field an empty default, so readers need no null checks. The Windows forms fill their
 * controls from these fields and write them back before saving. frmColorSelect finds the Color and
 * Font fields by reflection, so a new public field of either type gets its own button there.
 */
using System.Collections.Generic;
using System.Drawing;

namespace ZalleDor
{
    /// <summary>
    /// The program's settings. Every public static field here is kept in the settings file by
    /// MainWorker.SaveSettings and read back by MainWorker.LoadSettings.
    /// </summary>
    public static class Variables
    {
        public static string currentBand = "6";
        public static string currentMode = "SSB";
        // The mode logged for digital contacts; frmModeOverride changes it.
        public static string DigitalMode = "RTTY";
        /// <summary>
        /// Default reports by mode: CW and digital use the three-digit RST form, phone the
        /// two-digit RS form.
        /// </summary>
        public static string RSTDefaultCW = "599";
        public static string RSTDefaultPH = "59";
        public static string RSTDefaultDIG = "599";
        public static bool RecordRST = false;
        public static bool LeapOverRSTFields = false;
        public static bool ListPreviousMatchesOnCallTab = false;
        public static bool ShowBands = false;
        public static bool BearingAsCompassPoint = false;
        public static int userFormSize = 1;
        /// <summary>
        /// Holds the contest name. Setup selects the entry of frmSetupSpecific.Contests equal to
        /// it, and a name not in that list leaves the selection empty while a save keeps the old
        /// value.
        /// </summary>
        public static string userOther1 = "ARRL June VHF QSO Party";
        /// <summary>
        /// Empty until Setup accepts a grid, which it stores with the first four characters
        /// upper-case and the rest lower-case, such as FN31pr.
        /// </summary>
        public static string userGrid = "";
        // West-positive, as everywhere in this program; Setup works them out from userGrid.
        public static double userLatitude = 0;
        public static double userLongitude = 0;
        public static bool userShowSettingsFormOnStartup = true;
        public static bool ShowBandMapOnStart = false;
        public static bool ShowSeparateDXFormOnStart = false;
        public static bool DisplayDXSpotsSumGraphOnStartUp = false;
        public static bool ShowFrequencyChangeFormOnStart = false;
        public static bool SpotStationsOnEntry = false;
        public static bool JumpToNextDXSpotOnEntry = false;
        public static bool HistoryFileOn = false;
        public static string HistoryFilePath = "";

        public static Color MainListForecolor = Color.Black;
        public static Color MainListBackcolor = Color.White;
        /// <summary>
        /// The Font objects are created once, when the class is first used; frmColorSelect replaces
        /// a field with the dialog's Font rather than changing the object it holds.
        /// </summary>
        public static Font MainListFont = new Font("Arial", 10F);
        public static Color DXListForecolor = Color.Black;
        public static Color DXListBackcolor = Color.White;
        public static Font DXListFont = new Font("Arial", 10F);
        /// <summary>
        /// DarkMode's resets set FormColor, both lists' colours, the active box colour and the
        /// three multiplier colours together, and leave the fonts as they are.
        /// </summary>
        public static Color FormColor = SystemColors.Control;
        public static Color ActiveTextBoxBackColor = Color.LightYellow;
        public static Color MultiplierColorRemaining = Color.Gray;
        public static Color MultiplierColorWorked = Color.Blue;
        public static Color MultiplierColorNeededSpot = Color.Red;

        // Only a registration could make this "5.3", and nothing here registers; it is not kept
        // in the settings file.
        public static string userPasswordStatus { get; private set; } = "";
    }

    public class VariablesQSORecord
    {
        /// <summary>
        /// fldPrimaryKey appears in the edit window's title, and OtherMultiplierLists.ScoreContact
        /// recomputes fldPoints whenever a contact is edited.
        /// </summary>
        public int fldPrimaryKey;
        public int fldPoints;
        /// <summary>
        /// Every string field starts as "" rather than null, so fields that a contest does not use
        /// can be read and compared without checks.
        /// </summary>
        public string fldCall = "", fldBand = "", fldMode = "", fldModeContest = "", fldGridR = "", fldGridS = "";
        public string fldRstR = "", fldRstS = "", fldDateStr = "", fldTimeOnStr = "", fldFrequency = "", fldComments = "";
        public string fldComputerName = "", fldAge = "", fldARCI = "", fldCategory = "", fldCheck = "", fldClass = "";
        public string fldContinent = "", fldCountryWorked = "", fldCountyR = "", fldCQZone = "", fldFists = "";
        public string fldIARUZone = "", fldIOTA = "", fldITUZone = "", fldLightHouse = "", fldNameR = "";
        public string fldOther1 = "", fldOther2 = "", fldOther3 = "", fldOther4 = "", fldOther5 = "", fldOther6 = "", fldOther7 = "", fldOther8 = "";
        public string fldPower = "", fldPrecedence = "", fldPrefix = "", fldPropMode = "", fldQSLConfByR = "", fldQSLConfByS = "";
        public string fldQTHGroup = "", fldSatName = "", fldSection = "", fldSerialNoR = "", fldSPC = "", fldSPCNum = "", fldState = "";
    }

    public class QSOList
    {
        /// <summary>
        /// The whole log in memory. frmEditContact removes a record by reference and then rewrites
        /// the saved log from this list, so a record being edited must be the same object that is
        /// in the list.
        /// </summary>
        public static List<VariablesQSORecord> QSOlist = new List<VariablesQSORecord>();
    }

    public class QSOListTemp
    {
        public static List<VariablesQSORecord> QSOlistTemp = new List<VariablesQSORecord>();
    }

    public class VariablesDXSpotRecord
    {
        public string dxCall = "", dxFrequency = "", dxComments = "", dxSpotter = "", dxTime = "";
    }

    public class DXSpotsList
    {
        // Oldest first.
        public static List<VariablesDXSpotRecord> DXSpotslist = new List<VariablesDXSpotRecord>();
    }
}
