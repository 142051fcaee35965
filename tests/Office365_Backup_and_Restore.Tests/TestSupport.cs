using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aspose.Email.Clients.Exchange.WebService;
using MimeKit;
using Office365_Backup_and_Restore;
using Xunit;

// The jobs share the static global_var, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Office365_Backup_and_Restore.Tests
{
    /// <summary>
    /// A temporary Exchange store (EWS_STORE) and output folder, with global_var reset as the
    /// screens leave it for a signed-in user.
    /// </summary>
    public sealed class TestStore : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "o365test-" + Guid.NewGuid().ToString("N"));
        public string Store { get { return Path.Combine(Root, "store"); } }
        public string Output { get { return Path.Combine(Root, "out") + Path.DirectorySeparatorChar; } }

        public TestStore(string user = "alice@contoso.example")
        {
            Directory.CreateDirectory(Store);
            Directory.CreateDirectory(Output);
            Environment.SetEnvironmentVariable("EWS_STORE", Store);
            foreach (string folder in new[] { "Inbox", "Sent Items", "Drafts", "Calendar", "Contacts" })
                Folder(user, folder);
            global_var.userName = user;
            global_var.userPass = "secret";
            global_var.backUp = true;
            global_var.applcImprsn = false;
            global_var.client = null;
            global_var.lstbUsers = new List<string>();
            global_var.folderList = new List<string>();
            global_var.pstPaths = new List<string>();
            global_var.chkItemName = new List<string>();
            global_var.pstPath = null;
            global_var.prgsPst = 0;
            global_var.outputPath = Output;
            global_var.outputName = "Backup";
            global_var.backupFormat = null;
            global_var.nameFormat = "Subject";
            global_var.mailChk = true;
            global_var.chkDate = false;
            global_var.frmDate = DateTime.Now;
            global_var.toDate = DateTime.Now;
            global_var.split = false;
            global_var.splitSize = "";
            global_var.mltplPdf = false;
            global_var.embedAttch = false;
            global_var.rstrMail = global_var.rstrContct = global_var.rstrCaldr = global_var.rstrTask = global_var.rstrJournl = false;
            global_var.pause = global_var.stop = false;
        }

        /// <summary>Makes the mailbox folder (e.g. "Inbox/Projects") and returns its path.</summary>
        public string Folder(string user, string folder)
        {
            return Directory.CreateDirectory(Path.Combine(Store, user, folder)).FullName;
        }

        /// <summary>Writes a message into a mailbox folder (with no From header when sender is false); returns its file.</summary>
        public string Message(string user, string folder, string subject, DateTime date, string attachmentName = null, string messageClass = null, bool sender = true)
        {
            var message = new MimeMessage();
            if (sender)
                message.From.Add(new MailboxAddress("Carol Sender", "carol@contoso.example"));
            message.To.Add(new MailboxAddress("", user));
            message.Subject = subject;
            message.Date = date;
            if (messageClass != null)
                message.Headers["X-Message-Class"] = messageClass;
            var body = new BodyBuilder { TextBody = "Body of " + subject + "\nFrom the desk of Carol\n" };
            if (attachmentName != null)
                body.Attachments.Add(attachmentName, System.Text.Encoding.ASCII.GetBytes("attachment of " + subject));
            message.Body = body.ToMessageBody();
            string dir = Folder(user, folder);
            string file = Path.Combine(dir, (Directory.GetFiles(dir, "*.eml").Length + 1).ToString("D3") + ".eml");
            message.WriteTo(file);
            return file;
        }

        /// <summary>Signs the admin in as the screens do (for the admin jobs).</summary>
        public void SignInAdmin(params string[] users)
        {
            global_var.applcImprsn = true;
            global_var.client = EWSClient.GetEWSClient("https://outlook.office365.com/ews/exchange.asmx", global_var.userName, global_var.userPass, "");
            global_var.lstbUsers = users.ToList();
        }

        public string[] Files(string relative, string pattern = "*")
        {
            string dir = Path.Combine(Root, "out", relative);
            return Directory.Exists(dir)
                ? Directory.GetFiles(dir, pattern, SearchOption.AllDirectories).Select(f => f.Substring(dir.Length + 1)).OrderBy(f => f, StringComparer.Ordinal).ToArray()
                : new string[0];
        }

        public void Dispose()
        {
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }

        /// <summary>
        /// A copy of Application.OpenForms, taken under the lock that Mono adds and removes forms
        /// under, so it can be read while a worker opens or closes a message box.
        /// </summary>
        public static List<Form> OpenForms()
        {
            lock (Application.OpenForms)
                return Application.OpenForms.Cast<Form>().ToList();
        }

        /// <summary>
        /// Runs a job; the message box that ends every job, and any error box before it, is closed
        /// by a timer, as a user would. Returns the captions of the boxes in the order shown.
        /// </summary>
        public static List<string> Run(Action job)
        {
            var boxes = new List<Form>();
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        if (!boxes.Contains(form))
                            boxes.Add(form);
                        form.Close();
                    }
                };
                timer.Start();
                job();
            }
            return boxes.Select(f => f.Text).ToList();
        }
    }
}
