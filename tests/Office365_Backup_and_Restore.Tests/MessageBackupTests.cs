/*
 * Runs the six Conversion backup jobs (MSG, EML and EMLx, each for one user and for an
 * administrator) against a TestStore of mailbox folders and checks the files they write under the
 * store's out directory. Each test fills the store with messages, then sets the static global_var
 * options the jobs read: backupFormat, folderList, nameFormat, outputName and the date filter. It
 * runs a job through Run or TestStore.Run and compares store.Files for the job's output folder
 * with the expected relative names. ReadBack turns every written format back into MIME, so
 * AssertMessage checks subject and attachment names the same way for all three. One-user jobs take
 * only the folders in folderList, while admin jobs take every folder of each mailbox passed to
 * SignInAdmin.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using MimeKit;
using Office365_Backup_and_Restore;
using Xunit;

namespace Office365_Backup_and_Restore.Tests
{
    /// <summary>The MSG, EML and EMLX backups, for one user and for an administrator.</summary>
    public class MessageBackupTests
    {
        /// <summary>
        /// Alice's address heads the one-user jobs' files and is also the admin's own mailbox; Bob
        /// is the second mailbox, which the admin jobs write when it is listed.
        /// </summary>
        private const string Alice = "alice@contoso.example";
        private const string Bob = "bob@contoso.example";

        /// <summary>A job as the options screen starts it: its backupFormat, output folder and extension.</summary>
        private sealed class Job
        {
            public readonly string Name, Format, Folder, Extension;
            public readonly bool Admin;
            public readonly Action Run;

            public Job(string name, string format, bool admin, Action run)
            {
                Name = name;
                Format = format;
                // These are the paths the tests look in when they leave outputName alone: for
                // "EMLx" they are "Backup/EMLX" and ".emlx".
                Folder = "Backup/" + format.ToUpperInvariant();
                Extension = "." + format.ToLowerInvariant();
                Admin = admin;
                Run = run;
            }

            /// <summary>
            /// Concatenations such as job + ": " and job + "-" use this name, giving "MsgBackup:
            /// ..." lines and output names like "MsgBackup-0".
            /// </summary>
            public override string ToString() { return Name; }
        }

        private static readonly Job Msg = new Job("MsgBackup", "MSG", false, Conversion.MsgBackup);
        private static readonly Job Eml = new Job("EmlBackup", "EML", false, Conversion.EmlBackup);
        private static readonly Job Emlx = new Job("EmlxBackup", "EMLx", false, Conversion.EmlxBackup);
        private static readonly Job MsgAdmin = new Job("MsgAdminBackup", "MSG", true, Conversion.MsgAdminBackup);
        private static readonly Job EmlAdmin = new Job("EmlAdminBackup", "EML", true, Conversion.EmlAdminBackup);
        private static readonly Job EmlxAdmin = new Job("EmlxAdminBackup", "EMLx", true, Conversion.EmlxAdminBackup);
        private static readonly Job[] All = { Msg, Eml, Emlx, MsgAdmin, EmlAdmin, EmlxAdmin };

        private static void Run(TestStore store, Job job, params string[] users)
        {
            // The jobs read the format from the shared static global_var, so it must be set before
            // every run; users reach SignInAdmin only for admin jobs and are otherwise ignored.
            global_var.backupFormat = job.Format;
            if (job.Admin)
                store.SignInAdmin(users);
            TestStore.Run(job.Run);
        }

        /// <summary>Reads a written file back as MIME: .msg through MsgKit, .emlx by its byte count.</summary>
        private static MimeMessage ReadBack(string file)
        {
            byte[] data = File.ReadAllBytes(file);
            if (file.EndsWith(".msg"))
            {
                // An Outlook MSG is an OLE compound file.
                Assert.Equal(new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 }, data.Take(8));
                // MsgKit is given file paths here, so the MSG is converted to a uniquely named
                // temporary .eml, which is read back and then deleted.
                string eml = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".eml");
                MsgKit.Converter.ConvertMsgToEml(file, eml);
                data = File.ReadAllBytes(eml);
                File.Delete(eml);
            }
            else if (file.EndsWith(".emlx"))
            {
                // Apple Mail: the byte count of the MIME data on a line, the data, then a plist.
                int newline = Array.IndexOf(data, (byte)'\n');
                // Example: data starting "1234\n" gives newline 4 and count 1234, so the plist
                // must begin at byte 4+1+1234 = 1239 and the MIME data is bytes 5 to 1238; Trim
                // drops a carriage return around the number.
                int count = int.Parse(Encoding.ASCII.GetString(data, 0, newline).Trim());
                Assert.StartsWith("<?xml", Encoding.UTF8.GetString(data, newline + 1 + count, data.Length - newline - 1 - count));
                data = data.Skip(newline + 1).Take(count).ToArray();
            }
            return MimeMessage.Load(new MemoryStream(data));
        }

        private static void AssertMessage(string file, string subject, string attachment)
        {
            MimeMessage message = ReadBack(file);
            Assert.Equal(subject, message.Subject);
            // The comparison is by order and count, so a null attachment means the message must
            // carry none, and any extra attachment fails it.
            Assert.Equal(attachment == null ? new string[0] : new[] { attachment },
                message.Attachments.Select(a => a.ContentDisposition?.FileName ?? a.ContentType.Name));
        }

        // ---- One user: the selected folders of the signed-in mailbox ----

        private static void BacksUpTheSelectedFolders(Job job)
        {
            using (var store = new TestStore())
            {
                // Only the Inbox is put in folderList, so the Sent Items message must produce no
                // file and the list below holds exactly one name.
                store.Message(Alice, "Inbox", "Hello", new DateTime(2026, 3, 1, 10, 0, 0), "note.txt");
                store.Message(Alice, "Sent Items", "Not selected", new DateTime(2026, 3, 2));
                global_var.folderList.Add("Inbox");
                Run(store, job);
                // A file is named mailbox address, folder path, then subject plus the format's
                // extension.
                string name = Alice + "/Inbox/Hello" + job.Extension;
                Assert.Equal(new[] { name }, store.Files(job.Folder));
                AssertMessage(Path.Combine(store.Root, "out", job.Folder, name), "Hello", "note.txt");
            }
        }

        [Fact]
        public void MsgBackupWritesOutlookMsgFiles() { BacksUpTheSelectedFolders(Msg); }

        [Fact]
        public void EmlBackupWritesEachSelectedFolder() { BacksUpTheSelectedFolders(Eml); }

        [Fact]
        public void EmlxBackupWritesAppleMailFiles() { BacksUpTheSelectedFolders(Emlx); }

        /// <summary>A subject too long for a file name fails that message alone, with an error box,
        /// and leaves nothing in the next name; a message with no Subject header is kept with an
        /// empty name.</summary>
        [Fact]
        public void OneUserJobsReportAFailedMessageAndKeepOneWithoutSubject()
        {
            using (var store = new TestStore())
            {
                // A 300-character subject is too long for a file name, so saving this message
                // fails.
                store.Message(Alice, "Inbox", new string('x', 300), new DateTime(2026, 3, 1));
                store.Message(Alice, "Inbox", "Hello", new DateTime(2026, 3, 2));
                // Message returns the stored .eml's path; the next line rewrites it without its
                // Subject line, so the message has no Subject header at all rather than an empty
                // one.
                string file = store.Message(Alice, "Inbox", "None", new DateTime(2026, 3, 3));
                File.WriteAllLines(file, File.ReadAllLines(file).Where(l => !l.StartsWith("Subject:")));
                global_var.folderList.Add("Inbox");
                // outputName is not set, so each format writes to its own Backup folder and the
                // three runs never see each other's files.
                foreach (Job job in new[] { Msg, Eml, Emlx })
                {
                    global_var.backupFormat = job.Format;
                    Assert.Equal(new[] { "", "Office 365 Backup & Restore" }, TestStore.Run(job.Run));
                    // The message without a subject is saved as just the extension; the list is in
                    // ordinal order, where '.' sorts before 'H'.
                    Assert.Equal(new[] { Alice + "/Inbox/" + job.Extension, Alice + "/Inbox/Hello" + job.Extension }, store.Files(job.Folder));
                }
            }
        }

        // ---- Administrator: every folder of every listed mailbox ----

        private static void BacksUpEveryListedMailbox(Job job)
        {
            using (var store = new TestStore())
            {
                store.Message(Alice, "Inbox", "For Alice", new DateTime(2026, 3, 1), "a.txt");
                store.Message(Bob, "Inbox/Projects", "For Bob", new DateTime(2026, 3, 2), "b.txt");
                // The Calendar item has message class IPM.Appointment; admin jobs take every
                // folder, yet it must produce no file.
                store.Message(Bob, "Calendar", "Meeting", new DateTime(2026, 3, 3), null, "IPM.Appointment");
                Run(store, job, Alice, Bob);
                // Bob's message keeps its nested folder path, Inbox/Projects, under his address.
                string[] names = { Alice + "/Inbox/For Alice" + job.Extension, Bob + "/Inbox/Projects/For Bob" + job.Extension };
                Assert.Equal(names, store.Files(job.Folder));
                AssertMessage(Path.Combine(store.Root, "out", job.Folder, names[0]), "For Alice", "a.txt");
                AssertMessage(Path.Combine(store.Root, "out", job.Folder, names[1]), "For Bob", "b.txt");
            }
        }

        [Fact]
        public void MsgAdminBackupWritesEveryListedMailbox() { BacksUpEveryListedMailbox(MsgAdmin); }

        [Fact]
        public void EmlxAdminBackupWritesEveryListedMailbox() { BacksUpEveryListedMailbox(EmlxAdmin); }

        [Fact]
        public void EmlAdminBackupWritesEveryListedMailbox() { BacksUpEveryListedMailbox(EmlAdmin); }

        /// <summary>A message whose name is too long to save is reported and leaves nothing in the
        /// next name; a message with no Subject header is saved with an empty subject.</summary>
        [Fact]
        public void MsgAndEmlxAdminBackupsReportAFailedMessageAndGoOn()
        {
            using (var store = new TestStore())
            {
                store.Message(Bob, "Inbox", new string('x', 300), new DateTime(2026, 3, 1));
                store.Message(Bob, "Inbox", "Short", new DateTime(2026, 3, 1));
                // Written straight into Bob's Inbox folder, this message has From and Date headers
                // but no Subject header.
                File.WriteAllText(Path.Combine(store.Folder(Bob, "Inbox"), "003.eml"), "From: carol@contoso.example\r\nDate: Sun, 1 Mar 2026 00:00:00 +0000\r\n\r\nNo subject\r\n");
                // Here the date comes first, so the expected names are "2026-03-01-Short" and, for
                // the message without a subject, "2026-03-01-".
                global_var.nameFormat = "Date(YYYY - MM - DD) + Subject";
                foreach (Job job in new[] { MsgAdmin, EmlxAdmin })
                {
                    global_var.backupFormat = job.Format;
                    // Bob is signed in again for each job, as Run would do, because the job is
                    // started here through TestStore.Run to check what it returns.
                    store.SignInAdmin(Bob);
                    Assert.Equal(new[] { "", "Office 365 Backup & Restore" }, TestStore.Run(job.Run));
                    Assert.Equal(new[] { Bob + "/Inbox/2026-03-01-" + job.Extension, Bob + "/Inbox/2026-03-01-Short" + job.Extension }, store.Files(job.Folder));
                }
            }
        }

        [Fact]
        public void EmlAdminBackupFiltersEachFolderByDateWithoutTheAdminsInbox()
        {
            using (var store = new TestStore())
            {
                // The admin's own mailbox has no Inbox: the job must not look there.
                Directory.Delete(Path.Combine(store.Store, Alice, "Inbox"));
                // One second before frmDate, so it must be left out.
                store.Message(Bob, "Inbox", "Too early", new DateTime(2026, 2, 28, 23, 59, 59));
                store.Message(Bob, "Inbox", "Inside", new DateTime(2026, 3, 1));
                // On toDate itself and the only message in Inbox/Projects, so it is left out and
                // that folder yields no file.
                store.Message(Bob, "Inbox/Projects", "Too late", new DateTime(2026, 3, 31));
                global_var.chkDate = true;
                global_var.frmDate = new DateTime(2026, 3, 1);
                global_var.toDate = new DateTime(2026, 3, 31);
                Run(store, EmlAdmin, Bob);
                Assert.Equal(new[] { Bob + "/Inbox/Inside.eml" }, store.Files("Backup/EML"));
            }
        }

        // ---- The rules the jobs rest on ----

        /// <summary>
        /// The eight naming conventions of the options screen, with the subject cut down to file name
        /// characters, and "(1)", "(2)" for a taken name. "From" is the message's sender.
        /// </summary>
        [Fact]
        public void EveryNamingConventionNamesFilesAndNumbersTakenNames()
        {
            var conventions = new Dictionary<string, string>
            {
                { "Subject", "S" },
                { "Subject +Date(DD-MM-YYYY)", "S-04-03-2026" },
                { "From + Subject +(DD-MM-YYYY)", "U-S-04-03-2026" },
                { "From + Subject + Date(YYYY - MM - DD)", "U-S-2026-03-04" },
                { "Date(DD - MM - YYYY) + From + Subject", "04-03-2026-U-S" },
                { "Date(YYYY - MM - DD) + From + Subject", "2026-03-04-U-S" },
                { "Date(MM - DD - YYYY) + From + Subject", "03-04-2026-U-S" },
                { "Date(YYYY - MM - DD) + Subject", "2026-03-04-S" },
            };
            using (var store = new TestStore())
            {
                // Three identical messages per mailbox test the numbering: the first takes the
                // plain name and the next two get "(1)" and "(2)".
                for (int i = 0; i < 3; i++)
                {
                    store.Message(Alice, "Inbox", "Re: Plan?", new DateTime(2026, 3, 4, 9, 0, 0));
                    store.Message(Bob, "Inbox", "Re: Plan?", new DateTime(2026, 3, 4, 9, 0, 0));
                }
                // An unsent draft names no sender: the From part is the mailbox's address.
                store.Message(Alice, "Inbox", "Draft", new DateTime(2026, 3, 4, 9, 0, 0), sender: false);
                store.Message(Bob, "Inbox", "Draft", new DateTime(2026, 3, 4, 9, 0, 0), sender: false);
                global_var.folderList.Add("Inbox");
                var expected = new List<string>();
                var actual = new List<string>();
                foreach (Job job in All)
                    foreach (var convention in conventions)
                    {
                        // One-user jobs back up Alice's mailbox and admin jobs the listed Bob, so
                        // a draft's From part is that address.
                        string user = job.Admin ? Bob : Alice;
                        string name = convention.Value.Replace("U", "carol@contoso.example").Replace("S", "Re Plan");
                        var names = new[] { name, name + "(1)", name + "(2)", convention.Value.Replace("U", user).Replace("S", "Draft") };
                        // Each run's names are sorted ordinally to match store.Files and prefixed
                        // with the job name, so a mismatch shows which job failed.
                        expected.AddRange(names.Select(n => job + ": " + user + "/Inbox/" + n + job.Extension).OrderBy(n => n, StringComparer.Ordinal));
                        global_var.nameFormat = convention.Key;
                        // actual grows by four lines per run, so every run gets a fresh folder
                        // such as "MsgBackup-0" or "MsgBackup-4", and no earlier file shifts its
                        // numbering.
                        global_var.outputName = job + "-" + actual.Count;
                        Run(store, job, Bob);
                        actual.AddRange(store.Files(global_var.outputName + "/" + job.Format.ToUpperInvariant()).Select(f => job + ": " + f));
                    }
                // With 6 jobs and 8 conventions this makes 48 runs and 192 expected lines, checked
                // in one assertion.
                Assert.Equal(expected, actual);
            }
        }

        /// <summary>With the date filter on, a message is kept from frmDate (inclusive) to toDate (exclusive).</summary>
        [Fact]
        public void TheDateFilterKeepsFromDateUpToButNotIncludingToDate()
        {
            using (var store = new TestStore())
            {
                // Each bound is tested one second either side: from and to minus a second must be
                // kept, and from minus a second and to must be dropped.
                DateTime from = new DateTime(2026, 3, 1), to = new DateTime(2026, 4, 1);
                store.Message(Alice, "Inbox", "Early", from.AddSeconds(-1));
                store.Message(Alice, "Inbox", "First", from);
                store.Message(Alice, "Inbox", "Last", to.AddSeconds(-1));
                store.Message(Alice, "Inbox", "Late", to);
                global_var.folderList.Add("Inbox");
                global_var.chkDate = true;
                global_var.frmDate = from;
                global_var.toDate = to;
                // EmlAdminBackup has its own test above.
                foreach (Job job in All.Where(j => j != EmlAdmin))
                {
                    // Each job writes to a folder named after itself, so its files are not
                    // numbered against another job's.
                    global_var.outputName = job.Name;
                    // Alice is listed for the admin jobs, so they read the same mailbox that the
                    // one-user jobs back up.
                    Run(store, job, Alice);
                    Assert.Equal(new[] { Alice + "/Inbox/First" + job.Extension, Alice + "/Inbox/Last" + job.Extension },
                        store.Files(job.Name + "/" + job.Format.ToUpperInvariant()));
                }
            }
        }

        /// <summary>
        /// A selected sub-folder under a selected parent is written into the parent's directory; an
        /// unselected sub-folder gets only an empty directory, and Calendar is never written.
        /// </summary>
        [Fact]
        public void OneUserJobsWriteSelectedSubFoldersUnderTheirParent()
        {
            using (var store = new TestStore())
            {
                store.Message(Alice, "Inbox", "Top", new DateTime(2026, 3, 1));
                store.Message(Alice, "Inbox/Projects", "Deep", new DateTime(2026, 3, 2));
                store.Message(Alice, "Inbox/Other", "Skipped", new DateTime(2026, 3, 3));
                store.Message(Alice, "Calendar", "Meeting", new DateTime(2026, 3, 4), null, "IPM.Appointment");
                // Inbox and Projects are selected but Other is not; Calendar is selected, yet its
                // appointment must not be written.
                global_var.folderList.AddRange(new[] { "Inbox", "Projects", "Calendar" });
                foreach (Job job in new[] { Msg, Eml, Emlx })
                {
                    global_var.outputName = job.Name;
                    Run(store, job);
                    string folder = job.Name + "/" + job.Format.ToUpperInvariant();
                    // Deep lands in the Inbox's directory under Projects, and nothing comes from
                    // Other or Calendar.
                    Assert.Equal(new[] { Alice + "/Inbox/Projects/Deep" + job.Extension, Alice + "/Inbox/Top" + job.Extension }, store.Files(folder));
                    // The unselected Other folder still gets a directory, which stays empty
                    // because none of its files are listed above.
                    Assert.True(Directory.Exists(Path.Combine(store.Root, "out", folder, Alice, "Inbox", "Other")));
                }
            }
        }

        /// <summary>Sign-in is refused without a store or for a missing mailbox, and the job ends with that error.</summary>
        [Fact]
        public void JobsFailWhenSignInIsRefused()
        {
            using (var store = new TestStore())
            {
                // Without EWS_STORE there is no store to sign in to, so the first job must throw a
                // WebException.
                Environment.SetEnvironmentVariable("EWS_STORE", null);
                Assert.Throws<WebException>(() => Msg.Run());
                // The variable is set back to the test store, so the next two failures come only
                // from a mailbox that is not in it.
                Environment.SetEnvironmentVariable("EWS_STORE", store.Store);
                global_var.userName = "nobody@contoso.example";
                Assert.Throws<WebException>(() => Eml.Run());
                // userName goes back to Alice, so in the admin case the listed mailbox is the only
                // one missing.
                global_var.userName = Alice;
                store.SignInAdmin("nobody@contoso.example");
                Assert.Throws<WebException>(() => EmlxAdmin.Run());
            }
        }
    }
}
