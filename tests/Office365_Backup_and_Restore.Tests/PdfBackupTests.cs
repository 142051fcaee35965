/*
 * Checks the PDF backup jobs end to end. Each test seeds messages into a TestStore and sets the
 * PDF options through Choose, plus folderList or SignInAdmin. It then runs Conversion.PdfBackup,
 * PdfAdminBackup or MergPdf through TestStore.Run and compares the files under Backup/PDF and the
 * captions of the boxes the job showed. Read opens a finished PDF with iTextSharp, walks each
 * page's content stream with Show, turns glyph codes into characters through the maps ToUnicode
 * builds, and lists the embedded files. The job settings live in static global_var fields, so each
 * test sets the ones it relies on before running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using iTextSharp.text.pdf;
using Office365_Backup_and_Restore;
using Xunit;

namespace Office365_Backup_and_Restore.Tests
{
    public class PdfBackupTests
    {
        /// <summary>
        /// Mailbox addresses; each one also names that user's folder under Backup/PDF.
        /// </summary>
        private const string Alice = "alice@contoso.example", Bob = "bob@contoso.example";
        /// <summary>
        /// One fixed message date, so file names and page text never depend on the clock.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2026, 3, 1, 10, 0, 0);

        // ---- PdfBackup (one user) ----

        [Fact]
        public void PdfBackupWritesOnePdfPerMessageWithItsAttachmentEmbedded()
        {
            // Files and Read take paths relative to store.Output, which ends in a separator, as
            // the string joins below show.
            using (var store = new TestStore())
            {
                // Both messages share a subject, so the second PDF needs a numbered name; each has
                // its own attachment, so the test can tell which PDF embedded which.
                store.Message(Alice, "Inbox", "Hello there", Day, "note.txt");
                store.Message(Alice, "Inbox", "Hello there", Day, "memo.txt");
                global_var.folderList.Add("Inbox");
                // Choose(true, true): one PDF per message, with attachments embedded.
                Choose(true, true);
                TestStore.Run(Conversion.PdfBackup);

                // The expected list is in ordinal order, where '(' sorts before '.', so the
                // numbered duplicate comes first.
                Assert.Equal(new[] { Alice + "/Inbox/Hello there(1).pdf", Alice + "/Inbox/Hello there.pdf" }, store.Files("Backup/PDF"));
                var pdf = Read(store, "Backup/PDF/" + Alice + "/Inbox/Hello there.pdf");
                Assert.Contains("Subject:Hello there", pdf.Text);
                // Embedded entries read as name=content, and each attachment's content is
                // "attachment of " plus its own message's subject, so a mix-up between messages
                // would show here.
                Assert.Equal(new[] { "note.txt=attachment of Hello there" }, pdf.Embedded);
                // The second message's attachment goes into its own, numbered PDF.
                Assert.Equal(new[] { "memo.txt=attachment of Hello there" }, Read(store, "Backup/PDF/" + Alice + "/Inbox/Hello there(1).pdf").Embedded);
            }
        }

        [Fact]
        public void PdfBackupMergesEachFolderIntoOnePdfCarryingOnlyThatFoldersAttachments()
        {
            using (var store = new TestStore())
            {
                store.Message(Alice, "Inbox", "Hello there", Day, "note.txt");
                // A second Inbox message with no attachment gives the merged Inbox PDF a second
                // page but adds nothing to its embedded files.
                store.Message(Alice, "Inbox", "No files", Day.AddDays(1));
                store.Message(Alice, "Inbox/Projects", "Project news", Day, "plan.txt");
                // folderList holds the last name of each folder, so the nested folder is listed as
                // Projects, not Inbox/Projects.
                global_var.folderList.AddRange(new[] { "Inbox", "Projects" });
                // Choose(false, true): one merged PDF per folder, with attachments embedded.
                Choose(false, true);
                TestStore.Run(Conversion.PdfBackup);

                // The per-message PDFs and the staging Attachments folder are gone.
                Assert.Equal(new[] { Alice + "/Inbox.pdf", Alice + "/Inbox/Projects.pdf" }, store.Files("Backup/PDF"));
                Assert.False(Directory.Exists(store.Output + "Backup/PDF/" + Alice + "/Attachments"));
                var inbox = Read(store, "Backup/PDF/" + Alice + "/Inbox.pdf");
                // Two pages, one per Inbox message; the Projects message goes into its own PDF,
                // named after the folder path Inbox/Projects.
                Assert.Equal(2, inbox.Pages);
                Assert.Contains("Hello there", inbox.Text);
                Assert.Contains("No files", inbox.Text);
                // Only the Inbox attachment is here; plan.txt belongs to the Projects PDF alone.
                Assert.Equal(new[] { "note.txt=attachment of Hello there" }, inbox.Embedded);
                Assert.Equal(new[] { "plan.txt=attachment of Project news" }, Read(store, "Backup/PDF/" + Alice + "/Inbox/Projects.pdf").Embedded);
            }
        }

        [Fact]
        public void PdfBackupSavesAttachmentsToTheUsersFolderWhenNotEmbedded()
        {
            using (var store = new TestStore())
            {
                store.Message(Alice, "Inbox", "Hello there", Day, "note.txt");
                store.Message(Alice, "Inbox/Projects", "Project news", Day, "plan.txt");
                // Old plan carries an attachment with the same name as Project news' one, to test
                // numbering in the shared Attachments folder.
                store.Message(Alice, "Inbox/Projects", "Old plan", Day, "plan.txt");
                global_var.folderList.AddRange(new[] { "Inbox", "Projects" });
                // Choose(true, false): separate PDFs, with attachments saved as files under the
                // user's own Attachments folder, which serves every mail folder.
                Choose(true, false);
                TestStore.Run(Conversion.PdfBackup);

                Assert.Equal(new[] { Alice + "/Attachments/note.txt", Alice + "/Attachments/plan(1).txt", Alice + "/Attachments/plan.txt", Alice + "/Inbox/Hello there.pdf",
                    Alice + "/Inbox/Projects/Old plan.pdf", Alice + "/Inbox/Projects/Project news.pdf" }, store.Files("Backup/PDF"));
                // A second attachment of the same name is numbered, not written over the first.
                Assert.Equal("attachment of Project news", File.ReadAllText(store.Output + "Backup/PDF/" + Alice + "/Attachments/plan.txt"));
                // The message added first keeps the plain name; the later one gets (1) before the
                // extension.
                Assert.Equal("attachment of Old plan", File.ReadAllText(store.Output + "Backup/PDF/" + Alice + "/Attachments/plan(1).txt"));
                // Nothing is embedded when embedding is off.
                Assert.Empty(Read(store, "Backup/PDF/" + Alice + "/Inbox/Hello there.pdf").Embedded);
                // The folder the options screen made is an empty stray: the job removes it.
                Assert.False(Directory.Exists(store.Output + "Backup/PDF/Attachments"));
            }
        }

        [Fact]
        public void MergeThatCannotReadAPdfShowsTheErrorAndKeepsTheSinglePdfs()
        {
            using (var store = new TestStore())
            {
                // A single file that has only a .pdf name, so the merge cannot read it as a PDF.
                string inbox = Directory.CreateDirectory(store.Output + "Inbox").FullName;
                File.WriteAllText(Path.Combine(inbox, "Hello.pdf"), "not a PDF");
                // The run shows exactly one box, the error box with an empty caption, and no
                // closing box.
                Assert.Equal(new[] { "" }, TestStore.Run(() => Conversion.MergPdf(inbox, "Inbox", store.Output)));
                // No Inbox.pdf is made, and the unreadable file is left in place.
                Assert.Equal(new[] { "Inbox/Hello.pdf" }, store.Files(""));
            }
        }

        [Fact]
        public void PdfBackupMergedWithoutEmbeddingKeepsTheAttachmentsFolder()
        {
            using (var store = new TestStore())
            {
                store.Message(Alice, "Inbox", "Hello there", Day, "note.txt");
                global_var.folderList.Add("Inbox");
                // Choose(false, false): merged PDFs, with attachments saved as files.
                Choose(false, false);
                TestStore.Run(Conversion.PdfBackup);

                // The user's Attachments folder survives here, unlike in the embedded merge,
                // because the merged PDF does not carry the attachments.
                Assert.Equal(new[] { Alice + "/Attachments/note.txt", Alice + "/Inbox.pdf" }, store.Files("Backup/PDF"));
                Assert.Empty(Read(store, "Backup/PDF/" + Alice + "/Inbox.pdf").Embedded);
            }
        }

        [Fact]
        public void PdfBackupNamesMonthFirstWithAFourDigitYearAndNumbersDuplicates()
        {
            using (var store = new TestStore())
            {
                // Two identical messages test duplicate numbering when the date and sender are
                // part of the name.
                store.Message(Alice, "Inbox", "Hello there", Day);
                store.Message(Alice, "Inbox", "Hello there", Day);
                store.Message(Alice, "Inbox", "Draft", Day, sender: false);
                global_var.folderList.Add("Inbox");
                // The expected names show what this format gives: month, day and four-digit year,
                // then the sender, then the subject, with the parts joined by hyphens.
                global_var.nameFormat = "Date(MM - DD - YYYY) + From + Subject";
                Choose(true, false);
                TestStore.Run(Conversion.PdfBackup);

                // The draft names no sender, so the signed-in address takes the From part.
                Assert.Equal(new[] { Alice + "/Inbox/03-01-2026-alice@contoso.example-Draft.pdf", Alice + "/Inbox/03-01-2026-carol@contoso.example-Hello there(1).pdf",
                    Alice + "/Inbox/03-01-2026-carol@contoso.example-Hello there.pdf" },
                    store.Files("Backup/PDF"));
            }
        }

        [Fact]
        public void PdfBackupReportsAFailedMessageAndKeepsOneWithNoSubject()
        {
            using (var store = new TestStore())
            {
                // Message returns the path of the .eml it wrote, so the test can strip its Subject
                // line and leave a message with no subject.
                string file = store.Message(Alice, "Inbox", "None", Day);
                File.WriteAllLines(file, File.ReadAllLines(file).Where(l => !l.StartsWith("Subject:")));
                // A subject too long for a file name shows an error box; an attachment whose name
                // holds a comma is embedded without it.
                store.Message(Alice, "Inbox", "Invoice", Day, "Invoice 1,2.txt");
                store.Message(Alice, "Inbox", new string('x', 300), Day);
                global_var.folderList.Add("Inbox");
                Choose(true, true);

                // One error box with an empty caption for the over-long subject, then the closing
                // box; the job carries on past the failure.
                Assert.Equal(new[] { "", "Office 365 Backup & Restore" }, TestStore.Run(Conversion.PdfBackup));
                // The message with no subject is saved as ".pdf" with an empty name, and no PDF
                // exists for the over-long subject.
                Assert.Equal(new[] { Alice + "/Inbox/.pdf", Alice + "/Inbox/Invoice.pdf" }, store.Files("Backup/PDF"));
                Assert.Equal(new[] { "Invoice 12.txt=attachment of Invoice" }, Read(store, "Backup/PDF/" + Alice + "/Inbox/Invoice.pdf").Embedded);
            }
        }

        // ---- PdfAdminBackup ----

        [Fact]
        public void PdfAdminBackupWritesEachUsersPdfsWithAttachmentsEmbedded()
        {
            using (var store = new TestStore())
            {
                // Bob gets two messages with one subject, each with its own attachment.
                store.Message(Alice, "Inbox", "Hello there", Day, "note.txt");
                store.Message(Bob, "Inbox", "Bob mail", Day, "bob.txt");
                store.Message(Bob, "Inbox", "Bob mail", Day, "second.txt");
                // Signs in as admin over both mailboxes; the admin job backs up each listed user.
                store.SignInAdmin(Alice, Bob);
                Choose(true, true);
                TestStore.Run(Conversion.PdfAdminBackup);

                // Both users' trees sit side by side under Backup/PDF, in ordinal order.
                Assert.Equal(new[] { Alice + "/Inbox/Hello there.pdf", Bob + "/Inbox/Bob mail(1).pdf", Bob + "/Inbox/Bob mail.pdf" }, store.Files("Backup/PDF"));
                var pdf = Read(store, "Backup/PDF/" + Bob + "/Inbox/Bob mail.pdf");
                Assert.Contains("Subject:Bob mail", pdf.Text);
                Assert.Equal(new[] { "bob.txt=attachment of Bob mail" }, pdf.Embedded);
                // The second message of the same subject carries its own attachment in its numbered PDF.
                Assert.Equal(new[] { "second.txt=attachment of Bob mail" }, Read(store, "Backup/PDF/" + Bob + "/Inbox/Bob mail(1).pdf").Embedded);
            }
        }

        /// <summary>A message whose name is too long to save is reported and leaves nothing in the
        /// next name; a message with no Subject header is saved with an empty subject.</summary>
        [Fact]
        public void PdfAdminBackupReportsAFailedMessageAndGoesOn()
        {
            using (var store = new TestStore())
            {
                // The failing message comes first, so Short is saved right after a failure.
                store.Message(Alice, "Inbox", new string('x', 300), Day);
                store.Message(Alice, "Inbox", "Short", Day);
                // Written by hand with From and Date headers but no Subject, so this message
                // reaches the job with no subject at all.
                File.WriteAllText(Path.Combine(store.Folder(Alice, "Inbox"), "003.eml"), "From: carol@contoso.example\r\nDate: Sun, 1 Mar 2026 10:00:00 +0000\r\n\r\nNo subject\r\n");
                store.SignInAdmin(Alice);
                Choose(true, false);
                // Only one error box, for the long subject; a missing subject is not an error.
                Assert.Equal(new[] { "", "Office 365 Backup & Restore" }, TestStore.Run(Conversion.PdfAdminBackup));
                Assert.Equal(new[] { Alice + "/Inbox/.pdf", Alice + "/Inbox/Short.pdf" }, store.Files("Backup/PDF"));
            }
        }

        [Fact]
        public void PdfAdminBackupMergesSubFoldersUsingTheUsersOneAttachmentsFolder()
        {
            using (var store = new TestStore())
            {
                store.Message(Alice, "Inbox", "Hello there", Day, "note.txt");
                store.Message(Alice, "Inbox/Projects", "Project news", Day, "plan.txt");
                store.SignInAdmin(Alice);
                Choose(false, true);
                TestStore.Run(Conversion.PdfAdminBackup);

                // One merged PDF per folder, with the sub-folder's PDF named by its path.
                Assert.Equal(new[] { Alice + "/Inbox.pdf", Alice + "/Inbox/Projects.pdf" }, store.Files("Backup/PDF"));
                Assert.Equal(new[] { "note.txt=attachment of Hello there" }, Read(store, "Backup/PDF/" + Alice + "/Inbox.pdf").Embedded);
                var projects = Read(store, "Backup/PDF/" + Alice + "/Inbox/Projects.pdf");
                Assert.Contains("Project news", projects.Text);
                // Each merged PDF embeds only its own folder's attachment, even though both
                // attachments were staged in one folder.
                Assert.Equal(new[] { "plan.txt=attachment of Project news" }, projects.Embedded);
                // The sub-folder staged its attachment in the user's folder, which the clean-up removed.
                Assert.Empty(Directory.GetDirectories(store.Output + "Backup/PDF/" + Alice, "Attachments", SearchOption.AllDirectories));
            }
        }

        [Fact]
        public void PdfAdminBackupRestartsTheFolderProgressForEachUser()
        {
            using (var store = new TestStore())
            {
                store.Message(Bob, "Inbox", "Bob mail", Day);
                store.SignInAdmin(Alice, Bob);
                Choose(true, false);
                // The value -1 marks values never read, so the asserts fail if the tick never
                // caught the pause.
                int fldrCount = -1, ttlFlder = -1;
                // Alice's folders are empty; the job pauses at Bob's first message, where the
                // progress is read and the job resumed.
                using (var timer = new Timer { Interval = 50 })
                {
                    // A Windows Forms Timer raises Tick through the message loop, so this runs
                    // only while that thread processes messages during the job.
                    timer.Tick += (s, e) =>
                    {
                        // Acts only while pause is set; once it clears pause, later ticks return
                        // at once.
                        if (!global_var.pause) return;
                        fldrCount = global_var.fldrCount;
                        ttlFlder = global_var.ttlFlder;
                        global_var.pause = false;
                    };
                    timer.Start();
                    // Set before the run, so the first pause point the job reaches holds it until
                    // the tick clears the flag.
                    global_var.pause = true;
                    TestStore.Run(Conversion.PdfAdminBackup);
                }
                // Bob's folder count starts again at zero with a total of one folder, instead of
                // going on from Alice's counts.
                Assert.Equal(0, fldrCount);
                Assert.Equal(1, ttlFlder);
                Assert.Equal(new[] { Bob + "/Inbox/Bob mail.pdf" }, store.Files("Backup/PDF"));
            }
        }

        // ---- helpers ----

        /// <summary>As the options screen's Next does for PDF.</summary>
        private static void Choose(bool separatePdfs, bool embed)
        {
            // Sets the same fields the options screen sets: the format, one PDF per message or one
            // per folder, and embedding.
            global_var.backupFormat = "PDF";
            global_var.mltplPdf = separatePdfs;
            global_var.embedAttch = embed;
            // Makes the attachments folder the options screen would make: PDF\Attachments for
            // separate PDFs, or Attachments directly under the output name for merged ones.
            // PdfBackupSavesAttachmentsToTheUsersFolderWhenNotEmbedded expects the job to remove
            // it when it stays empty.
            Directory.CreateDirectory(global_var.outputPath + global_var.outputName + (separatePdfs ? "\\PDF\\Attachments" : "\\Attachments"));
        }

        /// <summary>
        /// What Read found in one PDF: the page count, the page text with whitespace turned into
        /// spaces, and the embedded files as name=content.
        /// </summary>
        private sealed class Pdf
        {
            public int Pages;
            public string Text;
            public string[] Embedded;
        }

        /// <summary>Opens the PDF with iTextSharp: its page count, the text its pages show
        /// (wkhtmltopdf maps the space glyph to a tab) and its embedded files as "name=content".</summary>
        private static Pdf Read(TestStore store, string relative)
        {
            var reader = new PdfReader(store.Output + relative);
            try
            {
                var text = new StringBuilder();
                // iTextSharp numbers pages from 1.
                for (int page = 1; page <= reader.NumberOfPages; page++)
                    Show(reader.GetPageContent(page), reader.GetPageN(page).GetAsDict(PdfName.Resources), text);
                var embedded = new List<string>();
                // The catalog's Names, then EmbeddedFiles, then its flat Names array; if any level
                // is missing the result is null and no files are listed.
                var files = reader.Catalog.GetAsDict(PdfName.Names)?.GetAsDict(PdfName.Embeddedfiles)?.GetAsArray(PdfName.Names);
                // The array alternates key and file specification, so starting at 1 and stepping
                // by 2 visits only the specifications.
                for (int i = 1; files != null && i < files.Size; i += 2)
                {
                    var spec = files.GetAsDict(i);
                    // F is the file name; everything up to the last slash or backslash is cut off,
                    // so a stored path reduces to its file name.
                    string name = spec.GetAsString(PdfName.F).ToUnicodeString();
                    // EF/F holds the file's data stream; GetStreamBytes returns it decoded, and it
                    // is read as UTF-8 text.
                    var content = (PrStream)PdfReader.GetPdfObject(spec.GetAsDict(PdfName.EF).Get(PdfName.F));
                    embedded.Add(name.Substring(name.LastIndexOfAny(new[] { '/', '\\' }) + 1) + "=" + Encoding.UTF8.GetString(PdfReader.GetStreamBytes(content)));
                }
                // Each whitespace character becomes one space, one for one, so tabs in the PDF
                // match the spaces in the expected text.
                return new Pdf { Pages = reader.NumberOfPages, Text = Regex.Replace(text.ToString(), @"\s", " "), Embedded = embedded.ToArray() };
            }
            finally
            {
                // Closed in finally, so a failing parse still releases the file.
                reader.Close();
            }
        }

        private static void Show(byte[] content, PdfDictionary resources, StringBuilder text)
        {
            // Tokenizes the content stream; each Parse fills operands with one operation's
            // operands followed by its operator, and returns an empty list at the end.
            var parser = new PdfContentParser(new PrTokeniser(content));
            var operands = new List<PdfObject>();
            // The font chosen by the last Tf, as a code-to-character map.
            Dictionary<int, char> font = null;
            while (parser.Parse(operands).Count > 0)
            {
                string op = operands[operands.Count - 1].ToString();
                // Tf names a font resource in operand 0; that font's ToUnicode stream gives the
                // map for the Tj strings that follow.
                if (op == "Tf")
                    font = ToUnicode((PrStream)PdfReader.GetPdfObject(resources.GetAsDict(PdfName.Font).GetAsDict((PdfName)operands[0]).Get(PdfName.Tounicode)));
                else if (op == "Tj")
                {
                    // Only Tj strings are read. Codes are two bytes with the high byte first, so
                    // bytes 0x00 0x2A give code 42, and an odd last byte is dropped.
                    byte[] codes = ((PdfString)operands[0]).GetOriginalBytes();
                    for (int i = 0; i + 1 < codes.Length; i += 2)
                        text.Append(font[codes[i] << 8 | codes[i + 1]]);
                }
                else if (op == "Do")
                {
                    // Do draws an XObject; form XObjects are walked recursively with their own
                    // resources, and other kinds, such as images, are skipped.
                    var form = (PrStream)PdfReader.GetPdfObject(resources.GetAsDict(PdfName.Xobject).Get((PdfName)operands[0]));
                    if (PdfName.Form.Equals(form.Get(PdfName.Subtype)))
                        Show(PdfReader.GetStreamBytes(form), form.GetAsDict(PdfName.Resources), text);
                }
            }
        }

        /// <summary>The font's ToUnicode map, in the "&lt;first&gt; &lt;last&gt; [&lt;u&gt; ...]" ranges wkhtmltopdf writes.</summary>
        private static Dictionary<int, char> ToUnicode(PrStream cmap)
        {
            var map = new Dictionary<int, char>();
            // Each match is a bfrange in array form, and its codes run upward from the first, one
            // per array entry: <0003> <0004> [<0048> <0065>] maps 3 to 'H' and 4 to 'e'. Other
            // cmap forms are ignored, and a code seen twice keeps its later character.
            foreach (Match range in Regex.Matches(Encoding.ASCII.GetString(PdfReader.GetStreamBytes(cmap)), @"<(\w+)> <\w+> \[([^\]]*)\]"))
            {
                // The first code is hex; each <u> after it is one UTF-16 unit in hex, stored under
                // the next code in sequence.
                int code = Convert.ToInt32(range.Groups[1].Value, 16);
                foreach (Match unicode in Regex.Matches(range.Groups[2].Value, @"<(\w+)>"))
                    map[code++] = (char)Convert.ToInt32(unicode.Groups[1].Value, 16);
            }
            return map;
        }
    }
}
