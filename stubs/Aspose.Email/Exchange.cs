// Stand-in for the Exchange Online server and the library's EWS client. No server is contacted:
// every EWS URL maps to the folder named by the environment variable EWS_STORE. There each mailbox
// is a folder named by its address, each mail folder a sub-folder, and each item a MIME file *.eml.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Tools.Search;
using MimeKit;

namespace Aspose.Email.Tools.Search
{
    /// <summary>A date window on an item's Date header: [Since, Before).</summary>
    public class MailQuery
    {
        internal DateTime? Since;
        internal DateTime? Before;

        internal bool Matches(DateTime date)
        {
            return (Since == null || date >= Since) && (Before == null || date < Before);
        }
    }

    public class DateComparisonField
    {
        private readonly MailQuery query = new MailQuery();

        public void Before(DateTime date) { query.Before = date; }

        public void Since(DateTime date) { query.Since = date; }

        internal MailQuery ToQuery()
        {
            return new MailQuery { Since = query.Since, Before = query.Before };
        }
    }
}

namespace Aspose.Email.Clients.Exchange
{
    public class ExchangeMailboxInfo
    {
        internal ExchangeMailboxInfo(string root)
        {
            RootUri = root;
        }

        public string RootUri { get; }
        public string InboxUri { get { return Path.Combine(RootUri, "Inbox"); } }
        public string DraftsUri { get { return Path.Combine(RootUri, "Drafts"); } }
    }

    public class ExchangeFolderInfo
    {
        internal ExchangeFolderInfo(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; }
        public string DisplayName { get { return Path.GetFileName(Uri); } }
        public int ChildFolderCount { get { return Directory.GetDirectories(Uri).Length; } }
    }

    public class ExchangeFolderInfoCollection : IEnumerable<ExchangeFolderInfo>
    {
        private readonly List<ExchangeFolderInfo> items = new List<ExchangeFolderInfo>();

        public int Count { get { return items.Count; } }

        public void Add(ExchangeFolderInfo folderInfo) { items.Add(folderInfo); }

        public IEnumerator<ExchangeFolderInfo> GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ExchangeMessageInfo
    {
        internal ExchangeMessageInfo(string uniqueUri, string subject)
        {
            UniqueUri = uniqueUri;
            Subject = subject;
        }

        public string UniqueUri { get; }
        public string Subject { get; }
    }

    public class ExchangeMessageInfoCollection : IEnumerable<ExchangeMessageInfo>
    {
        internal readonly List<ExchangeMessageInfo> Items = new List<ExchangeMessageInfo>();

        public int Count { get { return Items.Count; } }

        public IEnumerator<ExchangeMessageInfo> GetEnumerator() { return Items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ExchangeQueryBuilder
    {
        private readonly DateComparisonField internalDate = new DateComparisonField();

        public DateComparisonField InternalDate { get { return internalDate; } }

        public MailQuery GetQuery() { return internalDate.ToQuery(); }
    }
}

namespace Aspose.Email.Clients.Exchange.WebService
{
    public static class EWSClient
    {
        public static IEWSClient GetEWSClient(string mailboxUri, NetworkCredential credentials)
        {
            return GetEWSClient(mailboxUri, credentials.UserName, credentials.Password, credentials.Domain);
        }

        /// <summary>Signs in to the mailbox folder of the store; passwords are not checked.</summary>
        public static IEWSClient GetEWSClient(string mailboxUri, string username, string password, string domain)
        {
            string store = Environment.GetEnvironmentVariable("EWS_STORE");
            if (string.IsNullOrEmpty(store))
                throw new WebException("No Exchange store: set EWS_STORE to the store folder.");
            store = Path.GetFullPath(store);
            // Only the user name picks the mailbox and the domain is never read, whereas the
            // library sends the domain with the credentials to the server.
            return new StoreClient(store, MailboxFolder(store, username));
        }

        internal static string MailboxFolder(string store, string address)
        {
            string folder = Path.Combine(store, address ?? "");
            if (string.IsNullOrEmpty(address) || !Directory.Exists(folder))
                throw new WebException("The request failed: no mailbox " + address + " on this server.");
            return folder;
        }
    }

    public interface IEWSClient
    {
        ExchangeMailboxInfo MailboxInfo { get; }
        bool UseSlashAsFolderSeparator { get; set; }
        ExchangeMailboxInfo GetMailboxInfo();
        ExchangeMailboxInfo GetMailboxInfo(string mailboxAddress);
        ExchangeFolderInfoCollection ListSubFolders(string folderUri);
        ExchangeMessageInfoCollection ListMessages(string folderUri);
        ExchangeMessageInfoCollection ListMessages(string folderUri, MailQuery query, bool recursive);
        MailMessage FetchMessage(string uniqueUri);
        void CreateFolder(string parentFolderUri, string folderName);
        void AppendMessage(string folderUri, MapiMessage message, bool markAsSent);
        void CreateContact(MapiContact contact);
        void CreateContact(string folderUri, MapiContact contact);
        void CreateAppointment(MapiCalendar appointment);
        void CreateAppointment(string folderUri, MapiCalendar appointment);
        void CreateTask(MapiTask task);
        void CreateTask(string folderUri, MapiTask task);
        void Backup(ExchangeFolderInfoCollection folders, string pstFileName, BackupOptions options);
    }

    /// <summary>The signed-in client: one mailbox folder of the store.</summary>
    internal class StoreClient : IEWSClient
    {
        private readonly string store;
        private readonly string mailbox;

        internal StoreClient(string store, string mailbox)
        {
            this.store = store;
            this.mailbox = mailbox;
        }

        public ExchangeMailboxInfo MailboxInfo { get { return GetMailboxInfo(); } }

        public bool UseSlashAsFolderSeparator { get; set; }

        public ExchangeMailboxInfo GetMailboxInfo()
        {
            return new ExchangeMailboxInfo(mailbox);
        }

        public ExchangeMailboxInfo GetMailboxInfo(string mailboxAddress)
        {
            return new ExchangeMailboxInfo(EWSClient.MailboxFolder(store, mailboxAddress));
        }

        public ExchangeFolderInfoCollection ListSubFolders(string folderUri)
        {
            var folders = new ExchangeFolderInfoCollection();
            foreach (string folder in Directory.GetDirectories(folderUri).OrderBy(f => f, StringComparer.Ordinal))
                folders.Add(new ExchangeFolderInfo(folder));
            return folders;
        }

        public ExchangeMessageInfoCollection ListMessages(string folderUri)
        {
            return ListMessages(folderUri, new MailQuery(), false);
        }

        public ExchangeMessageInfoCollection ListMessages(string folderUri, MailQuery query, bool recursive)
        {
            var messages = new ExchangeMessageInfoCollection();
            var option = recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            foreach (string file in Directory.GetFiles(folderUri, "*.eml", option).OrderBy(f => f, StringComparer.Ordinal))
            {
                MimeMessage mime = MimeMessage.Load(file);
                if (query.Matches(MailMessage.DateOf(mime)))
                    messages.Items.Add(new ExchangeMessageInfo(file, mime.Subject));
            }
            return messages;
        }

        public MailMessage FetchMessage(string uniqueUri)
        {
            return new MailMessage(MimeMessage.Load(uniqueUri));
        }

        public void CreateFolder(string parentFolderUri, string folderName)
        {
            if (!UseSlashAsFolderSeparator && folderName.Contains("/"))
                throw new ArgumentException("A folder name cannot hold '/' unless UseSlashAsFolderSeparator is set.");
            string folder = Path.Combine(parentFolderUri, folderName.Replace('/', Path.DirectorySeparatorChar));
            if (Directory.Exists(folder))
                throw new InvalidOperationException("A folder with the name " + folderName + " already exists.");
            Directory.CreateDirectory(folder);
        }

        public void AppendMessage(string folderUri, MapiMessage message, bool markAsSent)
        {
            // markAsSent is ignored here; the library uses it to store the item as sent rather
            // than as an unsent draft.
            WriteItem(folderUri, message);
        }

        public void CreateContact(MapiContact contact)
        {
            CreateContact(Directory.CreateDirectory(Path.Combine(mailbox, "Contacts")).FullName, contact);
        }

        public void CreateContact(string folderUri, MapiContact contact)
        {
            WriteItem(folderUri, contact.Message);
        }

        public void CreateAppointment(MapiCalendar appointment)
        {
            CreateAppointment(Directory.CreateDirectory(Path.Combine(mailbox, "Calendar")).FullName, appointment);
        }

        public void CreateAppointment(string folderUri, MapiCalendar appointment)
        {
            WriteItem(folderUri, appointment.Message);
        }

        public void CreateTask(MapiTask task)
        {
            CreateTask(Directory.CreateDirectory(Path.Combine(mailbox, "Tasks")).FullName, task);
        }

        public void CreateTask(string folderUri, MapiTask task)
        {
            WriteItem(folderUri, task.Message);
        }

        /// <summary>Writes a PST holding each listed folder, by display name, with its own items.</summary>
        public void Backup(ExchangeFolderInfoCollection folders, string pstFileName, BackupOptions options)
        {
            using (PersonalStorage pst = PersonalStorage.Create(pstFileName, FileFormatVersion.Unicode))
            {
                foreach (ExchangeFolderInfo folder in folders.GroupBy(f => f.Uri).Select(g => g.First()))
                {
                    FolderInfo target = pst.RootFolder.GetSubFolder(folder.DisplayName) ?? pst.RootFolder.AddSubFolder(folder.DisplayName);
                    foreach (ExchangeMessageInfo info in ListMessages(folder.Uri))
                        target.AddMessage(MapiMessage.FromMailMessage(FetchMessage(info.UniqueUri)));
                }
            }
        }

        private static void WriteItem(string folderUri, MapiMessage message)
        {
            if (!Directory.Exists(folderUri))
                throw new DirectoryNotFoundException("No folder " + folderUri + " in the mailbox.");
            int number = Directory.GetFiles(folderUri, "*.eml").Length + 1;
            while (File.Exists(Path.Combine(folderUri, number.ToString("D6") + ".eml")))
                number++;
            File.WriteAllBytes(Path.Combine(folderUri, number.ToString("D6") + ".eml"), MailMessage.ToBytes(message.Mime));
        }
    }
}
