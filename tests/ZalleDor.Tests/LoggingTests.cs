using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZalleDor.Tests
{
    public class LoggingTests : TestSupport
    {
        [Fact]
        public void EnterLogsTheContactIntoTheListTheFileAndTheMap()
        {
            Form1 form = new Form1();
            Type(form, "txtEntryCall", "W1AW");
            Type(form, "txtEntryGrid", "FN42");
            Key(form, "txtEntryGrid", (char)13);

            Assert.Equal("W1AW", Get<ListView>(form, "listView1").Items[0].SubItems[1].Text);
            MainWorker.OpenLogFile(MainWorker.userPathFile);
            Assert.Equal("FN42", QSOList.QSOlist.Single().fldGridR);
            Assert.Equal(Variables.MultiplierColorWorked, MainWorker.lblSecCtl[MainWorker.lblSecAbbr.ToList().IndexOf("FN42")].ForeColor);
            Assert.StartsWith("QSOs: 1", Get<Label>(form, "lblScore").Text);
        }
    }
}
