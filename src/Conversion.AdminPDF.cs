/*
 * Backs up the mailboxes of the users in the selection as PDF files. PdfAdminBackup walks each
 * user's top-level folders and hands each folder to PdfAdminBackupSub, which recurses into child
 * folders. For each message, PdfAdminBackupSub saves the message as HTML with Aspose, turns that
 * HTML into PDF bytes with NReco, and writes them under a name built from the chosen format.
 * Attachments are either kept as loose files or embedded into the message PDF by AddAttachment,
 * which rebuilds the PDF with iTextSharp. All the code shares global_var: options such as
 * nameFormat, embedAttch, mltplPdf and chkDate, the stop and pause flags, and progress counters.
 * PdfAdminBackup must set global_var.savePath before PdfAdminBackupSub runs, because every output
 * path in a folder is built from it.
 */
using Aspose.Email;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Storage.Pst;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using System.IO;
using Aspose.Email.Tools.Search;


using NReco.PdfGenerator;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Office365_Backup_and_Restore
{
    internal partial class Conversion
    {
       

        /// <summary>
        /// Runs the whole backup on the calling thread. It handles users in list order and, for
        /// each user, the top-level folders in the order Exchange returns them. Deeper folders are
        /// reached through recursion in PdfAdminBackupSub. It shows one completion box at the end,
        /// including when the run was stopped early.
        /// </summary>
        public static void PdfAdminBackup()
        {
            Aspose.Email.License lic = new License();
            // The license is loaded before the loop, so it is in place before any Aspose
            // conversion or Exchange call in this run.
            lic.SetLicense("Aspose.Email.lic");
            // Each user's output goes under outputPath + outputName + "\PDF\" + userName, and that
            // user's folders nest below it.
            foreach (string userName in global_var.lstbUsers)
            {
                // The stop flag is also checked inside the folder and message loops. A stop ends
                // the current user's work at the next check, and this check then keeps any further
                // user from starting.
                if (global_var.stop == true)
                {
                    break;
                }

                // The user being processed is kept in global state for the rest of the run.
                global_var.userId = userName;


                // These directories are requested again for every user. CreateDirectory does
                // nothing when a directory already exists, so repeating the call is harmless.
                Directory.CreateDirectory(global_var.outputPath + global_var.outputName);
                Directory.CreateDirectory(global_var.outputPath + global_var.outputName + "\\" + "PDF");

                // global_var.savePath ends with a backslash. PdfAdminBackupSub appends relative
                // folder paths directly to it, so this assignment must come before the first call.
                global_var.savePath = global_var.outputPath + global_var.outputName + "\\" + "PDF" + "\\";

                // The user name doubles as the top-level relative folder. At this level folder
                // paths become "userName\DisplayName", and the Attachments folder sits directly
                // under the user's folder.
                string rootFolder = userName;

                System.IO.Directory.CreateDirectory(global_var.savePath + rootFolder);
                // Only the subfolders directly under the mailbox root are listed here. Each of
                // them reaches its own children through PdfAdminBackupSub.
                Aspose.Email.Clients.Exchange.ExchangeMailboxInfo mailboxInfo = global_var.client.GetMailboxInfo(userName);

                Aspose.Email.Clients.Exchange.ExchangeFolderInfoCollection folderInfoCollection = global_var.client.ListSubFolders(mailboxInfo.RootUri);
                // ttlFlder counts every top-level folder, including the ones skipped below.
                // Skipped folders still increase fldrCount, so the progress count can reach the
                // total.
                global_var.ttlFlder = folderInfoCollection.Count;
                global_var.fldrCount = 0;

                foreach (Aspose.Email.Clients.Exchange.ExchangeFolderInfo folderInfo in folderInfoCollection)
                {
                    if (global_var.stop == true)
                    {
                        break;
                    }
                    // The skip checks compare exact, case-sensitive display names. A folder named
                    // "calendar" in lower case would be backed up like any mail folder.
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

                    // These progress values are set for display before the call. PdfAdminBackupSub
                    // replaces them right away with its own relative path, save path and folder
                    // name.
                    global_var.currentFilePath = userName + "/" + folderInfo.DisplayName.ToString();
                    global_var.currentSavePath = global_var.savePath + folderInfo.DisplayName.ToString();
                    global_var.currentFlder = folderInfo.DisplayName.ToString();
                    // rootFolder is the user name here, so the folder's output directory becomes
                    // savePath + userName + "\" + DisplayName.
                    PdfAdminBackupSub(global_var.client, folderInfo, rootFolder, userName);
                    global_var.fldrCount++;

                }

                // With embedding on, attachments end up inside the PDFs. The user's shared
                // Attachments folder is therefore removed once all of that user's folders are
                // done.
                if (global_var.embedAttch == true)
                {
                    if (System.IO.Directory.Exists(global_var.savePath + rootFolder + "\\" + "Attachments") == true)
                    {
                        // GetFiles lists only the top level of the folder. The files are deleted
                        // before the folder because Directory.Delete without the recursive flag
                        // throws on a directory that is not empty.
                        string[] file = Directory.GetFiles(global_var.savePath + rootFolder + "\\" + "Attachments" + "\\");
                        foreach (string fileName in file)
                        {
                            File.Delete(fileName);
                        }
                        Directory.Delete(global_var.savePath + rootFolder + "\\" + "Attachments");

                      
                    }
                }

                // Setting the count to the total makes the progress show this user as finished,
                // even after a break on stop.
                global_var.fldrCount = global_var.ttlFlder;
            }
            // This box appears once, after the last user or after a stop.
            MessageBox.Show("Backup process is compeleted", "Office 365 Backup & Restore", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Backs up one folder and then recurses into its children. rootFolder is the path of the
        /// parent relative to savePath. The folder named userName holds the user's
        /// Attachments folder.
        /// </summary>
        private static void PdfAdminBackupSub(Aspose.Email.Clients.Exchange.WebService.IEWSClient client, Aspose.Email.Clients.Exchange.ExchangeFolderInfo folderInfo, string rootFolder, string userName)
        {

            // One buffer holds the cleaned subject of the current message and is reused for every
            // message in this folder.
            StringBuilder subject = new StringBuilder();
            string folderPath;
            // folderPath is relative to global_var.savePath. For example, a top-level call gives
            // "user1\Inbox", and a child call made with that as rootFolder gives
            // "user1\Inbox\Projects".
            folderPath = rootFolder + "\\" + folderInfo.DisplayName;
            // The temp HTML tree under the system temp path mirrors the output tree. This keeps
            // HTML files of folders with the same name apart when they sit under different
            // parents.
            Directory.CreateDirectory(Path.GetTempPath() + "Office365HTML" + "\\" + folderPath);
            Directory.CreateDirectory(global_var.savePath + folderPath);

            // savePath is a local that shadows the global. It points at this folder's own output
            // directory and ends with a backslash, so file names can be appended to it directly.
            string savePath = global_var.savePath + folderPath + "\\";
            // parentPath is the parent folder of this folder's output. The merged folder PDF
            // checked further down is looked for there, named after the folder.
            string parentPath = global_var.savePath + rootFolder;

            Directory.CreateDirectory(Path.GetTempPath() + "Office365HTML" + "\\");
            // tmpFilePath is where each message's intermediate HTML is written and read back
            // before the PDF conversion.
            string tmpFilePath = Path.GetTempPath() + "Office365HTML" + "\\" + folderPath + "\\";

            // The Attachments folder is built from userName, not from folderPath. Every folder of
            // one user, at any depth, therefore shares this single attachments directory.
            System.IO.Directory.CreateDirectory(global_var.savePath + userName  + "\\" + "Attachments");
            string attchPath = global_var.savePath  + userName  + "\\" + "Attachments" + "\\";


            // The temp PDF_Attachments folder is emptied at the start of every folder, so files
            // left by the previous folder are not carried over.
            System.IO.Directory.CreateDirectory(Path.GetTempPath() + "PDF_Attachments\\");

             if (Directory.Exists(Path.GetTempPath() + "PDF_Attachments") == true)
            {
                string[] file = Directory.GetFiles(Path.GetTempPath() + "PDF_Attachments" + "\\");
                foreach (string fileName in file)
                {
                    File.Delete(fileName);
                }
            }

            Aspose.Email.Clients.Exchange.ExchangeMessageInfoCollection messageInfoCollection = null;
            // With the date filter on, both bounds go into one query, so only messages whose
            // internal date lies between frmDate and toDate are listed. Without it, the whole
            // folder is listed.
            if (global_var.chkDate == true)
            {
                ExchangeQueryBuilder b = new ExchangeQueryBuilder();

                b.InternalDate.Before(global_var.toDate);
                b.InternalDate.Since(global_var.frmDate);

                MailQuery query = b.GetQuery();
                messageInfoCollection = client.ListMessages(folderInfo.Uri, query, false);
            }
            else
            {
                messageInfoCollection = client.ListMessages(folderInfo.Uri);
            }

            // n is never changed, so it stays 1 for the whole folder. attachmentNumber also stays
            // 0, which is why AddAttachment always gets the name "attachment0".
            int n = 1;
            int attachmentNumber = 0;

            // Message progress is per folder. A recursive call for a child folder resets these
            // values again, so the display always shows the folder currently in progress.
            global_var.msgCount = 0;
            global_var.currentFilePath = folderPath;
            global_var.currentSavePath = savePath;
            global_var.currentFlder = folderInfo.DisplayName.ToString();

            // Count() here is the LINQ extension over the collection. It gives the total that
            // msgCount is compared against on the progress screen.
            global_var.ttlMsgCount = messageInfoCollection.Count();

            foreach (Aspose.Email.Clients.Exchange.ExchangeMessageInfo item in messageInfoCollection)
            {
                // Pause waits here until Resume or Stop, clicked on the progress screen's UI
                // thread, clears the flag.
                while (global_var.pause == true)
                {
                    Application.DoEvents();
                }

                if (global_var.stop == true)
                {
                    break;
                }


                // Any failure on a single message is reported in a box, msgCount is still
                // increased, and the loop goes on with the next one.
                try
                {


                    // Builds a file-name-friendly subject by keeping only ASCII letters, digits,
                    // dot, underscore, space and hyphen. For example, "Re: Q3/Plan!" becomes "Re
                    // Q3Plan". A subject with none of these characters gives an empty base name.
                    // The buffer is cleared first, so a message that failed or matched no naming
                    // branch leaves nothing in the next name.
                    subject.Clear();
                    // A message with no subject is treated as an empty string. The name parts
                    // built from the subject are then empty, for example ".pdf" in the
                    // subject-only format.
                    foreach (char c in item.Subject ?? "")
                    {
                        if (((((c >= '0') && (c <= '9')) || ((c >= 'A') && (c <= 'Z'))) || ((c >= 'a') && (c <= 'z'))) || ((((c == '.') || (c == '_')) || (c == ' ')) || (c == '-')))
                        {
                            subject.Append(c);
                        }
                    }

                    // The subject comes from the listing entry, but the full message, with body
                    // and attachments, is fetched by its unique URI before it is saved.
                    Aspose.Email.MailMessage message = client.FetchMessage(item.UniqueUri);

                    Aspose.Email.HtmlSaveOptions p = new Aspose.Email.HtmlSaveOptions();

                    // The HTML includes the header block with full sender and recipient addresses
                    // and is laid out like Outlook. Calendar items get their event details
                    // rendered as well.
                    p.HtmlFormatOptions = Aspose.Email.HtmlFormatOptions.WriteHeader | Aspose.Email.HtmlFormatOptions.WriteCompleteEmailAddress | Aspose.Email.HtmlFormatOptions.DisplayAsOutlook | Aspose.Email.HtmlFormatOptions.RenderCalendarEvent;


                    // Each branch below compares nameFormat as an exact string. If none matches,
                    // the message is fetched but nothing is written, and msgCount still advances.
                    if (global_var.nameFormat == "Subject")
                    {
                        string pdfAttachmnt = null;
                        // The message is written to disk as HTML and then read back as text,
                        // because the NReco converter takes an HTML string.
                        message.Save(tmpFilePath + subject.ToString() + ".html", p);
                        string htmlString = File.ReadAllText(tmpFilePath + subject.ToString() + ".html");

                        var htmlToPdf = new NReco.PdfGenerator.HtmlToPdfConverter();
                        // GeneratePdf returns the whole PDF in memory, and it is written only once
                        // a free file name has been chosen.
                        byte[] pdfBytes = htmlToPdf.GeneratePdf(htmlString);

                        var flCounter = 0;

                        // Free names are found by counting up. For example, if "Plan.pdf" and
                        // "Plan(1).pdf" already exist, the loop stops at flCounter 2 and writes
                        // "Plan(2).pdf". flCounter stays 0 when there was no clash.
                        if (File.Exists(savePath + subject.ToString() + ".pdf") == true)
                        {
                            flCounter = 1;
                            while (File.Exists(savePath + subject.ToString() + "(" + flCounter.ToString() + ").pdf") == true)
                            {
                                flCounter = flCounter + 1;
                            }
                            File.WriteAllBytes(savePath + subject.ToString() + "(" + flCounter.ToString() + ").pdf", pdfBytes);
                        }
                        else
                        {
                            File.WriteAllBytes(savePath + subject.ToString() + ".pdf", pdfBytes);
                        }

                        // Each attachment is saved to disk before the next message starts. Where
                        // it goes depends on embedAttch and mltplPdf.
                        foreach (Attachment attachment in message.Attachments)
                        {
                            if (global_var.embedAttch == false)
                            {
                                // With embedding off, attachments are only kept as separate files
                                // in the user's shared Attachments folder, at a path chosen by
                                // FreeAttachmentPath.
                                attachment.Save(FreeAttachmentPath(attchPath, attachment));
                            }
                            else if (global_var.embedAttch == true)
                            {
                                // The name written here under tmpPath must match the name added to
                                // pdfAttachmnt below. AddAttachment reads each file back from
                                // tmpPath + name.
                                attachment.Save(tmpPath + AttachmentFileName(attachment));
                                // In merged mode a second copy also goes to the shared Attachments
                                // folder, because the merge step after the loop reads attachments
                                // from there.
                                if (global_var.mltplPdf == false)
                                {
                                    attachment.Save(FreeAttachmentPath(attchPath, attachment));
                                }
                                // The names collect into a comma-terminated list. For example, two
                                // attachments give "a.txt,b.png,", since adding to a null string
                                // starts from empty. AddAttachment skips the blank entry after the
                                // last comma.
                                pdfAttachmnt = pdfAttachmnt + AttachmentFileName(attachment) + ",";
                            }
                        }

                        // Attachments are embedded per message only when each message keeps its
                        // own PDF. In merged mode they are handled after the loop instead.
                        if (global_var.embedAttch == true && global_var.mltplPdf == true)
                        {
                            if (message.Attachments.Count > 0)
                            {
                                // A failure while embedding is shown on its own. The message PDF
                                // written above stays, and the outer try is not reached.
                                try
                                {
                                    // The path is passed without ".pdf" because AddAttachment
                                    // appends it. After a collision the "(n)" suffix is passed
                                    // too, so this message's own file gets the attachments.
                                    AddAttachment(savePath + subject.ToString() + (flCounter > 0 ? "(" + flCounter.ToString() + ")" : ""), pdfAttachmnt, "attachment" + attachmentNumber);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show(ex.Message);
                                }
                            }
                        }

                        // The buffer is cleared again here, on top of the clear at the start of
                        // the loop.
                        subject.Clear();
                    }
                    else if (global_var.nameFormat == "Subject +Date(DD-MM-YYYY)")
                    {
                        string pdfAttachmnt = null;
                        // "/" stays "/" with the invariant culture and is replaced to get a valid
                        // file name. For example, day 5 of month 3 gives "05-03-" followed by the
                        // year.
                        string date = message.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                        // The "\\" replace also covers any backslash, so the date can never add a
                        // directory level to the path.
                        date = date.Replace("/", "-").Replace("\\", "-");

                        // In this format the temp HTML carries the same subject and date as the
                        // final PDF name.
                        message.Save(tmpFilePath + subject.ToString() + "-" + date + ".html", p);

                        string htmlString = File.ReadAllText(tmpFilePath + subject.ToString() + "-" + date + ".html");

                        var htmlToPdf = new NReco.PdfGenerator.HtmlToPdfConverter();
                        byte[] pdfBytes = htmlToPdf.GeneratePdf(htmlString);

                        var flCounter = 0;

                        // The clash check works as in the subject-only format, but the "(n)"
                        // suffix goes after the date, as in "Plan-05-03-YYYY(1).pdf".
                        if (File.Exists(savePath + subject.ToString() + "-" + date + ".pdf") == true)        
                        {
                            flCounter = 1;
                            while (File.Exists(savePath + subject.ToString() + "-" + date + "(" + flCounter.ToString() + ").pdf") == true)
                            {
                                flCounter = flCounter + 1;
                            }
                            File.WriteAllBytes(savePath + subject.ToString() + "-" + date +"(" + flCounter.ToString() + ").pdf", pdfBytes);
                        }
                        else
                        {
                            File.WriteAllBytes(savePath + subject.ToString() + "-" + date + ".pdf", pdfBytes);
                        }

                        // Attachment handling is the same as in the subject-only branch.
                        foreach (Attachment attachment in message.Attachments)
                        {
                            if (global_var.embedAttch == false)
                            {
                                attachment.Save(FreeAttachmentPath(attchPath, attachment));
                            }
                            else if (global_var.embedAttch == true)
                            {
                                attachment.Save(tmpPath + AttachmentFileName(attachment));

                                if (global_var.mltplPdf == false)
                                {
                                    attachment.Save(FreeAttachmentPath(attchPath, attachment));
                                }
                                 pdfAttachmnt = pdfAttachmnt + AttachmentFileName(attachment) + ",";
                            }
                        }

                        if (global_var.embedAttch == true && global_var.mltplPdf == true)
                        {
                            if (message.Attachments.Count > 0)
                            {
                                try
                                {
                                    // The base passed here must match the file just written,
                                    // including any "(n)" suffix, or the wrong PDF would get the
                                    // attachments.
                                    AddAttachment(savePath + subject.ToString() + "-" + date + (flCounter > 0 ? "(" + flCounter.ToString() + ")" : ""), pdfAttachmnt, "attachment" + attachmentNumber);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show(ex.Message);
                                }
                            }
                        }

                        subject.Clear();
                    }
                    else if (global_var.nameFormat == "From + Subject +(DD-MM-YYYY)")
                    {
                        string pdfAttachmnt = null;
                        // Day, month and year are used in this format. For example, day 5 of month
                        // 3 gives "05-03-" followed by the four-digit year.
                        string date = message.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                        date = date.Replace("/", "-").Replace("\\", "-");

                        // In this and the following formats the temp HTML is named with n,
                        // which stays 1. Its name therefore differs from the final PDF name, and
                        // each message overwrites the previous HTML.
                        message.Save(tmpFilePath + subject + "-" + n + ".html", p);

                        string htmlString = File.ReadAllText(tmpFilePath + subject + "-" + n + ".html");

                        var htmlToPdf = new NReco.PdfGenerator.HtmlToPdfConverter();
                        byte[] pdfBytes = htmlToPdf.GeneratePdf(htmlString);

                        var flCounter = 0;
                        // The sender's address comes first, giving names like
                        // "sender-Subject-05-03-YYYY.pdf".
                        if (File.Exists(savePath + (message.From?.Address ?? userName) + "-" + subject.ToString() + "-" + date + ".pdf") == true)
                        {
                            flCounter = 1;
                            while (File.Exists(savePath + (message.From?.Address ?? userName) + "-" + subject.ToString() + "-" + date + "(" + flCounter.ToString() + ").pdf") == true)
                            {
                                flCounter = flCounter + 1;
                            }
                            File.WriteAllBytes(savePath + (message.From?.Address ?? userName) + "-" + subject.ToString() + "-" + date + "(" + flCounter.ToString() + ").pdf", pdfBytes);
                        }
                        else
                        {
                            File.WriteAllBytes(savePath + (message.From?.Address ?? userName) + "-" + subject.ToString() + "-" + date + ".pdf", pdfBytes);
                        }

                        // Attachment handling is the same as in the earlier branches.
                        foreach (Attachment attachment in message.Attachments)
                        {
                            if (global_var.embedAttch == false)
                            {
                                attachment.Save(FreeAttachmentPath(attchPath, attachment));
                            }
                            else if (global_var.embedAttch == true)
                            {
                                attachment.Save(tmpPath + AttachmentFileName(attachment));
                                if (global_var.mltplPdf == false)
                                {
                                    attachment.Save(FreeAttachmentPath(attchPath, attachment));
                                }
                                pdfAttachmnt = pdfAttachmnt + AttachmentFileName(attachment) + ",";
                            }
                        }

                        if (global_var.embedAttch == true && global_var.mltplPdf == true)
                        {
                            if (message.Attachments.Count > 0)
                            {
                                try
                                {
                                    // The base must repeat the sender, subject, date and suffix
                                    // exactly as written above. When the message has no sender,
                                    // the user name takes the sender's place.
                                    AddAttachment(savePath + (message.From?.Address ?? userName) + "-" + subject.ToString() + "-" + date + (flCounter > 0 ? "(" + flCounter.ToString() + ")" : ""), pdfAttachmnt, "attachment" + attachmentNumber);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show(ex.Message);
                                }
                            }
                        }

                        subject.Clear();
                    }
                    else if (global_var.nameFormat == "From + Subject + Date(YYYY - MM - DD)")
                    {
                        string pdfAttachmnt = null;
                        // Year first: for month 3, day 5, this gives the four-digit year followed
                        // by "-03-05".
                        string date = message.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                        date = date.Replace("/", "-").Replace("\\", "-");

                        message.Save(tmpFilePath + subject + "-" + n + ".html", p);

                        string htmlString = File.ReadAllText(tmpFilePath + subject + "-" + n + ".html");

                        var htmlToPdf = new NReco.PdfGenerator.HtmlToPdfConverter();
                        byte[] pdfBytes = htmlToPdf.GeneratePdf(htmlString);

                        var flCounter = 0;
                        // If two messages share the same sender, subject and day, they are told
                        // apart only by the "(n)" suffix.
                        if (File.Exists(savePath + (message.From?.Address ?? userName) + "-" + subject.ToString() + "-" + date + ".pdf") == true)
                        {
                            flCounter = 1;
                            while (File.Exists(savePath + (message.From?.Address ?? userName) + "-" + subject.ToString() + "-" + date + "(" + flCounter.ToString() + ").pdf") == true)
                            {
                                flCounter = flCounter + 1;
                            }
                            File.WriteAllBytes(savePath + (message.From?.Address ?? userName) + "-" + subject.ToString() + "-" + date + "(" + flCounter.ToString() + ").pdf", pdfBytes);
                        }
                        else
                        {
                            File.WriteAllBytes(savePath + (message.From?.Address ?? userName) + "-" + subject.ToString() + "-" + date + ".pdf", pdfBytes);
                        }

                        // Attachment handling is the same as in the earlier branches.
                        foreach (Attachment attachment in message.Attachments)
                        {
                            if (global_var.embedAttch == false)
                            {
                                attachment.Save(FreeAttachmentPath(attchPath, attachment));
                            }
                            else if (global_var.embedAttch == true)
                            {
                                attachment.Save(tmpPath + AttachmentFileName(attachment));

                                if (global_var.mltplPdf == false)
                                {
                                    attachment.Save(FreeAttachmentPath(attchPath, attachment));
                                }
                                 pdfAttachmnt = pdfAttachmnt + AttachmentFileName(attachment) + ",";
                            }
                        }

                        if (global_var.embedAttch == true && global_var.mltplPdf == true)
                        {
                            if (message.Attachments.Count > 0)
                            {
                                try
                                {
                                    // The base must again match the name written above, including
                                    // any suffix.
                                    AddAttachment(savePath + (message.From?.Address ?? userName) + "-" + subject.ToString() + "-" + date + (flCounter > 0 ? "(" + flCounter.ToString() + ")" : ""), pdfAttachmnt, "attachment" + attachmentNumber);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show(ex.Message);
                                }
                            }
                        }

                        subject.Clear();
                    }
                    else if (global_var.nameFormat == "Date(DD - MM - YYYY) + From + Subject")
                    {
                        string pdfAttachmnt = null;
                        // Day-month-year is used again, but this time the date leads the file
                        // name.
                        string date = message.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                        date = date.Replace("/", "-").Replace("\\", "-");

                        message.Save(tmpFilePath + subject + "-" + n + ".html", p);

                        string htmlString = File.ReadAllText(tmpFilePath + subject + "-" + n + ".html");

                        var htmlToPdf = new NReco.PdfGenerator.HtmlToPdfConverter();
                        byte[] pdfBytes = htmlToPdf.GeneratePdf(htmlString);

                        var flCounter = 0;
                        // Names take the form date-sender-subject, for example
                        // "05-03-YYYY-sender-Plan.pdf".
                        if (File.Exists(savePath + date + "-" + (message.From?.Address ?? userName) + "-" + subject.ToString() + ".pdf") == true)
                        {
                            flCounter = 1;
                            while (File.Exists(savePath + date + "-" + (message.From?.Address ?? userName) + "-" + subject.ToString() + "(" + flCounter.ToString() + ").pdf") == true)
                            {
                                flCounter = flCounter + 1;
                            }
                            File.WriteAllBytes(savePath + date + "-" + (message.From?.Address ?? userName) + "-" + subject.ToString() + "(" + flCounter.ToString() + ").pdf", pdfBytes);
                        }
                        else
                        {
                            File.WriteAllBytes(savePath + date + "-" + (message.From?.Address ?? userName) + "-" + subject.ToString() + ".pdf", pdfBytes);
                        }

                        // Attachment handling is the same as in the earlier branches.
                        foreach (Attachment attachment in message.Attachments)
                        {
                            if (global_var.embedAttch == false)
                            {
                                attachment.Save(FreeAttachmentPath(attchPath, attachment));
                            }
                            else if (global_var.embedAttch == true)
                            {
                                attachment.Save(tmpPath + AttachmentFileName(attachment));

                                if (global_var.mltplPdf == false)
                                {
                                    attachment.Save(FreeAttachmentPath(attchPath, attachment));
                                }
                                pdfAttachmnt = pdfAttachmnt + AttachmentFileName(attachment) + ",";
                            }
                        }

                        if (global_var.embedAttch == true && global_var.mltplPdf == true)
                        {


                            if (message.Attachments.Count > 0)
                            {
                                try
                                {
                                    // The base follows the date-first order and must match the
                                    // file written above.
                                    AddAttachment(savePath + date + "-" + (message.From?.Address ?? userName) + "-" + subject.ToString() + (flCounter > 0 ? "(" + flCounter.ToString() + ")" : ""), pdfAttachmnt, "attachment" + attachmentNumber);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show(ex.Message);
                                }
                            }
                        }

                        subject.Clear();
                    }
                    else if (global_var.nameFormat == "Date(YYYY - MM - DD) + From + Subject")
                    {
                        string pdfAttachmnt = null;
                        // Year-month-day leads the name here, so the files sort by date when
                        // sorted by name.
                        string date = message.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                        date = date.Replace("/", "-").Replace("\\", "-");

                        message.Save(tmpFilePath + subject + "-" + n + ".html", p);

                        string htmlString = File.ReadAllText(tmpFilePath + subject + "-" + n + ".html");

                        var htmlToPdf = new NReco.PdfGenerator.HtmlToPdfConverter();
                        byte[] pdfBytes = htmlToPdf.GeneratePdf(htmlString);


                        var flCounter = 0;
                        // Names take the form "YYYY-03-05-sender-Plan.pdf", with a "(n)" suffix
                        // added after the subject when a file of that name already exists.
                        if (File.Exists(savePath + date + "-" + (message.From?.Address ?? userName) + "-" + subject.ToString() + ".pdf") == true)
                        {
                            flCounter = 1;
                            while (File.Exists(savePath + date + "-" + (message.From?.Address ?? userName) + "-" + subject.ToString() + "(" + flCounter.ToString() + ").pdf") == true)
                            {
                                flCounter = flCounter + 1;
                            }
                            File.WriteAllBytes(savePath + date + "-" + (message.From?.Address ?? userName) + "-" + subject.ToString() + "(" + flCounter.ToString() + ").pdf", pdfBytes);
                        }
                        else
                        {
                            File.WriteAllBytes(savePath + date + "-" + (message.From?.Address ?? userName) + "-" + subject.ToString() + ".pdf", pdfBytes);
                        }

                        // Attachment handling is the same as in the earlier branches.
                        foreach (Attachment attachment in message.Attachments)
                        {
                            if (global_var.embedAttch == false)
                            {
                                attachment.Save(FreeAttachmentPath(attchPath, attachment));
                            }
                            else if (global_var.embedAttch == true)
                            {
                                attachment.Save(tmpPath + AttachmentFileName(attachment));

                                if (global_var.mltplPdf == false)
                                {
                                    attachment.Save(FreeAttachmentPath(attchPath, attachment));
                                }
                                 pdfAttachmnt = pdfAttachmnt + AttachmentFileName(attachment) + ",";
                            }
                        }

                        if (global_var.embedAttch == true && global_var.mltplPdf == true)
                        {
                            if (message.Attachments.Count > 0)
                            {
                                try
                                {
                                    // The base must match the date-first name written above,
                                    // including any suffix.
                                    AddAttachment(savePath + date + "-" + (message.From?.Address ?? userName) + "-" + subject.ToString() + (flCounter > 0 ? "(" + flCounter.ToString() + ")" : ""), pdfAttachmnt, "attachment" + attachmentNumber);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show(ex.Message);
                                }
                            }
                        }

                        subject.Clear();
                    }
                    else if (global_var.nameFormat == "Date(MM - DD - YYYY) + From + Subject")
                    {
                        string pdfAttachmnt = null;
                        // Month comes first here: day 5 of month 3 gives "03-05-" followed by the
                        // year.
                        string date = message.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                        date = date.Replace("/", "-").Replace("\\", "-");

                        message.Save(tmpFilePath + subject + "-" + n + ".html", p);

                        string htmlString = File.ReadAllText(tmpFilePath + subject + "-" + n + ".html");

                        var htmlToPdf = new NReco.PdfGenerator.HtmlToPdfConverter();
                        byte[] pdfBytes = htmlToPdf.GeneratePdf(htmlString);

                        var flCounter = 0;
                        // Names take the form month-day-year, then sender, then subject.
                        if (File.Exists(savePath + date + "-" + (message.From?.Address ?? userName) + "-" + subject.ToString() + ".pdf") == true)
                        {
                            flCounter = 1;
                            while (File.Exists(savePath + date + "-" + (message.From?.Address ?? userName) + "-" + subject.ToString() + "(" + flCounter.ToString() + ").pdf") == true)
                            {
                                flCounter = flCounter + 1;
                            }
                            File.WriteAllBytes(savePath + date + "-" + (message.From?.Address ?? userName) + "-" + subject.ToString() + "(" + flCounter.ToString() + ").pdf", pdfBytes);
                        }
                        else
                        {
                            File.WriteAllBytes(savePath + date + "-" + (message.From?.Address ?? userName) + "-" + subject.ToString() + ".pdf", pdfBytes);
                        }

                        // Attachment handling is the same as in the earlier branches.
                        foreach (Attachment attachment in message.Attachments)
                        {
                            if (global_var.embedAttch == false)
                            {
                                attachment.Save(FreeAttachmentPath(attchPath, attachment));
                            }
                            else if (global_var.embedAttch == true)
                            {
                                attachment.Save(tmpPath + AttachmentFileName(attachment));

                                if (global_var.mltplPdf == false)
                                {
                                    attachment.Save(FreeAttachmentPath(attchPath, attachment));
                                }
                                 pdfAttachmnt = pdfAttachmnt + AttachmentFileName(attachment) + ",";
                            }
                        }

                        if (global_var.embedAttch == true && global_var.mltplPdf == true)
                        {
                            if (message.Attachments.Count > 0)
                            {
                                try
                                {
                                    // The base must match the file written above, including any
                                    // suffix.
                                    AddAttachment(savePath + date + "-" + (message.From?.Address ?? userName) + "-" + subject.ToString() + (flCounter > 0 ? "(" + flCounter.ToString() + ")" : ""), pdfAttachmnt, "attachment" + attachmentNumber);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show(ex.Message);
                                }
                            }
                        }

                        subject.Clear();
                    }
                    else if (global_var.nameFormat == "Date(YYYY - MM - DD) + Subject")
                    {
                        string pdfAttachmnt = null;
                        // This format leaves out the sender. The name is only the year-first date
                        // and the subject.
                        string date = message.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                        date = date.Replace("/", "-").Replace("\\", "-");

                        message.Save(tmpFilePath + subject + "-" + n + ".html", p);

                        string htmlString = File.ReadAllText(tmpFilePath + subject + "-" + n + ".html");

                        var htmlToPdf = new NReco.PdfGenerator.HtmlToPdfConverter();
                        byte[] pdfBytes = htmlToPdf.GeneratePdf(htmlString);

                        var flCounter = 0;
                        // Without the sender, messages from different people with the same subject
                        // on the same day clash here and get "(n)" suffixes.
                        if (File.Exists(savePath + date + "-" + subject.ToString() + ".pdf") == true)
                        {
                            flCounter = 1;
                            while (File.Exists(savePath + date + "-" + subject.ToString() + "(" + flCounter.ToString() + ").pdf") == true)
                            {
                                flCounter = flCounter + 1;
                            }
                            File.WriteAllBytes(savePath + date + "-" + subject.ToString() + "(" + flCounter.ToString() + ").pdf", pdfBytes);
                        }
                        else
                        {
                            File.WriteAllBytes(savePath + date + "-" + subject.ToString() + ".pdf", pdfBytes);
                        }

                        // Attachment handling is the same as in the earlier branches.
                        foreach (Attachment attachment in message.Attachments)
                        {
                            if (global_var.embedAttch == false)
                            {
                                attachment.Save(FreeAttachmentPath(attchPath, attachment));
                            }
                            else if (global_var.embedAttch == true)
                            {
                                attachment.Save(tmpPath + AttachmentFileName(attachment));

                                if (global_var.mltplPdf == false)
                                {
                                    attachment.Save(FreeAttachmentPath(attchPath, attachment));
                                }

                                pdfAttachmnt = pdfAttachmnt + AttachmentFileName(attachment) + ",";
                            }
                        }

                        if (global_var.embedAttch == true && global_var.mltplPdf == true)
                        {
                            if (message.Attachments.Count > 0)
                            {
                                try
                                {
                                    // The base is date-subject plus any suffix, matching the file
                                    // written above.
                                    AddAttachment(savePath + date + "-" + subject.ToString() + (flCounter > 0 ? "(" + flCounter.ToString() + ")" : ""), pdfAttachmnt, "attachment" + attachmentNumber);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show(ex.Message);
                                }
                            }
                        }
                        subject.Clear();
                    }

                }
                catch (Exception ex)
                {
                    // The failure text is shown in a blocking box, so the backup waits until it is
                    // dismissed.
                    MessageBox.Show(ex.Message);
                }
                // msgCount rises after each message, successful or not, so progress still reaches
                // ttlMsgCount when some messages fail.
                global_var.msgCount++;

            }


            // In merged mode the per-message PDFs are combined into one file per folder.
            // Attachments are then merged from the Attachments folder, which is emptied
            // after a successful merge.
            if (global_var.mltplPdf == false)
            {
                // MergPdf gets this folder's output directory, the folder's display name and the
                // parent directory. The check further down expects the merged result at
                // parentPath\DisplayName.pdf.
                MergPdf(savePath, folderInfo.DisplayName, parentPath);
                if (global_var.embedAttch == true)
                {
                    // The per-message temp attachment copies are no longer needed once this
                    // folder's PDFs are done, so they are removed here.
                    if (Directory.Exists(Path.GetTempPath() + "PDF_Attachments") == true)
                    {
                        string[] file = Directory.GetFiles(Path.GetTempPath() + "PDF_Attachments\\");
                        foreach (string fileName in file)
                        {

                            File.Delete(fileName);


                        }
                    }
                    // A folder that listed no messages skips the attachment merge entirely.
                    if (messageInfoCollection.Count > 0)
                    {
                        // Thanks to the short-circuit, MergAttch runs only if the merged folder
                        // PDF exists. Loose attachments are deleted only when it returns true, so
                        // a failed merge keeps them on disk.
                        if (File.Exists(parentPath + "\\" + folderInfo.DisplayName + ".pdf") == true && MergAttch(parentPath + "\\" + folderInfo.DisplayName, attchPath))
                        {
                            // This empties the shared Attachments folder, so attachments from
                            // earlier folders of the same user are also removed at this point.
                            string[] file = Directory.GetFiles(attchPath);
                            foreach (string fileName in file)
                            {
                                File.Delete(fileName);
                            }
                        }
                    }
                }
            }

            try
            {
                // Child folders are handled after this folder's own messages and merge,
                // depth-first. Passing folderPath as the new rootFolder nests each child's output
                // inside this folder's directory.
                if (folderInfo.ChildFolderCount > 0)
                {
                    Aspose.Email.Clients.Exchange.ExchangeFolderInfoCollection childfolderInfoCollection = client.ListSubFolders(folderInfo.Uri);
                    foreach (Aspose.Email.Clients.Exchange.ExchangeFolderInfo child_folderInfo in childfolderInfoCollection)
                    {
                        // A stop ends the walk over the remaining siblings, and the loops in each
                        // caller do the same on their way back up.
                        if (global_var.stop == true)
                        {
                            break;
                        }
                        // The recursive call overwrites the shared progress values and resets
                        // msgCount. After it returns, the display shows the child's values rather
                        // than this folder's.
                        PdfAdminBackupSub(client, child_folderInfo, folderPath, userName);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while listing or walking child folders is shown once, and the rest of
                // this folder's children are skipped. The caller goes on with its next folder.
                MessageBox.Show(ex.Message);
            }

        }


        /// <summary>
        /// Embeds files into an existing PDF and rewrites it in place. savePath is the PDF path
        /// without ".pdf", file_name is a comma-separated list of file names under tmpPath, and
        /// attachment is the base name of the temp copy. The pages are copied one by one into a new
        /// document, and that document also carries the embedded files.
        /// </summary>
        public static void AddAttachment(string savePath, string file_name, string attachment)
        {
            // attachmentNumber is never changed by the caller, so the temp copy is always
            // "attachment0.pdf". Deleting it first lets File.Copy succeed, since Copy does not
            // overwrite.
            if (File.Exists(tmpPath + attachment + ".pdf")) File.Delete(tmpPath + attachment + ".pdf");
            // The reader works on a copy, so the original path can be overwritten at the end while
            // the reader still has its source open.
            File.Copy(savePath + ".pdf", tmpPath + attachment + ".pdf");

            PdfReader reader = new PdfReader(tmpPath + attachment + ".pdf");
            Document document = new Document();
            MemoryStream stream = new MemoryStream();

            // The new PDF is built in memory and reaches the disk only after the document is
            // closed.
            PdfWriter writer = PdfWriter.GetInstance(document, stream);
            document.Open();
            document.AddDocListener(writer);

            // For example, "a.txt,b.png," splits into "a.txt", "b.png" and an empty entry, and the
            // check below skips the empty one.
            string[] file = file_name.Split(',');

            foreach (string fl in file)
            {
                if (fl.Trim() != "")
                {
                    // The bytes argument is null, so iTextSharp reads each file's content from the
                    // given path. That same full temp path is also passed as the display name.
                    PdfFileSpecification fileSpec = PdfFileSpecification.FileEmbedded(writer, tmpPath + fl, tmpPath + fl, null);
                    writer.AddFileAttachment(fileSpec);
                }
            }

            // iTextSharp numbers pages from 1, so the loop runs from 1 up to and including
            // NumberOfPages.
            for (int pageNumber = 1; pageNumber <= reader.NumberOfPages; pageNumber++)
            {
                // The size is set before NewPage, so each new page takes the size of the source
                // page it will hold.
                document.SetPageSize(reader.GetPageSize(pageNumber));
                document.NewPage();

                PdfContentByte cb = writer.DirectContent;
                PdfImportedPage ipage = writer.GetImportedPage(reader, pageNumber);
                int rotation = reader.GetPageRotation(pageNumber);
                // Pages marked 90 or 270 are drawn with a quarter-turn matrix, shifted up by the
                // height of the rotated page. Every other value, 180 included, is drawn unchanged.
                if (rotation == 90 || rotation == 270)
                    cb.AddTemplate(ipage, 0, -1.0F, 1.0F, 0, 0, reader.GetPageSizeWithRotation(pageNumber).Height);
                else
                    cb.AddTemplate(ipage, 1.0F, 0, 0, 1.0F, 0, 0);
            }
            // Closing the document finishes the PDF into the stream, so the bytes can only be
            // taken after this.
            document.Close();

            // The rebuilt PDF replaces the original file at the same path. The temp copy under
            // tmpPath is left in place, and the next call deletes it before copying again.
            File.WriteAllBytes(savePath + ".pdf", stream.ToArray());
            stream.Close();
            reader.Close();
        }
    }
}
