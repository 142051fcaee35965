/*
 * Backs up Exchange mailboxes, for the users in global_var.lstbUsers, to disk through the
 * Aspose.Email EWS client. It writes messages as .msg or .emlx files in a directory tree that
 * mirrors the mailbox, or writes each top-level folder with its subfolders as one mbox file. The
 * EMLX and MBOX drivers walk each user's top-level folders, skip those named Calendar, Contacts
 * and Files, and hand each remaining folder to a recursive worker. The per-message workers list a
 * folder's messages, optionally limited to a date range, and build file names from the sanitized
 * subject plus an optional sender and date; they then descend into child folders. The MBOX path
 * first gathers a folder tree into the shared backupFolders collection, backs it up to a temporary
 * .pst and converts that into an mbox file. All of them read their settings from global_var,
 * report progress through its counters, and poll its pause and stop flags between messages and
 * folders.
 */
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Clients;
using Aspose.Email;
using NReco.PdfGenerator;
using Aspose.Email.Storage;
using System.Windows.Forms;
using Aspose.Email.Tools.Search;

namespace Office365_Backup_and_Restore
{
    partial class Conversion
    {
        /// <summary>
        /// Turns a folder display name into a single path segment: each character that
        /// Path.GetInvalidFileNameChars reports is replaced with an underscore, and a null name
        /// becomes an empty string. Under Windows naming rules, a name made only of dots and spaces
        /// would be read as a relative step such as "..", or would lose its trailing dots and
        /// spaces. Such a name is therefore rewritten to underscores, so ".." gives "__" and ". ."
        /// gives "___".
        /// </summary>
        static private string FolderFileName(string name)
        {
            string result = name ?? string.Empty;
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                result = result.Replace(c, '_');
            }
            // Trimming dots and spaces from both ends leaves zero length only when the name held
            // nothing else. The Length > 0 test keeps an empty name out of this step.
            if (result.Length > 0 && result.Trim('.', ' ').Length == 0)
            {
                result = result.Replace('.', '_').Replace(' ', '_');
            }
            return result;
        }

        /// <summary>
        /// Saves the listed messages of one folder as .msg files, then recurses into its child
        /// folders. rootFolder is the path relative to global_var.savePath: the first call gets a
        /// user name, and each recursive call gets the parent's folderPath, which nests directories
        /// such as user\Inbox\Project. userName is used only as the sender part of a file name when
        /// a message has no sender address. global_var.savePath must already be set, since every
        /// path here is built on it.
        /// </summary>
        static private void MsgAdminBackupSub(IEWSClient client, ExchangeFolderInfo folderInfo, string rootFolder, string userName)
        {
            // Holds the sanitized subject of the current message; it is cleared at the start of
            // each message and again after each save.
            StringBuilder stringBuilder = new StringBuilder();
            string folderPath = rootFolder + "\\" + FolderFileName(folderInfo.DisplayName);
            // CreateDirectory creates any missing parents and does nothing when the directory
            // exists, so backing up again into the same output does not fail here.
            Directory.CreateDirectory(global_var.savePath + folderPath);
            string saveSubPath = global_var.savePath + folderPath + "\\";
            ExchangeMessageInfoCollection messageCollection = null;
            // With the date filter on, both the Before toDate and the Since frmDate conditions go
            // into one query, and only messages whose internal date fits are listed. Otherwise the
            // whole message list of the folder is fetched.
            if (global_var.chkDate == true)
            {
                ExchangeQueryBuilder queryBuilder = new ExchangeQueryBuilder();
                queryBuilder.InternalDate.Before(global_var.toDate);
                queryBuilder.InternalDate.Since(global_var.frmDate);
                MailQuery query = queryBuilder.GetQuery();
                messageCollection = client.ListMessages(folderInfo.Uri, query, false);
            }
            else
            {
                messageCollection = client.ListMessages(folderInfo.Uri);
            }

            // These globals feed the progress display. msgCount and ttlMsgCount are reset for
            // every folder, recursive ones included, so progress shows the folder being worked on,
            // not the whole mailbox.
            global_var.currentFilePath = folderPath;
            global_var.currentSavePath = global_var.savePath + folderInfo.DisplayName.ToString();
            global_var.currentFlder = folderInfo.DisplayName.ToString();
            global_var.msgCount = 0;
            global_var.ttlMsgCount = messageCollection.Count();
            foreach (ExchangeMessageInfo messageInfo in messageCollection)
            {
                // Busy-waits while paused, pumping the Windows message queue with DoEvents so UI
                // handlers can run and clear the flag. The stop check comes after, so a stop is
                // seen as soon as the pause ends.
                while (global_var.pause == true)
                {
                    Application.DoEvents();
                }
                // This break leaves only this folder's message loop. The subfolder loop below
                // checks the same flag before each recursion, so no further messages are saved
                // anywhere in the tree.
                if (global_var.stop)
                {
                    break;
                }
                try
                {
                    stringBuilder.Clear();
                    // Only ASCII letters, digits, dot, underscore, space and hyphen survive. "Re:
                    // Q3 report/final!" becomes "Re Q3 reportfinal". A null subject, or one made
                    // only of other characters, leaves an empty name part; under the Subject
                    // format such a message is saved as just ".msg", then "(1).msg" and so on.
                    string sub = messageInfo.Subject ?? "";

                    foreach (char c in sub)
                    {
                        if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '.' || c == '_' || c == ' ' || c == '-')
                        {
                            stringBuilder.Append(c);
                        }
                    }
                    // nameFormat is compared as exact strings, and the full message is fetched
                    // only inside the branch that matches. If no branch matches, nothing is saved
                    // for any message, but msgCount still advances.
                    if (global_var.nameFormat == "Subject")
                    {
                        // The listing entry is not what gets saved: FetchMessage retrieves the
                        // full message by its UniqueUri, and that object is written to disk.
                        var message = client.FetchMessage(messageInfo.UniqueUri);
                        int counter = 0;
                        // Collision numbering: if Name.msg exists, counter starts at 1 and climbs
                        // until Name(n).msg is free. With three messages of the same subject, the
                        // first gets Name.msg, the second Name(1).msg and the third Name(2).msg.
                        if (File.Exists(saveSubPath + stringBuilder.ToString() + ".msg"))
                        {
                            counter = 1;
                            while (File.Exists(saveSubPath + stringBuilder.ToString() + "(" + counter.ToString() + ").msg"))
                            {
                                counter = counter + 1;
                            }
                            message.Save(saveSubPath + stringBuilder.ToString() + "(" + counter.ToString() + ").msg");
                        }
                        else
                        {
                            message.Save(saveSubPath + stringBuilder.ToString() + ".msg");
                        }
                        stringBuilder.Clear();
                    }
                    else if (global_var.nameFormat == "Subject +Date(DD-MM-YYYY)")
                    {
                        var message = client.FetchMessage(messageInfo.UniqueUri);
                        // The date is formatted with slashes under the invariant culture, whose
                        // date separator is '/'. The slashes are then swapped for hyphens because
                        // '/' cannot appear in a file name, which gives a two-digit day and month
                        // and a four-digit year in the form dd-MM-yyyy.
                        string subdate = message.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                        subdate = subdate.Replace("/", "-").Replace("\\", "-");
                        int counter = 0;
                        // Pattern Subject-dd-MM-yyyy.msg. The numbered suffix goes after the date,
                        // as in Subject-dd-MM-yyyy(1).msg.
                        if (File.Exists(saveSubPath + stringBuilder.ToString() + "-" + subdate + ".msg"))
                        {
                            counter = 1;
                            while (File.Exists(saveSubPath + stringBuilder.ToString() + "-" + subdate + "(" + counter.ToString() + ").msg"))
                            {
                                counter = counter + 1;
                            }
                            message.Save(saveSubPath + stringBuilder.ToString() + "-" + subdate + "(" + counter.ToString() + ").msg");
                        }
                        else
                        {
                            message.Save(saveSubPath + stringBuilder.ToString() + "-" + subdate + ".msg");
                        }
                        stringBuilder.Clear();
                    }

                    else if (global_var.nameFormat == "From + Subject +(DD-MM-YYYY)")
                    {
                        var message = client.FetchMessage(messageInfo.UniqueUri);
                        string subdate = message.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                        subdate = subdate.Replace("/", "-").Replace("\\", "-");
                        int counter = 0;
                        // From?.Address ?? userName yields the mailbox user name both when From is
                        // null and when its Address is null, giving sender-Subject-dd-MM-yyyy.msg.
                        // The same expression is used in the existence checks and in the save, so
                        // the checked name and the written name match.
                        if (File.Exists(saveSubPath + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "-" + subdate + ".msg"))
                        {
                            counter = 1;
                            while (File.Exists(saveSubPath + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "-" + subdate + "(" + counter.ToString() + ").msg"))
                            {
                                counter = counter + 1;
                            }
                            message.Save(saveSubPath + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "-" + subdate + "(" + counter.ToString() + ").msg");
                        }
                        else
                        {
                            message.Save(saveSubPath + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "-" + subdate + ".msg");
                        }
                        stringBuilder.Clear();
                    }

                    else if (global_var.nameFormat == "From + Subject + Date(YYYY - MM - DD)")
                    {
                        var message = client.FetchMessage(messageInfo.UniqueUri);
                        // Same layout as the branch above but with the year first:
                        // sender-Subject-yyyy-MM-dd.msg. Files of one sender and subject then sort
                        // by date when sorted by name.
                        string subdate = message.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                        subdate = subdate.Replace("/", "-").Replace("\\", "-");
                        int counter = 0;
                        if (File.Exists(saveSubPath + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "-" + subdate + ".msg"))
                        {
                            counter = 1;
                            while (File.Exists(saveSubPath + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "-" + subdate + "(" + counter.ToString() + ").msg"))
                            {
                                counter = counter + 1;
                            }
                            message.Save(saveSubPath + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "-" + subdate + "(" + counter.ToString() + ").msg");
                        }
                        else
                        {
                            message.Save(saveSubPath + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "-" + subdate + ".msg");
                        }
                        stringBuilder.Clear();
                    }

                    else if (global_var.nameFormat == "Date(DD - MM - YYYY) + From + Subject")
                    {
                        var message = client.FetchMessage(messageInfo.UniqueUri);
                        string subdate = message.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                        subdate = subdate.Replace("/", "-").Replace("\\", "-");
                        int counter = 0;
                        // The date leads here, giving dd-MM-yyyy-sender-Subject.msg, with any (n)
                        // suffix after the subject.
                        if (File.Exists(saveSubPath + subdate + "-" + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + ".msg"))
                        {
                            counter = 1;
                            while (File.Exists(saveSubPath + subdate + "-" + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "(" + counter.ToString() + ").msg"))
                            {
                                counter = counter + 1;
                            }
                            message.Save(saveSubPath + subdate + "-" + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "(" + counter.ToString() + ").msg");
                        }
                        else
                        {
                            message.Save(saveSubPath + subdate + "-" + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + ".msg");
                        }
                        stringBuilder.Clear();
                    }

                    else if (global_var.nameFormat == "Date(YYYY - MM - DD) + From + Subject")
                    {
                        var message = client.FetchMessage(messageInfo.UniqueUri);
                        string subdate = message.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                        subdate = subdate.Replace("/", "-").Replace("\\", "-");
                        int counter = 0;
                        // Gives yyyy-MM-dd-sender-Subject.msg. With the year first, a plain name
                        // sort of the directory is also a date sort.
                        if (File.Exists(saveSubPath + subdate + "-" + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + ".msg"))
                        {
                            counter = 1;
                            while (File.Exists(saveSubPath + subdate + "-" + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "(" + counter.ToString() + ").msg"))
                            {
                                counter = counter + 1;
                            }
                            message.Save(saveSubPath + subdate + "-" + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "(" + counter.ToString() + ").msg");
                        }
                        else
                        {
                            message.Save(saveSubPath + subdate + "-" + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + ".msg");
                        }
                        stringBuilder.Clear();
                    }

                    else if (global_var.nameFormat == "Date(MM - DD - YYYY) + From + Subject")
                    {
                        var message = client.FetchMessage(messageInfo.UniqueUri);
                        string subdate = message.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                        subdate = subdate.Replace("/", "-").Replace("\\", "-");
                        int counter = 0;
                        // Gives MM-dd-yyyy-sender-Subject.msg, the month-first form of the
                        // date-first layouts.
                        if (File.Exists(saveSubPath + subdate + "-" + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + ".msg"))
                        {
                            counter = 1;
                            while (File.Exists(saveSubPath + subdate + "-" + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "(" + counter.ToString() + ").msg"))
                            {
                                counter = counter + 1;
                            }
                            message.Save(saveSubPath + subdate + "-" + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "(" + counter.ToString() + ").msg");
                        }
                        else
                        {
                            message.Save(saveSubPath + subdate + "-" + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + ".msg");
                        }
                        stringBuilder.Clear();
                    }

                    else if (global_var.nameFormat == "Date(YYYY - MM - DD) + Subject")
                    {
                        var message = client.FetchMessage(messageInfo.UniqueUri);
                        string subdate = message.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                        subdate = subdate.Replace("/", "-").Replace("\\", "-");
                        int counter = 0;
                        // Gives yyyy-MM-dd-Subject.msg, the one dated format without a sender
                        // part.
                        if (File.Exists(saveSubPath + subdate + "-" + stringBuilder.ToString() + ".msg"))
                        {
                            counter = 1;
                            while (File.Exists(saveSubPath + subdate + "-" + stringBuilder.ToString() + "(" + counter.ToString() + ").msg"))
                            {
                                counter = counter + 1;
                            }
                            message.Save(saveSubPath + subdate + "-" + stringBuilder.ToString() + "(" + counter.ToString() + ").msg");
                        }
                        else
                        {
                            message.Save(saveSubPath + subdate + "-" + stringBuilder.ToString() + ".msg");
                        }
                        stringBuilder.Clear();
                    }

                }
                catch (Exception ex)
                {
                    // A failure on one message is shown in a modal box, which holds the loop until
                    // it is dismissed. The backup then goes on with the next message; nothing is
                    // retried.
                    MessageBox.Show(ex.Message);
                }
                // Counted whether the save succeeded, failed or matched no name format, so
                // msgCount reaches ttlMsgCount unless a stop breaks out first.
                global_var.msgCount++;
            }

            // Children are handled after all of this folder's messages, depth first. An exception
            // from listing the children, or one escaping a child's call (such as a failing
            // ListMessages there), is shown once and ends this folder's subfolder loop.
            try
            {
                // ChildFolderCount comes with the folder listing, so a zero count skips the
                // ListSubFolders call.
                if (folderInfo.ChildFolderCount > 0)
                {
                    ExchangeFolderInfoCollection subFolders = client.ListSubFolders(folderInfo.Uri);
                    foreach (ExchangeFolderInfo info in subFolders)
                    {
                        if (global_var.stop)
                        {
                            break;
                        }
                        // Passing folderPath as the child's rootFolder nests the child's directory
                        // inside this folder's directory.
                        MsgAdminBackupSub(client, info, folderPath, userName);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Drives the EMLX backup. For each user it prepares
        /// outputPath+outputName\EMLX\&lt;user&gt;, lists the top-level folders under the mailbox
        /// root and hands each kept folder to EmlxAdminBackupSub. It relies on global_var.client
        /// having been set up beforehand. When the user loop ends, whether every user was done or a
        /// stop cut it short, it shows a completion box.
        /// </summary>
        public static void EmlxAdminBackup()
        {

            // The license file name is relative, so it is resolved against the process's current
            // directory.
            Aspose.Email.License license = new Aspose.Email.License();
            license.SetLicense("Aspose.Email.lic");
            foreach (string User in global_var.lstbUsers)
            {

                if (global_var.stop)
                {
                    break;
                }
                global_var.userId = User;
                // These directories are created for every user, which is harmless because
                // CreateDirectory ignores existing ones. savePath is set here, before any worker
                // runs, because the workers build every path on it.
                Directory.CreateDirectory(global_var.outputPath + global_var.outputName);
                Directory.CreateDirectory(global_var.outputPath + global_var.outputName + "\\EMLX");
                global_var.savePath = global_var.outputPath + global_var.outputName + "\\EMLX\\";

                // The user name is used as the root directory segment as it stands; it is not
                // passed through FolderFileName.
                string rootFolder = User;
                Directory.CreateDirectory(global_var.savePath + rootFolder);
                // Only the direct children of the mailbox root are listed here; deeper folders are
                // reached through the worker's recursion.
                ExchangeMailboxInfo mailInfo = global_var.client.GetMailboxInfo(User);
                ExchangeFolderInfoCollection subFolder = global_var.client.ListSubFolders(mailInfo.RootUri);
                // ttlFlder and fldrCount count top-level folders only. Skipped folders are counted
                // too, so fldrCount climbs to ttlFlder as the loop runs.
                global_var.ttlFlder = subFolder.Count;
                global_var.fldrCount = 0;
                foreach (ExchangeFolderInfo folderInfo in subFolder)
                {
                    if (global_var.stop)
                    {
                        break;
                    }
                    // Folders are skipped by exact, case-sensitive display name, so a folder with
                    // a differently cased or translated name is backed up like any other.
                    if (folderInfo.DisplayName.ToString() == "Calendar")
                    {
                        global_var.fldrCount++;
                        continue;
                    }
                    if (folderInfo.DisplayName.ToString() == "Contacts")
                    {
                        global_var.fldrCount++;
                        continue;
                    }
                    if (folderInfo.DisplayName.ToString() == "Files")
                    {
                        global_var.fldrCount++;
                        continue;
                    }

                    // The worker overwrites these progress values as soon as it starts, setting
                    // currentFilePath to its own backslash path.
                    global_var.currentFilePath = User + "/" + folderInfo.DisplayName.ToString();
                    global_var.currentSavePath = global_var.savePath + folderInfo.DisplayName.ToString();

                    // With rootFolder set to the user name, messages land in
                    // savePath\<user>\<folder>, and subfolders nest below that.
                    EmlxAdminBackupSub(global_var.client, folderInfo, rootFolder, User);
                    global_var.fldrCount++;
                }
                // Forcing the count to the total marks this user's folders as done in the progress
                // display, also when a stop ended the folder loop early.
                global_var.fldrCount = global_var.ttlFlder;
            }
            // Shown once after the user loop, including after a stop.
            MessageBox.Show("Backup process is compeleted", "Office 365 Backup & Restore", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Walks one folder the same way as MsgAdminBackupSub: same date filter, subject
        /// sanitizing, name formats, collision numbering, and pause, stop and error handling. The
        /// difference is that every file name ends in .emlx. It recurses with folderPath as the new
        /// rootFolder, so the tree under global_var.savePath mirrors the mailbox folders.
        /// </summary>
        static private void EmlxAdminBackupSub(IEWSClient client, ExchangeFolderInfo folderInfo, string rootFolder, string userName)
        {
            StringBuilder stringBuilder = new StringBuilder();
            string folderPath = rootFolder + "\\" + FolderFileName(folderInfo.DisplayName);
            Directory.CreateDirectory(global_var.savePath + folderPath);
            string saveSubPath = global_var.savePath + folderPath + "\\";
            ExchangeMessageInfoCollection messageCollection = null;
            if (global_var.chkDate == true)
            {
                ExchangeQueryBuilder queryBuilder = new ExchangeQueryBuilder();
                queryBuilder.InternalDate.Before(global_var.toDate);
                queryBuilder.InternalDate.Since(global_var.frmDate);
                MailQuery query = queryBuilder.GetQuery();
                messageCollection = client.ListMessages(folderInfo.Uri, query, false);
            }
            else
            {
                messageCollection = client.ListMessages(folderInfo.Uri);
            }
            global_var.currentFilePath = folderPath;
            // Here currentSavePath is the full sanitized directory path, with its trailing
            // separator.
            global_var.currentSavePath = saveSubPath;
            global_var.currentFlder = folderInfo.DisplayName.ToString();
            global_var.msgCount = 0;
            global_var.ttlMsgCount = messageCollection.Count();

            foreach (ExchangeMessageInfo messageInfo in messageCollection)
            {
                while (global_var.pause == true)
                {
                    Application.DoEvents();
                }
                if (global_var.stop)
                {
                    break;
                }
                try
                {
                    stringBuilder.Clear();
                    string sub = messageInfo.Subject ?? "";
                    // Same filter as the .msg worker: only ASCII letters, digits, dot, underscore,
                    // space and hyphen are kept.
                    foreach (char c in sub)
                    {
                        if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '.' || c == '_' || c == ' ' || c == '-')
                        {
                            stringBuilder.Append(c);
                        }
                    }
                    // Each branch matches the .msg branch with the same nameFormat, differing only
                    // in the extension. The collision check therefore looks at existing .emlx
                    // files only, and a .msg of the same name does not raise the counter.
                    if (global_var.nameFormat == "Subject")
                    {
                        var message = client.FetchMessage(messageInfo.UniqueUri);
                        int counter = 0;
                        // If Subject.emlx exists, the first free name among Subject(1).emlx,
                        // Subject(2).emlx and so on is used.
                        if (File.Exists(saveSubPath + stringBuilder.ToString() + ".emlx"))
                        {
                            counter = 1;
                            while (File.Exists(saveSubPath + stringBuilder.ToString() + "(" + counter.ToString() + ").emlx"))
                            {
                                counter = counter + 1;
                            }
                            message.Save(saveSubPath + stringBuilder.ToString() + "(" + counter.ToString() + ").emlx");
                        }
                        else
                        {
                            message.Save(saveSubPath + stringBuilder.ToString() + ".emlx");
                        }
                        stringBuilder.Clear();
                    }
                    else if (global_var.nameFormat == "Subject +Date(DD-MM-YYYY)")
                    {
                        var message = client.FetchMessage(messageInfo.UniqueUri);
                        string subdate = message.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                        subdate = subdate.Replace("/", "-").Replace("\\", "-");
                        int counter = 0;
                        if (File.Exists(saveSubPath + stringBuilder.ToString() + "-" + subdate + ".emlx"))
                        {
                            counter = 1;
                            while (File.Exists(saveSubPath + stringBuilder.ToString() + "-" + subdate + "(" + counter.ToString() + ").emlx"))
                            {
                                counter = counter + 1;
                            }
                            message.Save(saveSubPath + stringBuilder.ToString() + "-" + subdate + "(" + counter.ToString() + ").emlx");
                        }
                        else
                        {
                            message.Save(saveSubPath + stringBuilder.ToString() + "-" + subdate + ".emlx");
                        }
                        stringBuilder.Clear();
                    }

                    else if (global_var.nameFormat == "From + Subject +(DD-MM-YYYY)")
                    {

                        // The sender segment comes from the fetched message, not the listing, and
                        // falls back to the mailbox user name when there is no address.
                        var message = client.FetchMessage(messageInfo.UniqueUri);
                        string subdate = message.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                        subdate = subdate.Replace("/", "-").Replace("\\", "-");
                        int counter = 0;
                        if (File.Exists(saveSubPath + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "-" + subdate + ".emlx"))
                        {
                            counter = 1;
                            while (File.Exists(saveSubPath + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "-" + subdate + "(" + counter.ToString() + ").emlx"))
                            {
                                counter = counter + 1;
                            }
                            message.Save(saveSubPath + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "-" + subdate + "(" + counter.ToString() + ").emlx");
                        }
                        else
                        {
                            message.Save(saveSubPath + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "-" + subdate + ".emlx");
                        }
                        stringBuilder.Clear();
                    }

                    else if (global_var.nameFormat == "From + Subject + Date(YYYY - MM - DD)")
                    {
                        var message = client.FetchMessage(messageInfo.UniqueUri);
                        string subdate = message.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                        subdate = subdate.Replace("/", "-").Replace("\\", "-");
                        int counter = 0;
                        if (File.Exists(saveSubPath + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "-" + subdate + ".emlx"))
                        {
                            counter = 1;
                            while (File.Exists(saveSubPath + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "-" + subdate + "(" + counter.ToString() + ").emlx"))
                            {
                                counter = counter + 1;
                            }
                            message.Save(saveSubPath + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "-" + subdate + "(" + counter.ToString() + ").emlx");
                        }
                        else
                        {
                            message.Save(saveSubPath + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "-" + subdate + ".emlx");
                        }
                        stringBuilder.Clear();
                    }

                    else if (global_var.nameFormat == "Date(DD - MM - YYYY) + From + Subject")
                    {
                        var message = client.FetchMessage(messageInfo.UniqueUri);
                        string subdate = message.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                        subdate = subdate.Replace("/", "-").Replace("\\", "-");
                        int counter = 0;
                        if (File.Exists(saveSubPath + subdate + "-" + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + ".emlx"))
                        {
                            counter = 1;
                            while (File.Exists(saveSubPath + subdate + "-" + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "(" + counter.ToString() + ").emlx"))
                            {
                                counter = counter + 1;
                            }
                            message.Save(saveSubPath + subdate + "-" + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "(" + counter.ToString() + ").emlx");
                        }
                        else
                        {
                            message.Save(saveSubPath + subdate + "-" + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + ".emlx");
                        }
                        stringBuilder.Clear();
                    }

                    else if (global_var.nameFormat == "Date(YYYY - MM - DD) + From + Subject")
                    {
                        var message = client.FetchMessage(messageInfo.UniqueUri);
                        string subdate = message.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                        subdate = subdate.Replace("/", "-").Replace("\\", "-");
                        int counter = 0;
                        if (File.Exists(saveSubPath + subdate + "-" + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + ".emlx"))
                        {
                            counter = 1;
                            while (File.Exists(saveSubPath + subdate + "-" + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "(" + counter.ToString() + ").emlx"))
                            {
                                counter = counter + 1;
                            }
                            message.Save(saveSubPath + subdate + "-" + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "(" + counter.ToString() + ").emlx");
                        }
                        else
                        {
                            message.Save(saveSubPath + subdate + "-" + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + ".emlx");
                        }
                        stringBuilder.Clear();
                    }

                    else if (global_var.nameFormat == "Date(MM - DD - YYYY) + From + Subject")
                    {
                        var message = client.FetchMessage(messageInfo.UniqueUri);
                        string subdate = message.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                        subdate = subdate.Replace("/", "-").Replace("\\", "-");
                        int counter = 0;
                        if (File.Exists(saveSubPath + subdate + "-" + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + ".emlx"))
                        {
                            counter = 1;
                            while (File.Exists(saveSubPath + subdate + "-" + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "(" + counter.ToString() + ").emlx"))
                            {
                                counter = counter + 1;
                            }
                            message.Save(saveSubPath + subdate + "-" + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + "(" + counter.ToString() + ").emlx");
                        }
                        else
                        {
                            message.Save(saveSubPath + subdate + "-" + (message.From?.Address ?? userName) + "-" + stringBuilder.ToString() + ".emlx");
                        }
                        stringBuilder.Clear();
                    }

                    else if (global_var.nameFormat == "Date(YYYY - MM - DD) + Subject")
                    {
                        var message = client.FetchMessage(messageInfo.UniqueUri);
                        string subdate = message.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                        subdate = subdate.Replace("/", "-").Replace("\\", "-");
                        int counter = 0;
                        if (File.Exists(saveSubPath + subdate + "-" + stringBuilder.ToString() + ".emlx"))
                        {
                            counter = 1;
                            while (File.Exists(saveSubPath + subdate + "-" + stringBuilder.ToString() + "(" + counter.ToString() + ").emlx"))
                            {
                                counter = counter + 1;
                            }
                            message.Save(saveSubPath + subdate + "-" + stringBuilder.ToString() + "(" + counter.ToString() + ").emlx");
                        }
                        else
                        {
                            message.Save(saveSubPath + subdate + "-" + stringBuilder.ToString() + ".emlx");
                        }
                        stringBuilder.Clear();
                    }

                }
                catch (Exception ex)
                {
                    // As in the .msg worker, a failed message is reported in a modal box and the
                    // loop moves on.
                    MessageBox.Show(ex.Message);
                }
                global_var.msgCount++;
            }
            // Child folders follow this folder's messages. An exception escaping a child's call
            // ends this folder's subfolder loop after one message box.
            try
            {
                if (folderInfo.ChildFolderCount > 0)
                {
                    ExchangeFolderInfoCollection subFolders = client.ListSubFolders(folderInfo.Uri);
                    foreach (ExchangeFolderInfo info in subFolders)
                    {
                        if (global_var.stop)
                        {
                            break;
                        }
                        EmlxAdminBackupSub(client, info, folderPath, userName);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Drives the MBOX backup. For each user it creates
        /// outputPath+outputName\MBOX\&lt;user&gt;\ and turns each kept top-level folder, with all
        /// its subfolders, into one mbox file named after the sanitized folder. Each folder passes
        /// through a temporary .pst: MboxAdminBackupSub gathers the tree into backupFolders, a
        /// backup call writes those folders into &lt;folder&gt;.pst, and the .pst is converted and
        /// then deleted. The two branches differ only in how the .pst is filled: BackupByDate gets
        /// the date query, while client.Backup takes the folders whole.
        /// </summary>
        public static void MboxAdminBackup()
        {
            Aspose.Email.License license = new Aspose.Email.License();
            license.SetLicense("Aspose.Email.lic");
            foreach (string User in global_var.lstbUsers)
            {

                if (global_var.stop)
                {
                    break;
                }
                global_var.userId = User;
                Directory.CreateDirectory(global_var.outputPath + global_var.outputName);
                Directory.CreateDirectory(global_var.outputPath + global_var.outputName + "\\MBOX");
                Directory.CreateDirectory(global_var.outputPath + global_var.outputName + "\\MBOX\\" + User);
                // savePathBack ends in a separator, so the sanitized folder name can be appended
                // directly.
                string savePathBack = global_var.outputPath + global_var.outputName + "\\MBOX\\" + User + "\\";
                ExchangeMailboxInfo mailInfo = global_var.client.GetMailboxInfo(User);
                ExchangeFolderInfoCollection subFolder = global_var.client.ListSubFolders(mailInfo.RootUri);
                global_var.ttlFlder = subFolder.Count;
                global_var.fldrCount = 0;

                // The date query is built once per user and reused for every folder of that user.
                if (global_var.chkDate == true)
                {
                    ExchangeQueryBuilder queryBuilder = new ExchangeQueryBuilder();
                    queryBuilder.InternalDate.Before(global_var.toDate);
                    queryBuilder.InternalDate.Since(global_var.frmDate);
                    MailQuery query = queryBuilder.GetQuery();

                    foreach (ExchangeFolderInfo folderInfo in subFolder)
                    {

                        if (global_var.stop)
                        {
                            break;
                        }
                        if (folderInfo.DisplayName.ToString() == "Calendar")
                        {
                            global_var.fldrCount++;
                            continue;
                        }
                        if (folderInfo.DisplayName.ToString() == "Contacts")
                        {
                            global_var.fldrCount++;
                            continue;
                        }
                        if (folderInfo.DisplayName.ToString() == "Files")
                        {
                            global_var.fldrCount++;
                            continue;
                        }
                        global_var.currentFilePath = User + "/" + folderInfo.DisplayName.ToString();
                        global_var.currentSavePath = global_var.outputPath + global_var.outputName + "\\MBOX\\" + folderInfo.DisplayName.ToString();
                        global_var.currentFlder = folderInfo.DisplayName.ToString();
                        // backupFolders is replaced before each folder, so the .pst holds only
                        // this folder's tree. MboxAdminBackupSub appends to it and must run before
                        // the backup reads it.
                        backupFolders = new ExchangeFolderInfoCollection();
                        MboxAdminBackupSub(global_var.client, folderInfo);
                        // The sanitized name is the base for both files, so a folder named Inbox
                        // gives Inbox.pst and Inbox.mbox in the user's directory.
                        string folderFilePath = savePathBack + FolderFileName(folderInfo.DisplayName);
                        // If filling the .pst fails, the folder is reported, counted and skipped;
                        // no .mbox is written for it, and the next folder proceeds.
                        try
                        {
                            BackupByDate(global_var.client, backupFolders, folderFilePath + ".pst", query);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                            global_var.fldrCount++;
                            continue;
                        }
                        // The writer and the .pst are disposed also when the conversion throws.
                        using (MboxStorageWriter mboxWriter = new MboxrdStorageWriter(folderFilePath + ".mbox", false))
                        {
                            // The .pst is opened only after the backup call has returned, so it
                            // holds the complete gathered tree.
                            using (PersonalStorage personalStorage = PersonalStorage.FromFile(folderFilePath + ".pst", false))
                                MailboxConverter.ConvertPersonalStorageToMbox(personalStorage, mboxWriter);
                            // The delete runs after the inner using has disposed the
                            // PersonalStorage, so the .pst is no longer held open. If the
                            // conversion throws, the delete is skipped and the exception leaves
                            // this method, because no catch surrounds this block.
                            File.Delete(folderFilePath + ".pst");
                        }
                        // Counted after the mbox is written. Skipped and failed folders are
                        // counted as well, so fldrCount climbs to ttlFlder.
                        global_var.fldrCount++;

                    }
                }
                else
                {
                    // Without a date filter, the whole gathered tree is backed up; apart from
                    // that, this loop matches the dated branch step for step.
                    foreach (ExchangeFolderInfo folderInfo in subFolder)
                    {

                        if (global_var.stop)
                        {
                            break;
                        }
                        if (folderInfo.DisplayName.ToString() == "Calendar")
                        {
                            global_var.fldrCount++;
                            continue;
                        }
                        if (folderInfo.DisplayName.ToString() == "Contacts")
                        {
                            global_var.fldrCount++;
                            continue;
                        }
                        if (folderInfo.DisplayName.ToString() == "Files")
                        {
                            global_var.fldrCount++;
                            continue;
                        }
                        global_var.currentFilePath = User + "/" + folderInfo.DisplayName.ToString();
                        global_var.currentSavePath = global_var.outputPath + global_var.outputName + "\\MBOX\\" + folderInfo.DisplayName.ToString();
                        global_var.currentFlder = folderInfo.DisplayName.ToString();
                        backupFolders = new ExchangeFolderInfoCollection();
                        MboxAdminBackupSub(global_var.client, folderInfo);
                        string folderFilePath = savePathBack + FolderFileName(folderInfo.DisplayName);
                        try
                        {
                            // BackupOptions.None passes no extra options, so the listed folders
                            // are written to the .pst as a plain backup.
                            global_var.client.Backup(backupFolders, folderFilePath + ".pst", Aspose.Email.Storage.Pst.BackupOptions.None);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                            global_var.fldrCount++;
                            continue;
                        }
                        // The writer and the .pst are disposed also when the conversion throws.
                        using (MboxStorageWriter mboxWriter = new MboxrdStorageWriter(folderFilePath + ".mbox", false))
                        {
                            using (PersonalStorage personalStorage = PersonalStorage.FromFile(folderFilePath + ".pst", false))
                                MailboxConverter.ConvertPersonalStorageToMbox(personalStorage, mboxWriter);
                            File.Delete(folderFilePath + ".pst");
                        }
                        global_var.fldrCount++;

                    }
                }

                // Marks this user's top-level folders as complete in the progress display before
                // the next user, also after a stop.
                global_var.fldrCount = global_var.ttlFlder;

            }
            // Shown once after the user loop, including when a stop ended it.
            MessageBox.Show("Backup process is compeleted", "Office 365 Backup & Restore", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        /// <summary>
        /// Gathers folderInfo and every folder below it into backupFolders in depth-first
        /// pre-order, so a parent always comes before its children, for example Inbox, Inbox/A,
        /// Inbox/A/X, Inbox/B. Unlike the per-message workers, it lists the children of every
        /// folder without checking ChildFolderCount first, leaf folders included.
        /// </summary>
        static private void MboxAdminBackupSub(IEWSClient client, ExchangeFolderInfo folderInfo)
        {

            while (global_var.pause == true)
            {
                Application.DoEvents();
            }
            try
            {
                // Adding before listing keeps a folder even when listing its children fails. The
                // catch then shows the error and returns, and the caller goes on with that
                // folder's siblings.
                backupFolders.Add(folderInfo);
                ExchangeFolderInfoCollection subFolders = client.ListSubFolders(folderInfo.Uri);

                foreach (ExchangeFolderInfo info in subFolders)
                {
                    while (global_var.pause == true)
                    {
                        Application.DoEvents();
                    }
                    // A stop ends this level's loop, and each enclosing level checks the flag
                    // before its next child, so gathering unwinds. The caller still hands the
                    // partial backupFolders to the backup.
                    if (global_var.stop)
                    {
                        break;
                    }

                    // Before each descent, ttlMsgCount is set to this folder's ChildFolderCount
                    // and msgCount to 1. The child's own loop sets them again, so they follow
                    // whichever folder is being expanded.
                    global_var.msgCount = 0;
                    global_var.ttlMsgCount = folderInfo.ChildFolderCount;
                    global_var.msgCount++;

                    MboxAdminBackupSub(client, info);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
