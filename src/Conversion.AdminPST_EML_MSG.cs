/*
 * Backs up the mailboxes listed in global_var.lstbUsers from an Exchange client into one of three
 * disk layouts: one PST file per user, or per-user directory trees of EML or MSG files. Each
 * public entry point sets the Aspose license, then walks each user's top-level folders, skipping
 * some by display name, and hands each kept folder to a recursive helper. The helper lists
 * messages (optionally filtered by internal date), then fetches and writes each one. Every loop
 * shares global_var: it polls stop and pause, updates the folder and message counters, and
 * publishes the current paths. Application.DoEvents keeps the UI responsive while the work runs on
 * its thread.
 */
using Aspose.Email;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Tools.Search;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Office365_Backup_and_Restore
{
    //Conversion
    internal partial class Conversion
    {
        /// <summary>
        /// Writes every kept folder of each selected user into "&lt;user&gt;.pst" under the PST
        /// output directory, optionally splitting the finished file into parts of a chosen size.
        /// </summary>
        public static void PstAdminBackup()
        {
            //Set Aspose Email License
            Aspose.Email.License license = new Aspose.Email.License();
            // The license is set at the start of each entry point, before any other Aspose object
            // is used in this run.
            license.SetLicense("Aspose.Email.lic");

            //get selected users from list
            foreach (string user in global_var.lstbUsers)
            {
                // Stop is checked before each user. A stop leaves later users untouched, and the
                // completion box below still appears.
                if (global_var.stop == true)
                {
                    break;
                }
                //Assign user
                global_var.userId = user;

                //Create output folder
                System.IO.Directory.CreateDirectory(global_var.outputPath + global_var.outputName);

                //Create Root folder for Pst Backup
                System.IO.Directory.CreateDirectory(global_var.outputPath + global_var.outputName + @"\PST\");
                // savePath is shared state: PstAdminBackupSub reads it to build the progress paths
                // for nested folders.
                global_var.savePath = global_var.outputPath + global_var.outputName + @"\PST\";

                //Create Pst
                PersonalStorage personalStorage = PersonalStorage.Create(global_var.savePath + user + ".pst", FileFormatVersion.Unicode);
                //Get Mailbox Info
                ExchangeMailboxInfo mailboxInfo = null;
                // One variable is reused for every top-level folder, and each time it is reset by
                // the lookup or creation below.
                FolderInfo pstFolder = null;

                mailboxInfo = global_var.client.GetMailboxInfo(user);
                // Only the direct children of the mailbox root are listed here; deeper levels come
                // from the recursive helper.
                ExchangeFolderInfoCollection fldrs = global_var.client.ListSubFolders(mailboxInfo.RootUri);
                //Find Totals Folders
                global_var.ttlFlder = fldrs.Count;
                // ttlFlder counts every top-level folder, skipped ones included, so each skip
                // branch below also advances fldrCount to keep progress reaching the total.
                global_var.fldrCount = 0;
                foreach (ExchangeFolderInfo exchangeFolderInfo in fldrs)
                {
                    if (global_var.stop == true)
                    {
                        break;
                    }
                    // currentFlder is set before the skip test, so a skipped folder's name is
                    // shown briefly as well.
                    global_var.currentFlder = exchangeFolderInfo.DisplayName;
                    //Skip contact, calendar and file folders
                    if (exchangeFolderInfo.DisplayName.Contains("Contact"))
                    {
                        // Contains matches substrings, so a name such as "Team Calendar" or
                        // "Contacts" is skipped as well. The EML and MSG paths test for exact
                        // names instead.
                        global_var.fldrCount++;
                        continue;
                    }
                    else if (exchangeFolderInfo.DisplayName.Contains("Calendar"))
                    {
                        global_var.fldrCount++;
                        continue;
                    }
                    else if (exchangeFolderInfo.DisplayName.Contains("Files"))
                    {
                        global_var.fldrCount++;
                        continue;
                    }
                    // msgCount restarts for each folder, so progress shows the position within the
                    // current folder, not within the mailbox.
                    global_var.msgCount = 0;
                    //Get Folder
                    pstFolder = personalStorage.RootFolder.GetSubFolder(exchangeFolderInfo.DisplayName);
                    // PST folders are matched by display name, so two Exchange folders with the
                    // same name at this level both fill one PST folder.
                    if (pstFolder == null)
                    {
                        global_var.currentFlder = exchangeFolderInfo.DisplayName;
                        pstFolder = personalStorage.RootFolder.AddSubFolder(exchangeFolderInfo.DisplayName);
                    }
                    // Nothing in this method writes to these two paths; they only describe the
                    // folder being processed, while the messages go into the .pst.
                    global_var.currentFilePath = global_var.userId + @"\" + pstFolder.RetrieveFullPath();
                    global_var.currentSavePath = global_var.savePath + global_var.userId + @"\" + pstFolder.RetrieveFullPath();
                    // Pumping UI messages here lets the window repaint and lets the stop and pause
                    // flags change between folders.
                    Application.DoEvents();

                    //List All Message
                    ExchangeMessageInfoCollection messageInfoCollection = null;
                    // When chkDate is set, only messages whose internal date falls between frmDate
                    // and toDate are listed, with both conditions combined in one query.
                    if (global_var.chkDate == true)
                    {
                        //Use Query Builder to Filter Messages based on Internal Date
                        ExchangeQueryBuilder builder = new ExchangeQueryBuilder();
                        builder.InternalDate.Before(global_var.toDate);
                        builder.InternalDate.Since(global_var.frmDate);
                        MailQuery query = builder.GetQuery();
                        messageInfoCollection = global_var.client.ListMessages(exchangeFolderInfo.Uri, query, false);
                    }
                    else
                    {
                        messageInfoCollection = global_var.client.ListMessages(exchangeFolderInfo.Uri);
                    }
                    // ttlMsgCount is the size of the listed (possibly filtered) set, matching what
                    // msgCount counts up to.
                    global_var.ttlMsgCount = messageInfoCollection.Count;
                    foreach (ExchangeMessageInfo messageInfo in messageInfoCollection)
                    {
                        if (global_var.stop == true)
                        {
                            break;
                        }
                        // Pause busy-waits while pumping UI messages. Stop is checked only before
                        // this wait, so a stop issued during a pause takes effect one message
                        // after the pause is cleared.
                        while (global_var.pause == true)
                        {
                            Application.DoEvents();
                        }
                        // A message that fails to fetch or convert is reported in a box, and the
                        // loop goes on. The counter below still advances, so progress counts
                        // attempted messages, not saved ones.
                        try
                        {
                            //Get Message
                            MailMessage message = global_var.client.FetchMessage(messageInfo.UniqueUri);
                            //Add message to personal folder
                            pstFolder.AddMessage(MapiMessage.FromMailMessage(message));

                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                        global_var.msgCount++;
                    }
                    //Recursive search for subfolder
                    if (exchangeFolderInfo.ChildFolderCount > 0)
                    {
                        // Recursion runs only when the server reports child folders, so leaf
                        // folders avoid an extra ListSubFolders call.
                        PstAdminBackupSub(pstFolder, exchangeFolderInfo, personalStorage, global_var.client);
                    }
                    // Only top-level folders advance fldrCount; nested folders processed by the
                    // helper do not.
                    global_var.fldrCount++;
                }
                // The storage is disposed before the size check, so the file is closed and its
                // length on disk is final before it is measured and reopened.
                personalStorage.Dispose();
                if (global_var.split == true)
                {
                    long chunksize = 0;

                    //Get Pst file size to split
                    FileInfo finfo = new FileInfo(global_var.savePath + user + ".pst");
                    long fileSize = finfo.Length;

                    //Calculate split sizes in bytes
                    if (global_var.splitSize.Contains("MB"))
                    {
                        // "500 MB" becomes "500 " after the replace, and Convert.ToInt32 accepts
                        // the trailing space, giving 500 × 1048576 = 524,288,000 bytes. The L
                        // suffix keeps the product a long.
                        chunksize = Convert.ToInt32(global_var.splitSize.Replace(" MB", " ")) * (1048576L);
                    }
                    else if (global_var.splitSize.Contains("GB"))
                    {
                        // "2 GB" gives 2 × 1073741824 = 2,147,483,648 bytes, which would overflow
                        // an int; the long multiplier avoids that.
                        chunksize = Convert.ToInt32(global_var.splitSize.Replace(" GB", " ")) * (1073741824L);
                    }
                    // A file smaller than one chunk is left whole; otherwise it is split and the
                    // original is removed.
                    if (fileSize >= chunksize)
                    {
                        string filePath = global_var.savePath + user + ".pst";
                        using (PersonalStorage pst = PersonalStorage.FromFile(filePath))
                        {
                            // SplitInto writes the parts into the same PST directory as the source
                            // file.
                            pst.SplitInto(chunksize, global_var.savePath);
                        }
                        // The source file is deleted only after the using block has closed it,
                        // leaving just the parts.
                        File.Delete(global_var.savePath + user + ".pst");
                    }
                }
                // Forcing fldrCount to the total makes progress show this user as complete, even
                // when the folder loop ended early on stop.
                global_var.fldrCount = global_var.ttlFlder;
            }
            // Shown once, after all users, whether the run finished or was stopped.
            MessageBox.Show("Backup process is compeleted", "Office 365 Backup & Restore", MessageBoxButtons.OK, MessageBoxIcon.Information);

        }

        //function included backup sub folder for pst
        private static void PstAdminBackupSub(FolderInfo pstFolder, ExchangeFolderInfo folderInfo, PersonalStorage personalStorage, IEWSClient client)
        {
            // Mirrors one Exchange folder's subtree into the PST below pstFolder. The tree is
            // walked depth first, and folders are matched by display name.
            ExchangeFolderInfoCollection fldrs = client.ListSubFolders(folderInfo.Uri);
            // parentFolder keeps the parent PST folder fixed, while pstFolder is reassigned to each child
            // in turn.
            FolderInfo parentFolder = pstFolder;
            // Each child is handled fully, including its own subtree, before the next sibling
            // starts.
            foreach (ExchangeFolderInfo folder in fldrs)
            {
                // The counter is reset before the stop check, so a stop leaves msgCount at zero.
                global_var.msgCount = 0;
                if (global_var.stop == true)
                {
                    break;
                }
                // Lookup then add: an existing PST folder of the same name is reused, so repeated
                // names under one parent share a folder.
                FolderInfo existingFolder = parentFolder.GetSubFolder(folder.DisplayName);
                if (existingFolder == null)
                {
                    pstFolder = parentFolder.AddSubFolder(folder.DisplayName);
                }
                else
                {
                    pstFolder = parentFolder.GetSubFolder(folder.DisplayName);
                }
                // Same progress paths as the top level, built from the PST folder's full path
                // inside the storage.
                global_var.currentFilePath = global_var.userId + @"\" + pstFolder.RetrieveFullPath();
                global_var.currentSavePath = global_var.savePath + global_var.userId + @"\" + pstFolder.RetrieveFullPath();
                Application.DoEvents();


                //List Files
                ExchangeMessageInfoCollection messageInfoCollection = null;
                // Same internal-date filter as the top level, rebuilt for each folder.
                if (global_var.chkDate == true)
                {
                    //Use Query Builder to Filter Messages based on Internal Date
                    ExchangeQueryBuilder builder = new ExchangeQueryBuilder();
                    builder.InternalDate.Before(global_var.toDate);
                    builder.InternalDate.Since(global_var.frmDate);
                    MailQuery query = builder.GetQuery();
                    messageInfoCollection = client.ListMessages(folder.Uri, query, false);
                }
                else
                {
                    messageInfoCollection = client.ListMessages(folder.Uri);
                }

                global_var.ttlMsgCount = messageInfoCollection.Count;
                foreach (ExchangeMessageInfo messageInfo in messageInfoCollection)
                {
                    if (global_var.stop == true)
                    {
                        break;
                    }
                    while (global_var.pause == true)
                    {
                        Application.DoEvents();
                    }
                    // As at the top level, a failure is shown in a box and the counter below still
                    // advances.
                    try
                    {
                        //Get Message
                        MailMessage message = client.FetchMessage(messageInfo.UniqueUri);

                        //Add message to personal folder
                        pstFolder.AddMessage(MapiMessage.FromMailMessage(message));

                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                    global_var.msgCount++;
                }
                //Recursive search for subfolder
                if (folder.ChildFolderCount > 0)
                {
                    // The child PST folder is passed as the new parent, so deeper Exchange folders
                    // nest under it in the PST.
                    PstAdminBackupSub(pstFolder, folder, personalStorage, client);
                }
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Saves each selected user's kept folders as .eml files under "EML\&lt;user&gt;\", with
        /// one directory per mailbox folder.
        /// </summary>
        public static void EmlAdminBackup()
        {
            Aspose.Email.License license = new Aspose.Email.License();
            license.SetLicense("Aspose.Email.lic");

            //get all selected users from List
            foreach (string user in global_var.lstbUsers)
            {
                if (global_var.stop == true)
                {
                    break;
                }
                //get username
                global_var.userId = user;
                //Create output folder
                System.IO.Directory.CreateDirectory(global_var.outputPath + global_var.outputName);
                //create root directory
                System.IO.Directory.CreateDirectory(global_var.outputPath + global_var.outputName + @"\EML");
                // The trailing separator matters: relative paths such as "<user>\Inbox" are
                // appended to savePath directly.
                global_var.savePath = global_var.outputPath + global_var.outputName + @"\EML\";
                //User's Directory
                string rootFolder = user;
                // The user name itself is the relative root that EmlAdminBackupSub extends with
                // folder names.
                System.IO.Directory.CreateDirectory(global_var.savePath + rootFolder);

                //get all folders and sub folders
                ExchangeMailboxInfo info = global_var.client.GetMailboxInfo(user);
                ExchangeFolderInfoCollection folderInfos = global_var.client.ListSubFolders(info.RootUri);
                // As in the PST path, skipped folders still count toward ttlFlder.
                global_var.ttlFlder = folderInfos.Count;
                global_var.fldrCount = 0;
                foreach (ExchangeFolderInfo folderInfo in folderInfos)
                {
                    if (global_var.stop == true)
                    {
                        break;
                    }
                    // Unlike the PST path, only the exact names "Calendar", "Contacts" and "Files"
                    // are skipped.
                    if (folderInfo.DisplayName.ToString() == "Calendar")
                    {
                        global_var.fldrCount++;
                        continue;
                    }
                    else if (folderInfo.DisplayName.ToString() == "Contacts")
                    {
                        global_var.fldrCount++;
                        continue;
                    }
                    else if (folderInfo.DisplayName.ToString() == "Files")
                    {
                        global_var.fldrCount++;
                        continue;
                    }
                    // These values are overwritten by EmlAdminBackupSub as soon as it lists the
                    // folder's messages.
                    global_var.currentFilePath = user + @"/" + folderInfo.DisplayName.ToString();
                    global_var.currentSavePath = global_var.savePath + folderInfo.DisplayName.ToString();
                    global_var.ttlFlder = folderInfos.Count;
                    // No try surrounds this call, so an exception that escapes the helper's own
                    // handlers ends this method.
                    EmlAdminBackupSub(global_var.client, folderInfo, rootFolder, user);
                    global_var.fldrCount++;
                }
                // Forces progress to complete for this user even after a stop.
                global_var.fldrCount = global_var.ttlFlder;
            }
            MessageBox.Show("Backup process is compeleted", "Office 365 Backup & Restore", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        //function eml backup, sub folder included
        private static void EmlAdminBackupSub(IEWSClient client, ExchangeFolderInfo folderInfo, string rootFolder, string userName)
        {
            // One builder holds the cleaned subject. It is cleared at the start of each message, so
            // a message that failed or matched no naming branch leaves nothing in the next name.
            StringBuilder newSubject = new StringBuilder();
            // The relative path grows by one sanitized segment per level: for user "u1" and folder
            // "Inbox" it is "u1\Inbox", and a child "Old" becomes "u1\Inbox\Old".
            string subFolder = rootFolder + "\\" + ToFolderSegment(folderInfo.DisplayName);
            // CreateDirectory also creates missing parents and does nothing if the directory
            // exists.
            System.IO.Directory.CreateDirectory(global_var.savePath + subFolder);
            string savePath = global_var.savePath + subFolder + @"\";
            //Fetch Messages
            ExchangeMessageInfoCollection messageInfoCollection = null;
            // The internal-date filter and the listing are outside any try here, so a failure
            // propagates to the caller: the parent's subfolder handler, or EmlAdminBackup for a
            // top-level folder.
            if (global_var.chkDate == true)
            {
                Aspose.Email.Clients.Exchange.ExchangeQueryBuilder search = new Aspose.Email.Clients.Exchange.ExchangeQueryBuilder();
                search.InternalDate.Before(global_var.toDate);
                search.InternalDate.Since(global_var.frmDate);

                Aspose.Email.Tools.Search.MailQuery query = search.GetQuery();
                messageInfoCollection = client.ListMessages(folderInfo.Uri, query, false);
            }
            else
            {
                messageInfoCollection = client.ListMessages(folderInfo.Uri);
            }
            global_var.currentFilePath = subFolder;
            global_var.currentSavePath = savePath;
            global_var.currentFlder = folderInfo.DisplayName.ToString();
            // Count() is the LINQ extension over the collection, giving the same total the loop
            // walks.
            global_var.ttlMsgCount = messageInfoCollection.Count();
            global_var.msgCount = 0;
            //export eml
            foreach (ExchangeMessageInfo messageInfo in messageInfoCollection)
            {
                // Here pause is waited out before stop is checked, so a stop given during a pause
                // takes effect as soon as the pause ends.
                while (global_var.pause == true)
                {
                    Application.DoEvents();
                }
                if (global_var.stop == true)
                {
                    break;
                }
                try
                {
                    //Clean Subject
                    newSubject.Clear();
                    // A null subject is treated as empty.
                    string cSubject = messageInfo.Subject ?? "";
                    for (int i = 0; i < cSubject.Length; i++)
                    {
                        char ch = cSubject[i];
                        // Only ASCII letters, digits, '.', '_', space and '-' survive; all else is
                        // dropped. "Re: Q3/Q4 plan!" becomes "Re Q3Q4 plan".
                        bool alphanumeric = (ch >= '0' && ch <= '9') || (ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || ch == '.' || ch == '_' || ch == ' ' || ch == '-';
                        if (alphanumeric)
                        {
                            newSubject.Append(ch);
                        }
                    }

                    // nameFormat is compared to exact strings. A value matching no branch saves
                    // nothing for the message, which is still counted.
                    if (global_var.nameFormat == "Subject")
                    {
                        // The full message is fetched only inside a branch, after the name part
                        // from the listing has been cleaned.
                        Aspose.Email.MailMessage msg = client.FetchMessage(messageInfo.UniqueUri);
                        int counter = 0;
                        // Collision handling: if "Report.eml" and "Report(1).eml" exist, the loop
                        // tries 1, then 2, and saves "Report(2).eml". A file created between the
                        // check and the save is not seen.
                        if (File.Exists(savePath + newSubject.ToString() + ".eml"))
                        {
                            counter = 1;
                            while (File.Exists(savePath + newSubject.ToString() + "(" + counter.ToString() + ").eml"))
                            {
                                counter++;
                            }
                            msg.Save(savePath + newSubject.ToString() + "(" + counter.ToString() + ").eml");
                        }
                        else
                        {
                            msg.Save(savePath + newSubject.ToString() + ".eml");
                        }
                        newSubject.Clear();
                    }
                    else if (global_var.nameFormat == "Subject +Date(DD-MM-YYYY)")
                    {
                        Aspose.Email.MailMessage msg = client.FetchMessage(messageInfo.UniqueUri);
                        // With the invariant culture '/' stays '/', and is then replaced by '-'.
                        // Day 5 of month 3 gives "05-03-" followed by the four-digit year.
                        string newdate = msg.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                        newdate = newdate.Replace("/", "-").Replace(@"\", "-");
                        int counter = 0;
                        // Same collision scheme, with "-" and the date after the subject:
                        // "Report-05-03-<year>.eml", then "(1)", "(2)" and so on.
                        if (File.Exists(savePath + newSubject.ToString() + "-" + newdate + ".eml"))
                        {
                            counter = 1;
                            while (File.Exists(savePath + newSubject.ToString() + "-" + newdate + "(" + counter.ToString() + ").eml"))
                            {
                                counter++;
                            }
                            msg.Save(savePath + newSubject.ToString() + "-" + newdate + "(" + counter.ToString() + ").eml");
                        }
                        else
                        {
                            msg.Save(savePath + newSubject.ToString() + "-" + newdate + ".eml");
                        }
                        newSubject.Clear();
                    }
                    else if (global_var.nameFormat == "From + Subject +(DD-MM-YYYY)")
                    {
                        Aspose.Email.MailMessage msg = client.FetchMessage(messageInfo.UniqueUri);
                        string newdate = msg.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                        newdate = newdate.Replace("/", "-").Replace(@"\", "-");
                        int counter = 0;
                        // If the sender or its address is null, the mailbox user name stands in,
                        // so the name never starts with an empty sender part.
                        if (File.Exists(savePath + (msg.From?.Address ?? userName) + "-" + newSubject.ToString() + "-" + newdate + ".eml"))
                        {
                            counter = 1;
                            while (File.Exists(savePath + (msg.From?.Address ?? userName) + "-" + newSubject.ToString() + "-" + newdate + "(" + counter.ToString() + ").eml"))
                            {
                                counter++;
                            }
                            msg.Save(savePath + (msg.From?.Address ?? userName) + "-" + newSubject.ToString() + "-" + newdate + "(" + counter.ToString() + ").eml");
                        }
                        else
                        {
                            msg.Save(savePath + (msg.From?.Address ?? userName) + "-" + newSubject.ToString() + "-" + newdate + ".eml");
                        }
                        newSubject.Clear();
                    }
                    else if (global_var.nameFormat == "From + Subject + Date(YYYY - MM - DD)")
                    {
                        Aspose.Email.MailMessage msg = client.FetchMessage(messageInfo.UniqueUri);
                        // With "yyyy/MM/dd", day 5 of month 3 gives the four-digit year followed
                        // by "-03-05", so names sort by date.
                        string newdate = msg.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                        newdate = newdate.Replace("/", "-").Replace(@"\", "-");
                        int counter = 0;
                        if (File.Exists(savePath + (msg.From?.Address ?? userName) + "-" + newSubject.ToString() + "-" + newdate + ".eml"))
                        {
                            counter = 1;
                            while (File.Exists(savePath + (msg.From?.Address ?? userName) + "-" + newSubject.ToString() + "-" + newdate + "(" + counter.ToString() + ").eml"))
                            {
                                counter++;
                            }
                            msg.Save(savePath + (msg.From?.Address ?? userName) + "-" + newSubject.ToString() + "-" + newdate + "(" + counter.ToString() + ").eml");
                        }
                        else
                        {
                            msg.Save(savePath + (msg.From?.Address ?? userName) + "-" + newSubject.ToString() + "-" + newdate + ".eml");
                        }
                        newSubject.Clear();
                    }
                    else if (global_var.nameFormat == "Date(DD - MM - YYYY) + From + Subject")
                    {
                        Aspose.Email.MailMessage msg = client.FetchMessage(messageInfo.UniqueUri);
                        string newdate = msg.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                        newdate = newdate.Replace("/", "-").Replace(@"\", "-");
                        int counter = 0;
                        // Date first, then sender, then subject; the collision suffix goes just
                        // before ".eml".
                        if (File.Exists(savePath + newdate + "-" + (msg.From?.Address ?? userName) + "-" + newSubject.ToString() + ".eml"))
                        {
                            counter = 1;
                            while (File.Exists(savePath + newdate + "-" + (msg.From?.Address ?? userName) + "-" + newSubject.ToString() + "(" + counter.ToString() + ").eml"))
                            {
                                counter++;
                            }
                            msg.Save(savePath + newdate + "-" + (msg.From?.Address ?? userName) + "-" + newSubject.ToString() + "(" + counter.ToString() + ").eml");
                        }
                        else
                        {
                            msg.Save(savePath + newdate + "-" + (msg.From?.Address ?? userName) + "-" + newSubject.ToString() + ".eml");
                        }
                        newSubject.Clear();
                    }
                    else if (global_var.nameFormat == "Date(YYYY - MM - DD) + From + Subject")
                    {
                        Aspose.Email.MailMessage msg = client.FetchMessage(messageInfo.UniqueUri);
                        string newdate = msg.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                        newdate = newdate.Replace("/", "-").Replace(@"\", "-");
                        int counter = 0;
                        if (File.Exists(savePath + newdate + "-" + (msg.From?.Address ?? userName) + "-" + newSubject.ToString() + ".eml"))
                        {
                            counter = 1;
                            while (File.Exists(savePath + newdate + "-" + (msg.From?.Address ?? userName) + "-" + newSubject.ToString() + "(" + counter.ToString() + ").eml"))
                            {
                                counter++;
                            }
                            msg.Save(savePath + newdate + "-" + (msg.From?.Address ?? userName) + "-" + newSubject.ToString() + "(" + counter.ToString() + ").eml");
                        }
                        else
                        {
                            msg.Save(savePath + newdate + "-" + (msg.From?.Address ?? userName) + "-" + newSubject.ToString() + ".eml");
                        }
                        newSubject.Clear();

                    }
                    else if (global_var.nameFormat == "Date(MM - DD - YYYY) + From + Subject")
                    {
                        Aspose.Email.MailMessage msg = client.FetchMessage(messageInfo.UniqueUri);
                        // "MM/dd/yyyy" puts the month first: day 5 of month 3 gives "03-05-"
                        // followed by the year.
                        string newdate = msg.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                        newdate = newdate.Replace("/", "-").Replace(@"\", "-");
                        int counter = 0;
                        if (File.Exists(savePath + newdate + "-" + (msg.From?.Address ?? userName) + "-" + newSubject.ToString() + ".eml"))
                        {
                            counter = 1;
                            while (File.Exists(savePath + newdate + "-" + (msg.From?.Address ?? userName) + "-" + newSubject.ToString() + "(" + counter.ToString() + ").eml"))
                            {
                                counter++;
                            }
                            msg.Save(savePath + newdate + "-" + (msg.From?.Address ?? userName) + "-" + newSubject.ToString() + "(" + counter.ToString() + ").eml");
                        }
                        else
                        {
                            msg.Save(savePath + newdate + "-" + (msg.From?.Address ?? userName) + "-" + newSubject.ToString() + ".eml");
                        }
                        newSubject.Clear();
                    }
                    else if (global_var.nameFormat == "Date(YYYY - MM - DD) + Subject")
                    {
                        Aspose.Email.MailMessage msg = client.FetchMessage(messageInfo.UniqueUri);
                        string newdate = msg.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                        newdate = newdate.Replace("/", "-").Replace(@"\", "-");
                        int counter = 0;
                        // This format leaves out the sender, so messages on one day with the same
                        // cleaned subject rely on the counter to stay distinct.
                        if (File.Exists(savePath + newdate + "-" + newSubject.ToString() + ".eml"))
                        {
                            counter = 1;
                            while (File.Exists(savePath + newdate + "-" + newSubject.ToString() + "(" + counter.ToString() + ").eml"))
                            {
                                counter++;
                            }
                            msg.Save(savePath + newdate + "-" + newSubject.ToString() + "(" + counter.ToString() + ").eml");
                        }
                        else
                        {
                            msg.Save(savePath + newdate + "-" + newSubject.ToString() + ".eml");
                        }
                        newSubject.Clear();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                // A failed message is reported in a box and still counted.
                global_var.msgCount++;
            }
            // This try covers the subfolder walk. An exception from listing, or one escaping a
            // child's own listing step, shows a box and ends the walk of this folder's remaining
            // children.
            try
            {
                //Recursive search for subfolder
                if (folderInfo.ChildFolderCount > 0)
                {
                    // The children are listed only when the server reports some, which saves a
                    // call for leaf folders.
                    ExchangeFolderInfoCollection folderInfos = client.ListSubFolders(folderInfo.Uri);
                    foreach (ExchangeFolderInfo exchangeFolderInfo in folderInfos)
                    {
                        if (global_var.stop == true)
                        {
                            break;
                        }
                        // Passing subFolder as the new root places each child's directory inside
                        // this folder's directory.
                        EmlAdminBackupSub(client, exchangeFolderInfo, subFolder, userName);
                    }
                }
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
            }
        }

        //turn a mailbox folder name into a single directory name
        private static string ToFolderSegment(string name)
        {
            // Each character that Windows forbids in a file name, such as '\', '/' or ':', becomes
            // '_', so a folder name cannot add extra directory levels.
            char[] invalid = Path.GetInvalidFileNameChars();
            StringBuilder segment = new StringBuilder();
            // A null name is treated as empty and gives an empty segment.
            foreach (char ch in name ?? string.Empty)
            {
                segment.Append(Array.IndexOf(invalid, ch) >= 0 ? '_' : ch);
            }
            string result = segment.ToString();
            // A name made only of dots and spaces, such as "..", would refer to the parent
            // directory, so its dots become underscores: ".." gives "__" and ". ." gives "_ _".
            if (result.Length > 0 && result.Trim('.', ' ').Length == 0)
            {
                result = result.Replace('.', '_');
            }
            return result;
        }

        /// <summary>
        /// Sets up the same per-user layout as the EML backup, but under an "MSG" directory, and
        /// hands each kept folder to MsgAdminBackupSub.
        /// </summary>
        public static void MsgAdminBackup()
        {
            Aspose.Email.License license = new Aspose.Email.License();
            license.SetLicense("Aspose.Email.lic");

            //get all selected users from List
            foreach (string user in global_var.lstbUsers)
            {
                if (global_var.stop == true)
                {
                    break;
                }
                //get username
                global_var.userId = user;

                //Create output folder
                System.IO.Directory.CreateDirectory(global_var.outputPath + global_var.outputName);

                //create root directory
                System.IO.Directory.CreateDirectory(global_var.outputPath + global_var.outputName + @"\MSG");
                global_var.savePath = global_var.outputPath + global_var.outputName + @"\MSG\";
                string rootFolder = user;
                // The user directory is created up front, with the user name as the relative root
                // passed to the helper.
                System.IO.Directory.CreateDirectory(global_var.savePath + rootFolder);

                //get all folders and sub folders
                ExchangeMailboxInfo info = global_var.client.GetMailboxInfo(user);
                ExchangeFolderInfoCollection folderInfos = global_var.client.ListSubFolders(info.RootUri);
                // Skipped folders count toward the total here too, and each skip advances
                // fldrCount.
                global_var.ttlFlder = folderInfos.Count;
                global_var.fldrCount = 0;
                foreach (ExchangeFolderInfo folderInfo in folderInfos)
                {
                    if (global_var.stop == true)
                    {
                        break;
                    }
                    // As in the EML path, only these exact display names are skipped.
                    if (folderInfo.DisplayName.ToString() == "Calendar")
                    {
                        global_var.fldrCount++;
                        continue;
                    }
                    else if (folderInfo.DisplayName.ToString() == "Contacts")
                    {
                        global_var.fldrCount++;
                        continue;
                    }
                    else if (folderInfo.DisplayName.ToString() == "Files")
                    {
                        global_var.fldrCount++;
                        continue;
                    }
                    // Unlike the EML path, this progress path uses a backslash separator, and
                    // currentFlder is also set before the helper runs.
                    global_var.currentFilePath = user + @"\" + folderInfo.DisplayName.ToString();
                    global_var.currentSavePath = global_var.savePath + folderInfo.DisplayName.ToString();
                    global_var.currentFlder = folderInfo.DisplayName.ToString();
                    MsgAdminBackupSub(global_var.client, folderInfo, rootFolder, user);
                    global_var.fldrCount++;
                }
                // Forces progress to the total for this user, even when the loop ended on stop.
                global_var.fldrCount =global_var.ttlFlder;
            }
            MessageBox.Show("Backup process is compeleted", "Office 365 Backup & Restore", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
