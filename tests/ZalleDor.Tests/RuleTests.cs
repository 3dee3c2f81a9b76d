/*
 * Checks contest rules through static helpers: duplicate detection against QSOList.QSOlist,
 * per-contest point tables and distance scoring, multiplier collection, grid-square conversion,
 * band lookup from a frequency, and cluster-line parsing. Each test picks its contest by setting
 * Variables.userOther1. It relies on TestSupport's constructor to clear the shared lists and
 * restore band 6 and grid FN31pr before it runs.
 */
using System.Linq;
using Xunit;

namespace ZalleDor.Tests
{
    public class RuleTests : TestSupport
    {
        [Fact]
        public void DuplicatesCompareFourCharacterGridsExceptFullLocatorsInTenGigahertz()
        {
            QSOList.QSOlist.Add(Qso("W1AW", "6", "FN42ab"));
            // The stored contact was worked on band 6 from FN31pr. Under these rules only the
            // first four characters of each grid are compared, so FN42cd matches the stored FN42ab
            // and the test expects a duplicate.
            Assert.StartsWith("Duplicate!", DupeCheckVHF.DupeCheckFromList("W1AW", "FN42cd", "FN31ab"));
            // With no grid given, the call alone matches, so the result is the weaker warning
            // rather than a plain duplicate.
            Assert.StartsWith("Duplicate if not Rover!", DupeCheckVHF.DupeCheckFromList("W1AW", "", "FN31"));
            // FN43 differs from FN42 in its first four characters, so no warning comes back.
            Assert.Equal("", DupeCheckVHF.DupeCheckFromList("W1AW", "FN43", "FN31"));
            // The 10 GHz rules compare full six-character locators, so FN42cd no longer matches
            // FN42ab.
            Variables.userOther1 = "ARRL-10 GHz";
            Assert.Equal("", DupeCheckVHF.DupeCheckFromList("W1AW", "FN42cd", "FN31pr"));
        }

        [Fact]
        public void TheDupeCheckForAnEditComparesTheBandItIsGiven()
        {
            QSOList.QSOlist.Add(Qso("W1AW", "2", "FN42"));
            // The stored contact is on band 2 while Variables.currentBand is 6. Getting 1 here and
            // 0 for band 6 shows that the band passed in is used, not the current one.
            Assert.Equal(1, DupeCheckVHF.DupeCheckForEdit("W1AW", "2", "FN42", "FN31"));
            Assert.Equal(0, DupeCheckVHF.DupeCheckForEdit("W1AW", "6", "FN42", "FN31"));
        }

        [Fact]
        public void ContestPointTablesAndDistanceScoring()
        {
            string[] contests = { "ARRL January VHF Sweepstakes", "ARRL June VHF QSO Party", "ARRL UHF Contest", "CQ World Wide VHF" };
            // Row c holds the expected scores of contests[c] on bands 6, 70, 23 and 3, in that
            // order.
            int[][] points = { new[] { 1, 2, 4, 8 }, new[] { 1, 2, 3, 4 }, new[] { 0, 3, 6, 12 }, new[] { 1, 0, 0, 0 } };
            for (int c = 0; c < contests.Length; c++)
            {
                Variables.userOther1 = contests[c];
                Assert.Equal(points[c], new[] { "6", "70", "23", "3" }.Select(b => OtherMultiplierLists.ScoreContact(b)));
            }
            Variables.userOther1 = "ARRL-10 GHz";
            // Under the 10 GHz rules the score is the distance in kilometres between two
            // six-character locators, about 2360 here.
            int km = OtherMultiplierLists.ScoreContact("3", "EM12kx", "FN31pr");
            Assert.InRange(km, 2350, 2370);
            // A four-character grid gives no distance, so the score is 0.
            Assert.Equal(0, OtherMultiplierLists.ScoreContact("3", "EM12", "FN31pr"));
            Variables.userOther1 = "ARRL-222";
            // Two identical locators are zero kilometres apart, yet this contest still gives 4
            // points on band 33, so its score does not come from distance.
            Assert.Equal(4, OtherMultiplierLists.ScoreContact("33", "FN31pr", "FN31pr"));
            // The assignment inside the argument both sets the contest and passes it. An unknown
            // contest name maps to an empty string.
            Assert.Equal("ARRL-10G", DupeCheckVHF.ContestCabrilloLookup(Variables.userOther1 = "ARRL-10 GHz"));
            Assert.Equal("", DupeCheckVHF.ContestCabrilloLookup("Field Day"));
        }

        [Fact]
        public void CqWorldWideVhfCountsOnlyTheGridsWorkedFromTheUsersGrid()
        {
            Variables.userOther1 = "CQ-VHF-SSBCW";
            OtherMultiplierLists.ClearMultiplierLists();
            // Only a contact whose third argument matches the user's grid FN31pr adds its grid as
            // a multiplier, but both contacts are counted.
            OtherMultiplierLists.AddToList("6", "FN42", "FN31pr");
            OtherMultiplierLists.AddToList("6", "FN43", "FN32");
            Assert.Equal(new[] { "FN42" }, OtherMultiplierLists.OtherMultipliers6);
            Assert.Equal(2, OtherMultiplierLists.TotalContacts6);
        }

        [Fact]
        public void GridSquaresUseWestPositiveLongitudes()
        {
            // Longitudes are positive to the west, so 72.7 means 72.7 degrees west.
            Assert.Equal("FN31", GridFunctions.DetermineGridsquareFromLongAndLat(72.7, 41.7));
            Assert.Equal("IO91", GridFunctions.DetermineGridsquareFromLongAndLat(0.5, 51.5));
            Assert.Equal(74, GridFunctions.ConvertGridToLongitude("FN31"));
            // The letter r is subsquare 17, and each subsquare is 1/24 degree tall, so the south
            // edge is at 41 + 17/24 degrees.
            Assert.Equal(41 + 17 / 24.0, GridFunctions.ConvertGridToLatitude("FN31pr"), 6);
            Assert.Equal("FN31", GridFunctions.DetermineGridsquareFromLongAndLat(GridFunctions.ConvertSixDigitGridToLongCenter("FN31pr"), GridFunctions.ConvertSixDigitGridToLatCenter("FN31pr")));
        }

        [Fact]
        public void BandFromFrequency()
        {
            // Frequencies are in MHz. 100.1 lies in no band and "abc" is not a number, and both
            // give an empty string.
            Assert.Equal(new[] { "160", "6", "2", "1.25", "70", "23", "6cm", "3", "1.25cm", ".5mm", "", "" },
                new[] { "1.85", "50.125", "144.2", "223.5", "432.1", "1296.1", "5760.1", "10368.1", "24192.1", "474000", "100.1", "abc" }.Select(BandSectionStateLookup.BandFromFrequency));
        }

        [Fact]
        public void ClusterLinesBecomeSpotRecords()
        {
            // The frequency arrives in kHz and comes back in MHz with three decimals. The comment
            // is trimmed and the time loses its trailing Z.
            VariablesDXSpotRecord spot = TelnetWorker.ParseSpot("DX de K1ABC-#:   144200.0  W1AW         FN42 loud in CT                1234Z");
            Assert.Equal(new[] { "K1ABC-#", "144.200", "W1AW", "FN42 loud in CT", "1234" }, new[] { spot.dxSpotter, spot.dxFrequency, spot.dxCall, spot.dxComments, spot.dxTime });
            // A line that is not a "DX de" spot gives null.
            Assert.Null(TelnetWorker.ParseSpot("To ALL de K1ABC: good morning"));
        }
    }
}
