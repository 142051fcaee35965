/*
 * Exports one mailbox folder and its whole subtree as .emlx files over EWS, by recursion in
 * EmlxBackupSub. The method takes a client, a folder info and the relative directory above that
 * folder. It reads savePath, folderList, chkDate, frmDate, toDate and nameFormat from global_var,
 * and it writes the current paths, the folder name and the counters back there. Each selected
 * message is fetched, saved under a free file name, and counted. Each child folder is then handled
 * by a recursive call with this folder's path as its root, until stop is set.
 */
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
        /// Backs up one mailbox folder as .emlx files into savePath\rootFolder\DisplayName (made a
        /// valid directory name), then recurses into its child folders. Messages are written only
        /// when the folder's display name is in folderList; the directory is created even when it
        /// is not.
        /// </summary>
        private static void EmlxBackupSub(IEWSClient client, ExchangeFolderInfo folderInfo, string rootFolder)
        {
            // One builder serves every message. It is cleared before each message's subject is
            // added, so a failed save or an unknown nameFormat leaves nothing for the next name.
            StringBuilder name = new StringBuilder();
            // The relative path grows by one ToPathSegment part per level, so a folder three
            // levels below the root gets rootFolder\a\b\c.
            string filepath = rootFolder + "\\" + ToPathSegment(folderInfo.DisplayName);
            Directory.CreateDirectory(global_var.savePath + filepath);
            // Files are appended directly after this trailing backslash.
            string subSavepath = global_var.savePath + filepath + "\\";
            // Messages are exported once per equal entry in folderList, using exact,
            // case-sensitive comparison, so a name listed twice produces numbered duplicates.
            foreach (var item in global_var.folderList)
            {
                if (item == folderInfo.DisplayName)
                {
                    ExchangeMessageInfoCollection messageInfoCollection = null;
                    // The query limits the listing to messages whose internal date lies between
                    // frmDate and toDate. Without chkDate, every message in the folder is listed.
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

                    int count = 1;
                    // Progress is per folder: msgCount restarts at zero, and ttlMsgCount takes the
                    // size of this folder's listing.
                    global_var.msgCount = 0;
                    global_var.currentFilePath = filepath;
                    global_var.currentSavePath = subSavepath;
                    // currentFlder holds the raw display name, while currentFilePath holds the
                    // ToPathSegment form.
                    global_var.currentFlder = folderInfo.DisplayName.ToString();
                    global_var.ttlMsgCount = messageInfoCollection.Count();

                    foreach (ExchangeMessageInfo messageInfo in messageInfoCollection)
                    {
                        // Pausing waits here until Resume or Stop, clicked on the UI thread,
                        // clears the flag. Stop is checked after the pause ends, so
                        // stopping while paused exits at once.
                        while (global_var.pause)
                        {
                            Application.DoEvents();
                        }
                        // Stop ends only this folder's message loop. fldrCount still advances
                        // below, and the child walk then stops at its own check.
                        if (global_var.stop)
                        {
                            break;
                        }
                        // A failure in fetching, naming or saving is shown in an error box,
                        // msgCount still advances and the loop goes on with the next message.
                        try
                        {

                            // Only ASCII letters, digits, '.', '_', ' ' and '-' are kept, which
                            // removes characters Windows forbids in file names. An all-symbol or
                            // missing subject gives an empty name such as ".emlx" or
                            // "-03-04-2021.emlx".
                            name.Clear();
                            string subject = messageInfo.Subject ?? "";
                            foreach (var c in subject)
                            {
                                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') ||
                                       c == '.' || c == '_' || c == ' ' || c == '-')
                                    name.Append(c);
                            }

                            // The branch is chosen by exact comparison with nameFormat. If no
                            // branch matches, nothing is fetched or written for the message, yet
                            // it is still counted.
                            if (global_var.nameFormat == "Subject")
                            {
                                // The message is fetched only after a format has matched, then
                                // saved under the first free name. For example, the subject
                                // Report, seen twice, gives Report.emlx and then Report(1).emlx.
                                MailMessage message = client.FetchMessage(messageInfo.UniqueUri);
                                int counter = 0;
                                // File.Exists also sees files from a previous export into the same
                                // directory, so a repeated run adds numbered files next to the old
                                // ones.
                                if (File.Exists(subSavepath + name.ToString() + ".emlx"))
                                {
                                    counter = 1;
                                    while (File.Exists(subSavepath + name.ToString() + "(" + counter.ToString() + ").emlx"))
                                    {
                                        counter++;
                                    }
                                    message.Save(subSavepath + name.ToString() + "(" + counter.ToString() + ").emlx");


                                }
                                else
                                {
                                    message.Save(subSavepath + name.ToString() + ".emlx");

                                }
                                count++;
                                name.Clear();
                            }
                            else if (global_var.nameFormat == "Subject +Date(DD-MM-YYYY)")
                            {
                                MailMessage message = client.FetchMessage(messageInfo.UniqueUri);
                                // "/" (kept by the invariant culture) is replaced with "-" to keep
                                // the date from becoming a path. For example 3 April 2021 gives
                                // "03-04-2021".
                                string date = message.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                                date = date.Replace("/", "-").Replace(@"\", "-");
                                int counter = 0;
                                // The subject comes first and then the date, for example
                                // Report-03-04-2021.emlx, and a clash gives
                                // Report-03-04-2021(1).emlx.
                                if (File.Exists(subSavepath + name.ToString() + "-" + date + ".emlx"))
                                {
                                    counter = 1;
                                    while (File.Exists(subSavepath + name.ToString() + "-" + date + "(" + counter.ToString() + ").emlx"))
                                    {
                                        counter++;
                                    }
                                    message.Save(subSavepath + name.ToString() + "-" + date + "(" + counter.ToString() + ").emlx");

                                }
                                else
                                {
                                    message.Save(subSavepath + name.ToString() + "-" + date + ".emlx");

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
                                // The name starts with the sender's address, or the mailbox user
                                // name when From or its Address is null, for example
                                // sender-Report-03-04-2021.emlx.
                                if (File.Exists(subSavepath + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "-" + date + ".emlx"))
                                {
                                    counter = 1;
                                    while (File.Exists(subSavepath + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "-" + date + "(" + counter.ToString() + ").emlx"))
                                    {
                                        counter++;
                                    }
                                    message.Save(subSavepath + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "-" + date + "(" + counter.ToString() + ").emlx");

                                }
                                else

                                {
                                    message.Save(subSavepath + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "-" + date + ".emlx");

                                }
                                count++;
                                name.Clear();
                            }
                            else if (global_var.nameFormat == "From + Subject + Date(YYYY - MM - DD)")
                            {
                                MailMessage message = client.FetchMessage(messageInfo.UniqueUri);
                                // The date is year-first here, 2021-04-03, and is placed after the
                                // sender and subject.
                                string date = message.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                                date = date.Replace("/", "-").Replace(@"\", "-");
                                int counter = 0;
                                if (File.Exists(subSavepath + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "-" + date + ".emlx"))
                                {
                                    counter = 1;
                                    while (File.Exists(subSavepath + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "-" + date + "(" + counter.ToString() + ").emlx"))
                                    {
                                        counter++;
                                    }
                                    message.Save(subSavepath + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "-" + date + "(" + counter.ToString() + ").emlx");

                                }
                                else
                                {
                                    message.Save(subSavepath + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "-" + date + ".emlx");

                                }
                                count++;
                                name.Clear();
                            }
                            else if (global_var.nameFormat == "Date(DD - MM - YYYY) + From + Subject")
                            {
                                MailMessage message = client.FetchMessage(messageInfo.UniqueUri);
                                // The day-first date leads the name, for example
                                // 03-04-2021-sender-Report.emlx.
                                string date = message.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                                date = date.Replace("/", "-").Replace(@"\", "-");
                                int counter = 0;
                                if (File.Exists(subSavepath + date + "-" + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + ".emlx"))
                                {
                                    counter = 1;
                                    while (File.Exists(subSavepath + date + "-" + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "(" + counter.ToString() + ").emlx"))
                                    {
                                        counter++;
                                    }
                                    message.Save(subSavepath + date + "-" + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "(" + counter.ToString() + ").emlx");

                                }
                                else
                                {
                                    message.Save(subSavepath + date + "-" + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + ".emlx");

                                }
                                count++;
                                name.Clear();
                            }
                            else if (global_var.nameFormat == "Date(YYYY - MM - DD) + From + Subject")
                            {
                                MailMessage message = client.FetchMessage(messageInfo.UniqueUri);
                                // A leading year-first date, as in 2021-04-03-sender-Report.emlx,
                                // makes a plain name sort by date.
                                string date = message.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                                date = date.Replace("/", "-").Replace(@"\", "-");
                                int counter = 0;
                                if (File.Exists(subSavepath + date + "-" + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + ".emlx"))
                                {
                                    counter = 1;
                                    while (File.Exists(subSavepath + date + "-" + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "(" + counter.ToString() + ").emlx"))
                                    {
                                        counter++;
                                    }
                                    message.Save(subSavepath + date + "-" + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "(" + counter.ToString() + ").emlx");

                                }
                                else
                                {
                                    message.Save(subSavepath + date + "-" + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + ".emlx");

                                }
                                count++;
                                name.Clear();
                            }
                            else if (global_var.nameFormat == "Date(MM - DD - YYYY) + From + Subject")
                            {
                                MailMessage message = client.FetchMessage(messageInfo.UniqueUri);
                                // The month-first pattern turns 3 April 2021 into 04-03-2021.
                                string date = message.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                                date = date.Replace("/", "-").Replace(@"\", "-");
                                int counter = 0;
                                if (File.Exists(subSavepath + date + "-" + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + ".emlx"))
                                {
                                    counter = 1;
                                    while (File.Exists(subSavepath + date + "-" + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "(" + counter.ToString() + ").emlx"))
                                    {
                                        counter++;
                                    }
                                    message.Save(subSavepath + date + "-" + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + "(" + counter.ToString() + ").emlx");

                                }
                                else
                                {
                                    message.Save(subSavepath + date + "-" + (message.From?.Address ?? global_var.userName) + "-" + name.ToString() + ".emlx");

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
                                // Only the date and subject make up the name, so all messages of
                                // one day with the same subject share 2021-04-03-Report.emlx and
                                // its numbered variants.
                                if (File.Exists(subSavepath + date + "-" + name.ToString() + ".emlx"))
                                {
                                    counter = 1;
                                    while (File.Exists(subSavepath + date + "-" + name.ToString() + "(" + counter.ToString() + ").emlx"))
                                    {
                                        counter++;
                                    }
                                    message.Save(subSavepath + date + "-" + name.ToString() + "(" + counter.ToString() + ").emlx");

                                }
                                else
                                {
                                    message.Save(subSavepath + date + "-" + name.ToString() + ".emlx");

                                }
                                count++;
                                name.Clear();
                            }

                        }
                        catch (Exception ex)
                        {
                            // The modal box holds the loop until it is closed, and then the next
                            // message follows.
                            MessageBox.Show(ex.Message);
                        }
                        global_var.msgCount++;
                    }
                    // Counts one processed folder match, including when the message loop was ended
                    // by stop.
                    global_var.fldrCount++;

                }
            }

            try
            {
                // A folder that reports zero children is not listed at all.
                if (folderInfo.ChildFolderCount > 0)
                {
                    ExchangeFolderInfoCollection exchangeFolderInfos = client.ListSubFolders(folderInfo.Uri);
                    foreach (ExchangeFolderInfo exchangeFolderInfo in exchangeFolderInfos)
                    {
                        // Once stop is set, no further child is entered; children already done
                        // keep their files.
                        if (global_var.stop)
                        {
                            break;
                        }
                        // The new root is this folder's relative filepath, so the child's
                        // directory goes one level deeper.
                        EmlxBackupSub(client, exchangeFolderInfo, filepath);
                    }
                }
            }
            catch (Exception ex)
            {
                // Shows a failure from listing the children or from a child's call. This ends the
                // walk of this folder's remaining children, while the caller continues.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
