/*
 * Checks the PST and MBOX backup jobs and the PST restore jobs of Conversion. Each test seeds .eml
 * messages per user and folder in a TestStore and sets the static global_var fields the screens
 * would set: CheckFolders for the folder tree, RestoreAs for the restore options, SignInAdmin for
 * admin runs. It runs the job through TestStore.Run and inspects the result: the .pst files, which
 * the helpers open as zip archives of folder entries and messages; the .mbox text files; or the
 * messages restored into the target mailbox's store folders. TestStore.Run returns the captions of
 * the boxes shown, so an expected error appears as an empty caption ahead of the closing one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Aspose.Email.Clients.Exchange;
using MimeKit;
using Office365_Backup_and_Restore;
using Xunit;

namespace Office365_Backup_and_Restore.Tests
{
    public class PstMboxRestoreTests
    {
        /// <summary>
        /// Mailbox addresses; each is also that user's folder name in the store and in the output.
        /// </summary>
        const string Alice = "alice@contoso.example", Bob = "bob@contoso.example";
        /// <summary>
        /// One fixed date for most messages; the date-window tests offset from it.
        /// </summary>
        static readonly DateTime Day = new DateTime(2026, 3, 1, 10, 0, 0);

        // ---- PST backup: PstBackup, PstAdminBackup, and the split threshold ----

        [Fact]
        public void PstBackupCopiesCheckedFoldersWithTheirHierarchyAndMessageClass()
        {
            using (var store = new TestStore())
            {
                store.Message(Alice, "Inbox", "Hello", Day);
                // messageClass sets the item kind; the test expects it to reach the PST as the
                // X-Message-Class header.
                store.Message(Alice, "Inbox", "Call Bob", Day, messageClass: "IPM.Task");
                store.Message(Alice, "Inbox/Projects", "Plan", Day);
                // Sent Items is left unchecked, so nothing from it may reach the PST.
                store.Message(Alice, "Sent Items", "Not checked", Day);
                // Checked paths use backslashes below the user, as the tree screen gives them.
                CheckFolders(Alice, "Inbox", "Inbox\\Projects");
                TestStore.Run(Conversion.PstBackup);
                string pst = Pst(store, Alice);
                // Entries ending in / are folder entries; only the two checked folders exist, with
                // Projects inside Inbox.
                Assert.Equal(new[] { "Inbox/", "Inbox/Projects/" }, Entries(pst).Where(e => e.EndsWith("/")));
                Assert.Equal(new[] { "Call Bob", "Hello" }, Items(pst, "Inbox").Select(m => m.Subject).OrderBy(s => s));
                Assert.Equal("IPM.Task", Items(pst, "Inbox").Single(m => m.Subject == "Call Bob").Headers["X-Message-Class"]);
                Assert.Equal(new[] { "Plan" }, Items(pst, "Inbox/Projects").Select(m => m.Subject));
            }
        }

        /// <summary>
        /// A checked sub-folder named like a folder at the mailbox root does not pull that root folder
        /// into its parent's PST folder; a sub-folder checked without its parent ends the job normally.
        /// </summary>
        [Fact]
        public void PstBackupTakesANestedFolderOnlyFromItsOwnPath()
        {
            using (var store = new TestStore())
            {
                store.Message(Alice, "Inbox", "Hello", Day);
                store.Message(Alice, "Inbox/Archive", "Filed", Day);
                // A root folder named Archive, like the checked Inbox\Archive, but itself
                // unchecked.
                store.Message(Alice, "Archive", "Not checked", Day);
                CheckFolders(Alice, "Inbox", "Inbox\\Archive");
                TestStore.Run(Conversion.PstBackup);
                // Only Hello; the root Archive's message has not joined Inbox.
                Assert.Equal(new[] { "Hello" }, Items(Pst(store, Alice), "Inbox").Select(m => m.Subject));
                Assert.Equal(new[] { "Filed" }, Items(Pst(store, Alice), "Inbox/Archive").Select(m => m.Subject));
                // Now only the sub-folder is checked, without its parent Inbox.
                CheckFolders(Alice, "Inbox\\Archive");
                // Only the closing box shows; there is no error box for the missing parent.
                Assert.Equal(new[] { "Office 365 Backup & Restore" }, TestStore.Run(Conversion.PstBackup));
            }
        }

        [Fact]
        public void PstAdminBackupWritesOnePstPerUserWithoutCalendarAndContacts()
        {
            using (var store = new TestStore())
            {
                store.Message(Alice, "Inbox", "For Alice", Day);
                // A calendar folder, which the admin PST backup leaves out.
                store.Message(Alice, "Calendar", "Meeting", Day, messageClass: "IPM.Appointment");
                store.Message(Bob, "Inbox/Projects", "For Bob", Day);
                store.SignInAdmin(Alice, Bob);
                TestStore.Run(Conversion.PstAdminBackup);
                // One PST per user, named by address.
                Assert.Equal(new[] { Alice + ".pst", Bob + ".pst" }, store.Files("Backup/PST"));
                Assert.DoesNotContain("Calendar/", Entries(Pst(store, Alice)));
                Assert.Equal(new[] { "For Alice" }, Items(Pst(store, Alice), "Inbox").Select(m => m.Subject));
                Assert.Equal(new[] { "For Bob" }, Items(Pst(store, Bob), "Inbox/Projects").Select(m => m.Subject));
            }
        }

        [Fact]
        public void SplitReplacesAPstAtOrAboveTheSizeByPartsOfAtMostThatSize()
        {
            using (var store = new TestStore())
            {
                // Three messages from Big, each carrying 600000 random bytes.
                for (int i = 0; i < 3; i++)
                    Big(store, Alice, "Inbox", "Big " + i, i);
                CheckFolders(Alice, "Inbox");
                global_var.split = true;
                // The limit is 1 MB (1048576 bytes), and random data does not compress, so each
                // message is over half the limit and no two can share a part: three messages give
                // three parts.
                global_var.splitSize = "1 MB";
                TestStore.Run(Conversion.PstBackup);
                string[] parts = store.Files("Backup/PST");
                // The whole PST is replaced, and the parts are numbered from _1.
                Assert.Equal(new[] { Alice + "_1.pst", Alice + "_2.pst", Alice + "_3.pst" }, parts);
                string dir = Path.GetDirectoryName(Pst(store, Alice));
                // Each part is at most the given size, and none is empty.
                Assert.All(parts, p => Assert.InRange(new FileInfo(Path.Combine(dir, p)).Length, 1, 1048576));
                // Reading the parts in order gives the three messages in order, none lost or
                // doubled.
                Assert.Equal(new[] { "Big 0", "Big 1", "Big 2" }, parts.SelectMany(p => Items(Path.Combine(dir, p), "Inbox")).Select(m => m.Subject));
            }
        }

        [Fact]
        public void AdminSplitActsOnEachUsersOwnPstAndLeavesASmallerOneWhole()
        {
            using (var store = new TestStore())
            {
                // The admin (alice) has a small mailbox; bob's PST is over the size.
                store.Message(Alice, "Inbox", "Small", Day);
                // Bob's two big messages put his PST over 1 MB.
                Big(store, Bob, "Inbox", "Big 0", 0);
                Big(store, Bob, "Inbox", "Big 1", 1);
                store.SignInAdmin(Alice, Bob);
                global_var.split = true;
                global_var.splitSize = "1 MB";
                TestStore.Run(Conversion.PstAdminBackup);
                // Alice keeps one PST under its plain name; only Bob's is split, into two parts.
                Assert.Equal(new[] { Alice + ".pst", Bob + "_1.pst", Bob + "_2.pst" }, store.Files("Backup/PST"));
            }
        }

        [Fact]
        public void SplitSizeInGigabytesKeepsASmallPstWhole()
        {
            using (var store = new TestStore())
            {
                store.Message(Alice, "Inbox", "Hello", Day);
                CheckFolders(Alice, "Inbox");
                global_var.split = true;
                // The size may be given in GB; a single small message stays far below it.
                global_var.splitSize = "1 GB";
                TestStore.Run(Conversion.PstBackup);
                // Below the size, the PST keeps its plain name and no parts are made.
                Assert.Equal(new[] { Alice + ".pst" }, store.Files("Backup/PST"));
            }
        }

        // ---- MBOX backup: MboxBackup, MboxAdminBackup ----

        [Fact]
        public void MboxBackupWritesOneMboxPerTopFolderWithItsSelectedSubFolders()
        {
            using (var store = new TestStore())
            {
                store.Message(Alice, "Inbox", "Hello", Day);
                store.Message(Alice, "Inbox/Projects", "Plan", Day);
                // Inbox/Old exists but is not checked.
                store.Message(Alice, "Inbox/Old", "Not selected", Day);
                store.Message(Alice, "Sent Items", "Sent", Day);
                CheckFolders(Alice, "Inbox", "Inbox\\Projects", "Sent Items");
                TestStore.Run(Conversion.MboxBackup);
                // One .mbox per checked top folder; Inbox/Projects goes into Inbox.mbox instead of
                // a file of its own.
                Assert.Equal(new[] { "Inbox.mbox", "Sent Items.mbox" }, store.Files("Backup/MBOX/" + Alice));
                string inbox = File.ReadAllText(Path.Combine(store.Root, "out/Backup/MBOX", Alice, "Inbox.mbox"));
                // Each message starts with a "From " separator line naming its sender, so two such
                // lines mean the messages of both Inbox and Projects are present.
                Assert.Equal(2, inbox.Split('\n').Count(l => l.StartsWith("From carol@contoso.example ")));
                // A body line starting with "From " is written with > in front, so a reader does
                // not take it for a new message.
                Assert.Contains("\n>From the desk of Carol\n", inbox);
                Assert.Contains("Subject: Plan\n", inbox);
                Assert.DoesNotContain("Not selected", inbox);
            }
        }

        [Fact]
        public void MboxBackupWithDatesKeepsOnlyMessagesFromFromDateUpToBeforeToDate()
        {
            using (var store = new TestStore())
            {
                // One second before the window opens.
                store.Message(Alice, "Inbox", "Too early", Day.AddSeconds(-1));
                store.Message(Alice, "Inbox", "First", Day);
                // One second before the window closes, and in a sub-folder, so the window must
                // also hold for the sub-folder messages in Inbox.mbox.
                store.Message(Alice, "Inbox/Projects", "Last", Day.AddDays(1).AddSeconds(-1));
                // Exactly at the end of the window.
                store.Message(Alice, "Inbox/Projects", "Too late", Day.AddDays(1));
                CheckFolders(Alice, "Inbox", "Inbox\\Projects");
                global_var.chkDate = true;
                global_var.frmDate = Day;
                global_var.toDate = Day.AddDays(1);
                TestStore.Run(Conversion.MboxBackup);
                // The from bound is inclusive and the to bound exclusive: First, at Day, is kept,
                // and Too late, at Day plus one day, is dropped.
                Assert.Equal(new[] { "First", "Last" }, MboxSubjects(store, Alice, "Inbox"));
            }
        }

        /// <summary>A folder whose backup fails (its name is too long for the .pst) shows an error box; the next folder is still written.</summary>
        [Fact]
        public void MboxBackupReportsAFolderItCannotBackUpAndGoesOn()
        {
            using (var store = new TestStore())
            {
                string longName = new string('A', 252);
                store.Message(Alice, longName, "Lost", Day);
                store.Message(Alice, "Inbox", "Hello", Day);
                CheckFolders(Alice, longName, "Inbox");
                global_var.frmDate = Day;
                global_var.toDate = Day.AddDays(1);
                // Both the plain path and the date-filtered path must report the failure and go
                // on.
                foreach (bool dates in new[] { false, true })
                {
                    global_var.chkDate = dates;
                    // One error box for the long folder, then the closing box.
                    Assert.Equal(new[] { "", "Office 365 Backup & Restore" }, TestStore.Run(Conversion.MboxBackup));
                    Assert.Equal(new[] { "Hello" }, MboxSubjects(store, Alice, "Inbox"));
                    // Deleted so the second pass's check reads only what that pass wrote.
                    File.Delete(Path.Combine(store.Root, "out/Backup/MBOX", Alice, "Inbox.mbox"));
                }
            }
        }

        [Fact]
        public void MboxAdminBackupWritesEachFolderOnlyWithItsOwnSubtree()
        {
            using (var store = new TestStore())
            {
                store.Message(Alice, "Inbox", "Hello", Day);
                store.Message(Alice, "Inbox/Projects", "Plan", Day);
                store.Message(Alice, "Sent Items", "Sent", Day);
                store.Message(Alice, "Calendar", "Meeting", Day, messageClass: "IPM.Appointment");
                store.Message(Bob, "Inbox", "For Bob", Day);
                store.SignInAdmin(Alice, Bob);
                TestStore.Run(Conversion.MboxAdminBackup);
                // Drafts.mbox appears even though no Drafts message was added, and the Calendar
                // folder gets no file.
                Assert.Equal(new[] { "Drafts.mbox", "Inbox.mbox", "Sent Items.mbox" }, store.Files("Backup/MBOX/" + Alice));
                // Inbox.mbox holds Inbox and its Projects sub-folder.
                Assert.Equal(new[] { "Hello", "Plan" }, MboxSubjects(store, Alice, "Inbox"));
                // Sent Items holds only its own subtree, nothing from Inbox.
                Assert.Equal(new[] { "Sent" }, MboxSubjects(store, Alice, "Sent Items"));
                // Bob's mailbox is written to his own folder.
                Assert.Equal(new[] { "For Bob" }, MboxSubjects(store, Bob, "Inbox"));
            }
        }

        /// <summary>The date window holds for each folder's subtree; a folder whose files cannot be
        /// written (a name too long) is reported, and the other folders are still written.</summary>
        [Fact]
        public void MboxAdminBackupKeepsTheDateWindowAndReportsAFolderItCannotWrite()
        {
            using (var store = new TestStore())
            {
                store.Message(Alice, "Inbox", "Early", Day.AddDays(-1));
                store.Message(Alice, "Inbox", "Inside", Day);
                // Late falls exactly on toDate, which is excluded, even though it sits in a
                // sub-folder.
                store.Message(Alice, "Inbox/Projects", "Late", Day.AddDays(1));
                store.Message(Alice, new string('x', 252), "Long", Day);
                store.SignInAdmin(Alice);
                global_var.chkDate = true;
                global_var.frmDate = Day;
                global_var.toDate = Day.AddDays(1);
                // An error box for the over-long folder, then the closing box.
                Assert.Equal(new[] { "", "Office 365 Backup & Restore" }, TestStore.Run(Conversion.MboxAdminBackup));
                // The other folders are still written, and the over-long folder has no file.
                Assert.Equal(new[] { "Drafts.mbox", "Inbox.mbox", "Sent Items.mbox" }, store.Files("Backup/MBOX/" + Alice));
                Assert.Equal(new[] { "Inside" }, MboxSubjects(store, Alice, "Inbox"));
            }
        }

        // ---- Restore: PstRestore, AdminRestore, their category branches and date window ----

        [Fact]
        public void PstRestoreAppendsMailIntoTheMatchingFoldersOfTheSignedInMailbox()
        {
            using (var store = new TestStore())
            {
                string pst = AliceInboxPst(store);
                // Creates Bob's Inbox, so the restore has a target folder.
                store.Folder(Bob, "Inbox");
                // As at the program's start: the backup that made the PST left its own folder totals.
                global_var.ttlFlder = global_var.fldrCount = 0;
                RestoreAs(Bob, pst, () => global_var.rstrMail = true);
                // With only mail ticked, every Inbox item is restored into Bob's Inbox as a
                // message, including the contact, the appointment and the task.
                Assert.Equal(new[] { "Bob Baker", "Call Bob", "Hello", "Meeting" }, Subjects(store, Bob, "Inbox"));
                // The sub-folder is re-created under Inbox with its message.
                Assert.Equal(new[] { "Plan" }, Subjects(store, Bob, "Inbox/Projects"));
                // The Folders bar is full: Inbox and Inbox/Projects are the PST's folders below its root.
                Assert.Equal(2, global_var.ttlFlder);
                Assert.Equal(2, global_var.fldrCount);
            }
        }

        [Fact]
        public void PstRestoreCreatesOnlyItemsOfTheFirstTickedCategory()
        {
            using (var store = new TestStore())
            {
                string pst = AliceInboxPst(store);
                store.Folder(Bob, "Inbox");
                // The messages that are not contacts are skipped without an error box.
                Assert.Equal(new[] { "Office 365 Backup & Restore" }, RestoreAs(Bob, pst, () => global_var.rstrContct = true));
                Assert.Equal(new[] { "Bob Baker" }, Subjects(store, Bob, "Contacts"));
                Assert.Empty(Subjects(store, Bob, "Inbox"));
                // Calendar comes before Task: only the appointment is made.
                RestoreAs(Bob, pst, () => global_var.rstrCaldr = global_var.rstrTask = true);
                Assert.Equal(new[] { "Meeting" }, Subjects(store, Bob, "Calendar"));
                Assert.Empty(Subjects(store, Bob, "Tasks"));
                // Ticked alone, Task restores the task.
                RestoreAs(Bob, pst, () => global_var.rstrTask = true);
                Assert.Equal(new[] { "Call Bob" }, Subjects(store, Bob, "Tasks"));
            }
        }

        [Fact]
        public void PstRestoreRestoresOnlyTheTopFoldersTickedOnTheFolderScreen()
        {
            using (var store = new TestStore())
            {
                store.Message(Alice, "Inbox", "Hello", Day);
                store.Message(Alice, "Sent Items", "Not ticked", Day);
                // Both folders are in the PST, but RestoreAs ticks only Inbox on the folder
                // screen.
                CheckFolders(Alice, "Inbox", "Sent Items");
                TestStore.Run(Conversion.PstBackup);
                store.Folder(Bob, "Inbox");
                RestoreAs(Bob, Pst(store, Alice), () => global_var.rstrMail = true);
                Assert.Equal(new[] { "Hello" }, Subjects(store, Bob, "Inbox"));
                Assert.Empty(Subjects(store, Bob, "Sent Items"));
            }
        }

        [Fact]
        public void PstRestoreJournalWritesOneEntryPerMessageIntoThePst()
        {
            using (var store = new TestStore())
            {
                string pst = AliceInboxPst(store);
                store.Folder(Bob, "Inbox");
                // Journal writes into the PST itself rather than into the mailbox.
                RestoreAs(Bob, pst, () => global_var.rstrJournl = true);
                List<MimeMessage> journal = Items(pst, "Journal");
                // Five entries: Hello, Bob Baker, Meeting and Call Bob from Inbox, plus Plan from
                // Projects.
                Assert.Equal(5, journal.Count);
                // Each entry has the class IPM.Activity.
                Assert.All(journal, m => Assert.Equal("IPM.Activity", m.Headers["X-Message-Class"]));
                Assert.Empty(Subjects(store, Bob, "Inbox"));
            }
        }

        [Fact]
        public void PstRestoreWithDatesRestoresOnlyItemsFromFromDateUpToBeforeToDate()
        {
            using (var store = new TestStore())
            {
                // Messages at noon on days 9, 10, 15, 20 and 21 of one month.
                foreach (int day in new[] { 9, 10, 15, 20, 21 })
                    store.Message(Alice, "Inbox", "Day " + day, new DateTime(2026, 3, day, 12, 0, 0));
                CheckFolders(Alice, "Inbox");
                TestStore.Run(Conversion.PstBackup);
                store.Folder(Bob, "Inbox");
                RestoreAs(Bob, Pst(store, Alice), () =>
                {
                    global_var.rstrMail = global_var.chkDate = true;
                    // The window runs from noon on day 10 up to noon on day 20.
                    global_var.frmDate = new DateTime(2026, 3, 10, 12, 0, 0);
                    global_var.toDate = new DateTime(2026, 3, 20, 12, 0, 0);
                });
                // Day 10 sits on the from bound and is kept; Day 20 sits on the to bound and is
                // dropped.
                Assert.Equal(new[] { "Day 10", "Day 15" }, Subjects(store, Bob, "Inbox"));
            }
        }

        [Fact]
        public void AdminRestoreRestoresEachPstIntoTheMailboxAtTheSameIndex()
        {
            using (var store = new TestStore())
            {
                store.Message(Alice, "Inbox", "From Alice", Day);
                store.Message(Bob, "Inbox/Projects", "From Bob", Day);
                store.SignInAdmin(Alice, Bob);
                // Writes Alice's and Bob's PSTs.
                TestStore.Run(Conversion.PstAdminBackup);
                // Listed in reverse order of the signed-in users, so each PST goes to the other
                // user: index 0, Bob's PST, goes into Alice's mailbox.
                global_var.pstPaths = new List<string> { Pst(store, Bob), Pst(store, Alice) };
                global_var.rstrMail = true;
                TestStore.Run(Conversion.AdminRestore);
                // Bob's Inbox/Projects folder is rebuilt in Alice's mailbox.
                Assert.Equal(new[] { "From Bob" }, Subjects(store, Alice, "Inbox/Projects"));
                Assert.Equal(new[] { "From Alice" }, Subjects(store, Bob, "Inbox"));
            }
        }

        [Fact]
        public void AdminRestoreChoosesTheItemKindByFolderNameAndTickedCategory()
        {
            using (var store = new TestStore())
            {
                const string Dave = "dave@contoso.example";
                store.Message(Bob, "Inbox", "Mail", Day);
                store.Message(Bob, "Calendar", "Meeting", Day, messageClass: "IPM.Appointment");
                store.Message(Bob, "Contacts", "Carol", Day, messageClass: "IPM.Contact");
                store.Message(Bob, "Tasks", "Call", Day, messageClass: "IPM.Task");
                // A contact group in Contacts, of class IPM.DistList.
                store.Message(Bob, "Contacts", "Team", Day, messageClass: "IPM.DistList");
                store.Folder(Dave, "Inbox");
                // The admin, alice, restores into dave's mailbox.
                store.SignInAdmin(Dave);
                // The PST is built directly from Bob's store folders with the client's Backup, not
                // by a backup job; Bob's mailbox is never signed in.
                string pst = Path.Combine(store.Root, "bob.pst");
                var folders = new ExchangeFolderInfoCollection();
                // Every sub-folder of Bob's store folder goes into the backup.
                foreach (var folder in global_var.client.ListSubFolders(Path.Combine(store.Store, Bob)))
                    folders.Add(folder);
                global_var.client.Backup(folders, pst, Aspose.Email.Storage.Pst.BackupOptions.None);
                global_var.pstPaths = new List<string> { pst };
                // Mail, contacts and calendar are ticked; tasks are not.
                global_var.rstrMail = global_var.rstrContct = global_var.rstrCaldr = true;
                // The contact group is no contact: its error is shown before the closing box.
                Assert.Equal(new[] { "", "Office 365 Backup & Restore" }, TestStore.Run(Conversion.AdminRestore));
                // Each folder's items are made as the kind its folder name calls for, when that
                // kind is ticked.
                Assert.Equal(new[] { "Mail" }, Subjects(store, Dave, "Inbox"));
                Assert.Equal(new[] { "Carol" }, Subjects(store, Dave, "Contacts"));
                Assert.Equal(new[] { "Meeting" }, Subjects(store, Dave, "Calendar"));
                // Tasks is not ticked, so Call is not restored.
                Assert.Empty(Subjects(store, Dave, "Tasks"));
                // Nothing lands in Alice's mailbox; the restore targets only the listed user.
                Assert.Empty(Subjects(store, Alice, "Contacts"));
                Assert.Empty(Subjects(store, Alice, "Calendar"));
            }
        }

        // ---- helpers ----

        /// <summary>As the tree screen leaves them: the checked nodes below the root of user.</summary>
        static void CheckFolders(string user, params string[] folders)
        {
            // Each checked folder as user\folder, the form the tree screen gives.
            global_var.pstPaths = folders.Select(f => user + "\\" + f).ToList();
            // The user first, then each folder's last name: CheckFolders(Alice, "Inbox",
            // "Inbox\\Projects") gives Alice, Inbox, Projects.
            global_var.folderList = new[] { user }.Concat(folders.Select(f => f.Split('\\').Last())).ToList();
            // One more than the folder count, for the user's root node: 3 in that example.
            global_var.prgsPst = folders.Length + 1;
        }

        /// <summary>Alice's Inbox (mail, contact, appointment, task) and Inbox/Projects, backed up by PstBackup.</summary>
        static string AliceInboxPst(TestStore store)
        {
            store.Message(Alice, "Inbox", "Hello", Day);
            store.Message(Alice, "Inbox", "Bob Baker", Day, messageClass: "IPM.Contact");
            store.Message(Alice, "Inbox", "Meeting", Day, messageClass: "IPM.Appointment");
            store.Message(Alice, "Inbox", "Call Bob", Day, messageClass: "IPM.Task");
            store.Message(Alice, "Inbox/Projects", "Plan", Day);
            CheckFolders(Alice, "Inbox", "Inbox\\Projects");
            TestStore.Run(Conversion.PstBackup);
            return Pst(store, Alice);
        }

        /// <summary>PstRestore of pst into user's mailbox, with the restore options set by options;
        /// returns the captions of the boxes shown.</summary>
        static List<string> RestoreAs(string user, string pst, Action options)
        {
            global_var.userName = user;
            global_var.pstPath = pst;
            // Only the Inbox top folder is ticked on the folder screen.
            global_var.chkItemName = new List<string> { "Inbox" };
            // All five restore kinds are cleared first, so ticks from an earlier call in the same
            // test don't carry over; options then sets the ones wanted.
            global_var.rstrMail = global_var.rstrContct = global_var.rstrCaldr = global_var.rstrTask = global_var.rstrJournl = false;
            options();
            return TestStore.Run(Conversion.PstRestore);
        }

        static void Big(TestStore store, string user, string folder, string subject, int seed)
        {
            // 600000 random bytes from a seeded generator, so each seed gives different data that
            // is the same on every run.
            var data = new byte[600000];
            new Random(seed).NextBytes(data);
            var body = new BodyBuilder { TextBody = "Large" };
            body.Attachments.Add("data.bin", data);
            // No sender is set, and the message is written straight into the folder as
            // big<seed>.eml.
            var message = new MimeMessage { Subject = subject, Date = Day, Body = body.ToMessageBody() };
            message.WriteTo(Path.Combine(store.Folder(user, folder), "big" + seed + ".eml"));
        }

        static string Pst(TestStore store, string user)
        {
            // A user's plain, unsplit PST under the output's Backup/PST.
            return Path.Combine(store.Root, "out", "Backup", "PST", user + ".pst");
        }

        static string[] Entries(string pst)
        {
            // The .pst is read as a zip archive; ToArray runs the query before the archive is
            // disposed.
            using (var zip = new ZipArchive(File.OpenRead(pst)))
                return zip.Entries.Select(e => e.FullName).OrderBy(e => e, StringComparer.Ordinal).ToArray();
        }

        /// <summary>The items directly in a folder of the PST, in entry order.</summary>
        static List<MimeMessage> Items(string pst, string folder)
        {
            // Takes entries under folder/ that are not folders and contain no further slash: for
            // Inbox, Inbox/a.eml is taken and Inbox/Projects/b.eml is not. ToList loads everything
            // before the archive closes, and each entry is copied into memory before it is parsed.
            using (var zip = new ZipArchive(File.OpenRead(pst)))
                return zip.Entries.Where(e => e.FullName.StartsWith(folder + "/") && !e.FullName.EndsWith("/") && e.FullName.IndexOf('/', folder.Length + 1) < 0)
                    .OrderBy(e => e.FullName, StringComparer.Ordinal)
                    .Select(e => { using (var s = e.Open()) { var m = new MemoryStream(); s.CopyTo(m); m.Position = 0; return MimeMessage.Load(m); } })
                    .ToList();
        }

        static string[] Subjects(TestStore store, string user, string folder)
        {
            // Restored items lie as .eml files in the store under user/folder.
            string dir = Path.Combine(store.Store, user, folder);
            // A folder that was never created gives an empty array, so Assert.Empty also covers
            // folders the restore did not make.
            return Directory.Exists(dir) ? Directory.GetFiles(dir, "*.eml").Select(f => MimeMessage.Load(f).Subject).OrderBy(s => s, StringComparer.Ordinal).ToArray() : new string[0];
        }

        static string[] MboxSubjects(TestStore store, string user, string folder)
        {
            // The output .mbox of one of the user's top folders.
            string text = File.ReadAllText(Path.Combine(store.Root, "out/Backup/MBOX", user, folder + ".mbox"));
            // Substring(9) drops the nine characters of "Subject: ", and ordinal sorting makes the
            // result independent of the order in the file.
            return text.Split('\n').Where(l => l.StartsWith("Subject: ")).Select(l => l.Substring(9)).OrderBy(s => s, StringComparer.Ordinal).ToArray();
        }
    }
}
