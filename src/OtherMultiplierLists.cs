/*
 * Keeps per-band contest multiplier lists, per-band contact counters and a master list of
 * band-value-grid entries, and turns contacts into points for several VHF/UHF contests. Contacts
 * enter through AddToList or AddSingleToList, which both cut the value to four characters, keep
 * each band list free of duplicates, and bump that band's counter through AddBandCounterTotal. The
 * display methods read the same lists to fill a listbox or recolor the section labels held in
 * MainWorker's parallel arrays. Scoring either sums list sizes or picks a per-contest table keyed
 * on Variables.userOther1. ClearMultiplierLists must run before a log is reloaded, because nothing
 * else empties the shared static state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Every member is static, so all forms and callers share one set of lists and counters for the
    /// whole process.
    /// </summary>
    internal class OtherMultiplierLists
    {
        #region ClearLists
        /// <summary>
        /// Empties every band list, the master list and the rover list, then zeroes all counters,
        /// so a fresh log or reload starts from nothing; a band added later must be listed here or
        /// it will carry stale entries across reloads.
        /// </summary>
        public static void ClearMultiplierLists()
        {
            //clear the whole list set
            OtherMultipliers160.Clear();
            OtherMultipliers80.Clear();
            OtherMultipliers40.Clear();
            OtherMultipliers20.Clear();
            OtherMultipliers15.Clear();
            OtherMultipliers10.Clear();
            OtherMultipliers6.Clear();
            OtherMultipliers2.Clear();
            OtherMultipliers125.Clear();
            OtherMultipliers70.Clear();
            OtherMultipliers33.Clear();
            OtherMultipliers23.Clear();
            OtherMultipliers13.Clear();
            OtherMultipliers9.Clear();
            OtherMultipliers6cm.Clear();
            OtherMultipliers3.Clear();
            OtherMultipliers125cm.Clear();
            OtherMultipliers6mm.Clear();
            OtherMultipliers4mm.Clear();
            OtherMultipliers25mm.Clear();
            OtherMultipliers2mm.Clear();
            OtherMultipliers1mm.Clear();
            OtherMultipliersPnt5mm.Clear();
            RoverGridsActivated.Clear();
            MasterMultiplierList.Clear();

            // Counters are reset along with the lists because AddBandCounterTotal only ever
            // increments them; without this a reload would double every band total.
            TotalContacts160 = 0;
            TotalContacts80 = 0;
            TotalContacts40 = 0;
            TotalContacts20 = 0;
            TotalContacts15 = 0;
            TotalContacts10 = 0;
            TotalContacts6 = 0;
            TotalContacts2 = 0;
            TotalContacts125 = 0;
            TotalContacts70 = 0;
            TotalContacts33 = 0;
            TotalContacts23 = 0;
            TotalContacts13 = 0;
            TotalContacts9 = 0;
            TotalContacts6cm = 0;
            TotalContacts3 = 0;
            TotalContacts125cm = 0;
            TotalContacts6mm = 0;
            TotalContacts4mm = 0;
            TotalContacts25mm = 0;
            TotalContacts2mm = 0;
            TotalContacts1mm = 0;
            TotalContactsPnt5mm = 0;
        }


        #endregion

        #region AddList
        /// <summary>
        /// Records one contact: the value goes into the band's list if it is new, a
        /// "band-value-gridsent" string goes into MasterMultiplierList if new, and the band counter
        /// always rises. Nothing at all happens if any of the three strings is empty, so a contact
        /// with no sent grid is neither listed nor counted.
        /// </summary>
        public static void AddToList(string band, string value, string gridsent)
        {
            //add the multiplier to the appropriate list. Trim grids down to just 4 chars.
            if (band.Length > 0 && value.Length > 0 && gridsent.Length > 0)
            {
                // Only the first four characters of the operator's grid are compared, so "FN31pr"
                // becomes "FN31"; a grid shorter than four characters is kept whole and then
                // matches only a sent grid of the same short form.
                string mygrid = Variables.userGrid;
                if (mygrid.Length > 3) { mygrid = mygrid.Substring(0, 4); }
                // The sent grid and the value are cut the same way, e.g. gridsent "FN20xa" becomes
                // "FN20" and value "FN31pr" becomes "FN31", so a six-character and a
                // four-character entry for the same square land as one multiplier.
                if (gridsent != null && gridsent.Length > 3) { gridsent = gridsent.Substring(0, 4); }
                if (value != null && value.Length > 3) { value = value.Substring(0, 4); }

                //For every contest except CQ WW VHF, add all grids no matter the grid sent
                //for CQ WW VHF, only add to multipliers if gridsent is the same as my grid
                if (DupeCheckVHF.CQVHFForScoring(Variables.userOther1) != "CQ World Wide VHF" || gridsent == mygrid)
                {
                    // Band keys must match these strings exactly; a band string not listed here
                    // adds to no list, yet still reaches the master list and AddBandCounterTotal
                    // below.
                    if (band == "160" && !OtherMultipliers160.Contains(value)) { OtherMultipliers160.Add(value); }
                    if (band == "80" && !OtherMultipliers80.Contains(value)) { OtherMultipliers80.Add(value); }
                    if (band == "40" && !OtherMultipliers40.Contains(value)) { OtherMultipliers40.Add(value); }
                    if (band == "20" && !OtherMultipliers20.Contains(value)) { OtherMultipliers20.Add(value); }
                    if (band == "15" && !OtherMultipliers15.Contains(value)) { OtherMultipliers15.Add(value); }
                    if (band == "10" && !OtherMultipliers10.Contains(value)) { OtherMultipliers10.Add(value); }
                    if (band == "6" && !OtherMultipliers6.Contains(value)) { OtherMultipliers6.Add(value); }
                    if (band == "2" && !OtherMultipliers2.Contains(value)) { OtherMultipliers2.Add(value); }
                    // "1.25" is stored in the list named 125 and "1.25cm" in the one named 125cm;
                    // the names drop the dot, so the band string, not the field name, is the key.
                    if (band == "1.25" && !OtherMultipliers125.Contains(value)) { OtherMultipliers125.Add(value); }
                    if (band == "70" && !OtherMultipliers70.Contains(value)) { OtherMultipliers70.Add(value); }
                    if (band == "33" && !OtherMultipliers33.Contains(value)) { OtherMultipliers33.Add(value); }
                    if (band == "23" && !OtherMultipliers23.Contains(value)) { OtherMultipliers23.Add(value); }
                    if (band == "13" && !OtherMultipliers13.Contains(value)) { OtherMultipliers13.Add(value); }
                    if (band == "9" && !OtherMultipliers9.Contains(value)) { OtherMultipliers9.Add(value); }
                    if (band == "6cm" && !OtherMultipliers6cm.Contains(value)) { OtherMultipliers6cm.Add(value); }
                    if (band == "3" && !OtherMultipliers3.Contains(value)) { OtherMultipliers3.Add(value); }
                    if (band == "1.25cm" && !OtherMultipliers125cm.Contains(value)) { OtherMultipliers125cm.Add(value); }
                    if (band == "6mm" && !OtherMultipliers6mm.Contains(value)) { OtherMultipliers6mm.Add(value); }
                    if (band == "4mm" && !OtherMultipliers4mm.Contains(value)) { OtherMultipliers4mm.Add(value); }
                    if (band == "2.5mm" && !OtherMultipliers25mm.Contains(value)) { OtherMultipliers25mm.Add(value); }
                    if (band == "2mm" && !OtherMultipliers2mm.Contains(value)) { OtherMultipliers2mm.Add(value); }
                    if (band == "1mm" && !OtherMultipliers1mm.Contains(value)) { OtherMultipliers1mm.Add(value); }
                    if (band == ".5mm" && !OtherMultipliersPnt5mm.Contains(value)) { OtherMultipliersPnt5mm.Add(value); }
                }                

                //get the master multiplier list here too
                string MMlist = band + "-" + value + "-" + gridsent;
                // This entry is added even when the CQ World Wide VHF check above skipped the band
                // list, and it keeps the trimmed value and sent grid, e.g. "2-FN31-FN20". Because
                // the sent grid is part of the key, the same value worked from two of the
                // operator's grids gives two entries.
                if (!MasterMultiplierList.Contains(MMlist)) { MasterMultiplierList.Add(MMlist); }
                // Runs once per accepted call, before any duplicate test, so the counter counts
                // contacts added, not distinct multipliers.
                AddBandCounterTotal(band);
            }
        }

        /// <summary>
        /// Adds a single value to a band list while the form is open and, for bands "6" through
        /// "3", also appends it to the given listbox. Values shorter than four characters are
        /// ignored entirely, including the counter update, and unlike AddToList there is no
        /// sent-grid filter and no master-list entry.
        /// </summary>
        public static void AddSingleToList(string band, string value, Form f, ListBox l)
        {
            //add the multiplier to the appropriate list
            if (value != null && value.Length > 3)
            {
                // Same four-character cut as AddToList, so "EM12ab" is stored as "EM12" and
                // matches entries made there.
                value = value.Substring(0, 4);
                if (band == "160" && !OtherMultipliers160.Contains(value)) { OtherMultipliers160.Add(value); }
                if (band == "80" && !OtherMultipliers80.Contains(value)) { OtherMultipliers80.Add(value); }
                if (band == "40" && !OtherMultipliers40.Contains(value)) { OtherMultipliers40.Add(value); }
                if (band == "20" && !OtherMultipliers20.Contains(value)) { OtherMultipliers20.Add(value); }
                if (band == "15" && !OtherMultipliers15.Contains(value)) { OtherMultipliers15.Add(value); }
                if (band == "10" && !OtherMultipliers10.Contains(value)) { OtherMultipliers10.Add(value); }
                // Only here, and for the bands from "6" down to "3", does a new entry also reach
                // the listbox; a duplicate skips both the list and the listbox, so the listbox
                // never shows a value twice.
                if (band == "6" && !OtherMultipliers6.Contains(value)) 
                { 
                    OtherMultipliers6.Add(value); 
                    f.SetAddTextListboxItem(l, value);
                }
                if (band == "2" && !OtherMultipliers2.Contains(value)) 
                { 
                    OtherMultipliers2.Add(value); 
                    f.SetAddTextListboxItem(l, value);
                }
                if (band == "1.25" && !OtherMultipliers125.Contains(value)) 
                { 
                    OtherMultipliers125.Add(value); 
                    f.SetAddTextListboxItem(l, value);
                }
                if (band == "70" && !OtherMultipliers70.Contains(value)) 
                { 
                    OtherMultipliers70.Add(value); 
                    f.SetAddTextListboxItem(l, value);
                }
                if (band == "33" && !OtherMultipliers33.Contains(value)) 
                { 
                    OtherMultipliers33.Add(value); 
                    f.SetAddTextListboxItem(l, value);
                }
                if (band == "23" && !OtherMultipliers23.Contains(value)) 
                { 
                    OtherMultipliers23.Add(value); 
                    f.SetAddTextListboxItem(l, value);
                }
                if (band == "13" && !OtherMultipliers13.Contains(value)) 
                { 
                    OtherMultipliers13.Add(value); 
                    f.SetAddTextListboxItem(l, value);
                }
                if (band == "9" && !OtherMultipliers9.Contains(value)) 
                { 
                    OtherMultipliers9.Add(value); 
                    f.SetAddTextListboxItem(l, value);
                }
                if (band == "6cm" && !OtherMultipliers6cm.Contains(value)) 
                { 
                    OtherMultipliers6cm.Add(value); 
                    f.SetAddTextListboxItem(l, value);
                }
                if (band == "3" && !OtherMultipliers3.Contains(value)) 
                { 
                    OtherMultipliers3.Add(value); 
                    f.SetAddTextListboxItem(l, value);
                }
                // The millimetre and 1.25cm bands, like the HF bands above, update their lists
                // without touching the listbox, matching the bands RefreshListboxForCurrentBand
                // leaves out.
                if (band == "1.25cm" && !OtherMultipliers125cm.Contains(value)) { OtherMultipliers125cm.Add(value); }
                if (band == "6mm" && !OtherMultipliers6mm.Contains(value)) { OtherMultipliers6mm.Add(value); }
                if (band == "4mm" && !OtherMultipliers4mm.Contains(value)) { OtherMultipliers4mm.Add(value); }
                if (band == "2.5mm" && !OtherMultipliers25mm.Contains(value)) { OtherMultipliers25mm.Add(value); }
                if (band == "2mm" && !OtherMultipliers2mm.Contains(value)) { OtherMultipliers2mm.Add(value); }
                if (band == "1mm" && !OtherMultipliers1mm.Contains(value)) { OtherMultipliers1mm.Add(value); }
                if (band == ".5mm" && !OtherMultipliersPnt5mm.Contains(value)) { OtherMultipliersPnt5mm.Add(value); }

                // The counter rises even when the value was already in the list, as in AddToList.
                AddBandCounterTotal(band);
            }
        }

        /// <summary>
        /// Increments the one counter whose band string matches; an unknown band changes nothing,
        /// and the cases are exclusive so at most one counter moves per call.
        /// </summary>
        private static void AddBandCounterTotal(string band)
        {
            if (band == "160") { TotalContacts160++; }
            if (band == "80") { TotalContacts80++; }
            if (band == "40") { TotalContacts40++; }
            if (band == "20") { TotalContacts20++; }
            if (band == "15") { TotalContacts15++; }
            if (band == "10") { TotalContacts10++; }
            if (band == "6") { TotalContacts6++; }
            if (band == "2") { TotalContacts2++; }
            if (band == "1.25") { TotalContacts125++; }
            if (band == "70") { TotalContacts70++; }
            if (band == "33") { TotalContacts33++; }
            if (band == "23") { TotalContacts23++; }
            if (band == "13") { TotalContacts13++; }
            if (band == "9") { TotalContacts9++; }
            if (band == "6cm") { TotalContacts6cm++; }
            if (band == "3") { TotalContacts3++; }
            if (band == "1.25cm") { TotalContacts125cm++; }
            if (band == "6mm") { TotalContacts6mm++; }
            if (band == "4mm") { TotalContacts4mm++; }
            if (band == "2.5mm") { TotalContacts25mm++; }
            if (band == "2mm") { TotalContacts2mm++; }
            if (band == "1mm") { TotalContacts1mm++; }
            if (band == ".5mm") { TotalContactsPnt5mm++; } 
        }

        #endregion

        #region UpdateLabels
        /// <summary>
        /// Rebuilds the listbox from scratch: it is cleared first, then refilled in list order, so
        /// calling it after a band change drops the previous band's entries.
        /// </summary>
        public static void RefreshListboxForCurrentBand(Form f, ListBox l, string band)
        {
            //update the listbox with the current multipliers
            f.SetClearAllListboxTextItems(l);
            // Only bands "6" through "3" have a case here; for any other band, including HF and
            // millimetre bands, the listbox is left empty after the clear.
            if (band == "6") { foreach (string a in OtherMultipliers6) { f.SetAddTextListboxItem(l, a); } }
            if (band == "2") { foreach (string a in OtherMultipliers2) { f.SetAddTextListboxItem(l, a); } }
            if (band == "1.25") { foreach (string a in OtherMultipliers125) { f.SetAddTextListboxItem(l, a); } }
            if (band == "70") { foreach (string a in OtherMultipliers70) { f.SetAddTextListboxItem(l, a); } }
            if (band == "33") { foreach (string a in OtherMultipliers33) { f.SetAddTextListboxItem(l, a); } }
            if (band == "23") { foreach (string a in OtherMultipliers23) { f.SetAddTextListboxItem(l, a); } }
            if (band == "13") { foreach (string a in OtherMultipliers13) { f.SetAddTextListboxItem(l, a); } }
            if (band == "9") { foreach (string a in OtherMultipliers9) { f.SetAddTextListboxItem(l, a); } }
            if (band == "6cm") { foreach (string a in OtherMultipliers6cm) { f.SetAddTextListboxItem(l, a); } }
            if (band == "3") { foreach (string a in OtherMultipliers3) { f.SetAddTextListboxItem(l, a); } }
        }

        /// <summary>
        /// Paints every section label with the remaining-multiplier color, using
        /// MainWorker.SectionCounter as the count of valid entries in the label arrays.
        /// </summary>
        public static void ResetSectionColors(Form f)
        {
            //reset section abbreviation label colors
            for (int x = 0; x < MainWorker.SectionCounter; x++)
            {
                // The form's own BackColor is passed as the second color, so only the first color
                // changes between the remaining and worked states.
                f.SetNewControlColor(MainWorker.lblSecCtl[x], Variables.MultiplierColorRemaining, f.BackColor);
            }
        }

        /// <summary>
        /// Brings the section labels in line with the current band's list, e.g. after loading a log
        /// or switching bands.
        /// </summary>
        public static void ColorSectionsOnLoad(Form f)
        {
            // The reset must come first: ColorSectionsSingle only ever sets the worked color and
            // never clears it, so without this a label worked on the previous band would stay
            // marked.
            ResetSectionColors(f);
            //color any sections already worked in the log
            switch (Variables.currentBand)
            {
                // The band is read from Variables.currentBand rather than passed in; an unmatched
                // band leaves every label in the remaining color.
                case "160":
                    foreach (string a in OtherMultipliers160) { ColorSectionsSingle(f, a); }
                    break;
                case "80":
                    foreach (string a in OtherMultipliers80) { ColorSectionsSingle(f, a); }
                    break;
                case "40":
                    foreach (string a in OtherMultipliers40) { ColorSectionsSingle(f, a); }
                    break;
                case "20":
                    foreach (string a in OtherMultipliers20) { ColorSectionsSingle(f, a); }
                    break;
                case "15":
                    foreach (string a in OtherMultipliers15) { ColorSectionsSingle(f, a); }
                    break;
                case "10":
                    foreach (string a in OtherMultipliers10) { ColorSectionsSingle(f, a); }
                    break;
                case "6":
                    foreach (string a in OtherMultipliers6) { ColorSectionsSingle(f, a); }
                    break;
                case "2":
                    foreach (string a in OtherMultipliers2) { ColorSectionsSingle(f, a); }
                    break;
                case "1.25":
                    foreach (string a in OtherMultipliers125) { ColorSectionsSingle(f, a); }
                    break;
                case "70":
                    foreach (string a in OtherMultipliers70) { ColorSectionsSingle(f, a); }
                    break;
                case "33":
                    foreach (string a in OtherMultipliers33) { ColorSectionsSingle(f, a); }
                    break;
                case "23":
                    foreach (string a in OtherMultipliers23) { ColorSectionsSingle(f, a); }
                    break;
                case "13":
                    foreach (string a in OtherMultipliers13) { ColorSectionsSingle(f, a); }
                    break;
                case "9":
                    foreach (string a in OtherMultipliers9) { ColorSectionsSingle(f, a); }
                    break;
                case "6cm":
                    foreach (string a in OtherMultipliers6cm) { ColorSectionsSingle(f, a); }
                    break;
                case "3":
                    foreach (string a in OtherMultipliers3) { ColorSectionsSingle(f, a); }
                    break;
                case "1.25cm":
                    foreach (string a in OtherMultipliers125cm) { ColorSectionsSingle(f, a); }
                    break;
                case "6mm":
                    foreach (string a in OtherMultipliers6mm) { ColorSectionsSingle(f, a); }
                    break;
                case "4mm":
                    foreach (string a in OtherMultipliers4mm) { ColorSectionsSingle(f, a); }
                    break;
                case "2.5mm":
                    foreach (string a in OtherMultipliers25mm) { ColorSectionsSingle(f, a); }
                    break;
                case "2mm":
                    foreach (string a in OtherMultipliers2mm) { ColorSectionsSingle(f, a); }
                    break;
                case "1mm":
                    foreach (string a in OtherMultipliers1mm) { ColorSectionsSingle(f, a); }
                    break;
                case ".5mm":
                    foreach (string a in OtherMultipliersPnt5mm) { ColorSectionsSingle(f, a); }
                    break;
            }           
        }

        /// <summary>
        /// Marks one section label as worked by matching the first four characters of the value
        /// against MainWorker.lblSecAbbr, whose index also selects the label in lblSecCtl. Values
        /// shorter than four characters are ignored.
        /// </summary>
        public static void ColorSectionsSingle(Form f, string section)
        {
            //color any sections added to log
            if (section.Length > 3)
            {
                // Cutting to four characters lets a six-character grid such as "FN31pr" match the
                // abbreviation "FN31".
                section = section.Substring(0, 4);
                for (int x = 0; x < MainWorker.SectionCounter; x++)
                {
                    // The comparison is case-sensitive, so "fn31" does not match "FN31".
                    if (section == MainWorker.lblSecAbbr[x])
                    {
                        // Skipping labels already in the worked color avoids repainting a control
                        // on every repeated contact.
                        if (MainWorker.lblSecCtl[x].ForeColor != Variables.MultiplierColorWorked)
                        {
                            f.SetNewControlColor(MainWorker.lblSecCtl[x], Variables.MultiplierColorWorked, f.BackColor);
                        }

                        // Stops at the first match, so if an abbreviation appeared twice only the
                        // earlier label would be colored.
                        break;
                    }
                }
            }
        }
        #endregion

        #region Scoring
        /// <summary>
        /// total the current mults in all band lists
        /// </summary>
        /// <returns></returns>
        public static int TotalMultipliers()
        {
            // A value counts once per band it appears on, e.g. "FN31" in both the 6 and 2 lists
            // adds 2. Each list already holds no duplicates, so this is the number of distinct
            // band-value pairs.
            return OtherMultipliers160.Count() + OtherMultipliers80.Count() + OtherMultipliers40.Count() +
                OtherMultipliers20.Count() + OtherMultipliers15.Count() + OtherMultipliers10.Count() +
                OtherMultipliers6.Count() + OtherMultipliers2.Count() + OtherMultipliers125.Count() +
                OtherMultipliers70.Count() + OtherMultipliers33.Count() + OtherMultipliers23.Count() +
                OtherMultipliers13.Count() + OtherMultipliers9.Count() + OtherMultipliers6cm.Count() +
                OtherMultipliers3.Count() + OtherMultipliers125cm.Count() + OtherMultipliers6mm.Count() +
                OtherMultipliers4mm.Count() + OtherMultipliers25mm.Count() + OtherMultipliers2mm.Count() +
                OtherMultipliers1mm.Count() + OtherMultipliersPnt5mm.Count();
        }

        /// <summary>
        /// Returns the size of one band's list; the switch uses the same band keys as AddToList.
        /// </summary>
        public static int TotalMultipliersThisBand(string band)
        {
            int tempTot = 0;
            switch (band)
            {
                case "160":
                    tempTot = OtherMultipliers160.Count();
                    break;
                case "80":
                    tempTot = OtherMultipliers80.Count();
                    break;
                case "40":
                    tempTot = OtherMultipliers40.Count();
                    break;
                case "20":
                    tempTot = OtherMultipliers20.Count();
                    break;
                case "15":
                    tempTot = OtherMultipliers15.Count();
                    break;
                case "10":
                    tempTot = OtherMultipliers10.Count();
                    break;
                case "6":
                    tempTot = OtherMultipliers6.Count();
                    break;
                case "2":
                    tempTot = OtherMultipliers2.Count();
                    break;
                case "1.25":
                    tempTot = OtherMultipliers125.Count();
                    break;
                case "70":
                    tempTot = OtherMultipliers70.Count();
                    break;
                case "33":
                    tempTot = OtherMultipliers33.Count();
                    break;
                case "23":
                    tempTot = OtherMultipliers23.Count();
                    break;
                case "13":
                    tempTot = OtherMultipliers13.Count();
                    break;
                case "9":
                    tempTot = OtherMultipliers9.Count();
                    break;
                case "6cm":
                    tempTot = OtherMultipliers6cm.Count();
                    break;
                case "3":
                    tempTot = OtherMultipliers3.Count();
                    break;
                case "1.25cm":
                    tempTot = OtherMultipliers125cm.Count();
                    break;
                case "6mm":
                    tempTot = OtherMultipliers6mm.Count();
                    break;
                case "4mm":
                    tempTot = OtherMultipliers4mm.Count();
                    break;
                case "2.5mm":
                    tempTot = OtherMultipliers25mm.Count();
                    break;
                case "2mm":
                    tempTot = OtherMultipliers2mm.Count();
                    break;
                case "1mm":
                    tempTot = OtherMultipliers1mm.Count();
                    break;
                case ".5mm":
                    tempTot = OtherMultipliersPnt5mm.Count();
                    break;
                // An unknown or empty band string falls through here and the method returns 0.
                default:
                    break;
            }
            return tempTot;
        }

        /// <summary>
        /// Picks a points routine by the contest name in Variables.userOther1; any contest not
        /// named here scores 0. GridR and GridS matter only to the two distance-based contests, and
        /// mode only to the last one.
        /// </summary>
        public static int ScoreContact(string band, string GridR = "", string GridS = "", string mode = null)
        {
            int qsopoints = 0;
            switch (Variables.userOther1)
            {
                case "ARRL January VHF Sweepstakes":
                    qsopoints = ScoreARRLVHFJAN(band);
                    break;
                case "ARRL June VHF QSO Party":
                    qsopoints = ScoreARRLVHFJUN(band);
                    break;
                case "ARRL UHF Contest":
                    qsopoints = ScoreARRLUHFAUG(band);
                    break;                    
                case "ARRL September VHF QSO Party":
                    qsopoints = ScoreARRLVHFSEP(band);
                    break;
                // All three CQ contest names share one table, so a change to ScoreCQVHF changes
                // all of them.
                case "CQ-VHF-DIGI":
                    qsopoints = ScoreCQVHF(band);
                    break;
                case "CQ-VHF-SSBCW":
                    qsopoints = ScoreCQVHF(band);
                    break;                    
                case "CQ World Wide VHF":
                    qsopoints = ScoreCQVHF(band);
                    break;                    
                // The two distance contests need both grids; called with the default empty strings
                // they score 0 because their length check fails.
                case "ARRL-222":
                    qsopoints = ScoreARRL222(band, GridR, GridS);
                    break;
                case "ARRL-10 GHz":
                    qsopoints = ScoreDistanceARRL10G(band, GridR, GridS);
                    break;                    
                case "Solar Eclipse QSO Party":
                    // In this contest a phone contact scores 1 point, and any other mode scores 2.
                    // The mode is the contact's own when given, else the current mode.
                    if (RigInterface.PH_CWorDig(mode ?? Variables.currentMode) == "PH") { qsopoints = 1; } else { qsopoints = 2; }
                    break;
            }
            // Stays 0 when no case matched, which callers cannot tell apart from a zero-point
            // band.
            return qsopoints;
        }

        /// <summary>
        /// Points rise with frequency: 1 for 6 and 2, 2 for 1.25 and 70, 4 for 33 and 23, 8 for
        /// every higher band. HF and unknown bands score 0.
        /// </summary>
        private static int ScoreARRLVHFJAN(string band)
        {
            int qsopoints = 0;
            switch (band)
            {
                case "6":
                case "2":
                    qsopoints = 1;
                    break;
                case "1.25":
                case "70":
                    qsopoints = 2;
                    break;
                case "33":
                case "23":
                    qsopoints = 4;
                    break;
                case "13":
                case "9":
                case "6cm":
                case "3":
                case "1.25cm":
                case "6mm":
                case "4mm":
                case "2.5mm":
                case "2mm":
                case "1mm":
                case ".5mm":
                    qsopoints = 8;
                    break;
                default:
                    break;
            }

            return qsopoints;
        }

        /// <summary>
        /// Same band groups as the January table but flatter: 1, 2, 3, then 4 for every band from
        /// 13 upward.
        /// </summary>
        private static int ScoreARRLVHFJUN(string band)
        {
            int qsopoints = 0;
            switch (band)
            {
                case "6":
                case "2":
                    qsopoints = 1;
                    break;
                case "1.25":
                case "70":
                    qsopoints = 2;
                    break;
                case "33":
                case "23":
                    qsopoints = 3;
                    break;
                case "13":
                case "9":
                case "6cm":
                case "3":
                case "1.25cm":
                case "6mm":
                case "4mm":
                case "2.5mm":
                case "2mm":
                case "1mm":
                case ".5mm":
                    qsopoints = 4;
                    break;
                default:
                    break;
            }

            return qsopoints;
        }

        /// <summary>
        /// The lowest two bands score nothing here even though they are valid band strings; 1.25
        /// and 70 score 3, 33 and 23 score 6, higher bands 12.
        /// </summary>
        private static int ScoreARRLUHFAUG(string band)
        {
            int qsopoints = 0;
            switch (band)
            {
                case "6":
                case "2":
                    // Set to 0 explicitly so these bands have their own case; the value is the
                    // same as for unknown bands.
                    qsopoints = 0;
                    break;
                case "1.25":
                case "70":
                    qsopoints = 3;
                    break;
                case "33":
                case "23":
                    qsopoints = 6;
                    break;
                case "13":
                case "9":
                case "6cm":
                case "3":
                case "1.25cm":
                case "6mm":
                case "4mm":
                case "2.5mm":
                case "2mm":
                case "1mm":
                case ".5mm":
                    qsopoints = 12;
                    break;
                default:
                    break;
            }

            return qsopoints;
        }

        /// <summary>
        /// Values match the June table: 1, 2, 3, then 4 from 13 upward.
        /// </summary>
        private static int ScoreARRLVHFSEP(string band)
        {
            int qsopoints = 0;
            switch (band)
            {
                case "6":
                case "2":
                    qsopoints = 1;
                    break;
                case "1.25":
                case "70":
                    qsopoints = 2;
                    break;
                case "33":
                case "23":
                    qsopoints = 3;
                    break;
                case "13":
                case "9":
                case "6cm":
                case "3":
                case "1.25cm":
                case "6mm":
                case "4mm":
                case "2.5mm":
                case "2mm":
                case "1mm":
                case ".5mm":
                    qsopoints = 4;
                    break;
                default:
                    break;
            }

            return qsopoints;
        }

        /// <summary>
        /// Only 6 (1 point) and 2 (2 points) score; every other band, including 1.25 and 70,
        /// returns 0.
        /// </summary>
        private static int ScoreCQVHF(string band)
        {
            int qsopoints = 0;
            switch (band)
            {
                case "6":
                    qsopoints = 1;
                    break;
                case "2":
                    qsopoints = 2;
                    break;
            }
            return qsopoints;
        }

        /// <summary>
        /// Points equal a band factor times the rounded distance in kilometres between the centres
        /// of two six-character grids. Grids of any other length, or a null grid (whose Length
        /// throws into the catch), score 0.
        /// </summary>
        private static int ScoreARRL222(string band, string GridR, string GridS)
        {
            //received and my grid are used to calc distance. Points are based on band.
            double tempQSOpoints = 0;
            try
            {
                // Both grids must be exactly six characters; a four-character square such as
                // "FN31" is rejected rather than widened.
                if (GridR.Length == 6 && GridS.Length == 6)
                {
                    double RLat= GridFunctions.ConvertSixDigitGridToLatCenter(GridR);
                    double RLon = GridFunctions.ConvertSixDigitGridToLongCenter(GridR);
                    double SLat= GridFunctions.ConvertSixDigitGridToLatCenter(GridS);
                    double SLon = GridFunctions.ConvertSixDigitGridToLongCenter(GridS);
                    // Example: if CalculateDistance returns 100, the next steps make 160.9344,
                    // round to 161, and on "33" (factor 4) give 644 points.
                    double distkm = MainWorker.CalculateDistance(RLat,RLon,SLat,SLon);
                    distkm *= 1.609344; //distance is in miles. Need Km
                    distkm = System.Math.Round(distkm);
                    // A zero distance, as when both stations share one six-character grid, and any
                    // NaN or infinite result become 1 km, so a valid contact on a scoring band
                    // earns at least its factor.
                    if (distkm == 0 || double.IsNaN(distkm) || double.IsInfinity(distkm)) { distkm = 1; }
                    int mult = 0;
                    // The factor groups do not follow frequency order: 70 scores 1, 1.25 and 23
                    // score 2, 33 scores 4. Bands with no case, such as HF, keep 0.
                    switch (band)
                    {
                        case "6":
                        case "2":
                            mult = 0;
                            break;
                        case "70":
                            mult = 1;
                            break;
                        case "1.25":
                        case "23":
                            mult = 2;
                            break;
                        case "33":
                            mult = 4;
                            break;
                        case "13":
                        case "3":
                            mult = 6;
                            break;
                        case "9":
                        case "6cm":
                            mult = 10;
                            break;
                        case "1.25cm":
                        case "6mm":
                        case "4mm":
                        case "2.5mm":
                        case "2mm":
                        case "1mm":
                        case ".5mm":
                            mult = 20;
                            break;
                    }

                    // The product is a double; the cast below drops any fraction, though distkm is
                    // already whole after rounding.
                    tempQSOpoints = mult * distkm;
                }

                // Any exception raised inside the try, including from the grid conversions or
                // distance call, makes the contact worth 0 rather than stopping scoring.
                return (int)tempQSOpoints;
            }
            catch { return 0; }
        }

        /// <summary>
        /// Same distance steps as ScoreARRL222, with its own band factors. This one is public, so
        /// it can be called outside ScoreContact.
        /// </summary>
        public static int ScoreDistanceARRL10G(string band, string GridR, string GridS)
        {
            double tempQSOpoints = 0;
            try
            {
                // As above, both grids must be exactly six characters or the result is 0.
                if (GridR.Length == 6 && GridS.Length == 6)
                {
                    double RLat= GridFunctions.ConvertSixDigitGridToLatCenter(GridR);
                    double RLon = GridFunctions.ConvertSixDigitGridToLongCenter(GridR);
                    double SLat= GridFunctions.ConvertSixDigitGridToLatCenter(GridS);
                    double SLon = GridFunctions.ConvertSixDigitGridToLongCenter(GridS);
                    double distkm = MainWorker.CalculateDistance(RLat,RLon,SLat,SLon);
                    distkm *= 1.609344; //distance is in miles. Need Km
                    distkm = System.Math.Round(distkm);
                    // Starts at 5, so any band not listed below, including 10 GHz keys not in the
                    // switch, uses factor 5. Example: "6mm" at 50 km gives 3 × 50 = 150.
                    int mult = 5;
                    switch (band)
                    {
                        case "3":
                            mult = 1;
                            break;
                        case "1.25cm":
                            mult = 2;
                            break;
                        case "6mm":
                            mult = 3;
                            break;
                        case "4mm":
                            mult = 4;
                            break;
                        case "2.5mm":
                            mult = 5;
                            break;
                    }

                    // There is no zero-distance floor here: two stations in the same six-character
                    // grid round to 0 km and score 0.
                    tempQSOpoints = mult * distkm;
                }

                return (int)tempQSOpoints;
            }
            catch { return 0; }
        }

        /// <summary>
        /// Scores 100 points per distinct call-and-band pair in QSOList.QSOlist, so working one
        /// call twice on the same band counts once, but on two bands counts twice.
        /// </summary>
        public static int ScoreQSOPointsARRL10G()
        {
            try
            {
                // A List with Contains makes each check linear, so the loop grows with the square
                // of the log size.
                List<string> UniqueQSO = new List<string>();
                for (int i = 0; i < QSOList.QSOlist.Count; i++)
                {
                    // The key joins call and band with a space, e.g. "W1AW 3"; calls differing
                    // only in case count as separate pairs.
                    string tempQSO = QSOList.QSOlist[i].fldCall + " " + QSOList.QSOlist[i].fldBand;
                    if (!UniqueQSO.Contains(tempQSO)) { UniqueQSO.Add(tempQSO); }
                }

                // Example: entries "W1AW 3", "W1AW 3" and "K2X 3" give two keys and 200 points.
                // Any exception returns 0.
                return UniqueQSO.Count() * 100;
            }
            catch { return 0; }
        }
        #endregion


        #region VariablesAndLists
        /// <summary>
        /// Each band list holds the four-character values added for that band with no repeats; the
        /// other band lists below follow the same rule.
        /// </summary>
        public static List<string> OtherMultipliers160 = new List<string>();
        public static List<string> OtherMultipliers80 = new List<string>();
        public static List<string> OtherMultipliers40 = new List<string>();
        public static List<string> OtherMultipliers20 = new List<string>();
        public static List<string> OtherMultipliers15 = new List<string>();
        public static List<string> OtherMultipliers10 = new List<string>();
        public static List<string> OtherMultipliers6 = new List<string>();
        public static List<string> OtherMultipliers2 = new List<string>();
        public static List<string> OtherMultipliers125 = new List<string>();
        public static List<string> OtherMultipliers70 = new List<string>();
        public static List<string> OtherMultipliers33 = new List<string>();
        public static List<string> OtherMultipliers23 = new List<string>();
        public static List<string> OtherMultipliers13 = new List<string>();
        public static List<string> OtherMultipliers9 = new List<string>();
        public static List<string> OtherMultipliers6cm = new List<string>();
        public static List<string> OtherMultipliers3 = new List<string>();
        public static List<string> OtherMultipliers125cm = new List<string>();
        public static List<string> OtherMultipliers6mm = new List<string>();
        public static List<string> OtherMultipliers4mm = new List<string>();
        public static List<string> OtherMultipliers25mm = new List<string>();
        public static List<string> OtherMultipliers2mm = new List<string>();
        public static List<string> OtherMultipliers1mm = new List<string>();
        public static List<string> OtherMultipliersPnt5mm = new List<string>();
        public static List<string> RoverGridsActivated = new List<string>();
        /// <summary>
        /// Entries here are "band-value-gridsent" strings, unique as whole strings, built only by
        /// AddToList.
        /// </summary>
        public static List<string> MasterMultiplierList= new List<string>();

        /// <summary>
        /// Per-band contact counters, raised once per accepted add by AddBandCounterTotal and
        /// zeroed only by ClearMultiplierLists.
        /// </summary>
        public static int TotalContacts160 = 0;
        public static int TotalContacts80 = 0;
        public static int TotalContacts40 = 0;
        public static int TotalContacts20 = 0;
        public static int TotalContacts15 = 0;
        public static int TotalContacts10 = 0;
        public static int TotalContacts6 = 0;
        public static int TotalContacts2 = 0;
        public static int TotalContacts125 = 0;
        public static int TotalContacts70 = 0;
        public static int TotalContacts33 = 0;
        public static int TotalContacts23 = 0;
        public static int TotalContacts13 = 0;
        public static int TotalContacts9 = 0;
        public static int TotalContacts6cm = 0;
        public static int TotalContacts3 = 0;
        public static int TotalContacts125cm = 0;
        public static int TotalContacts6mm = 0;
        public static int TotalContacts4mm = 0;
        public static int TotalContacts25mm = 0;
        public static int TotalContacts2mm = 0;
        public static int TotalContacts1mm = 0;
        public static int TotalContactsPnt5mm = 0;
        #endregion
    }
}
