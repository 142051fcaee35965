using Aspose.Email;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients;
using Aspose.Email.Tools.Search;
using Aspose.Email.Storage;
using Aspose.Email.Storage.Mbox;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace Office365_Backup_and_Restore
{
    partial class Conversion
    {
        /// <summary>
        /// Writes pstFile as Backup writes the folders, a PST folder for each by its display name
        /// (once, though the collection may hold it twice), but with only the messages that query
        /// keeps: Backup takes no query.
        /// </summary>
        private static void BackupByDate(IEWSClient client, ExchangeFolderInfoCollection folders, string pstFile, MailQuery query)
        {
            // The PST is created in Unicode format, and the using block closes it after the last
            // message so that MboxBackup can reopen it for conversion.
            using (Aspose.Email.Storage.Pst.PersonalStorage pst = Aspose.Email.Storage.Pst.PersonalStorage.Create(pstFile, Aspose.Email.Storage.Pst.FileFormatVersion.Unicode))
            {
                // Each folder becomes a direct child of the PST root. The hierarchy is therefore
                // flattened, and two folders with the same display name share one PST folder.
                foreach (ExchangeFolderInfo folder in folders.Distinct())
                {
                    Aspose.Email.Storage.Pst.FolderInfo pstFolder = pst.RootFolder.GetSubFolder(folder.DisplayName) ?? pst.RootFolder.AddSubFolder(folder.DisplayName);
                    // Every listed message costs one fetch and is converted to a MapiMessage
                    // before it is added. An exception ends the whole PST and is handled in
                    // MboxBackup.
                    foreach (ExchangeMessageInfo messageInfo in client.ListMessages(folder.Uri, query, false))
                        pstFolder.AddMessage(Aspose.Email.Mapi.MapiMessage.FromMailMessage(client.FetchMessage(messageInfo.UniqueUri)));
                }
            }
        }

        /// <summary>
        /// Runs until every selected folder is exported or stop is set. Failures in licensing,
        /// connecting or listing the root's folders are not caught and reach the caller.
        /// </summary>
        public static void MboxBackup()
        {
            License license = new License();
            license.SetLicense("Aspose.Email.lic");
            Directory.CreateDirectory(global_var.outputPath + global_var.outputName);
            Directory.CreateDirectory(global_var.outputPath + global_var.outputName + @"\MBOX");
            // CreateDirectory builds any missing parents and accepts existing directories, so each
            // call is harmless on a rerun.
            Directory.CreateDirectory(global_var.outputPath + global_var.outputName + @"\MBOX\" + global_var.userName);
            String pstPath = global_var.outputPath + global_var.outputName + @"\MBOX\" + global_var.userName + @"\";
            NetworkCredential credentials = new NetworkCredential(global_var.userName, global_var.userPass);
            IEWSClient client = EWSClient.GetEWSClient("https://outlook.office365.com/ews/exchange.asmx", credentials);
            string rootFolderUri = client.GetMailboxInfo().RootUri;
            ExchangeFolderInfoCollection subFolderInfos = client.ListSubFolders(rootFolderUri);
            global_var.fldrCount = 0;
            global_var.ttlFlder = global_var.prgsPst;
            // Without the date option the server backup exports whole folders. With it, each
            // folder's .pst is written from that folder's messages in the date range.
            if (global_var.chkDate)
            {
                ExchangeQueryBuilder builder = new ExchangeQueryBuilder();
                builder.InternalDate.Before(global_var.toDate);
                builder.InternalDate.Since(global_var.frmDate);
                // One query object serves every folder's listing inside BackupByDate.
                MailQuery query = builder.GetQuery();
                ExchangeMessageInfoCollection messageInfoCollection = client.ListMessages(client.MailboxInfo.InboxUri, query, false);
                foreach (ExchangeFolderInfo folderInfo in subFolderInfos)
                {
                    foreach (var item in global_var.folderList)
                    {
                        if (item == folderInfo.DisplayName)
                        {
                            // Once stop is set, each later matching folder hits this check, so no
                            // new PST is started.
                            if (global_var.stop)
                            {
                                break;
                            }
                            // The three names are excluded only at the top level. Nested folders
                            // with these names are collected by MboxBackupSub like any other.
                            // fldrCount still advances for the excluded names.
                            if (folderInfo.DisplayName.ToString() != "Files" && folderInfo.DisplayName.ToString() != "Contacts" && folderInfo.DisplayName.ToString() != "Calendar")
                            {
                                global_var.currentFilePath = global_var.userName + "/" + folderInfo.DisplayName.ToString();
                                global_var.currentSavePath = global_var.outputPath + global_var.outputName + "\\MBOX\\" + folderInfo.DisplayName.ToString();
                                global_var.currentFlder = folderInfo.DisplayName.ToString();
                                // backupFolders is filled by MboxBackupSub with this folder and all of its
                                // descendants, then handed to Backup. It must be new for each
                                // folder so that earlier folders are not exported again.
                                backupFolders = new ExchangeFolderInfoCollection();
                                MboxBackupSub(client, folderInfo);
                                // A failed write is shown and the folder is skipped, so no missing
                                // or left-over .pst is converted.
                                try
                                {
                                    // The PST takes the raw display name, so each folder's .pst
                                    // and .mbox sit side by side in pstPath.
                                    BackupByDate(client, backupFolders, pstPath + folderInfo.DisplayName + @".pst", query);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show(ex.Message);
                                    continue;
                                }
                                // The writer and the .pst are disposed even when the conversion
                                // throws. The .pst must stay open until conversion ends, and is
                                // disposed before it is deleted so that the file is not locked.
                                using (MboxStorageWriter destinationStorageWriter = new MboxrdStorageWriter(pstPath + folderInfo.DisplayName + @".mbox", false))
                                using (Aspose.Email.Storage.Pst.PersonalStorage sourceStorage = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(pstPath + folderInfo.DisplayName + @".pst", false))
                                {
                                    MailboxConverter.ConvertPersonalStorageToMbox(sourceStorage, destinationStorageWriter);
                                }
                                // Only DisplayName.mbox remains afterwards. If the conversion
                                // throws, the exception leaves MboxBackup before this delete, so
                                // the PST stays on disk.
                                File.Delete(pstPath + folderInfo.DisplayName + @".pst");
                            }
                            global_var.fldrCount++;
                        }
                    }
                }
            }
            else
            {
                foreach (ExchangeFolderInfo folderInfo in subFolderInfos)
                {
                    foreach (var item in global_var.folderList)
                    {
                        if (item == folderInfo.DisplayName)
                        {
                            if (global_var.stop)
                            {
                                break;
                            }
                            if (folderInfo.DisplayName.ToString() != "Files" && folderInfo.DisplayName.ToString() != "Contacts" && folderInfo.DisplayName.ToString() != "Calendar")
                            {
                                global_var.currentFilePath = global_var.userName + "/" + folderInfo.DisplayName.ToString();
                                global_var.currentSavePath = global_var.outputPath + global_var.outputName + "\\MBOX\\" + folderInfo.DisplayName.ToString();
                                global_var.currentFlder = folderInfo.DisplayName.ToString();
                                backupFolders = new ExchangeFolderInfoCollection();
                                MboxBackupSub(client, folderInfo);
                                // A failed backup is shown and the folder is skipped, so no
                                // missing or left-over .pst is converted.
                                try
                                {
                                    // The server-side Backup exports the collected folders whole,
                                    // with BackupOptions.None, into the PST path used for the
                                    // conversion below.
                                    client.Backup(backupFolders, pstPath + folderInfo.DisplayName + @".pst", Aspose.Email.Storage.Pst.BackupOptions.None);

                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show(ex.Message);
                                    continue;
                                }
                                // As in the date branch, the writer and the PST are disposed
                                // before the delete, including when the conversion throws.
                                using (MboxStorageWriter destinationStorageWriter = new MboxrdStorageWriter(pstPath + folderInfo.DisplayName + @".mbox", false))
                                using (Aspose.Email.Storage.Pst.PersonalStorage sourceStorage = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(pstPath + folderInfo.DisplayName + @".pst", false))
                                {
                                    MailboxConverter.ConvertPersonalStorageToMbox(sourceStorage, destinationStorageWriter);
                                }
                                File.Delete(pstPath + folderInfo.DisplayName + @".pst");
                            }
                            global_var.fldrCount++;
                        }
                    }
                }
            }
            // The counter is forced to the total even after an early stop, and the completion box
            // follows in either case.
            global_var.fldrCount = global_var.ttlFlder;
            MessageBox.Show("Backup process is compeleted", "Office 365 Backup & Restore", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        /// <summary>
        /// Collects folderInfo into backupFolders when its name is in folderList, then walks every descendant.
        /// </summary>
        private static void MboxBackupSub(IEWSClient client, ExchangeFolderInfo folderInfo)
        {
            // Reset on every call, recursive ones included.
            global_var.msgCount = 0;
            foreach (var item in global_var.folderList)
            {
                // The pause wait and stop check run inside the name loop. A stop can therefore end
                // matching before this folder is added, and the PST is then written from whatever
                // was collected so far.
                while (global_var.pause)
                {
                    Application.DoEvents();
                }
                if (global_var.stop)
                {
                    break;
                }
                if (item == folderInfo.DisplayName)
                {
                    // Each equal entry in folderList adds the folder once more.
                    backupFolders.Add(folderInfo);
                }
            }
            try
            {

                // Children are always walked, even when ChildFolderCount is zero, and errors are
                // shown in a box.
                ExchangeFolderInfoCollection exchangeFolderInfos = client.ListSubFolders(folderInfo.Uri);
                // Children are visited whether or not this folder was added, so a selected
                // grandchild under an unselected child is still collected.
                foreach (ExchangeFolderInfo exchangeFolderInfo in exchangeFolderInfos)
                {
                    while (global_var.pause)
                    {
                        Application.DoEvents();
                    }
                    if (global_var.stop)
                    {
                        break;
                    }
                    // In this method these progress fields count the current folder's child
                    // folders rather than messages.
                    global_var.ttlMsgCount = folderInfo.ChildFolderCount;
                    global_var.msgCount++;
                    global_var.fldrCount = folderInfo.ChildFolderCount + 1;
                    MboxBackupSub(client, exchangeFolderInfo);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
