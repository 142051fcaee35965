using Aspose.Email;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients;
using Aspose.Email.Tools.Search;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace Office365_Backup_and_Restore
{
    partial class Conversion
    {
        /// <summary>
        /// Runs the whole export and returns only when every selected folder is done or stop is
        /// set. Failures in licensing, connecting, listing the root's folders or listing a
        /// top-level folder's messages are not caught here, so they reach the caller and end the
        /// run.
        /// </summary>
        public static void EmlBackup()
        {

            //set the license 
            License license = new License();
            // The license is applied before any other Aspose object is created or used in this
            // method.
            license.SetLicense("Aspose.Email.lic");

            //create the ouput folders
            Directory.CreateDirectory(global_var.outputPath + global_var.outputName);
            // CreateDirectory also creates missing parent directories and does nothing when the
            // directory already exists. A second run into the same output therefore keeps the
            // earlier files, and the name-collision checks in EmlBackupSub then give the new files
            // (n) suffixes.
            Directory.CreateDirectory(global_var.outputPath + global_var.outputName + @"\EML");

            //create eml folders
            global_var.savePath = global_var.outputPath + global_var.outputName + @"\EML\";
            string rootFolder = global_var.userName;
            System.IO.Directory.CreateDirectory(global_var.savePath + rootFolder);

            // create the emlfolders client 
            IEWSClient client = EWSClient.GetEWSClient("https://outlook.office365.com/ews/exchange.asmx", global_var.userName, global_var.userPass,domain);
            // ttlFlder is the number of names in folderList. fldrCount starts at zero and
            // EmlBackupSub adds one for each folder whose messages it processes, subfolders
            // included.
            global_var.ttlFlder = global_var.folderList.Count();
            global_var.fldrCount = 0;

            // retrieve the root folders.
            string rootFolderUri = client.GetMailboxInfo().RootUri;

            // retrieve list of subfolders.
            ExchangeFolderInfoCollection subFolderInfos = client.ListSubFolders(rootFolderUri);
            // Only the root's direct children are matched here. Deeper folders are reached only
            // through EmlBackupSub's recursion from a matched top-level folder, so a nested folder
            // whose top-level ancestor is not selected is never visited.
            foreach (ExchangeFolderInfo folderInfo in subFolderInfos)
            {

                // The match is an exact, case-sensitive string comparison. Each equal entry in
                // folderList starts its own EmlBackupSub call for the folder, and a name listed
                // twice therefore yields repeated copies with (n) suffixes.
                foreach (var item in global_var.folderList)
                {
                    if (item == folderInfo.DisplayName)
                    {
                        // Once stop is set, each later matching folder also reaches this check, so
                        // no further folder is started. The outer loop still runs through the
                        // remaining folder infos, but does no work for them.
                        if (global_var.stop)
                        {
                            break;
                        }
                        // These three names are skipped only at this top level, and skipping them
                        // leaves fldrCount unchanged. Folders with these names deeper in the tree
                        // are exported by EmlBackupSub like any other folder.
                        if (folderInfo.DisplayName.ToString() == "Files")
                        {
                            continue;
                        }
                        else if (folderInfo.DisplayName.ToString() == "Contacts")
                        {
                            continue;
                        }
                        else if (folderInfo.DisplayName.ToString() == "Calendar")
                        {
                            continue;
                        }
                        // EmlBackupSub sets both values again, with the path built through
                        // ToPathSegment, once it has listed the folder's messages.
                        global_var.currentFilePath = global_var.userName + "/" + folderInfo.DisplayName.ToString();
                        global_var.currentSavePath = global_var.savePath + folderInfo.DisplayName.ToString();
                        EmlBackupSub(client, folderInfo, rootFolder);
                    }
                }
            }
            // The counter is set to the total after the loop even when stop ended the run early.
            // The completion box below is shown in that case as well.
            global_var.fldrCount = global_var.ttlFlder;
            MessageBox.Show("Backup process is compeleted", "Office 365 Backup & Restore", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }


        /// <summary>
        /// Creates this folder's directory and exports its messages when its display name is in
        /// folderList. It then recurses into each child, passing its own filepath as the child's
        /// root, so a child of Inbox is saved inside Inbox's directory.
        /// </summary>
        private static void EmlBackupSub(IEWSClient client, ExchangeFolderInfo folderInfo, string rootFolder)
        {
            // Shared by all messages of the folder and cleared at the start of each message.
            StringBuilder name = new StringBuilder();
            // The directory is created before the selection check. An unselected folder on the way
            // to selected children therefore still appears, as a directory holding only those
            // children's directories.
            string filepath = rootFolder + "\\" + ToPathSegment(folderInfo.DisplayName);
            Directory.CreateDirectory(global_var.savePath + filepath);
            // The trailing backslash lets every file name below be appended directly.
            string subSavepath = global_var.savePath + filepath + "\\";
            foreach (var item in global_var.folderList)
            {
                // The message export runs once for each equal entry in folderList. With no match,
                // only the directory creation above and the child walk below take place.
                if (item == folderInfo.DisplayName)
                {

                    ExchangeMessageInfoCollection messageInfoCollection = null;
                    // With chkDate set, the listing keeps only messages whose internal date lies
                    // between frmDate and toDate; otherwise the full listing is used. A failure
                    // here lies outside both try blocks. For a child folder it lands in the
                    // parent's catch at the bottom, and for a top-level folder it leaves
                    // EmlBackup.
                    if (global_var.chkDate)
                    {
                        ExchangeQueryBuilder builder = new ExchangeQueryBuilder();
                        builder.InternalDate.Before(global_var.toDate);
                        builder.InternalDate.Since(global_var.frmDate);
                        MailQuery query = builder.GetQuery();
                        // ListMessages with query
                        messageInfoCollection = client.ListMessages(folderInfo.Uri, query, false);
                    }
                    else
                    {
                        //all mails 
                        messageInfoCollection = client.ListMessages(folderInfo.Uri);
                    }

                    int count = 0;
                    // msgCount and ttlMsgCount describe only the current folder. msgCount restarts
                    // at zero here and advances once per message, whether the save succeeded,
                    // failed or was skipped.
                    global_var.msgCount = 0;
                    global_var.currentFilePath = filepath;
                    global_var.currentSavePath = subSavepath;
                    global_var.currentFlder = folderInfo.DisplayName.ToString();
                    global_var.ttlMsgCount = messageInfoCollection.Count();

                    foreach (ExchangeMessageInfo messageInfo in messageInfoCollection)
                    {
                        // Waits until Resume or Stop clears pause. Stop is checked right after, so
                        // pressing Stop during a pause takes effect immediately.
                        while (global_var.pause)
                        {
                            Application.DoEvents();
                        }
                        if (global_var.stop)
                        {
                            break;
                        }
                        // A per-message error is shown in a message box, msgCount still
                        // advances for that message and the next message follows.
                        try
                        {

                            // Keeps only [0-9A-Za-z._ -], e.g. "Re: Q1/Q2 plan?" becomes "Re Q1Q2
                            // plan". A message with no subject gets an empty subject part.
                            string subject = messageInfo.Subject ?? "";
                            name.Clear();
                            foreach (var c in subject)
                            {
                                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') ||
                                       c == '.' || c == '_' || c == ' ' || c == '-')
                                    name.Append(c);
                            }

                            // nameFormat is matched by exact string. A value that matches none of
                            // the branches leaves the message unfetched and unsaved, while
                            // msgCount still advances for it.
                            if (global_var.nameFormat == "Subject")
                            {
                                // Each branch fetches the full message and then probes the disk
                                // for a free name: the plain name first, then (1), (2) and so on.
                                // For example, three messages with the subject Invoice give
                                // Invoice.eml, Invoice(1).eml and Invoice(2).eml.
                                MailMessage message = client.FetchMessage(messageInfo.UniqueUri);
                                int counter = 0;
                                // The check also sees files left by earlier runs, so exporting
                                // into the same directory again adds numbered copies instead of
                                // overwriting.
                                if (File.Exists(subSavepath + name.ToString() + ".eml"))
                                {
                                    counter = 1;
                                    while (File.Exists(subSavepath + name.ToString() + "(" + counter.ToString() + ").eml"))
                                    {
                                        counter++;
                                    }
                                    message.Save(subSavepath + name.ToString() + "(" + counter.ToString() + ").eml");


                                }
                                else
                                {
                                    message.Save(subSavepath + name.ToString() + ".eml");

                                }
                                count++;
                                name.Clear();
                            }
                            else if (global_var.nameFormat == "Subject +Date(DD-MM-YYYY)")
                            {
                                MailMessage message = client.FetchMessage(messageInfo.UniqueUri);
                                // "/" (kept by the invariant culture) is replaced so the date
                                // stays in the file name, e.g. "03-04-2021".
                                string date = message.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                                date = date.Replace("/", "-").Replace(@"\", "-");
                                int counter = 0;
                                // The name is the subject, a dash and the date. For example,
                                // Invoice sent on 3 April 2021 gives Invoice-03-04-2021.eml, and a
                                // second such message gives Invoice-03-04-2021(1).eml.
                                if (File.Exists(subSavepath + name.ToString() + "-" + date + ".eml"))
                                {
                                    counter = 1;
                                    while (File.Exists(subSavepath + name.ToString() + "-" + date + "(" + counter.ToString() + ").eml"))
                                    {
                                        counter++;
                                    }
                                    message.Save(subSavepath + name.ToString() + "-" + date + "(" + counter.ToString() + ").eml");

                                }
                                else
                                {
                                    message.Save(subSavepath + name.ToString() + "-" + date + ".eml");

                                }
                                count++;
                                name.Clear();
                            }
                            else if (global_var.nameFormat == "From + Subject +(DD-MM-YYYY)")
                            {
                                MailMessage message = client.FetchMessage(messageInfo.UniqueUri);
                                string date = message.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                                date = date.Replace("/", "-").Replace(@"\", "-");
                                int counter = 0;
                                // The sender's address leads the name, and the mailbox user name
                                // stands in when From or its Address is null. With the subject
                                // Invoice this gives sender-Invoice-03-04-2021.eml.
                                if (File.Exists(subSavepath + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "-" + date + ".eml"))
                                {
                                    counter = 1;
                                    while (File.Exists(subSavepath + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "-" + date + "(" + counter.ToString() + ").eml"))
                                    {
                                        counter++;
                                    }
                                    message.Save(subSavepath + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "-" + date + "(" + counter.ToString() + ").eml");

                                }
                                else

                                {
                                    message.Save(subSavepath + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "-" + date + ".eml");

                                }
                                count++;
                                name.Clear();
                            }
                            else if (global_var.nameFormat == "From + Subject + Date(YYYY - MM - DD)")
                            {
                                MailMessage message = client.FetchMessage(messageInfo.UniqueUri);
                                // The year-first pattern gives 2021-04-03 for 3 April 2021, so
                                // names with the same sender and subject sort by date.
                                string date = message.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                                date = date.Replace("/", "-").Replace(@"\", "-");
                                int counter = 0;
                                if (File.Exists(subSavepath + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "-" + date + ".eml"))
                                {
                                    counter = 1;
                                    while (File.Exists(subSavepath + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "-" + date + "(" + counter.ToString() + ").eml"))
                                    {
                                        counter++;
                                    }
                                    message.Save(subSavepath + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "-" + date + "(" + counter.ToString() + ").eml");

                                }
                                else
                                {
                                    message.Save(subSavepath + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "-" + date + ".eml");

                                }
                                count++;
                                name.Clear();
                            }
                            else if (global_var.nameFormat == "Date(DD - MM - YYYY) + From + Subject")
                            {
                                MailMessage message = client.FetchMessage(messageInfo.UniqueUri);
                                string date = message.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                                date = date.Replace("/", "-").Replace(@"\", "-");
                                int counter = 0;
                                // Here the date leads, so the same message becomes
                                // 03-04-2021-sender-Invoice.eml.
                                if (File.Exists(subSavepath + date + "-" + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + ".eml"))
                                {
                                    counter = 1;
                                    while (File.Exists(subSavepath + date + "-" + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "(" + counter.ToString() + ").eml"))
                                    {
                                        counter++;
                                    }
                                    message.Save(subSavepath + date + "-" + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "(" + counter.ToString() + ").eml");

                                }
                                else
                                {
                                    message.Save(subSavepath + date + "-" + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + ".eml");

                                }
                                count++;
                                name.Clear();
                            }
                            else if (global_var.nameFormat == "Date(YYYY - MM - DD) + From + Subject")
                            {
                                MailMessage message = client.FetchMessage(messageInfo.UniqueUri);
                                string date = message.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                                date = date.Replace("/", "-").Replace(@"\", "-");
                                int counter = 0;
                                // A leading year-first date makes the names sort by date across
                                // senders, for example 2021-04-03-sender-Invoice.eml.
                                if (File.Exists(subSavepath + date + "-" + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + ".eml"))
                                {
                                    counter = 1;
                                    while (File.Exists(subSavepath + date + "-" + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "(" + counter.ToString() + ").eml"))
                                    {
                                        counter++;
                                    }
                                    message.Save(subSavepath + date + "-" + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "(" + counter.ToString() + ").eml");

                                }
                                else
                                {
                                    message.Save(subSavepath + date + "-" + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + ".eml");

                                }
                                count++;
                                name.Clear();
                            }
                            else if (global_var.nameFormat == "Date(MM - DD - YYYY) + From + Subject")
                            {
                                MailMessage message = client.FetchMessage(messageInfo.UniqueUri);
                                // The month comes first here, so 3 April 2021 gives 04-03-2021.
                                string date = message.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                                date = date.Replace("/", "-").Replace(@"\", "-");
                                int counter = 0;
                                if (File.Exists(subSavepath + date + "-" + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + ".eml"))
                                {
                                    counter = 1;
                                    while (File.Exists(subSavepath + date + "-" + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "(" + counter.ToString() + ").eml"))
                                    {
                                        counter++;
                                    }
                                    message.Save(subSavepath + date + "-" + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "(" + counter.ToString() + ").eml");

                                }
                                else
                                {
                                    message.Save(subSavepath + date + "-" + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + ".eml");

                                }
                                count++;
                                name.Clear();
                            }
                            else if (global_var.nameFormat == "Date(YYYY - MM - DD) + Subject")
                            {
                                MailMessage message = client.FetchMessage(messageInfo.UniqueUri);
                                string date = message.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                                date = date.Replace("/", "-").Replace(@"\", "-");
                                int counter = 0;
                                // There is no sender part, so messages with the same subject on
                                // the same day share the base name 2021-04-03-Invoice and take
                                // numbered suffixes.
                                if (File.Exists(subSavepath + date + "-" + name.ToString() + ".eml"))
                                {
                                    counter = 1;
                                    while (File.Exists(subSavepath + date + "-" + name.ToString() + "(" + counter.ToString() + ").eml"))
                                    {
                                        counter++;
                                    }
                                    message.Save(subSavepath + date + "-" + name.ToString() + "(" + counter.ToString() + ").eml");

                                }
                                else
                                {
                                    message.Save(subSavepath + date + "-" + name.ToString() + ".eml");

                                }
                                count++;
                                name.Clear();
                            }

                        }
                        catch (Exception ex)
                        {
                            // The box shows only the exception text and is modal, so the loop
                            // waits until it is closed before the next message.
                            MessageBox.Show(ex.Message);
                        }
                        global_var.msgCount++;
                    }
                    // Counted once per processed match, also when stop ended the message loop
                    // early.
                    global_var.fldrCount++;

                }
            }

            try
            {
                // ChildFolderCount is checked first, so a folder that reports no children needs no
                // listing call.
                if (folderInfo.ChildFolderCount > 0)
                {
                    ExchangeFolderInfoCollection exchangeFolderInfos = client.ListSubFolders(folderInfo.Uri);
                    foreach (ExchangeFolderInfo exchangeFolderInfo in exchangeFolderInfos)
                    {
                        // With stop set, no further child is entered. A child already running has
                        // already reacted to stop in its own loops.
                        if (global_var.stop)
                        {
                            break;
                        }
                        // The child's root is this folder's filepath, so its directory nests one
                        // level deeper inside this one.
                        EmlBackupSub(client, exchangeFolderInfo, filepath);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from listing the children, or one escaping a child's call such as
                // its message listing, is shown here. It ends this folder's walk, so the remaining
                // siblings are skipped, but the caller carries on.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
