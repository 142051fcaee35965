/*
 * Drives the application's screens in xUnit tests without a user: each test sets private controls
 * found by reflection, invokes the private handler a click would raise, and then checks the static
 * global_var fields and which forms are visible. A fresh TestStore per test seeds a temporary
 * mailbox store and resets global_var, and Dispose tears down every form before deleting that
 * store. Jobs on the progress screen run on its BackgroundWorker, so tests wait by spinning on
 * global_var.msgCount or by pumping messages until Finished holds. EndJob closes the box that ends
 * each job, while TestStore.Run closes boxes raised by synchronous handlers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Storage.Pst;
using Office365_Backup_and_Restore;
using Xunit;

namespace Office365_Backup_and_Restore.Tests
{
    /// <summary>
    /// Each screen through the real form: its controls are set and its handler is called, as a
    /// click would.
    /// </summary>
    public class ScreenTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own temporary folder
        /// and a global_var reset by this constructor.
        /// </summary>
        private readonly TestStore store = new TestStore();

        public void Dispose()
        {
            // Hidden screens are disposed without closing them, which would end the program.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                form.Hide();
                form.Dispose();
            }
            store.Dispose();
        }

        /// <summary>
        /// Controls are private fields, so this reads them by name; a wrong name makes GetField
        /// return null and GetValue throw, and a wrong T throws InvalidCastException.
        /// </summary>
        private static T Control<T>(Form form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static void Click(Form form, string handler)
        {
            // Passes a null sender and EventArgs.Empty; an exception inside the handler surfaces
            // wrapped in TargetInvocationException, so a throwing handler fails the test.
            form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        private static bool Opened<T>() where T : Form
        {
            // Checks visibility because a screen that hides itself on Next stays in OpenForms
            // until it is disposed.
            return Application.OpenForms.OfType<T>().Any(f => f.Visible);
        }

        /// <summary>Pumps window messages until done() holds or milliseconds have passed.</summary>
        private static void PumpUntil(Func<bool> done, int milliseconds = 60000)
        {
            var watch = Stopwatch.StartNew();
            // On timeout the loop just ends; the caller's assertions then report the failure.
            while (!done() && watch.ElapsedMilliseconds < milliseconds)
            {
                // DoEvents runs callbacks posted to this thread, such as the worker's completion,
                // which never run while this thread only sleeps.
                Application.DoEvents();
                Thread.Sleep(2);
            }
        }

        /// <summary>
        /// The progress screen's worker has completed and disabled Stop (which also reads as
        /// disabled while a message box is open).
        /// </summary>
        private static bool Finished(frm_backupstatus form)
        {
            // A not-busy worker alone does not show that the screen's end-of-job handling has run,
            // so the disabled Stop button is required as well.
            return !Control<System.ComponentModel.BackgroundWorker>(form, "backgroundWorker1").IsBusy && !Control<Button>(form, "btnStop").Enabled;
        }

        /// <summary>
        /// Ends the progress screen's job as a user would: closes the box that ends it on the box's
        /// own thread, then pumps until the worker has completed. Mono's drawing is not safe from
        /// two threads, so until the box is gone this thread makes no window call. Returns the
        /// number of boxes closed.
        /// </summary>
        private static int EndJob(frm_backupstatus form)
        {
            int boxes = 0;
            Form box;
            var watch = Stopwatch.StartNew();
            // Polls a locked snapshot since a worker thread may be adding the box; IsHandleCreated
            // is needed because BeginInvoke requires a window handle.
            while ((box = TestStore.OpenForms().FirstOrDefault(f => f.Modal && f.IsHandleCreated)) == null && watch.ElapsedMilliseconds < 60000)
                Thread.Sleep(10);
            // If no box appears within 60 seconds, nothing is closed and the count stays at 0.
            if (box != null)
            {
                boxes++;
                // BeginInvoke queues Close onto the thread that owns the box, so this thread never
                // touches the box directly.
                box.BeginInvoke(new Action(box.Close));
                SpinWait.SpinUntil(() => !TestStore.OpenForms().Contains(box), 60000);
            }
            // Pumping starts only once the box has left the list, then runs until the completion
            // handling has disabled Stop.
            PumpUntil(() => Finished(form));
            return boxes;
        }

        /// <summary>Starts the progress screen's EML backup of an Inbox of count mails.</summary>
        private frm_backupstatus StartEmlBackup(int count)
        {
            for (int i = 0; i < count; i++)
                store.Message("alice@contoso.example", "Inbox", "Mail " + i, new DateTime(2026, 3, 1));
            global_var.folderList.Add("Inbox");
            global_var.backupFormat = "EML";
            // Resetting the counter makes the wait below measure only this job.
            global_var.msgCount = 0;
            var form = new frm_backupstatus();
            // Calling the Shown handler starts the job without ever showing the form.
            Click(form, "frm_backupstatus_Shown");
            // Waiting for ten counted messages puts the job mid-folder, so Stop or Pause lands
            // during the loop; a count below ten would wait the full 60 seconds.
            SpinWait.SpinUntil(() => global_var.msgCount >= 10, 60000);
            return form;
        }

        private static frm_login SignIn(string user, bool admin, bool backUp = true)
        {
            var form = new frm_login();
            Control<TextBox>(form, "txtUserName").Text = user;
            Control<TextBox>(form, "txtPassword").Text = "pw";
            // Restore is chosen by ticking rdbRestore, so backUp true leaves it unticked.
            Control<RadioButton>(form, "rdbRestore").Checked = !backUp;
            Control<CheckBox>(form, "chkbAdmin").Checked = admin;
            // Run closes any box the sign-in raises, so the handler returns instead of blocking.
            TestStore.Run(() => Click(form, "btnNext_Click"));
            return form;
        }

        [Fact]
        public void LoginSignsInAndOpensFolderChoice()
        {
            // TestStore already sets userName to alice, so clearing it proves the assertion below
            // sees a value the sign-in wrote.
            global_var.userName = null;
            SignIn("alice@contoso.example", false);

            Assert.NotNull(global_var.client);
            Assert.Equal("alice@contoso.example", global_var.userName);
            Assert.Equal("pw", global_var.userPass);
            Assert.True(global_var.backUp);
            Assert.False(global_var.applcImprsn);
            Assert.True(Opened<frm_selectpstfile>());
        }

        [Fact]
        public void RefusedSignInStaysOnLogin()
        {
            // The store holds only alice's mailbox folders, and the test expects this user to be
            // refused with client left null.
            SignIn("nobody@contoso.example", false);

            Assert.Null(global_var.client);
            Assert.False(Opened<frm_selectpstfile>() || Opened<frm_backup_csv>());
        }

        [Fact]
        public void FolderChoiceNextFillsSelectionForBackup()
        {
            // Gives the tree a child under Inbox, so both a parent and a nested node can be
            // ticked.
            store.Folder("alice@contoso.example", "Inbox/Projects");
            SignIn("alice@contoso.example", false);
            var form = Application.OpenForms.OfType<frm_selectpstfile>().Single();

            TreeNode root = Control<TreeView>(form, "treeView1").Nodes.Cast<TreeNode>().Single();
            Assert.Equal("alice@contoso.example", root.Text);
            TreeNode inbox = root.Nodes.Cast<TreeNode>().Single(n => n.Text == "Inbox");
            inbox.Checked = true;
            inbox.Nodes[0].Checked = true;
            Control<TextBox>(form, "txtOutputPath").Text = store.Output;
            Control<TextBox>(form, "txtOutputName").Text = "Run";
            Click(form, "btnNext_Click");

            // folderList gets each ticked node's own name, while pstPaths gets its full path
            // joined with backslashes; prgsPst counts the two ticked nodes.
            Assert.Equal(new[] { "Inbox", "Projects" }, global_var.folderList);
            Assert.Equal(new[] { "alice@contoso.example\\Inbox", "alice@contoso.example\\Inbox\\Projects" }, global_var.pstPaths);
            Assert.Equal(2, global_var.prgsPst);
            Assert.Equal(store.Output, global_var.outputPath);
            Assert.Equal("Run", global_var.outputName);
            Assert.False(form.Visible);
            Assert.True(Opened<frm_backup_option>());
        }

        [Fact]
        public void PstChoiceNextKeepsTickedTopFolders()
        {
            string pstFile = Path.Combine(store.Root, "old.pst");
            // Disposing the PersonalStorage closes the file before the screen opens it.
            using (PersonalStorage pst = PersonalStorage.Create(pstFile, FileFormatVersion.Unicode))
            {
                pst.RootFolder.AddSubFolder("Inbox").AddSubFolder("Projects");
                pst.RootFolder.AddSubFolder("Sent Items");
            }
            global_var.backUp = false;
            var form = new frm_selectpstfile();
            form.Show();

            Control<TextBox>(form, "txtPstFile").Text = pstFile;
            CheckedListBox folders = Control<CheckedListBox>(form, "chklstFolders");
            // Only the top-level folders are listed, all ticked at first; Projects under Inbox
            // does not appear.
            Assert.Equal(new[] { "Inbox", "Sent Items" }, folders.CheckedItems.Cast<string>());
            folders.SetItemChecked(0, false);
            Click(form, "btnNext_Click");

            Assert.Equal(pstFile, global_var.pstPath);
            Assert.Equal(new[] { "Sent Items" }, global_var.chkItemName);
            Assert.True(Opened<frm_backup_option>());
        }

        [Fact]
        public void UsersCsvNextPairsTickedUsersWithTheirPsts()
        {
            string csv = Path.Combine(store.Root, "users.csv");
            // The blank line and the spaces around bob's comma are expected to be skipped and
            // trimmed, giving three users.
            File.WriteAllText(csv, "alice@contoso.example,/x/alice.pst\n\nbob@contoso.example , /x/bob.pst\ncarol@contoso.example,/x/carol.pst\n");
            SignIn("alice@contoso.example", true, false);
            var form = Application.OpenForms.OfType<frm_backup_csv>().Single();

            Control<TextBox>(form, "txtCsvPath").Text = csv;
            CheckedListBox users = Control<CheckedListBox>(form, "chklstUsers");
            Assert.Equal(3, users.CheckedItems.Count);
            // Unticking index 1 drops bob, so his PST path must drop out too, keeping users and
            // paths paired by position.
            users.SetItemChecked(1, false);
            Click(form, "btnNext_Click");

            Assert.True(global_var.applcImprsn);
            Assert.Equal(new[] { "alice@contoso.example", "carol@contoso.example" }, global_var.lstbUsers);
            Assert.Equal(new[] { "/x/alice.pst", "/x/carol.pst" }, global_var.pstPaths);
            Assert.True(Opened<frm_backup_option>());
        }

        [Fact]
        public void ProgressScreenRunsTheChosenJobWithStopCleared()
        {
            store.Message("alice@contoso.example", "Inbox", "Hello", new DateTime(2026, 3, 1));
            global_var.folderList.Add("Inbox");
            global_var.backupFormat = "EML";
            // Stop starts set, and the job must still write the file, showing the screen clears
            // the flag before running.
            global_var.stop = true;
            var form = new frm_backupstatus();

            Click(form, "frm_backupstatus_Shown");
            EndJob(form);

            // Expected layout: output name from TestStore, format folder, user, folder, then the
            // subject as file name.
            Assert.Equal(new[] { "alice@contoso.example/Inbox/Hello.eml" }, store.Files("Backup/EML"));
        }

        [Fact]
        public void ProgressScreenShowsAJobsErrorInsteadOfThrowing()
        {
            global_var.backUp = false;
            global_var.pstPath = Path.Combine(store.Root, "missing.pst");
            var form = new frm_backupstatus();

            Click(form, "frm_backupstatus_Shown");
            // A closed box shows the missing file was reported in a box; a throw from the handler
            // would have failed the Click.
            Assert.True(EndJob(form) > 0);
        }

        [Fact]
        public void StopDuringAFolderEndsTheJobEarly()
        {
            frm_backupstatus form = StartEmlBackup(300);
            Click(form, "btnStop_Click");
            EndJob(form);

            Assert.True(Finished(form));
            // The lower bound is the ten messages counted before Stop; the upper bound shows the
            // job ended before all 300.
            Assert.InRange(store.Files("Backup/EML").Length, 10, 299);
            Assert.False(Control<Button>(form, "btnPause").Enabled);
        }

        [Fact]
        public void PauseHoldsTheJobUntilResume()
        {
            frm_backupstatus form = StartEmlBackup(200);
            Click(form, "btnPause_Click");
            // The first pause lets a message already in progress finish; the next 300 ms with no
            // change shows the job is held.
            Thread.Sleep(200);
            int held = global_var.msgCount;
            Thread.Sleep(300);
            Assert.Equal(held, global_var.msgCount);
            Assert.Equal("Resume", Control<Button>(form, "btnPause").Text);

            Click(form, "btnPause_Click");
            EndJob(form);
            Assert.True(global_var.msgCount > held);

            // After Resume the job carries on to all 200 messages, none skipped by the pause.
            Assert.Equal(200, store.Files("Backup/EML").Length);
        }

        [Fact]
        public void RestoreOptionsTakeTheRestorePanelsDates()
        {
            global_var.backUp = false;
            var form = new frm_backup_option();
            form.Show();
            // dateTimePicker2 holds the from date and dateTimePicker1 the to date, as the
            // assertions below read them.
            Control<DateTimePicker>(form, "dateTimePicker2").Value = new DateTime(2026, 1, 1);
            Control<DateTimePicker>(form, "dateTimePicker1").Value = new DateTime(2026, 2, 1);
            // No category ticked: the dates are kept and the screen stays.
            Control<CheckBox>(form, "chkbMail").Checked = false;

            TestStore.Run(() => Click(form, "btnNext_Click"));

            // Only the day is compared, since the stored values may carry a time of day.
            Assert.Equal(new DateTime(2026, 1, 1), global_var.frmDate.Date);
            Assert.Equal(new DateTime(2026, 2, 1), global_var.toDate.Date);
        }

        [Fact]
        public void RestoreOptionsRestoreOnlyTheTickedCategory()
        {
            DateTime day = new DateTime(2026, 3, 1);
            store.Message("bob@contoso.example", "Inbox", "Hello", day);
            // The message class header makes this item a contact rather than a mail.
            store.Message("bob@contoso.example", "Inbox", "Bob Baker", day, messageClass: "IPM.Contact");
            IEWSClient bob = EWSClient.GetEWSClient("https://outlook.office365.com/ews/exchange.asmx", "bob@contoso.example", "pw", "");
            var inbox = new ExchangeFolderInfoCollection();
            inbox.Add(bob.ListSubFolders(bob.MailboxInfo.RootUri).Single(f => f.DisplayName == "Inbox"));
            global_var.pstPath = Path.Combine(store.Root, "bob.pst");
            // Backs up bob's Inbox to build the PST the restore will read.
            bob.Backup(inbox, global_var.pstPath, BackupOptions.None);
            global_var.chkItemName.Add("Inbox");
            global_var.backUp = false;
            var form = new frm_backup_option();
            form.Show();

            Control<CheckBox>(form, "chkbMail").Checked = false;
            Control<CheckBox>(form, "chkbContacts").Checked = true;
            // Ticking the boxes updates the restore flags at once, before Next is clicked.
            Assert.False(global_var.rstrMail);
            Assert.True(global_var.rstrContct);
            TestStore.Run(() => Click(form, "btnNext_Click"));
            frm_backupstatus status = TestStore.OpenForms().OfType<frm_backupstatus>().Single();
            // The screen's Shown handler, which starts the job, runs from the message loop.
            PumpUntil(() => Control<System.ComponentModel.BackgroundWorker>(status, "backgroundWorker1").IsBusy);
            EndJob(status);

            // The restore goes into alice's mailbox, the user TestStore signs in as, not bob's.
            string alice = Path.Combine(store.Store, "alice@contoso.example");
            Assert.Empty(Directory.GetFiles(Path.Combine(alice, "Inbox")));
            // The mail was skipped with its category unticked, while the contact lands in
            // Contacts.
            Assert.Equal("Bob Baker", MimeKit.MimeMessage.Load(Directory.GetFiles(Path.Combine(alice, "Contacts")).Single()).Subject);
        }

        [Fact]
        public void BackupOptionsUntickedDateFilterIsOff()
        {
            var form = new frm_backup_option();
            form.Show();

            form.chkbDtFilter.Checked = true;
            Assert.True(global_var.chkDate);
            form.chkbDtFilter.Checked = false;
            Assert.False(global_var.chkDate);

            // After Back, the screen opened again shows the filter off, and it is off.
            form.chkbDtFilter.Checked = true;
            // A freshly shown screen turns the filter off again, whatever the earlier screen left.
            new frm_backup_option().Show();
            Assert.False(global_var.chkDate);
        }

        [Fact]
        public void BackupOptionsSplitInMegabytesGoesNoLowerThan100()
        {
            var form = new frm_backup_option();
            form.Show();

            Control<CheckBox>(form, "chkbSplitOptn").Checked = true;
            NumericUpDown size = Control<NumericUpDown>(form, "num_updwn");
            // One step down from the start is expected to land on 100, the smallest size allowed.
            size.DownButton();
            Assert.Equal(100, size.Value);
        }

        [Fact]
        public void BackupOptionsWithNoFormatTickedStay()
        {
            var form = new frm_backup_option();
            form.Show();
            form.chkbPst.Checked = false;

            // Exactly one box, with an empty caption, is shown, and the screen stays open.
            Assert.Equal(new[] { "" }, TestStore.Run(() => Click(form, "btnNext_Click")));
            Assert.True(form.Visible);
            Assert.False(Opened<frm_backupstatus>());
        }
    }
}
