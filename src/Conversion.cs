using Aspose.Email;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Tools.Search;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Globalization;
using System.DirectoryServices.ActiveDirectory;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;


namespace Office365_Backup_and_Restore
{
    partial class Conversion
    {
        /// <summary>
        /// Copies the selected mailbox folders into one PST file named after the user, then splits
        /// it when splitting is on and the file has reached the chosen size. fldrCount and ttlFlder
        /// drive the folder progress, and msgCount and ttlMsgCount drive the progress within a
        /// folder.
        /// </summary>
        public static void PstBackup()
        {
            /*****License Management*******/
            License license = new License();
            // The license is set before any Aspose client or storage object is created, so later
            // calls run under it.
            license.SetLicense("Aspose.Email.lic");

            /*****Authentication*******/
            NetworkCredential credentials = new NetworkCredential(global_var.userName, global_var.userPass, "");
            // The credential carries the stored user name and password with an empty domain, and
            // the client talks to the fixed Office 365 EWS endpoint.
            IEWSClient ewsClient = EWSClient.GetEWSClient("https://outlook.office365.com/ews/exchange.asmx", credentials);

            ExchangeFolderInfoCollection collection;
            // Only the first level under the mailbox root is listed here. Deeper folders are
            // reached through PstBackupSub from a matched top-level folder.
            string rootFolder = ewsClient.GetMailboxInfo().RootUri;
            collection = ewsClient.ListSubFolders(rootFolder);

            // The folder total is the number of pstPaths entries, including entries for nested
            // folders, so each copied folder at any depth adds one to fldrCount.
            global_var.ttlFlder = global_var.pstPaths.Count;
            global_var.fldrCount = 0;

            // pstFolder keeps its value across entries. An entry with more than two segments
            // reuses whatever folder the last two-segment entry selected.
            FolderInfo pstFolder = null;

            
            // The PST directory is created first, so PersonalStorage.Create can write the file
            // "<user>.pst" into it. savePath is also published for the status paths.
            Directory.CreateDirectory(global_var.outputPath + global_var.outputName + "\\PST\\");
            string savepath = global_var.outputPath + global_var.outputName + "\\PST\\";
            global_var.savePath = savepath;
            PersonalStorage personalStorage = PersonalStorage.Create(savepath + global_var.userName + ".pst", FileFormatVersion.Unicode);

            foreach (string pst in global_var.pstPaths)
            {
                if (global_var.stop)
                    break;
                // Only entries containing a backslash are processed. Two segments ("user\Folder")
                // select or create a top-level PST folder. Deeper entries are copied by
                // PstBackupSub under their parent; here they only show pstFolder from an earlier
                // entry, if any.
                if (pst.Contains("\\"))
                {
                    // For example, "alice\Inbox" splits into ["alice", "Inbox"] with count 2, and
                    // "alice\Inbox\Projects" gives count 3.
                    string[] p = pst.Split('\\');
                    int count = p.Length;
                    if (count == 2)
                    {
                        // An existing top-level PST folder is reused, so two entries that name the
                        // same folder fill one folder instead of creating a second one.
                        pstFolder = personalStorage.RootFolder.GetSubFolder(p[1]);

                        if (pstFolder == null)
                        {
                            global_var.currentFlder = p[1];
                            pstFolder = personalStorage.RootFolder.AddSubFolder(p[1]);
                        }

                    }
                    
                    // These status strings combine the user name with the PST-side path from
                    // RetrieveFullPath. The null-conditional keeps the line from throwing before
                    // any folder has been selected.
                    global_var.currentFilePath = global_var.userName + "\\" + pstFolder?.RetrieveFullPath();
                    global_var.currentSavePath = global_var.savePath + global_var.userName + "\\" + pstFolder?.RetrieveFullPath();
                    // DoEvents pumps pending window messages, so the status labels repaint and
                    // clicks that set stop or pause are seen while this loop runs.
                    Application.DoEvents();
                    //Read every folder in a mailbox, back up subfolders based on backup folder list.
                    foreach (ExchangeFolderInfo folderInfo in collection)
                    {
                        if (global_var.stop) break;
                        // Folders whose names contain "Contact" or "Calendar", and the folder
                        // named exactly "Files", are never copied. They only advance fldrCount
                        // when they are the entry's last segment, so the progress bar still
                        // accounts for them.
                        if (folderInfo.DisplayName.Contains("Contact"))
                        {
                            if(p[p.Length-1] == folderInfo.DisplayName)
                                global_var.fldrCount += 1;
                        }//find contact folder
                        else if (folderInfo.DisplayName.Contains("Calendar"))
                        {
                            if (p[p.Length - 1] == folderInfo.DisplayName)
                                global_var.fldrCount += 1;
                        }//find calendar folder
                        else if (folderInfo.DisplayName == "Files")
                        {
                            if (p[p.Length - 1] == folderInfo.DisplayName)
                                global_var.fldrCount += 1;
                        }//find files folder
                        else
                        {
                            // Only a two-segment entry names a folder at the mailbox root.
                            if (count == 2 && p[p.Length - 1] == folderInfo.DisplayName) {
                                ExchangeMessageInfoCollection messages = null;

                                //Check if get backup by date range
                                if (global_var.chkDate)
                                {
                                    // The query keeps messages whose internal date is since
                                    // frmDate and before toDate. Without chkDate, every message in
                                    // the folder is listed.
                                    ExchangeQueryBuilder queryBuilder = new ExchangeQueryBuilder();
                                    queryBuilder.InternalDate.Before(global_var.toDate);
                                    queryBuilder.InternalDate.Since(global_var.frmDate);
                                    MailQuery query = queryBuilder.GetQuery();
                                    messages = ewsClient.ListMessages(folderInfo.Uri, query,false);
                                }
                                else
                                {
                                    messages = ewsClient.ListMessages(folderInfo.Uri);
                                }

                                // The per-folder counters are reset for each copied top-level
                                // folder, so the message progress restarts at 0 of the new
                                // folder's count.
                                global_var.ttlMsgCount = messages.Count;
                                global_var.msgCount = 0;

                                //get messages into outlook storage
                                foreach (ExchangeMessageInfo messageInfo in messages)
                                {
                                    if (global_var.stop) break;
                                    // Pausing waits here until Resume or Stop, clicked on
                                    // the UI thread, clears the flag.
                                    while (global_var.pause)
                                        Application.DoEvents();
                                    // A message that fails to fetch or convert is shown in an
                                    // error box and skipped. msgCount still advances, so the
                                    // per-folder progress reaches ttlMsgCount.
                                    try
                                    {
                                        // The full message is fetched by its unique URI and
                                        // converted to MAPI form before it is added to the current
                                        // PST folder.
                                        MailMessage msg = ewsClient.FetchMessage(messageInfo.UniqueUri);
                                        pstFolder.AddMessage(MapiMessage.FromMailMessage(msg));
                                    }
                                    catch (Exception ex) { MessageBox.Show(ex.Message); }
                                    global_var.msgCount += 1;
                                }

                                // The child path starts as "user\DisplayName", the same form as
                                // the pstPaths entries. PstBackupSub extends it one level at a
                                // time and compares it exactly against them.
                                if (folderInfo.ChildFolderCount > 0)
                                {
                                    string current_path = global_var.userName + "\\" + folderInfo.DisplayName;
                                    PstBackupSub(pstFolder, folderInfo, personalStorage, ewsClient, current_path);
                                }//end child folders            

                                // The folder is counted only after its whole selected subtree has
                                // been copied.
                                global_var.fldrCount += 1;
                            }//end if  
                        }       
                    }//end of outlook info
                }
                // A window message pump runs once per pstPaths entry, including entries that
                // matched nothing.
                Application.DoEvents();

            }
            // Disposing closes the PST file, so its final length can be read and the file reopened
            // for splitting.
            personalStorage.Dispose();

            // The split size text is expected to end in " MB" or " GB". The numeric part is
            // multiplied by 1048576 or 1073741824 bytes.
            if (global_var.split)
            {
                long splitsize = 0;
                FileInfo finfo = new FileInfo(savepath + global_var.userName + ".pst");
                long length = finfo.Length;
                if (global_var.splitSize.Contains("MB"))
                {
                    // For example, "500 MB" becomes "500 " after the replace, and Convert.ToInt32
                    // accepts the trailing space and returns 500. 500 * 1048576 gives 524288000
                    // bytes.
                    splitsize = Convert.ToInt32(global_var.splitSize.Replace(" MB", " ")) * 1048576L;
                }
                else if (global_var.splitSize.Contains("GB"))
                {
                    splitsize = Convert.ToInt32(global_var.splitSize.Replace(" GB", " ")) * 1073741824L;
                }
                // A file smaller than the chosen size is left whole. Otherwise it is reopened and
                // split into parts no larger than splitsize.
                if (length >= splitsize)
                {
                    string path = savepath + global_var.userName + ".pst";
                    using (PersonalStorage pstStorage = PersonalStorage.FromFile(path))
                    {
                        // The split parts are written into the same PST directory as the source
                        // file.
                        pstStorage.SplitInto(splitsize, savepath);
                    }
                    // The unsplit file is deleted after its parts are written, leaving only the
                    // parts in the output directory.
                    File.Delete(savepath + global_var.userName + ".pst");
                }//Size of current file become bigger than select value
            }

            // Setting fldrCount to the total fills the progress bar even when stop ended the run
            // early or some entries matched no folder.
            global_var.fldrCount = global_var.ttlFlder;
            MessageBox.Show("Backup process is compeleted", "Office 365 Backup & Restore", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        /// <summary>
        /// Recursively copies the subfolders of folderInfo whose full path "user\A\B..." equals a
        /// pstPaths entry. Each one goes into a same-named PST folder under pstFolder. A subfolder
        /// that is not listed is not descended into, so a selected folder is reached only if every
        /// ancestor path is also listed.
        /// </summary>
        private static void PstBackupSub(FolderInfo pstFolder, ExchangeFolderInfo folderInfo, PersonalStorage personalStorage, IEWSClient client, string parent_path)
        {
            ExchangeFolderInfoCollection subFolders = client.ListSubFolders(folderInfo.Uri);
            FolderInfo existingFolder;
            // The pstFolder parameter is overwritten for each matched child. parentFolder keeps
            // the original parent, so sibling folders are all added beside each other and not
            // nested inside the previous sibling.
            FolderInfo parentFolder = pstFolder;
            foreach (ExchangeFolderInfo folder in subFolders)//foldername as display name
            {
                if (global_var.stop) break;
                // For example, parent_path "alice\Inbox" and the child "Projects" give
                // "alice\Inbox\Projects".
                string current_path = parent_path + "\\" + folder.DisplayName;
                foreach (String pst in global_var.pstPaths)
                {
                    // The match is an exact, case-sensitive string comparison. A path listed twice
                    // in pstPaths is copied twice into the same PST folder.
                    if (pst == current_path)
                    {
                        global_var.currentFlder = folder.DisplayName;

                        global_var.msgCount = 0;
                        if (global_var.stop) break;
                        // The folder is looked up under the fixed parent first, so a second copy
                        // into an existing PST folder reuses it.
                        existingFolder = parentFolder.GetSubFolder(folder.DisplayName);

                        //make folder if not found
                        if (existingFolder == null)
                        {
                            pstFolder = parentFolder.AddSubFolder(folder.DisplayName);
                        }
                        else
                            pstFolder = existingFolder;

                        global_var.currentFilePath = global_var.userName + "\\" + pstFolder.RetrieveFullPath();
                        global_var.currentSavePath = global_var.savePath + global_var.userName + "\\" + pstFolder.RetrieveFullPath();
                        Application.DoEvents();
                        ExchangeMessageInfoCollection messages = null;
                        //Check if get backup by date range
                        if (global_var.chkDate)
                        {
                            ExchangeQueryBuilder queryBuilder = new ExchangeQueryBuilder();
                            queryBuilder.InternalDate.Before(global_var.toDate);
                            queryBuilder.InternalDate.Since(global_var.frmDate);
                            MailQuery query = queryBuilder.GetQuery();
                            messages = client.ListMessages(folder.Uri, query, false);
                        }
                        else
                        {
                            messages = client.ListMessages(folder.Uri);
                        }

                        // ttlMsgCount is replaced by each matched subfolder's count, and msgCount
                        // was reset above, so the message progress always describes the folder
                        // being copied now.
                        global_var.ttlMsgCount = messages.Count;//message amount in current folder

                        foreach (ExchangeMessageInfo messageInfo in messages)
                        {
                            if (global_var.stop) break;
                            while (global_var.pause)
                                Application.DoEvents();
                            try
                            {
                                MailMessage msg = client.FetchMessage(messageInfo.UniqueUri);//get message
                                // A failure here is shown in a message box and the message is
                                // skipped. msgCount still advances, so the folder's progress
                                // reaches its total.
                                pstFolder.AddMessage(MapiMessage.FromMailMessage(msg));
                            }
                            catch (Exception ex) { MessageBox.Show(ex.Message); }

                            global_var.msgCount += 1;//current finished message count
                        }

                        // The recursion passes the child's own PST folder and its full path, so
                        // the next level is added inside it and compared one segment deeper.
                        if (folder.ChildFolderCount > 0)
                        {
                            PstBackupSub(pstFolder, folder, personalStorage, client, current_path);
                        }//end child folders

                        current_path = parent_path;
                        // Each matched subfolder adds one to the folder progress, matching the way
                        // ttlFlder counts every pstPaths entry.
                        global_var.fldrCount += 1;
                        //progressbar + 1
                    }
                    Application.DoEvents();

                }
                Application.DoEvents();
            }

        }
        /// <summary>
        /// Saves each message of the selected folders as a separate .msg file under
        /// "&lt;output&gt;\MSG\&lt;user&gt;\", with one directory per mailbox folder. The folder
        /// tree starts from the top-level folders whose display names appear in folderList.
        /// </summary>
        public static void MsgBackup()
        {
            //load license
            License license = new License();
            license.SetLicense("Aspose.Email.lic");
            //Create folders
            Directory.CreateDirectory(global_var.outputPath + global_var.outputName);
            // The output root and its MSG subdirectory are created before savePath is published,
            // so MsgBackupSub can create folder directories under it.
            Directory.CreateDirectory(global_var.outputPath + global_var.outputName + "\\MSG");

            string savepath = global_var.outputPath + global_var.outputName + "\\MSG\\";
            global_var.savePath = savepath;

            string root_path = global_var.userName;

            // The per-user directory is the root that every folder path built by MsgBackupSub
            // starts from.
            Directory.CreateDirectory(savepath + root_path);
            //Authentication with Microsoft Office 365
            ExchangeFolderInfoCollection folderCol;
            // The client connects to the Office 365 EWS endpoint with the stored user name and
            // password and a domain value.
            IEWSClient client = EWSClient.GetEWSClient("https://outlook.office365.com/ews/exchange.asmx", global_var.userName, global_var.userPass, domain);
            //Read first layer of folders
            string rootFolder = client.GetMailboxInfo().RootUri;
            //Save the first layer of folderss
            folderCol = client.ListSubFolders(rootFolder);
            //reset progress bar
            global_var.fldrCount = 0;
            // The folder total is the number of selected names, while MsgBackupSub adds one for
            // every matched folder at any depth. The final assignment at the end therefore sets
            // the bar to the total.
            global_var.ttlFlder = global_var.folderList.Count;
            //go through all folders
            foreach (ExchangeFolderInfo folderInfo in folderCol)
            {
                
                foreach (String folderDisplayName in global_var.folderList)
                {
                    // Top-level folders are matched by exact display name. A folder named twice in
                    // folderList is passed to MsgBackupSub once per entry.
                    if (folderDisplayName == folderInfo.DisplayName)
                    {

                        if (global_var.stop) break;

                        // "Files", "Contacts" and "Calendar" are skipped by exact name, so neither
                        // they nor their subfolders are written. "continue" moves on to the next
                        // folderList entry.
                        if (folderInfo.DisplayName.ToString() == "Files")
                        {
                            continue;
                        }
                        if (folderInfo.DisplayName.ToString() == "Contacts")
                        {
                            continue;
                        }
                        if (folderInfo.DisplayName.ToString() == "Calendar")
                        {
                            continue;
                        }

                        global_var.currentFilePath = global_var.userName + "\\" + folderInfo.DisplayName.ToString();
                        global_var.currentSavePath = global_var.savePath + folderInfo.DisplayName.ToString();
                        global_var.currentFlder = folderInfo.DisplayName.ToString();

                        global_var.currentFilePath = global_var.userName + "\\" + folderInfo.DisplayName.ToString();
                        global_var.currentSavePath = global_var.savePath + folderInfo.DisplayName.ToString();
                        global_var.currentFlder = folderInfo.DisplayName.ToString();

                        // MsgBackupSub saves this folder's own messages and then walks all of its
                        // descendants. It is given only the user root, because it appends the
                        // folder segment itself.
                        MsgBackupSub(client, folderInfo, root_path);

                    }
                }
            }//end for each folder
            // The bar is forced to full because skipped and unmatched names never add to
            // fldrCount.
            global_var.fldrCount = global_var.ttlFlder;
            MessageBox.Show("Backup process is compeleted", "Office 365 Backup & Restore", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        /// <summary>
        /// Writes the messages of folderInfo to
        /// "&lt;savePath&gt;&lt;rootFolder&gt;\&lt;segment&gt;\" when its display name is in
        /// folderList, then recurses into every child with the extended path. The directory is
        /// created even when the folder is not selected, so it mirrors the whole walked tree.
        /// </summary>
        private static void MsgBackupSub(IEWSClient client, ExchangeFolderInfo folderInfo, string rootFolder)
        {
            //file name built from subject
            StringBuilder stringBuilder = new StringBuilder();
            // ToPathSegment makes the display name usable as one directory name. For example,
            // "Q1:Q2" becomes "Q1_Q2" on Windows.
            string current_path = rootFolder + "\\" + ToPathSegment(folderInfo.DisplayName);
            //Create current folder name and directory from rootfolder
            Directory.CreateDirectory(global_var.savePath + current_path);
            // The trailing separator lets each file name be appended directly to savepath.
            string savepath = global_var.savePath + current_path + "\\";

            foreach (String folderDisplayName in global_var.folderList)
            {
                if (global_var.stop)
                {
                    break;
                }

                // Matching is by display name alone, so a selected name matches every folder with
                // that name at any depth under a walked top-level folder.
                if (folderDisplayName == folderInfo.DisplayName)
                {
                    ExchangeMessageInfoCollection messages = null;

                    if (global_var.chkDate)
                    {
                        ExchangeQueryBuilder queryBuilder = new ExchangeQueryBuilder();
                        queryBuilder.InternalDate.Before(global_var.toDate);
                        queryBuilder.InternalDate.Since(global_var.frmDate);
                        MailQuery query = queryBuilder.GetQuery();

                                    messages = client.ListMessages(folderInfo.Uri, query, false);
                    }
                    else
                    {
                        messages = client.ListMessages(folderInfo.Uri);
                    }

                    //count folder message
                    global_var.msgCount = 0;
                    // The message progress restarts for each matched folder. currentFilePath holds
                    // the relative path that mirrors the output tree.
                    global_var.ttlMsgCount = messages.Count();
                    global_var.currentFilePath = current_path;
                    global_var.currentSavePath = global_var.savePath + folderInfo.DisplayName.ToString();
                    global_var.currentFlder = folderInfo.DisplayName.ToString();

                    foreach (ExchangeMessageInfo messageInfo in messages)
                    {
                        while (global_var.pause)
                            Application.DoEvents();
                        if (global_var.stop) break;
                        try
                        {
      

                            //keep only valid file name characters
                            stringBuilder.Clear();
                            foreach (char c in messageInfo.Subject ?? "")
                            {
                                // Only ASCII letters, digits, '.', '_', ' ' and '-' are kept. For
                                // example "Re: Q3/Plan?" becomes "Re Q3Plan". An all-symbol,
                                // empty or missing subject yields an empty base name.
                                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c == '.' || c == '_' || c == ' ' || c == '-'))
                                {
       

                                    stringBuilder.Append(c);
                                }
                            }//end foreach

                            // nameFormat is compared as exact text, spaces included, against seven
                            // option strings. If none matches, nothing is fetched or saved, but
                            // msgCount still advances.
                            if (global_var.nameFormat == "Subject")
                            {
                                MailMessage eml = client.FetchMessage(messageInfo.UniqueUri);

                                //Aspose.Email save message file
                                int msgCopyNum = 0;
                                // A name clash is resolved by appending "(n)" with the first free
                                // n. For example, with "Hello.msg" and "Hello(1).msg" present, the
                                // message is saved as "Hello(2).msg".
                                if (System.IO.File.Exists(savepath + stringBuilder.ToString() + ".msg"))
                                {
                                    msgCopyNum = 1;
                                    while (System.IO.File.Exists(savepath + stringBuilder.ToString() + "(" + msgCopyNum.ToString() + ").msg"))
                                    {
                                        msgCopyNum += 1;
                                    }
                                    eml.Save(savepath + stringBuilder.ToString() + "(" + msgCopyNum.ToString() + ").msg");
                                }
                                else
                                {
                                    eml.Save(savepath + stringBuilder.ToString() + ".msg");
                                }
                                stringBuilder.Clear();
                            }
                            else if (global_var.nameFormat == "Subject +Date(DD-MM-YYYY)")
                            {
                                // This format names the file "<subject>-dd-MM-yyyy.msg", with the
                                // same "(n)" suffix on a clash.
                                MailMessage eml = client.FetchMessage(messageInfo.UniqueUri);
                                // With the invariant culture the "/" stays "/", and is replaced
                                // after formatting. The result is always "dd-MM-yyyy" with
                                // hyphens, which is legal in a file name.
                                string date = eml.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                                date = date.Replace("/", "-").Replace("\\", "-");
                                int msgCopyNum = 0;
                                if (System.IO.File.Exists(savepath + stringBuilder.ToString() + "-" + date + ".msg"))
                                {
                                    msgCopyNum = 1;
                                    while (System.IO.File.Exists(savepath + stringBuilder.ToString() + "-" + date + "(" + msgCopyNum.ToString() + ").msg"))
                                    {
                                        msgCopyNum += 1;
                                    }
                                    eml.Save(savepath + stringBuilder.ToString() + "-" + date + "(" + msgCopyNum.ToString() + ").msg");
                                }
                                else
                                {
                                    eml.Save(savepath + stringBuilder.ToString() + "-" + date + ".msg");
                                }
                                stringBuilder.Clear();
                            }
                            else if (global_var.nameFormat == "From + Subject +(DD-MM-YYYY)")
                            {
                                // When the message has no From address, the user name takes its
                                // place. The file becomes "<address>-<subject>-dd-MM-yyyy.msg",
                                // and the '@' in the address is kept as a valid file name
                                // character.
                                MailMessage eml = client.FetchMessage(messageInfo.UniqueUri);
                                string date = eml.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                                date = date.Replace("/", "-").Replace("\\", "-");
                                int msgCopyNum = 0;
                                if (System.IO.File.Exists(savepath + (eml.From?.Address ?? global_var.userName) + "-" + stringBuilder.ToString() + "-" + date + ".msg"))
                                {
                                    msgCopyNum = 1;
                                    while (System.IO.File.Exists(savepath + (eml.From?.Address ?? global_var.userName) + "-" + stringBuilder.ToString() + "-" + date + "(" + msgCopyNum.ToString() + ").msg"))
                                    {
                                        msgCopyNum += 1;
                                    }
                                    eml.Save(savepath + (eml.From?.Address ?? global_var.userName) + "-" + stringBuilder.ToString() + "-" + date + "(" + msgCopyNum.ToString() + ").msg");
                                }
                                else
                                {
                                    eml.Save(savepath + (eml.From?.Address ?? global_var.userName) + "-" + stringBuilder.ToString() + "-" + date + ".msg");
                                }
                                stringBuilder.Clear();
                            }
                            else if (global_var.nameFormat == "From + Subject + Date(YYYY - MM - DD)")
                            {
                                MailMessage eml = client.FetchMessage(messageInfo.UniqueUri);
                                // Same layout as the previous format, but the date is written year
                                // first, giving "<address>-<subject>-yyyy-MM-dd.msg".
                                string date = eml.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                                date = date.Replace("/", "-").Replace("\\", "-");
                                int msgCopyNum = 0;
                                if (System.IO.File.Exists(savepath + (eml.From?.Address ?? global_var.userName) + "-" + stringBuilder.ToString() + "-" + date + ".msg"))
                                {
                                    msgCopyNum = 1;
                                    while (System.IO.File.Exists(savepath + (eml.From?.Address ?? global_var.userName) + "-" + stringBuilder.ToString() + "-" + date + "(" + msgCopyNum.ToString() + ").msg"))
                                    {
                                        msgCopyNum += 1;
                                    }
                                    eml.Save(savepath + (eml.From?.Address ?? global_var.userName) + "-" + stringBuilder.ToString() + "-" + date + "(" + msgCopyNum.ToString() + ").msg");
                                }
                                else
                                {
                                    eml.Save(savepath + (eml.From?.Address ?? global_var.userName) + "-" + stringBuilder.ToString() + "-" + date + ".msg");
                                }
                                stringBuilder.Clear();
                            }
                            else if (global_var.nameFormat == "Date(DD - MM - YYYY) + From + Subject")
                            {
                                // The date comes first in this format:
                                // "dd-MM-yyyy-<address>-<subject>.msg". The "(n)" suffix follows
                                // the subject.
                                MailMessage eml = client.FetchMessage(messageInfo.UniqueUri);
                                string date = eml.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                                date = date.Replace("/", "-").Replace("\\", "-");
                                int msgCopyNum = 0;
                                if (System.IO.File.Exists(savepath + date + "-" + (eml.From?.Address ?? global_var.userName) + "-" + stringBuilder.ToString() + ".msg"))
                                {
                                    msgCopyNum = 1;
                                    while (System.IO.File.Exists(savepath + date + "-" + (eml.From?.Address ?? global_var.userName) + "-" + stringBuilder.ToString() + "(" + msgCopyNum.ToString() + ").msg"))
                                    {
                                        msgCopyNum += 1;
                                    }
                                    eml.Save(savepath + date + "-" + (eml.From?.Address ?? global_var.userName) + "-" + stringBuilder.ToString() + "(" + msgCopyNum.ToString() + ").msg");
                                }
                                else
                                {
                                    eml.Save(savepath + date + "-" + (eml.From?.Address ?? global_var.userName) + "-" + stringBuilder.ToString() + ".msg");
                                }
                                stringBuilder.Clear();
                            }
                            else if (global_var.nameFormat == "Date(YYYY - MM - DD) + From + Subject")
                            {
                                // Date first, year first: "yyyy-MM-dd-<address>-<subject>.msg".
                                MailMessage eml = client.FetchMessage(messageInfo.UniqueUri);
                                string date = eml.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                                date = date.Replace("/", "-").Replace("\\", "-");
                                int msgCopyNum = 0;
                                if (System.IO.File.Exists(savepath + date + "-" + (eml.From?.Address ?? global_var.userName) + "-" + stringBuilder.ToString() + ".msg"))
                                {
                                    msgCopyNum = 1;
                                    while (System.IO.File.Exists(savepath + date + "-" + (eml.From?.Address ?? global_var.userName) + "-" + stringBuilder.ToString() + "(" + msgCopyNum.ToString() + ").msg"))
                                    {
                                        msgCopyNum += 1;
                                    }
                                    eml.Save(savepath + date + "-" + (eml.From?.Address ?? global_var.userName) + "-" + stringBuilder.ToString() + "(" + msgCopyNum.ToString() + ").msg");
                                }
                                else
                                {
                                    eml.Save(savepath + date + "-" + (eml.From?.Address ?? global_var.userName) + "-" + stringBuilder.ToString() + ".msg");
                                }
                                stringBuilder.Clear();
                            }
                            else if (global_var.nameFormat == "Date(MM - DD - YYYY) + From + Subject")
                            {
                                MailMessage eml = client.FetchMessage(messageInfo.UniqueUri);
                                // Month first: "MM-dd-yyyy-<address>-<subject>.msg". The invariant
                                // culture keeps the "/" separators that are replaced on the next
                                // line.
                                string date = eml.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                                date = date.Replace("/", "-").Replace("\\", "-");
                                int msgCopyNum = 0;
                                if (System.IO.File.Exists(savepath + date + "-" + (eml.From?.Address ?? global_var.userName) + "-" + stringBuilder.ToString() + ".msg"))
                                {
                                    msgCopyNum = 1;
                                    while (System.IO.File.Exists(savepath + date + "-" + (eml.From?.Address ?? global_var.userName) + "-" + stringBuilder.ToString() + "(" + msgCopyNum.ToString() + ").msg"))
                                    {
                                        msgCopyNum += 1;
                                    }
                                    eml.Save(savepath + date + "-" + (eml.From?.Address ?? global_var.userName) + "-" + stringBuilder.ToString() + "(" + msgCopyNum.ToString() + ").msg");
                                }
                                else
                                {
                                    eml.Save(savepath + date + "-" + (eml.From?.Address ?? global_var.userName) + "-" + stringBuilder.ToString() + ".msg");
                                }
                                stringBuilder.Clear();
                            }
                            else if (global_var.nameFormat == "Date(YYYY - MM - DD) + Subject")
                            {
                                // Date and subject only: "yyyy-MM-dd-<subject>.msg", with no
                                // sender part.
                                MailMessage eml = client.FetchMessage(messageInfo.UniqueUri);
                                string date = eml.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                                date = date.Replace("/", "-").Replace("\\", "-");
                                int msgCopyNum = 0;
                                if (System.IO.File.Exists(savepath + date + "-" + stringBuilder.ToString() + ".msg"))
                                {
                                    msgCopyNum = 1;
                                    while (System.IO.File.Exists(savepath + date + "-" + stringBuilder.ToString() + "(" + msgCopyNum.ToString() + ").msg"))
                                    {
                                        msgCopyNum += 1;
                                    }
                                    eml.Save(savepath + date + "-" + stringBuilder.ToString() + "(" + msgCopyNum.ToString() + ").msg");
                                }
                                else
                                {
                                    eml.Save(savepath + date + "-" + stringBuilder.ToString() + ".msg");
                                }
                                stringBuilder.Clear();
                            }
                        }//end try
                        catch (Exception ex)
                        {
                            // A failed fetch or save is shown in a message box, and the loop goes
                            // on with the next message.
                            MessageBox.Show(ex.Message);
                        }
                        //value will be 1 for 1st message, failed or saved
                        global_var.msgCount += 1;
                    }//end of messages
                    // The folder is counted once per matching folderList entry, after its message
                    // loop ends or is stopped.
                    global_var.fldrCount += 1;
                }

            }//end of same folder as selected

            // Children are visited whether or not this folder matched, so selected folders nested
            // under unselected ones are still found. Listing errors are shown and end this branch.
            try
            {
                //check for child folder
                if (folderInfo.ChildFolderCount > 0)
                {
                    //call further for child folders
                    ExchangeFolderInfoCollection subFolders = client.ListSubFolders(folderInfo.Uri);
                    // Each child gets the current relative path as its root, so the directories
                    // nest, for example "alice\Inbox\Projects". The stop flag ends the walk
                    // between siblings.
                    foreach (ExchangeFolderInfo subFolderInfo in subFolders)
                    {
                        if (global_var.stop)
                        {
                            break;
                        }
                        //Recursive
                        MsgBackupSub(client, subFolderInfo, current_path);
                    }
                }//end if
            }//end try
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }//end of msgBackupSub
        /// <summary>
        /// Turns a folder display name into one directory name. Each character in
        /// Path.GetInvalidFileNameChars is replaced with '_', and null is treated as empty.
        /// </summary>
        private static string ToPathSegment(string name)
        {
            char[] invalid = Path.GetInvalidFileNameChars();
            string segment = string.Concat((name ?? "").Select(c => invalid.Contains(c) ? '_' : c));
            // A result that is empty, or made only of spaces and dots, cannot name a directory,
            // because "." and ".." stand for the current and parent directories. It is replaced
            // with underscores of the same length, with at least one. For example, "" gives "_"
            // and ".." gives "__".
            if (segment.Trim().Trim('.').Length == 0)
                segment = new string('_', Math.Max(segment.Length, 1));
            return segment;
        }
        /// <summary>
        /// Prepares "&lt;output&gt;\EMLX\&lt;user&gt;\" and hands each matched top-level mail
        /// folder to EmlxBackupSub with the user root. Folder matching, skipping and progress work
        /// the same way as in MsgBackup.
        /// </summary>
        public static void EmlxBackup()
        {
            //load license
            License license = new License();
            license.SetLicense("Aspose.Email.lic");
            //Create folders
            Directory.CreateDirectory(global_var.outputPath + global_var.outputName);
            // The EMLX directory is created before savePath is published, and then the per-user
            // root is created under it.
            Directory.CreateDirectory(global_var.outputPath + global_var.outputName + "\\EMLX");

            string savepath = global_var.outputPath + global_var.outputName + "\\EMLX\\";
            global_var.savePath = savepath;

            string root_path = global_var.userName;

            Directory.CreateDirectory(savepath + root_path);

            ExchangeFolderInfoCollection folderCollection;

            //Authentication with Microsoft Office 365
            IEWSClient client = EWSClient.GetEWSClient("https://outlook.office365.com/ews/exchange.asmx", global_var.userName, global_var.userPass, domain);
            //Read first layer of folders
            string rootFolder = client.GetMailboxInfo().RootUri;

            folderCollection = client.ListSubFolders(rootFolder);
            // The total is the number of selected names. It is set after the folders are listed,
            // so a connection failure leaves the counters as they were.
            global_var.ttlFlder = global_var.folderList.Count();
            global_var.fldrCount = 0;
            foreach (ExchangeFolderInfo folderInfo in folderCollection)
            {
                
                foreach (String folderDisplayName in global_var.folderList)
                {
                    if (folderDisplayName == folderInfo.DisplayName)
                    {

                        if (global_var.stop) break;
                        // The same three names as in MsgBackup are skipped by exact match,
                        // together with their subfolders.
                        if (folderInfo.DisplayName.ToString() == "Files")
                        {
                            continue;
                        }
                        if (folderInfo.DisplayName.ToString() == "Contacts")
                        {
                            continue;
                        }
                        if (folderInfo.DisplayName.ToString() == "Calendar")
                        {
                            continue;
                        }
                        // Status values are set for every matched mail folder, even when the
                        // condition below then skips the copy. The folder goes to EmlxBackupSub
                        // only if backupFormat is exactly "EMLx" and mailChk is set. This status
                        // path uses "/" where the other backups use a backslash.
                        global_var.currentFilePath = global_var.userName + "/" + folderInfo.DisplayName.ToString();
                        global_var.currentSavePath = global_var.savePath + folderInfo.DisplayName.ToString();
                        global_var.currentFlder = folderInfo.DisplayName.ToString();

                        //get mail backup
                        if (global_var.backupFormat == "EMLx" && global_var.mailChk)
                        {
                            //Backup message here
                            EmlxBackupSub(client, folderInfo, root_path);
                        }//end emlx backup
                    }//end for same folder
                }
            }//end main for
            // The bar is forced to full whatever fldrCount reached, and the completion box is
            // shown even after a stop.
            global_var.fldrCount = global_var.ttlFlder;
            MessageBox.Show("Backup process is compeleted", "Office 365 Backup & Restore", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }//end emlx backup
    }//end conversion class
}
