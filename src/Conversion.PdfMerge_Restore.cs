using Aspose.Email;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;

namespace Office365_Backup_and_Restore
{
    partial class Conversion
    {

        ////Merging multiple pdf into a single pdf and save it ////
        public static void MergPdf(string getPath, string f_name, string parentPath)
        {
            String[] pdfList = Directory.GetFiles(getPath, "*.pdf");
            // If the folder holds no PDFs, nothing is created and the source folder is left in
            // place.
            if (pdfList.Count() == 0) return;

            iTextSharp.text.Document sourceDoc = new iTextSharp.text.Document();
            // The output file is created before the try block. A failure while merging closes it
            // and the current reader in the catch, and removes the partial file.
            FileStream pdfOut = new FileStream(parentPath + "\\" + f_name + ".pdf", FileMode.Create);
            iTextSharp.text.pdf.PdfCopy pdfCpy = new iTextSharp.text.pdf.PdfCopy(sourceDoc, pdfOut);
            iTextSharp.text.pdf.PdfReader pdfrdr = null;

            try
            {
                //Open the output file
                sourceDoc.Open();

                //Loop through the files list
                foreach (var f in pdfList)
                {
                    pdfrdr = new iTextSharp.text.pdf.PdfReader(f);
                    // Named destinations are consolidated before the pages are copied, so internal
                    // links still resolve inside the merged file.
                    pdfrdr.ConsolidateNamedDestinations();
                    //Add pages of current file
                    for (int i = 1; i <= pdfrdr.NumberOfPages; i++)
                    {
                        iTextSharp.text.pdf.PdfImportedPage page = pdfCpy.GetImportedPage(pdfrdr, i);
                        pdfCpy.AddPage(page);
                    }

                    pdfrdr.Close();

                }

                // PdfCopy must be closed before the document. Together they finish the file, and
                // skipping either leaves it incomplete. iTextSharp.LGPLv2.Core does not close the
                // stream it was given, so the file is closed here.
                pdfCpy.Close();
                sourceDoc.Close();
                pdfOut.Close();
            }
            catch (Exception ex)
            {
                if (pdfrdr != null) pdfrdr.Close();
                pdfOut.Close();
                File.Delete(parentPath + "\\" + f_name + ".pdf");
                MessageBox.Show(ex.Message);
                // The single PDFs are kept when the merge failed.
                return;
            }

            // The per-item PDF folder path+name is deleted after a successful merge.
            // Directory.Delete without recursion throws if anything other than PDFs remains.
            if (Directory.Exists(parentPath + "\\" + f_name))
            {
                string[] getallpdfs = Directory.GetFiles(parentPath + "\\" + f_name + "\\", "*.pdf");
                //To loop firstly to delete all pdfs
                foreach (string getallpdf in getallpdfs)
                {
                    File.Delete(getallpdf);
                }

                Directory.Delete(parentPath + "\\" + f_name);

            }

        }

        /////Merge attachments into a single pdf /////
        // Returns false when the merge failed, so the caller keeps the attachments.
        public static bool MergAttch(string savePath, string filePath)
        {   
            iTextSharp.text.pdf.PdfReader reader = null;
            try
            {
                // The base PDF is copied to a fixed temp name so it can be read while savePath.pdf
                // is rewritten. This means only one call can run at a time.
                if (File.Exists(tmpPath + "attachment.pdf"))File.Delete(tmpPath + "attachment.pdf");
                File.Copy(savePath + ".pdf", tmpPath + "attachment.pdf");

               // PdfReader : get the base pdf file
                reader = new iTextSharp.text.pdf.PdfReader(tmpPath + "attachment.pdf");

               iTextSharp.text.Document document = new iTextSharp.text.Document();

                // prepare a memory stream as the output target.
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();

                iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(document, memoryStream);
                document.Open();

                // The writer must listen to the document before file attachments are added.
                // Without it, the attachments are not written.
                document.AddDocListener(writer); //we need to add writer as a listener to be able to add attachments

                // put each attachment as an external file for the base pdf         
                string[] filesAttac = System.IO.Directory.GetFiles(filePath);
                foreach (var attach in filesAttac)
                {
                    // Each file in filePath is embedded under its full path as the display name.
                    PdfFileSpecification pfs = PdfFileSpecification.FileEmbedded(writer, attach, attach, null);
                    writer.AddFileAttachment(pfs);
                }


                for (var i = 1; i <= reader.NumberOfPages; i++)
                {
                   
                    //Create new page in the PDF file
                    document.SetPageSize(reader.GetPageSize(i));
                    document.NewPage();

                    // Get direct access to the writer content:
                   PdfContentByte overContent = writer.DirectContent;
                   // Now import the existing page to the document, it returns a PdfImportedPage (our template).
                   iTextSharp.text.pdf.PdfImportedPage imp = writer.GetImportedPage(reader, i);
                   // For pages rotated by 90 or 270 degrees, the matrix rotates the imported page
                   // and shifts it up by the rotated height, so it sits inside the new page box.
                   int rot = reader.GetPageRotation(i);

                    // Now align and add template over the current existing page.
                    if (rot == 90 || rot == 270)
                        overContent.AddTemplate(imp, 0, -1.0F, 1.0F, 0, 0, reader.GetPageSizeWithRotation(i).Height);
                    else
                        overContent.AddTemplate(imp, 1.0F, 0, 0, 1.0F, 0, 0);

                }

                // Close everything
                document.Close();
                // The reader holds the temp copy open, so it is closed before savePath.pdf is
                // overwritten.
                reader.Close();

                // Write the memory stream into a physical pdf file
                File.WriteAllBytes(savePath + ".pdf", memoryStream.ToArray());

                memoryStream.Close();
                return true;
            }
            catch (Exception ex)
            {
                if (reader != null) reader.Close();
                MessageBox.Show(ex.Message);
                return false;
            }

        }


        /////Restor PST files to mailbox////////
        public static void PstRestore()
        {
            Aspose.Email.License asLic = new Aspose.Email.License();
            //Set License
            asLic.SetLicense("Aspose.Email.lic");
            string pstPath = global_var.pstPath;
            var pst = PersonalStorage.FromFile(pstPath);
            var folderStructure = pst.RootFolder.GetSubFolders();
            global_var.ttlFlder = folderStructure.Count;
            global_var.fldrCount = 0;
            FldrCount(folderStructure);
            WalkAllFolders(pst);

        }

        #region Private Methods

        private static void WalkAllFolders(PersonalStorage pst)
        {
            var folderStructure = new List<string>();
            // The PST is disposed only after the whole recursive walk, because WalkFolders
            // extracts messages from it throughout, and also when the walk throws.
            try
            {
                WalkFolders(pst.RootFolder, "N/A", folderStructure, pst);
            }
            finally
            {
                pst.Dispose();
            }
            // When the walk finishes, the folder counter is set to the total so the progress bar
            // shows complete even if Stop cut the walk short.
            global_var.fldrCount = global_var.ttlFlder;
            MessageBox.Show("Restore process is compeleted", "Office 365 Backup & Restore", MessageBoxButtons.OK, MessageBoxIcon.Information);
            //Restore process has been completed
            return;
        }

        //// Restore process called via this method
        public static void WalkFolders(FolderInfo folder, string parentFolderName, IList<string> folderData, PersonalStorage pst)
        {

            //Writing PST Content to Exchange User Account  
            //To connect to User Account  
            string ewsUrl = "https://outlook.office365.com/ews/exchange.asmx";
            string domainName = "";
            string userName = global_var.userName;
            string password = global_var.userPass;
            

            // An empty domain is passed, so the credentials are used as the plain user name and
            // password.
            NetworkCredential credentials = new NetworkCredential(userName, password, domainName);
            // A new EWS client is created for each folder visited, because WalkFolders recurses
            // and builds its own.
            IEWSClient client = EWSClient.GetEWSClient(ewsUrl, credentials);
            
            // set destination draft folder URI as default target
            targetFolderUri = client.MailboxInfo.DraftsUri;

            // The PST root folder usually has an empty display name, so it is shown and matched as
            // "ROOT".
            var displayName = !string.IsNullOrEmpty(folder.DisplayName) ? folder.DisplayName : "ROOT";

            folderData.Add(string.Format("DisplayName = {0}; Parent.DisplayName = {1}", displayName, parentFolderName));


            try
            {
                client.UseSlashAsFolderSeparator = true;
                // With slash separators the full PST path, for example "Inbox/Projects", creates
                // the nested folders in one call. If the folder already exists, the call throws
                // and the catch ignores it.
                client.CreateFolder(client.MailboxInfo.RootUri, folder.RetrieveFullPath());

            }
            catch { }
           
            global_var.msgCount = 0;            //set the count as zero
            // ContentCount is the full folder size, even when the date filter reduces the messages
            // actually restored.
            global_var.ttlMsgCount = folder.ContentCount;
            global_var.currentFlder = displayName;  //write the current folder name to progress bar
            global_var.currentFilePath = folder.RetrieveFullPath();
            
            //Write the current folder path to progress bar
            global_var.currentSavePath = global_var.userName + "\\" + folder.RetrieveFullPath();
            
            //set target folder URI where messages from PST will be copied
            bool folderFound = false;

            var exchnFldrs = client.ListSubFolders(client.MailboxInfo.RootUri);             //Returns SubFolder list in the root folder
            foreach (var exchSubFldr in exchnFldrs)                                     //To loop through the folder list
            {

                // The checkbox list only repeats the same comparison. Its items are the top
                // folders ticked on the folder screen, to which the subfolder loop at the end of
                // this method keeps the walk.
                foreach (string chkFldr in global_var.chkItemName)                            //if the output data need to restorfrom the front end checkbox list..
                {
                    if (displayName == exchSubFldr.DisplayName)
                    {
                        targetFolderUri = exchSubFldr.Uri;
                        folderFound = true;
                        break;
                    }
                }

                if (folderFound) break;

                // Nested folders are searched only while no root-level match has been found. A
                // root-level match always takes precedence over a nested one.
                if (exchSubFldr.ChildFolderCount > 0)
                {
                    Conversion.SubFolder(exchSubFldr, displayName, client);                   //If the folder has any subfolder will invoke this method to collect elements

                }
            }

            //If Date ckecked, retrieve only needed emails from the mailbox
            var queryBuilder = new PersonalStorageQueryBuilder();
            // Before and Since together form a date window taken from the form. The query is built
            // every time but is used only when chkDate is set.
            queryBuilder.InternalDate.Before(global_var.toDate);
            queryBuilder.InternalDate.Since(global_var.frmDate);


            MessageInfoCollection messages = null;
            if (global_var.chkDate)
            {
                messages = folder.GetContents(queryBuilder.GetQuery());
            }
            else { messages = folder.GetContents(); }


            foreach (var message in messages)
            {
                // The restore runs on the progress screen's worker. Pause waits here until
                // Resume or Stop, clicked on the UI thread, clears the flag.
                while (global_var.pause) { Application.DoEvents(); }  //Pause button para
                // Stop ends this folder's message loop. The subfolder loop below checks the flag
                // again, so recursion also unwinds without restoring further folders.
                if (global_var.stop) break; //stop process asap
                               
                var message_extract = pst.ExtractMessage(message);

                try
                {
                    // The rstr flags are checked in order and only the first one set applies, so
                    // one run restores a single item kind. Every message in the folder is treated
                    // as that kind, whatever its actual type.
                    if (global_var.rstrMail)
                    {

                        // add message to folder in Exchange user account
                        client.AppendMessage(targetFolderUri, message_extract, true);
                    }
                    else if (global_var.rstrContct)
                    {
                        var mapiMessage = pst.ExtractMessage(message);
                        // A message that is not a contact makes this cast throw. The catch below
                        // skips that item quietly, as one of a kind not restored, but still counts it.
                        var mapiContact = (MapiContact)mapiMessage.ToMapiMessageItem();
                        client.CreateContact(mapiContact);
                    }
                    else if (global_var.rstrCaldr)
                    {
                        var mapiMessage = (MapiCalendar)pst.ExtractMessage(message).ToMapiMessageItem();
                        client.CreateAppointment(mapiMessage);
                    }
                    else if (global_var.rstrTask)
                    {
                        var mapiMessage = (MapiTask)pst.ExtractMessage(message).ToMapiMessageItem();
                        client.CreateTask(mapiMessage);
                    }
                    else if (global_var.rstrJournl)
                    {
                        // The journal branch writes a fixed entry into the source PST's own
                        // Journal folder for each message. Nothing is sent to the mailbox.
                        var mapiMessage = new MapiJournal("Daily record", "called out in the dark", "Phone call", "Phone call");
                        var journalFolder = pst.CreatePredefinedFolder("Journal", StandardIpmFolder.Journal);
                        journalFolder.AddMapiMessageItem(mapiMessage);
                    }

                }
                catch (InvalidCastException) { } //an item of another kind than the one restored
                catch (Exception ex) { MessageBox.Show(ex.Message); } //if any error occurs
                // This counts every attempted message, failed ones included, so the progress bar
                // reaches ttlMsgCount even when items were dropped.
                global_var.msgCount++;
            }

            global_var.fldrCount++;           
           



            if (!folder.HasSubFolders)
                return;

            var subFolders = folder.GetSubFolders(FolderKind.Generic);
            foreach (var subFolder in subFolders)
            {
                if (global_var.stop) break;  //if stop button was pressed important
                // Below the PST root only the top folders ticked on the folder screen are restored.
                if (parentFolderName == "N/A" && !global_var.chkItemName.Contains(subFolder.DisplayName)) continue;
                WalkFolders(subFolder, displayName, folderData, pst);
            }
        }
        static string domain = "";

        public static void SubFolder(ExchangeFolderInfo subfolder, string displayName, IEWSClient client)
        {
            
            var subfldrlst = client.ListSubFolders(subfolder.Uri);             //Returns SubFolder list in the given folder
            
            foreach (var subSubFolder in subfldrlst)                                     //To loop through the folder list
            {

                if (displayName == subSubFolder.DisplayName)
                {
                    // There is no break here, so if several nested folders share the display name,
                    // the deepest one visited last becomes the target.
                    targetFolderUri = subSubFolder.Uri;
                    
                }
         
                if (subSubFolder.ChildFolderCount > 0)
                {
                   Conversion.SubFolder(subSubFolder, displayName, client);                   //If the folder has any subfolder will invoke recursively

                }
            }
            
        }

        #endregion

        public static void AdminRestore()  //Admin Restore process called
        {
            Aspose.Email.License asLic = new Aspose.Email.License();
            //Set License
            asLic.SetLicense("Aspose.Email.lic");

            
            // pstPaths and lstbUsers are parallel lists. The PST at index n is restored into the
            // mailbox of user n, so both must have the same order and length.
            for (int pstPathCount = 0; pstPathCount <= global_var.pstPaths.Count - 1; pstPathCount++) //loop to the total number of pst for the user
            {
                if (global_var.stop) break;

                var pst = PersonalStorage.FromFile(global_var.pstPaths[pstPathCount]);  //pstpath

                var folderStructure = pst.RootFolder.GetSubFolders(); //get all root folders

                 // The total starts with the top-level folder count. FldrCount then adds every
                 // nested folder, for example 3 roots with 2 and 4 children gives 9.
                 global_var.ttlFlder = folderStructure.Count;
                global_var.fldrCount = 0;

                FldrCount(folderStructure);
               
                //User mailbox address
                var userSettings = global_var.client.GetMailboxInfo(global_var.lstbUsers[pstPathCount]);  // User Mailbox Base Info

                //Create all Root folder only... selected folders createed in the method.... each pst
                foreach (var folder in folderStructure) 
                {
                    if (global_var.stop) break;  //if stop button was pressed important
                    
                    global_var.currentFlder = folder.DisplayName;
                    global_var.currentFilePath = folder.RetrieveFullPath();
                    global_var.currentSavePath = global_var.lstbUsers[pstPathCount] + "\\" + folder.RetrieveFullPath();

                    try
                    {
                        // This creates only the top-level folder. If it already exists, the call
                        // throws, and the matching below still finds the existing folder.
                        global_var.client.CreateFolder(userSettings.RootUri, folder.DisplayName);  //Creating all Root folders
                    }
                    catch { }

                    //Base folder list
                    var exchnFldrs = global_var.client.ListSubFolders(userSettings.RootUri);

                    foreach (var exchFldr in exchnFldrs)
                    {
                        if (global_var.stop) break;  //if stop button was pressed important
                        
                        // Matching is by display name only. The item type is chosen from the
                        // folder name further down, not from the folder class.
                        if (folder.DisplayName == exchFldr.DisplayName)
                        {
                            targetFolderUri = exchFldr.Uri;
                            
                            var queryBuilder = new PersonalStorageQueryBuilder();
                            queryBuilder.InternalDate.Before(global_var.toDate);
                            queryBuilder.InternalDate.Since(global_var.frmDate);


                            MessageInfoCollection mail_messages = null;
                            if (global_var.chkDate)
                            {
                                mail_messages = folder.GetContents(queryBuilder.GetQuery());
                            }
                            else
                            { mail_messages = folder.GetContents(); }
                            global_var.ttlMsgCount = mail_messages.Count;
                            global_var.msgCount = 0;

                            //Write the current value to progress bar
                            foreach (var mail_message in mail_messages)
                            {
                                while (global_var.pause) { Application.DoEvents(); }  //Pause button para
                                if (global_var.stop) break;  //if stop button was pressed important
                                

                                var message_extract = pst.ExtractMessage(mail_message);
                                
                                try
                                {
                                    // "Calendar", "Tasks" and "Journal" are matched exactly and
                                    // contacts by substring. Any other folder, including a renamed
                                    // calendar, is treated as mail.
                                    if (folder.DisplayName == "Calendar")
                                    {
                                        if (global_var.rstrCaldr)
                                        {
                                            var mapiMessage = (MapiCalendar)pst.ExtractMessage(mail_message).ToMapiMessageItem();
                                            global_var.client.CreateAppointment(targetFolderUri, mapiMessage);
                                        }
                                    }
                                    else if (folder.DisplayName.Contains("Contact"))
                                    {
                                        if (global_var.rstrContct)
                                        {
                                            var src = pst.ExtractMessage(mail_message);
                                            var mapiContact = (MapiContact)src.ToMapiMessageItem();
                                            global_var.client.CreateContact(targetFolderUri, mapiContact);
                                        }
                                    }
                                    else if (folder.DisplayName == "Tasks")
                                    {
                                        if (global_var.rstrTask)
                                        {
                                            var mapiMessage = (MapiTask)pst.ExtractMessage(mail_message).ToMapiMessageItem();
                                            global_var.client.CreateTask(targetFolderUri, mapiMessage);
                                        }
                                    }
                                    else if (folder.DisplayName == "Journal")
                                    {
                                        if (global_var.rstrJournl)
                                        {
                                            var mapiMessage = new MapiJournal("Daily record",
                                                                "called out in the dark",
                                                                 "Phone call",
                                                                "Phone call");
                                            var journalFolder = pst.CreatePredefinedFolder("Journal", StandardIpmFolder.Journal);
                                            journalFolder.AddMapiMessageItem(mapiMessage);
                                        }
                                    }
                                    else
                                    {
                                        if (global_var.rstrMail)
                                        {
                                            global_var.client.AppendMessage(targetFolderUri, message_extract, true);
                                        }

                                    }
                                }
                                catch (Exception ex) { MessageBox.Show(ex.Message); }
                                global_var.msgCount++;
                            }
                            
                            if (folder.HasSubFolders)
                            {
                                RstrSub(folder, exchFldr, pst, global_var.lstbUsers[pstPathCount]);
                            }
                        }
                    }
                    // This counts the folder even when no mailbox folder matched and nothing was
                    // restored.
                    global_var.fldrCount++;

                }

                pst.Dispose();
                
            }

            MessageBox.Show("Restore process is compeleted", "Office 365 Backup & Restore", MessageBoxButtons.OK, MessageBoxIcon.Information);
            //Restore process has been completed
            return;
        }

        /// <summary>
        /// This recursive restore runs one level below pstFldr. The mailbox folder must mirror the
        /// PST folder, because exchnFlder is the parent under which each subfolder is created and
        /// searched.
        /// </summary>
        public static void RstrSub(FolderInfo pstFldr, ExchangeFolderInfo exchnFlder, PersonalStorage pst, String userName) //All the sub folders are copied in this method
        {
            var rootFolders = pstFldr.GetSubFolders(); //get all sub folders

            foreach (var subFolder in rootFolders)
            {
                if (global_var.stop) break;  //if stop button was pressed important
                
                global_var.currentFlder = subFolder.DisplayName;
                global_var.currentFilePath = subFolder.RetrieveFullPath();
                global_var.currentSavePath = userName + "\\" + subFolder.RetrieveFullPath();

                    try
                    {
                        global_var.client.CreateFolder(exchnFlder.Uri, subFolder.DisplayName);  //Creating the sub folder
                    }
                    catch { }
                
                //Base folder list
                var exchnFldrs = global_var.client.ListSubFolders(exchnFlder.Uri);

                foreach (var exchSubFldr in exchnFldrs)
                {
                    if (global_var.stop) break;
                    if (subFolder.DisplayName == exchSubFldr.DisplayName)
                    {
                        targetFolderUri = exchSubFldr.Uri;

                        var queryBuilder = new PersonalStorageQueryBuilder();
                        queryBuilder.InternalDate.Before(global_var.toDate);
                        queryBuilder.InternalDate.Since(global_var.frmDate);


                        MessageInfoCollection mail_messages = null;
                        if (global_var.chkDate)
                        {
                            mail_messages = subFolder.GetContents(queryBuilder.GetQuery());
                        }
                        else
                        { mail_messages = subFolder.GetContents(); }
                        global_var.ttlMsgCount = mail_messages.Count;
                        global_var.msgCount = 0;

                        //Write the current value to progress bar
                        foreach (var mail_message in mail_messages)
                        {
                            while (global_var.pause) { Application.DoEvents(); }  //Pause button para
                            if (global_var.stop) break;  //if stop button was pressed important
                            

                            var message_extract = pst.ExtractMessage(mail_message);

                            try
                            {
                                if (subFolder.DisplayName == "Calendar")
                                {
                                    if (global_var.rstrCaldr)
                                    {
                                        var mapiMessage = (MapiCalendar)pst.ExtractMessage(mail_message).ToMapiMessageItem();
                                        global_var.client.CreateAppointment(targetFolderUri, mapiMessage);
                                    }
                                }
                                else if (subFolder.DisplayName.Contains("Contact"))
                                {
                                    if (global_var.rstrContct)
                                    {
                                        var src = pst.ExtractMessage(mail_message);
                                        var mapiContact = (MapiContact)src.ToMapiMessageItem();
                                        global_var.client.CreateContact(targetFolderUri, mapiContact);
                                    }
                                }
                                else if (subFolder.DisplayName == "Tasks")
                                {
                                    if (global_var.rstrTask)
                                    {
                                        var mapiMessage = (MapiTask)pst.ExtractMessage(mail_message).ToMapiMessageItem();
                                        global_var.client.CreateTask(targetFolderUri, mapiMessage);
                                    }
                                }
                                else if (subFolder.DisplayName == "Journal")
                                {
                                    if (global_var.rstrJournl)
                                    {
                                        var mapiMessage = new MapiJournal("Daily record",
                                                            "called out in the dark",
                                                             "Phone call",
                                                            "Phone call");
                                        var journalFolder = pst.CreatePredefinedFolder("Journal", StandardIpmFolder.Journal);
                                        journalFolder.AddMapiMessageItem(mapiMessage);
                                    }
                                }
                                else
                                {   
                                    if (global_var.rstrMail)
                                    {
                                        global_var.client.AppendMessage(targetFolderUri, message_extract, true);
                                    }
                                }
                            }
                            catch (Exception ex) { MessageBox.Show(ex.Message); }
                            global_var.msgCount++;
                        }
                        
                        if (subFolder.HasSubFolders)
                        {
                            // This recurses with the matched mailbox subfolder, so the mailbox
                            // tree follows the PST tree level by level.
                            RstrSub(subFolder, exchSubFldr, pst, userName);
                        }
                    }

                }

                // This increment mirrors FldrCount, which counts each nested folder once, so
                // fldrCount can reach ttlFlder.
                global_var.fldrCount++;

            }
        
        }


        /// <summary>
        /// This recursively adds the child count of every folder to ttlFlder. The caller must set
        /// ttlFlder to the top-level count first.
        /// </summary>
        public static void FldrCount(FolderInfoCollection fldrLst)
        {
            foreach (var rootFolder in fldrLst)
            {
                if (rootFolder.HasSubFolders)
                {
                    var subFldrList = rootFolder.GetSubFolders();
                    global_var.ttlFlder = global_var.ttlFlder + subFldrList.Count ;
                    FldrCount(subFldrList);
                }
            }
        }

        static ExchangeFolderInfoCollection backupFolders = null;


        /// <summary>
        /// GetTempPath already ends with a separator, so this path contains a doubled backslash,
        /// which Windows accepts.
        /// </summary>
        public static string tmpPath = System.IO.Path.GetTempPath() + "\\PDF_Attachments\\";

        /// <summary>
        /// Shared target folder URI for AppendMessage. WalkFolders first sets it to the drafts
        /// folder, then SubFolder or the root-list match overwrite it, so mail lands in whichever
        /// folder matched last. Every restore path writes it, so it holds only while one restore
        /// runs at a time.
        /// </summary>
        static string targetFolderUri = null;

    }

}
