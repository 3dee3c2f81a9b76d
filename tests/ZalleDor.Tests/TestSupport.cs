/*
 * Gives each test a fresh temporary settings folder and resets the static state that the program's
 * workers share. It also offers reflection helpers that reach Form1's private fields and methods
 * to act as a user would. xUnit builds a test class instance for each test and calls Dispose
 * afterwards. Each test therefore starts with empty contact and spot lists, the June party
 * contest, band 6, SSB and grid FN31pr. The assembly attribute turns off parallel runs because
 * these statics and Application.OpenForms are shared.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZalleDor;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalleDor.Tests
{
    /// <summary>
    /// A fresh settings folder and log for each test, and the means to drive Form1 as a user does.
    /// </summary>
    public abstract class TestSupport : IDisposable
    {
        /// <summary>
        /// A Guid makes the folder unique for each test instance.
        /// </summary>
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "zalledor-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Lets Get and Call find private and static members as well as public ones.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        protected TestSupport()
        {
            Directory.CreateDirectory(Dir);
            MainWorker.userPathSettings = Dir;
            MainWorker.userPathFile = Dir + "/LogData.mdb";
            // Closes any database connection an earlier test left open.
            AccessDatabaseManager.CloseMDBConnection();
            QSOList.QSOlist.Clear();
            DXSpotsList.DXSpotslist.Clear();
            Variables.userOther1 = "ARRL June VHF QSO Party";
            Variables.currentBand = "6";
            Variables.currentMode = "SSB";
            Variables.userGrid = "FN31pr";
            // The coordinates are derived from the same grid, so they agree with
            // Variables.userGrid.
            Variables.userLatitude = GridFunctions.ConvertGridToLatitude("FN31pr");
            Variables.userLongitude = GridFunctions.ConvertGridToLongitude("FN31pr");
            Variables.RecordRST = false;
            Variables.LeapOverRSTFields = false;
            MainWorker.AllowDuplicates = false;
            MainWorker.ListCurrentBandOnly = false;
            MainWorker.ListAllContacts = false;
        }

        public void Dispose()
        {
            // ToList takes a copy because disposing a form removes it from OpenForms during the
            // loop.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                f.Dispose();
            AccessDatabaseManager.CloseMDBConnection();
        }

        /// <summary>
        /// The main window, shown, with its start-up timer (the splash and Setup) left out.
        /// </summary>
        protected static Form1 NewForm()
        {
            Form1 form = new Form1();
            // The timer is disabled before Show, so it never ticks.
            Get<Timer>(form, "tmrOnStartAfterLoad").Enabled = false;
            form.Show();
            return form;
        }

        /// <summary>
        /// The main window after W1AW in FN42 is typed and Enter pressed.
        /// </summary>
        protected static Form1 LogOne()
        {
            Form1 form = NewForm();
            Type(form, "txtEntryCall", "W1AW");
            Type(form, "txtEntryGrid", "FN42");
            Key(form, "txtEntryGrid", (char)13);
            return form;
        }

        protected static T Get<T>(object target, string name)
        {
            // A wrong name makes GetField return null and throw here; a field of another type
            // fails the cast.
            return (T)target.GetType().GetField(name, Any).GetValue(target);
        }

        protected static object Call(object target, string method, params object[] args)
        {
            // GetMethod by name alone throws if the method is overloaded. Exceptions from the
            // method come back wrapped in TargetInvocationException.
            return target.GetType().GetMethod(method, Any).Invoke(target, args);
        }

        /// <summary>
        /// Runs action, answering every modal window that it opens with answer.
        /// </summary>
        protected static void Answering(DialogResult answer, Action action, Action<Form> fill = null)
        {
            // A Windows Forms timer still ticks inside a modal window's message loop, so every 200
            // ms it can fill any modal form and then close it by setting DialogResult.
            using (Timer t = new Timer { Interval = 200 })
            {
                t.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        if (fill != null)
                            fill(f);
                        f.DialogResult = answer;
                    }
                };
                t.Start();
                action();
            }
        }

        protected static void Type(Form1 form, string box, string text)
        {
            TextBox b = Get<TextBox>(form, box);
            b.Focus();
            b.Text = text;
        }

        protected static void Key(Form1 form, string box, char key)
        {
            // Sends the key through the form's shared keypress handler, for example (char)13 to
            // press Enter.
            Call(form, "ThisFormTxtEntryKeypressGeneric", Get<TextBox>(form, box), new KeyPressEventArgs(key));
        }

        protected static VariablesQSORecord Qso(string call, string band, string gridR, string mode = "SSB")
        {
            // The sent grid comes from Variables.userGrid, so this must be called after the
            // constructor has set it.
            return new VariablesQSORecord { fldCall = call, fldBand = band, fldGridR = gridR, fldGridS = Variables.userGrid, fldMode = mode, fldDateStr = "2026-12-13", fldTimeOnStr = "12:00" };
        }
    }
}
