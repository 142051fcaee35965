/*
 * Backs up selected folders of an Office 365 mailbox over Exchange Web Services as PDF files, one
 * per message. PdfBackup connects once, walks the top-level folders, and hands each folder whose
 * display name is in global_var.folderList to PdfBackupSub. PdfBackupSub saves each message as
 * HTML in a temp folder, converts it with NReco to PDF bytes, and names the file by
 * global_var.nameFormat; it then recurses into child folders. Attachments go to one shared
 * Attachments folder under the user's directory, or with embedAttch and mltplPdf they are passed
 * to AddAttachment for that message's PDF. Without mltplPdf, each folder's output is passed to
 * MergPdf, and with embedAttch also to MergAttch. Progress, pause and stop are shared with the UI
 * through global_var fields, which are read and written between messages.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Aspose.Email;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Pop3;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using System.Windows.Forms;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Aspose.Email.Clients.Smtp;
using NReco.PdfGenerator;

namespace Office365_Backup_and_Restore
{
    partial class Conversion
    {
        /// <summary>
        /// Entry point of the PDF backup. It prepares the output tree, connects once, runs
        /// PdfBackupSub for each selected top-level folder in the order the server lists them,
        /// removes the shared Attachments folder when embedding, and reports completion. The
        /// completion box also appears after a stop, because nothing after the folder loop checks
        /// global_var.stop.
        /// </summary>
        public static void PdfBackup()
        {
            // The Aspose.Email license is set from the file named here before any Aspose client or
            // message object is used in this run.
            Aspose.Email.License license = new Aspose.Email.License();
            license.SetLicense("Aspose.Email.lic");
            // outputPath and outputName are joined with no separator added, so the directory is
            // exactly their concatenation. CreateDirectory does nothing when the folder already
            // exists, so a repeated run reuses the tree.
            Directory.CreateDirectory(global_var.outputPath + global_var.outputName);

            Directory.CreateDirectory(global_var.outputPath + global_var.outputName + "\\PDF");

            global_var.savePath = global_var.outputPath + global_var.outputName + "\\PDF\\";
            // The account's user name is the top directory for all folders. PdfBackupSub receives
            // it as rootFolder and extends it by one folder name at each level of recursion.
            string rootFolder = global_var.userName;
            Directory.CreateDirectory(global_var.savePath + rootFolder);

            // A single EWS client, built from the stored user name, password and domain, is reused
            // for every folder, message fetch and recursive call below.
            IEWSClient client = EWSClient.GetEWSClient("https://outlook.office365.com/ews/exchange.asmx", global_var.userName, global_var.userPass, domain);
            // Only the direct subfolders of the mailbox root are listed here. Deeper folders are
            // reached through the recursion at the end of PdfBackupSub.
            var rootUri = client.GetMailboxInfo().RootUri;
            var listFolder = client.ListSubFolders(rootUri);

            global_var.fldrCount = 0;

            // ttlFlder is the number of selected names, not of folders found. A selected name that
            // matches no folder still counts toward the total.
            global_var.ttlFlder = global_var.folderList.Count();

            // A folder is processed once for each entry in folderList that equals its display
            // name. A name listed twice is therefore backed up twice, and the second pass writes
            // "(n)"-suffixed PDFs because the first names are taken.
            foreach (ExchangeFolderInfo folder in listFolder)
            {
                foreach (string folderName in global_var.folderList)
                {
                    if (folderName == folder.DisplayName)
                    {
                        // The break leaves only the inner loop. The outer loop keeps running, but
                        // every later match breaks here again, so once stop is set no further
                        // top-level folder is backed up.
                        if (global_var.stop)
                        {
                            break;
                        }
                        // Files, Calendar and Contacts are skipped by exact display name even when
                        // selected. This check covers only top-level folders; child folders go
                        // straight to PdfBackupSub without it.
                        if (folder.DisplayName.ToString() == "Files")
                        {
                            continue;
                        }
                        if (folder.DisplayName.ToString() == "Calendar")
                        {
                            continue;
                        }

                        if (folder.DisplayName.ToString() == "Contacts")
                        {
                            continue;
                        }
                        // These progress fields are set for display before the call. PdfBackupSub
                        // overwrites them with the folder's backslash-separated path and its save
                        // path.
                        global_var.currentFilePath = global_var.userName + "/" + folder.DisplayName.ToString();
                        global_var.currentSavePath = global_var.savePath + folder.DisplayName.ToString();
                        global_var.currentFlder = folder.DisplayName.ToString();

                        PdfBackupSub(client, folder, rootFolder);
                    }
                }
            }

            // With embedAttch, the shared Attachments folder under the user's directory serves
            // only as a working area, so it is removed after all folders are done. Its files are
            // deleted first because Directory.Delete without the recursive flag throws on a
            // non-empty folder.
            if (global_var.embedAttch)
            {
                if (Directory.Exists(global_var.savePath + global_var.userName + "\\Attachments"))
                {
                    // Only files directly inside the folder are listed and deleted.
                    String[] filePaths = Directory.GetFiles(global_var.savePath + global_var.userName + "\\Attachments\\");
                    foreach (String file in filePaths)
                    {
                        File.Delete(file);
                    }
                    Directory.Delete(global_var.savePath + global_var.userName + "\\Attachments");
                }
            }

            // Progress is forced to the total here, because skipped folders and stopped runs never
            // raise fldrCount to ttlFlder on their own.
            global_var.fldrCount = global_var.ttlFlder;

            MessageBox.Show("Backup process is compeleted", "Office 365 Backup & Restore", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Colons and commas are removed and any directory part is dropped, so an attachment name
        /// like "dir\x:y,z.txt" is saved as "xyz.txt" inside the target folder. AddAttachment reads
        /// the names as a comma-separated list.
        /// </summary>
        private static string AttachmentFileName(Aspose.Email.Attachment attachment)
        {
            return Path.GetFileName(attachment.Name.Replace(":", "").Replace(",", ""));
        }

        /// <summary>
        /// The attachment's path in folder. A taken name gets the first free "(n)" before its
        /// extension, so a second "note.txt" is saved as "note(1).txt" and replaces nothing.
        /// </summary>
        private static string FreeAttachmentPath(string folder, Aspose.Email.Attachment attachment)
        {
            string name = AttachmentFileName(attachment);
            string path = folder + name;
            for (int i = 1; File.Exists(path); i++)
            {
                // Each candidate is built from the original name, so a third copy becomes
                // note(2).txt rather than note(1)(1).txt.
                path = folder + Path.GetFileNameWithoutExtension(name) + "(" + i + ")" + Path.GetExtension(name);
            }
            return path;
        }

        /// <summary>
        /// Backs up one folder if its display name is selected, then recurses into its children
        /// with this folder's relative path as their rootFolder. For example, rootFolder "user" and
        /// folder "Inbox" give folderName "user\Inbox", and a child "Work" is written under
        /// "user\Inbox\Work". A child is visited even when its parent is not selected, but its
        /// messages are exported only if its own name is in folderList.
        /// </summary>
        private static void PdfBackupSub(IEWSClient client, ExchangeFolderInfo folderInfo, String rootFolder)
        {
            // totalAttch is local to one call, so it counts attachments across the messages of
            // this folder only. It supplies the number in the name passed to AddAttachment.
            int totalAttch = 0;
            // One builder is reused for the file-safe subject of every message in this folder.
            StringBuilder subject = new StringBuilder();

            String folderName = rootFolder + "\\" + folderInfo.DisplayName;
            // The HTML temp tree under the system temp folder mirrors the destination tree.
            // Messages with the same subject in different folders therefore never share a temp
            // file.
            Directory.CreateDirectory(Path.GetTempPath() + "Office365HTML\\" + folderName);
            Directory.CreateDirectory(global_var.savePath + folderName);
            String folderPath = global_var.savePath + folderName + "\\";

            // filePath is the parent directory of this folder's output. MergPdf and MergAttch
            // receive it together with the folder's display name.
            string filePath = global_var.savePath + rootFolder;
            // getPath is the same folder path. It is the base for the names passed to
            // AddAttachment and to MergPdf.
            var getPath = folderPath;

            Directory.CreateDirectory(Path.GetTempPath() + "Office365HTML\\");
            var tmpFilePath = Path.GetTempPath() + "Office365HTML\\" + folderName + "\\";
            // The shared Attachments folder belongs to the user, not to a mail folder. Attachments
            // from every folder and every recursion level meet in it, which is why
            // FreeAttachmentPath adds a suffix to taken names.
            Directory.CreateDirectory(global_var.savePath + global_var.userName + "\\Attachments");
            var attchPath = global_var.savePath + global_var.userName + "\\Attachments\\";
            // At most one of these two locations is removed per call: the one under the output
            // folder when it exists, otherwise the one under savePath.
            if (Directory.Exists(global_var.outputPath + global_var.outputName + "\\Attachments"))
            {
                Directory.Delete(global_var.outputPath + global_var.outputName + "\\Attachments");
            }
            else if (Directory.Exists(global_var.savePath + "\\Attachments"))
            {
                Directory.Delete(global_var.savePath + "\\Attachments");
            }

            // The temp PDF_Attachments folder is created and then emptied of files, so each folder
            // starts without files left over from an earlier folder or run.
            Directory.CreateDirectory(Path.GetTempPath() + "PDF_Attachments\\");
            if (Directory.Exists(Path.GetTempPath() + "PDF_Attachments"))
            {
                String[] filePaths = Directory.GetFiles(Path.GetTempPath() + "PDF_Attachments\\");
                foreach (String file in filePaths)
                {
                    File.Delete(file);
                }
            }

            foreach (String folder in global_var.folderList)
            {
                if (folder == folderInfo.DisplayName)
                {
                    // With chkDate, the listing is narrowed on the server by internal date to the
                    // range between frmDate and toDate. Otherwise every message in the folder is
                    // listed.
                    ExchangeMessageInfoCollection collection;
                    if (global_var.chkDate)
                    {
                        var ebQuery = new ExchangeQueryBuilder();
                        ebQuery.InternalDate.Before(global_var.toDate);
                        ebQuery.InternalDate.Since(global_var.frmDate);
                        var query = ebQuery.GetQuery();
                        collection = client.ListMessages(folderInfo.Uri, query, false);
                    }
                    else
                    {
                        collection = client.ListMessages(folderInfo.Uri);
                    }
                    // n numbers the messages from 1 within this folder. It only makes the temp
                    // HTML name unique and never appears in the PDF name.
                    var n = 1;
                    // msgCount and ttlMsgCount are reset for each folder, child folders included,
                    // so message progress restarts at zero per folder.
                    global_var.msgCount = 0;
                    global_var.currentFilePath = folderName;
                    global_var.currentSavePath = folderPath;
                    global_var.currentFlder = folderInfo.DisplayName.ToString();
                    global_var.ttlMsgCount = collection.Count;

                    foreach (ExchangeMessageInfo message in collection)
                    {
                        // The backup runs on the progress screen's worker. Pause waits here until
                        // Resume or Stop, clicked on the UI thread, clears the flag.
                        while (global_var.pause)
                        {
                            Application.DoEvents();
                        }
                        // A stop leaves the message loop, but the merge step and fldrCount++ below
                        // still run for this folder.
                        if (global_var.stop)
                        {
                            break;
                        }
                        try
                        {

                            // Only ASCII letters, digits, dot, underscore, hyphen and space
                            // survive, so the subject can be used as a file name. For example "Re:
                            // Q3 report!" becomes "Re Q3 report". A subject with none of these
                            // characters, or no subject, yields an empty name.
                            subject.Clear();
                            foreach (char c in message.Subject ?? "")
                            {
                                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '.' || c == '_' || c == '-' || c == ' ')
                                {
                                    subject.Append(c);
                                }
                            }

                            // The listing returns only summaries. The full message, with body and
                            // attachments, is fetched here by its unique URI before rendering.
                            var mailMessage = client.FetchMessage(message.UniqueUri);
                            // The HTML carries the header block and full sender and recipient
                            // addresses, uses Outlook-style layout, and renders calendar events,
                            // so the PDF shows them too.
                            HtmlSaveOptions opts = new HtmlSaveOptions
                            {
                                HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.WriteCompleteEmailAddress | HtmlFormatOptions.DisplayAsOutlook | HtmlFormatOptions.RenderCalendarEvent
                            };
                            // The branches below follow one pattern and differ mainly in how the
                            // PDF name is built from subject, sender and date. Only this first
                            // branch wraps each embedded attachment save in its own try. A
                            // nameFormat matching no branch exports nothing for the message, yet
                            // msgCount still rises.
                            if (global_var.nameFormat == "Subject")
                            {
                                // The temp HTML name is the subject plus the message number, for
                                // example "Re Q3 report-4.html". Two messages with the same
                                // subject, or with none, still get separate files such as
                                // "-1.html" and "-2.html".
                                mailMessage.Save(tmpFilePath + subject + "-" + n + ".html", opts);

                                string htmlString;
                                htmlString = File.ReadAllText(tmpFilePath + subject + "-" + n + ".html");
                                var htmlToPdf = new NReco.PdfGenerator.HtmlToPdfConverter();
                                // The HTML is converted in memory. The PDF bytes are written only
                                // after a free file name is found below.
                                var pdfBytes = htmlToPdf.GeneratePdf(htmlString);
                                // counter stays 0 when the plain name is free. Otherwise it counts
                                // up from 1 to the first unused suffix. With "Hello.pdf" and
                                // "Hello(1).pdf" present, counter ends at 2 and "Hello(2).pdf" is
                                // written.
                                var counter = 0;
                                if (File.Exists(folderPath + subject + ".pdf"))
                                {
                                    counter = 1;
                                    while (File.Exists(folderPath + subject + "(" + counter + ").pdf"))
                                    {
                                        counter++;
                                    }
                                    File.WriteAllBytes(folderPath + subject + "(" + counter + ").pdf", pdfBytes);
                                }
                                else
                                {
                                    File.WriteAllBytes(folderPath + subject + ".pdf", pdfBytes);
                                }

                                // attachString collects each embedded attachment's cleaned name
                                // followed by a comma, for example "a.txt,b.pdf,". It is used only
                                // when both embedAttch and mltplPdf are set.
                                String attachString = null;

                                foreach (Aspose.Email.Attachment attachment in mailMessage.Attachments)
                                {
                                    if (global_var.embedAttch == false)
                                    {
                                        // When attachments are not embedded, every attachment of
                                        // every message in this mailbox lands in the one shared
                                        // Attachments folder. A name already taken there gets a
                                        // "(n)" suffix, so no earlier attachment is replaced.
                                        attachment.Save(FreeAttachmentPath(attchPath, attachment));
                                    }

                                    else
                                    {
                                        // In this branch, a failed save of one embedded attachment
                                        // is shown and the loop moves on to the next attachment.
                                        // The attachment still counts in totalAttch. If the save
                                        // under tmpPath is the one that failed, its name is left
                                        // out of attachString.
                                        try
                                        {
                                            // Embedded attachments are saved under tmpPath by
                                            // their cleaned name, which is the same name added to
                                            // attachString.
                                            attachment.Save(tmpPath + AttachmentFileName(attachment));
                                            attachString = attachString + AttachmentFileName(attachment) + ",";
                                            // Without mltplPdf, each embedded attachment is also
                                            // saved to the shared Attachments folder, which is
                                            // handed to MergAttch when the folder ends.
                                            if (global_var.mltplPdf == false)
                                            {
                                                attachment.Save(FreeAttachmentPath(attchPath, attachment));
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            MessageBox.Show(ex.Message);
                                        }
                                    }
                                    totalAttch++;
                                }
                                // AddAttachment runs once per message, only when both flags are
                                // set and the message has attachments. Its third argument is
                                // "attachment" plus the running total: after messages with 2 and 3
                                // attachments it is "attachment2", then "attachment5".
                                if (global_var.embedAttch == true && global_var.mltplPdf == true)
                                {
                                    if (mailMessage.Attachments.Count > 0)
                                    {
                                        try
                                        {
                                            // The name passed here is the file just written,
                                            // "(n)" suffix included, without the ".pdf" extension.
                                            AddAttachment(getPath + subject.ToString() + (counter > 0 ? "(" + counter + ")" : ""), attachString, "attachment" + totalAttch);
                                        }
                                        catch (Exception ex)
                                        {
                                            MessageBox.Show(ex.Message);
                                        }

                                    }
                                }
                                n++;
                                // The builder is shared by all messages of the folder. It is
                                // cleared here and again before each message's subject is read.
                                subject.Clear();

                            }
                            else if (global_var.nameFormat == "Subject +Date(DD-MM-YYYY)")
                            {
                                String attachString = null;
                                // The date is formatted with slashes, whatever the culture, and
                                // the slashes then turned into hyphens, because they are not
                                // allowed in Windows file names. For example 5 March 2024 becomes
                                // "05-03-2024".
                                var dateTime = mailMessage.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                                dateTime = dateTime.Replace("/", "-").Replace("\\", "-");

                                mailMessage.Save(tmpFilePath + subject + "-" + n + ".html", opts);


                                string htmlString;
                                htmlString = File.ReadAllText(tmpFilePath + subject + "-" + n + ".html");
                                var htmlToPdf = new NReco.PdfGenerator.HtmlToPdfConverter();
                                var pdfBytes = htmlToPdf.GeneratePdf(htmlString);
                                var counter = 0;
                                // Here the base name is subject, hyphen, date, as in "Re Q3
                                // report-05-03-2024.pdf". When that name is taken, "(n)" goes
                                // right before ".pdf".
                                if (File.Exists(folderPath + subject + "-" + dateTime + ".pdf"))
                                {
                                    counter = 1;
                                    while (File.Exists(folderPath + subject + "-" + dateTime + "(" + counter + ").pdf"))
                                    {
                                        counter++;
                                    }
                                    File.WriteAllBytes(folderPath + subject + "-" + dateTime + "(" + counter + ").pdf", pdfBytes);
                                }
                                else
                                {
                                    File.WriteAllBytes(folderPath + subject + "-" + dateTime + ".pdf", pdfBytes);
                                }

                                // In this branch and the later ones, an exception while saving an
                                // attachment is not caught locally. It ends the message at the
                                // outer catch before n++ runs, so the next message reuses the same
                                // n for its temp HTML name.
                                foreach (Aspose.Email.Attachment attachment in mailMessage.Attachments)
                                {
                                    if (global_var.embedAttch == false)
                                    {
                                        attachment.Save(FreeAttachmentPath(attchPath, attachment));
                                    }

                                    else
                                    {
                                        attachment.Save(tmpPath + AttachmentFileName(attachment));
                                        attachString = attachString + AttachmentFileName(attachment) + ",";
                                        if (!global_var.mltplPdf)
                                        {
                                            attachment.Save(FreeAttachmentPath(attchPath, attachment));
                                        }
                                    }
                                    totalAttch++;
                                }
                                if (global_var.embedAttch == true && global_var.mltplPdf == true)
                                {

                                    if (mailMessage.Attachments.Count > 0)
                                    {
                                        try
                                        {
                                            // The base passed is the PDF path just written without
                                            // ".pdf", counter suffix included, so it names the
                                            // same file.
                                            AddAttachment(getPath + subject.ToString() + "-" + dateTime + (counter > 0 ? "(" + counter + ")" : ""), attachString, "attachment" + totalAttch);
                                        }
                                        catch (Exception ex)
                                        {
                                            MessageBox.Show(ex.Message);
                                        }
                                    }
                                }
                                n++;
                                subject.Clear();
                            }
                            else if (global_var.nameFormat == "From + Subject +(DD-MM-YYYY)")
                            {
                                String attachString = null;
                                var dateTime = mailMessage.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                                dateTime = dateTime.Replace("/", "-").Replace("\\", "-");

                                mailMessage.Save(tmpFilePath + subject + "-" + n + ".html", opts);


                                string htmlString;
                                htmlString = File.ReadAllText(tmpFilePath + subject + "-" + n + ".html");
                                var htmlToPdf = new NReco.PdfGenerator.HtmlToPdfConverter();
                                var pdfBytes = htmlToPdf.GeneratePdf(htmlString);
                                var counter = 0;
                                // The sender's address leads the name, and the account's user name
                                // stands in when the message has no From. The address is not
                                // filtered like the subject, for example "<sender>-Re Q3
                                // report-05-03-2024.pdf".
                                if (File.Exists(folderPath + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject + "-" + dateTime + ".pdf"))
                                {
                                    counter = 1;
                                    while (File.Exists(folderPath + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject + "-" + dateTime + "(" + counter + ").pdf"))
                                    {
                                        counter++;
                                    }
                                    File.WriteAllBytes(folderPath + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject + "-" + dateTime + "(" + counter + ").pdf", pdfBytes);
                                }
                                else
                                {
                                    File.WriteAllBytes(folderPath + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject + "-" + dateTime + ".pdf", pdfBytes);
                                }


                                foreach (Aspose.Email.Attachment attachment in mailMessage.Attachments)
                                {
                                    if (global_var.embedAttch == false)
                                    {
                                        attachment.Save(FreeAttachmentPath(attchPath, attachment));
                                    }

                                    else
                                    {
                                        attachment.Save(tmpPath + AttachmentFileName(attachment));
                                        if (global_var.mltplPdf == false)
                                        {
                                            attachment.Save(FreeAttachmentPath(attchPath, attachment));
                                        }
                                        attachString = attachString + AttachmentFileName(attachment) + ",";
                                    }
                                    totalAttch++;
                                }
                                if (global_var.embedAttch == true && global_var.mltplPdf == true)
                                {
                                    if (mailMessage.Attachments.Count > 0)
                                    {
                                        try
                                        {
                                            // The base repeats the same sender, subject, date and
                                            // counter used for the PDF written above.
                                            AddAttachment(getPath + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject.ToString() + "-" + dateTime + (counter > 0 ? "(" + counter + ")" : ""), attachString, "attachment" + totalAttch);
                                        }
                                        catch (Exception ex)
                                        {
                                            MessageBox.Show(ex.Message);
                                        }
                                    }
                                }
                                n++;
                                subject.Clear();
                            }
                            else if (global_var.nameFormat == "From + Subject + Date(YYYY - MM - DD)")
                            {
                                String attachString = null;
                                // The year-first format gives "2024-03-05" for 5 March 2024 once
                                // the slashes are replaced.
                                var dateTime = mailMessage.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                                dateTime = dateTime.Replace("/", "-").Replace("\\", "-");

                                mailMessage.Save(tmpFilePath + subject + "-" + n + ".html", opts);


                                string htmlString;
                                htmlString = File.ReadAllText(tmpFilePath + subject + "-" + n + ".html");
                                var htmlToPdf = new NReco.PdfGenerator.HtmlToPdfConverter();
                                var pdfBytes = htmlToPdf.GeneratePdf(htmlString);
                                var counter = 0;

                                // Same sender-subject-date order as the previous branch, but with
                                // a year-first date: "<sender>-Re Q3 report-2024-03-05.pdf".
                                if (File.Exists(folderPath + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject + "-" + dateTime + ".pdf"))
                                {
                                    counter = 1;
                                    while (File.Exists(folderPath + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject + "-" + dateTime + "(" + counter + ").pdf"))
                                    {
                                        counter++;
                                    }
                                    File.WriteAllBytes(folderPath + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject + "-" + dateTime + "(" + counter + ").pdf", pdfBytes);
                                }
                                else
                                {
                                    File.WriteAllBytes(folderPath + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject + "-" + dateTime + ".pdf", pdfBytes);
                                }


                                foreach (Aspose.Email.Attachment attachment in mailMessage.Attachments)
                                {
                                    if (global_var.embedAttch == false)
                                    {
                                        attachment.Save(FreeAttachmentPath(attchPath, attachment));
                                    }

                                    else
                                    {
                                        attachment.Save(tmpPath + AttachmentFileName(attachment));
                                        if (global_var.mltplPdf == false)
                                        {
                                            attachment.Save(FreeAttachmentPath(attchPath, attachment));

                                        }
                                        attachString = attachString + AttachmentFileName(attachment) + ",";
                                    }
                                    totalAttch++;
                                }
                                if (global_var.embedAttch == true && global_var.mltplPdf == true)
                                {

                                    if (mailMessage.Attachments.Count > 0)
                                    {
                                        try
                                        {
                                            AddAttachment(getPath + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject.ToString() + "-" + dateTime + (counter > 0 ? "(" + counter + ")" : ""), attachString, "attachment" + totalAttch);
                                        }
                                        catch (Exception ex)
                                        {
                                            MessageBox.Show(ex.Message);
                                        }
                                    }
                                }
                                n++;
                                subject.Clear();
                            }
                            else if (global_var.nameFormat == "Date(DD - MM - YYYY) + From + Subject")
                            {
                                String attachString = null;
                                // Day-first date, as in "05-03-2024"; this time it leads the file
                                // name.
                                var dateTime = mailMessage.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                                dateTime = dateTime.Replace("/", "-").Replace("\\", "-");

                                mailMessage.Save(tmpFilePath + subject + "-" + n + ".html", opts);


                                string htmlString;
                                htmlString = File.ReadAllText(tmpFilePath + subject + "-" + n + ".html");
                                var htmlToPdf = new NReco.PdfGenerator.HtmlToPdfConverter();
                                var pdfBytes = htmlToPdf.GeneratePdf(htmlString);
                                var counter = 0;
                                // The date comes first: "05-03-2024-<sender>-Re Q3 report.pdf".
                                // When taken, "(n)" goes after the subject.
                                if (File.Exists(folderPath + dateTime + "-" + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject + ".pdf"))
                                {
                                    counter = 1;
                                    while (File.Exists(folderPath + dateTime + "-" + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject + "(" + counter + ").pdf"))
                                    {
                                        counter++;
                                    }
                                    File.WriteAllBytes(folderPath + dateTime + "-" + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject + "(" + counter + ").pdf", pdfBytes);
                                }
                                else
                                {
                                    File.WriteAllBytes(folderPath + dateTime + "-" + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject + ".pdf", pdfBytes);
                                }

                                foreach (Aspose.Email.Attachment attachment in mailMessage.Attachments)
                                {
                                    if (global_var.embedAttch == false)
                                    {
                                        attachment.Save(FreeAttachmentPath(attchPath, attachment));
                                    }

                                    else
                                    {
                                        attachment.Save(tmpPath + AttachmentFileName(attachment));
                                        if (!global_var.mltplPdf)
                                        {
                                            attachment.Save(FreeAttachmentPath(attchPath, attachment));
                                        }
                                        attachString = attachString + AttachmentFileName(attachment) + ",";
                                    }
                                    totalAttch++;

                                }
                                if (global_var.embedAttch == true && global_var.mltplPdf == true)
                                {

                                    if (mailMessage.Attachments.Count > 0)
                                    {
                                        try
                                        {
                                            AddAttachment(getPath + dateTime + "-" + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject.ToString() + (counter > 0 ? "(" + counter + ")" : ""), attachString, "attachment" + totalAttch);
                                        }
                                        catch (Exception ex)
                                        {
                                            MessageBox.Show(ex.Message);
                                        }
                                    }
                                }
                                n++;
                                subject.Clear();
                            }
                            else if (global_var.nameFormat == "Date(YYYY - MM - DD) + From + Subject")
                            {
                                String attachString = null;
                                // Year-first date leading the name, as in "2024-03-05-<sender>-Re
                                // Q3 report.pdf", which sorts by date in a plain name listing.
                                var dateTime = mailMessage.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                                dateTime = dateTime.Replace("/", "-").Replace("\\", "-");

                                mailMessage.Save(tmpFilePath + subject + "-" + n + ".html", opts);


                                string htmlString;
                                htmlString = File.ReadAllText(tmpFilePath + subject + "-" + n + ".html");
                                var htmlToPdf = new NReco.PdfGenerator.HtmlToPdfConverter();
                                var pdfBytes = htmlToPdf.GeneratePdf(htmlString);
                                var counter = 0;
                                if (File.Exists(folderPath + dateTime + "-" + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject + ".pdf"))
                                {
                                    counter = 1;
                                    while (File.Exists(folderPath + dateTime + "-" + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject + "(" + counter + ").pdf"))
                                    {
                                        counter++;
                                    }
                                    File.WriteAllBytes(folderPath + dateTime + "-" + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject + "(" + counter + ").pdf", pdfBytes);
                                }
                                else
                                {
                                    File.WriteAllBytes(folderPath + dateTime + "-" + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject + ".pdf", pdfBytes);
                                }

                                foreach (Aspose.Email.Attachment attachment in mailMessage.Attachments)
                                {
                                    if (global_var.embedAttch == false)
                                    {
                                        attachment.Save(FreeAttachmentPath(attchPath, attachment));
                                    }

                                    else
                                    {
                                        attachment.Save(tmpPath + AttachmentFileName(attachment));
                                        if (!global_var.mltplPdf)
                                        {
                                            attachment.Save(FreeAttachmentPath(attchPath, attachment));
                                        }
                                        attachString = attachString + AttachmentFileName(attachment) + ",";
                                    }
                                    totalAttch++;
                                }


                                if (global_var.embedAttch == true && global_var.mltplPdf == true)
                                {

                                    if (mailMessage.Attachments.Count > 0)
                                    {
                                        try
                                        {
                                            AddAttachment(getPath + dateTime + "-" + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject.ToString() + (counter > 0 ? "(" + counter + ")" : ""), attachString, "attachment" + totalAttch);
                                        }
                                        catch (Exception ex)
                                        {
                                            MessageBox.Show(ex.Message);
                                        }
                                    }
                                }
                                n++;
                                subject.Clear();
                            }
                            else if (global_var.nameFormat == "Date(MM - DD - YYYY) + From + Subject")
                            {
                                String attachString = null;
                                // Month first: 5 March 2024 gives "03-05-2024".
                                var dateTime = mailMessage.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                                dateTime = dateTime.Replace("/", "-").Replace("\\", "-");

                                mailMessage.Save(tmpFilePath + subject + "-" + n + ".html", opts);


                                string htmlString;
                                htmlString = File.ReadAllText(tmpFilePath + subject + "-" + n + ".html");
                                var htmlToPdf = new NReco.PdfGenerator.HtmlToPdfConverter();
                                var pdfBytes = htmlToPdf.GeneratePdf(htmlString);
                                var counter = 0;
                                if (File.Exists(folderPath + dateTime + "-" + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject + ".pdf"))
                                {
                                    counter = 1;
                                    while (File.Exists(folderPath + dateTime + "-" + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject + "(" + counter + ").pdf"))
                                    {
                                        counter++;
                                    }

                                    File.WriteAllBytes(folderPath + dateTime + "-" + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject + "(" + counter + ").pdf", pdfBytes);
                                }
                                else
                                {
                                    File.WriteAllBytes(folderPath + dateTime + "-" + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject + ".pdf", pdfBytes);
                                }

                                foreach (Aspose.Email.Attachment attachment in mailMessage.Attachments)
                                {
                                    if (global_var.embedAttch == false)
                                    {
                                        attachment.Save(FreeAttachmentPath(attchPath, attachment));
                                    }

                                    else
                                    {
                                        attachment.Save(tmpPath + AttachmentFileName(attachment));
                                        if (global_var.mltplPdf == false)
                                        {
                                            attachment.Save(FreeAttachmentPath(attchPath, attachment));

                                        }
                                        attachString = attachString + AttachmentFileName(attachment) + ",";
                                    }
                                    totalAttch++;
                                }
                                if (global_var.embedAttch == true && global_var.mltplPdf == true)
                                {

                                    if (mailMessage.Attachments.Count > 0)
                                    {
                                        try
                                        {
                                            AddAttachment(getPath + dateTime + "-" + (mailMessage.From?.Address ?? global_var.userName) + "-" + subject.ToString() + (counter > 0 ? "(" + counter + ")" : ""), attachString, "attachment" + totalAttch);
                                        }
                                        catch (Exception ex)
                                        {
                                            MessageBox.Show(ex.Message);
                                        }
                                    }

                                }
                                n++;
                                subject.Clear();
                            }
                            else if (global_var.nameFormat == "Date(YYYY - MM - DD) + Subject")
                            {
                                String attachString = null;
                                // Year-first date with no sender part.
                                var dateTime = mailMessage.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                                dateTime = dateTime.Replace("/", "-").Replace("\\", "-");

                                mailMessage.Save(tmpFilePath + subject + "-" + n + ".html", opts);


                                string htmlString;
                                htmlString = File.ReadAllText(tmpFilePath + subject + "-" + n + ".html");
                                var htmlToPdf = new NReco.PdfGenerator.HtmlToPdfConverter();
                                var pdfBytes = htmlToPdf.GeneratePdf(htmlString);
                                var counter = 0;
                                // The name is date and subject only: "2024-03-05-Re Q3
                                // report.pdf". Messages from different senders on the same day
                                // with the same subject are told apart only by "(n)".
                                if (File.Exists(folderPath + dateTime + "-" + subject + ".pdf"))
                                {
                                    counter = 1;
                                    while (File.Exists(folderPath + dateTime + "-" + subject + "(" + counter + ").pdf"))
                                    {
                                        counter++;
                                    }
                                    File.WriteAllBytes(folderPath + dateTime + "-" + subject + "(" + counter + ").pdf", pdfBytes);
                                }
                                else
                                {
                                    File.WriteAllBytes(folderPath + dateTime + "-" + subject + ".pdf", pdfBytes);
                                }

                                foreach (Aspose.Email.Attachment attachment in mailMessage.Attachments)
                                {
                                    if (global_var.embedAttch == false)
                                    {
                                        attachment.Save(FreeAttachmentPath(attchPath, attachment));
                                    }

                                    else
                                    {
                                        attachment.Save(tmpPath + AttachmentFileName(attachment));
                                        if (!global_var.mltplPdf)
                                        {
                                            attachment.Save(FreeAttachmentPath(attchPath, attachment));

                                        }
                                        attachString = attachString + AttachmentFileName(attachment) + ",";
                                    }
                                    totalAttch++;
                                }

                                if (global_var.embedAttch == true && global_var.mltplPdf == true)
                                {

                                    if (mailMessage.Attachments.Count > 0)
                                    {
                                        try
                                        {
                                            AddAttachment(getPath + dateTime + "-" + subject.ToString() + (counter > 0 ? "(" + counter + ")" : ""), attachString, "attachment" + totalAttch);
                                        }
                                        catch (Exception ex)
                                        {
                                            MessageBox.Show(ex.Message);
                                        }
                                    }
                                }
                                n++;
                                subject.Clear();
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                        // A message that throws somewhere in the try block is reported in a
                        // message box and still counts toward msgCount.
                        global_var.msgCount++;
                    }
                    // After the message loop ends, whether it finished or was stopped, MergPdf
                    // receives this folder's output path, its display name and the parent path,
                    // but only when mltplPdf is off.
                    if (!global_var.mltplPdf)
                    {
                        MergPdf(getPath, folderInfo.DisplayName, filePath);
                        if (global_var.embedAttch)
                        {
                            // The temp PDF_Attachments files are removed before MergAttch is
                            // called.
                            if (Directory.Exists(Path.GetTempPath() + "PDF_Attachments"))
                            {
                                String[] filePaths = Directory.GetFiles(Path.GetTempPath() + "PDF_Attachments\\");
                                foreach (String file in filePaths)
                                {
                                    File.Delete(file);
                                }
                            }

                            // MergAttch runs only when the folder listed at least one message.
                            // After a merge the shared Attachments folder is emptied, so the next
                            // folder starts with none of this folder's files. A failed merge
                            // leaves them there.
                            if (collection.Count > 0 && MergAttch(filePath + "\\" + folderInfo.DisplayName, attchPath))
                            {
                                String[] filePaths = Directory.GetFiles(attchPath);
                                foreach (String file in filePaths)
                                {
                                    File.Delete(file);
                                }
                            }
                        }
                    }

                    // fldrCount rises once per matching folderList entry, even when the message
                    // loop was stopped.
                    global_var.fldrCount++;
                }
            }

            // An exception from listing the children, or one escaping a child's backup, is shown
            // in the catch below, and the remaining sibling folders are skipped.
            try
            {
                // Children are listed only when the server reports any. Each child is backed up
                // with folderName as its rootFolder, so its output nests under this folder's
                // directory.
                if (folderInfo.ChildFolderCount > 0)
                {
                    var childFolderCollection = client.ListSubFolders(folderInfo.Uri);
                    foreach (ExchangeFolderInfo childEntry in childFolderCollection)
                    {
                        // stop is checked before each child, and each child's own recursion checks
                        // it again, so a stop ends the walk at every depth.
                        if (global_var.stop)
                        {
                            break;
                        }
                        PdfBackupSub(client, childEntry, folderName);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
