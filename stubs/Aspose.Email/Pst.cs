// Stand-in for the mail library's PST storage. No served package writes Outlook PST files, so a PST
// here is a ZIP archive of this stand-in's own: an entry "Inbox/Projects/" per folder and an entry
// "Inbox/Projects/000001.eml" per item (MIME, message class in a header). Every change is written
// to the file at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Aspose.Email.Mapi;
using Aspose.Email.Tools.Search;
using MimeKit;

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion { Unicode }

    public enum StandardIpmFolder { Journal }

    public enum FolderKind { Generic }

    public enum BackupOptions { None }

    /// <summary>
    /// The version argument is ignored here and the file written is an empty ZIP archive; in
    /// Aspose.Email the version chooses the PST format that is written.
    /// </summary>
    public class PersonalStorage : IDisposable
    {
        private readonly string fileName;
        private readonly bool writable;

        private PersonalStorage(string fileName, bool writable)
        {
            this.fileName = fileName;
            this.writable = writable;
        }

        /// <summary>Creates an empty PST at the path, replacing any file there.</summary>
        public static PersonalStorage Create(string fileName, FileFormatVersion version)
        {
            using (new ZipArchive(File.Create(fileName), ZipArchiveMode.Create)) { }
            return new PersonalStorage(fileName, true);
        }

        public static PersonalStorage FromFile(string fileName)
        {
            return FromFile(fileName, true);
        }

        public static PersonalStorage FromFile(string fileName, bool writable)
        {
            using (ZipFile(fileName, ZipArchiveMode.Read)) { }
            return new PersonalStorage(fileName, writable);
        }

        public FolderInfo RootFolder { get { return new FolderInfo(this, ""); } }

        public MapiMessage ExtractMessage(MessageInfo messageInfo)
        {
            return new MapiMessage(MimeMessage.Load(new MemoryStream(Read(messageInfo.EntryName))));
        }

        /// <summary>The named standard folder under the root: the existing one, or a new one.</summary>
        public FolderInfo CreatePredefinedFolder(string name, StandardIpmFolder defaultFolder)
        {
            // defaultFolder is ignored here, so this finds or adds a plain folder by name; in
            // Aspose.Email the StandardIpmFolder value decides which standard folder type is
            // created.
            return RootFolder.GetSubFolder(name) ?? RootFolder.AddSubFolder(name);
        }

        /// <summary>
        /// Writes the folders and items into parts of at most chunkSize bytes (an item larger than
        /// that gets a part of its own) in the folder partFileNamePath, named after this file with a
        /// number: "name_1.pst", "name_2.pst" ...
        /// </summary>
        public void SplitInto(long chunkSize, string partFileNamePath)
        {
            var part = new List<ZipArchiveEntry>();
            long partSize = EmptyArchiveSize;
            int number = 0;
            using (ZipArchive source = ZipFile(fileName, ZipArchiveMode.Read))
            {
                foreach (ZipArchiveEntry entry in source.Entries.Where(e => !e.FullName.EndsWith("/")))
                {
                    long size = EntrySize(entry.FullName, entry.Length) + FolderEntries(entry.FullName).Sum(f => EntrySize(f, 0));
                    if (part.Count > 0 && partSize + size > chunkSize)
                    {
                        WritePart(part, partFileNamePath, ++number);
                        part.Clear();
                        partSize = EmptyArchiveSize;
                    }
                    part.Add(entry);
                    partSize += size;
                }
                if (part.Count > 0)
                    WritePart(part, partFileNamePath, ++number);
            }
        }

        public void Dispose()
        {
            // Every change is already on disk; nothing is held open.
        }

        // ZIP sizes with stored (uncompressed) entries: end record, and per entry its local and
        // central headers (name twice) with a margin for extra fields.
        private const long EmptyArchiveSize = 22;

        private static long EntrySize(string entry, long length)
        {
            return 30 + 46 + 32 + 2 * Encoding.UTF8.GetByteCount(entry) + length;
        }

        private static IEnumerable<string> FolderEntries(string entry)
        {
            string[] parts = entry.Split('/');
            for (int i = 1; i < parts.Length; i++)
                yield return string.Join("/", parts.Take(i)) + "/";
        }

        private void WritePart(List<ZipArchiveEntry> items, string folder, int number)
        {
            string partName = Path.Combine(folder, Path.GetFileNameWithoutExtension(fileName) + "_" + number + Path.GetExtension(fileName));
            using (var zip = new ZipArchive(File.Create(partName), ZipArchiveMode.Create))
            {
                foreach (string folderEntry in items.SelectMany(item => FolderEntries(item.FullName)).Distinct())
                    zip.CreateEntry(folderEntry, CompressionLevel.NoCompression);
                foreach (ZipArchiveEntry item in items)
                {
                    using (Stream data = item.Open())
                    using (Stream stream = zip.CreateEntry(item.FullName, CompressionLevel.NoCompression).Open())
                        data.CopyTo(stream);
                }
            }
        }

        private static ZipArchive ZipFile(string fileName, ZipArchiveMode mode)
        {
            FileStream file = mode == ZipArchiveMode.Read ? File.OpenRead(fileName) : File.Open(fileName, FileMode.Open, FileAccess.ReadWrite);
            return new ZipArchive(file, mode);
        }

        internal List<string> Entries()
        {
            using (ZipArchive zip = ZipFile(fileName, ZipArchiveMode.Read))
                return zip.Entries.Select(e => e.FullName).ToList();
        }

        internal byte[] Read(string entry)
        {
            using (ZipArchive zip = ZipFile(fileName, ZipArchiveMode.Read))
            using (Stream stream = zip.GetEntry(entry).Open())
            using (var data = new MemoryStream())
            {
                stream.CopyTo(data);
                return data.ToArray();
            }
        }

        internal void Write(string entry, byte[] data)
        {
            if (!writable)
                throw new InvalidOperationException("The storage was opened read-only.");
            using (ZipArchive zip = ZipFile(fileName, ZipArchiveMode.Update))
            using (Stream stream = zip.CreateEntry(entry).Open())
                stream.Write(data, 0, data.Length);
        }
    }

    /// <summary>A folder of a PST; Path is its entry name without the trailing "/" ("" is the root).</summary>
    public class FolderInfo
    {
        private readonly PersonalStorage storage;
        private readonly string path;

        internal FolderInfo(PersonalStorage storage, string path)
        {
            this.storage = storage;
            this.path = path;
        }

        private string Prefix { get { return path.Length == 0 ? "" : path + "/"; } }

        public string DisplayName { get { return path.Substring(path.LastIndexOf('/') + 1); } }

        public int ContentCount { get { return Items().Count; } }

        public bool HasSubFolders { get { return GetSubFolders().Count > 0; } }

        public string RetrieveFullPath() { return path; }

        public FolderInfo GetSubFolder(string name)
        {
            return storage.Entries().Contains(Prefix + name + "/") ? new FolderInfo(storage, Prefix + name) : null;
        }

        public FolderInfo AddSubFolder(string name)
        {
            if (GetSubFolder(name) == null)
                storage.Write(Prefix + name + "/", new byte[0]);
            return new FolderInfo(storage, Prefix + name);
        }

        public FolderInfoCollection GetSubFolders()
        {
            var folders = storage.Entries()
                .Where(e => e.EndsWith("/") && e.StartsWith(Prefix) && e.IndexOf('/', Prefix.Length) == e.Length - 1)
                .Select(e => new FolderInfo(storage, e.Substring(0, e.Length - 1)));
            return new FolderInfoCollection(folders);
        }

        public FolderInfoCollection GetSubFolders(FolderKind kind)
        {
            // kind is ignored here and every direct sub-folder is returned; in Aspose.Email the
            // FolderKind value limits the result to folders of that kind.
            return GetSubFolders();
        }

        public void AddMessage(MapiMessage message)
        {
            AddMapiMessageItem(message);
        }

        public void AddMapiMessageItem(IMapiMessageItem item)
        {
            MapiMessage message = item as MapiMessage ?? ((MapiMessageItemBase)item).Message;
            List<string> items = Items();
            int number = items.Count + 1;
            while (items.Contains(Prefix + number.ToString("D6") + ".eml"))
                number++;
            storage.Write(Prefix + number.ToString("D6") + ".eml", MailMessage.ToBytes(message.Mime));
        }

        public MessageInfoCollection GetContents()
        {
            return GetContents(new MailQuery());
        }

        /// <summary>The items whose date lies in the query's window, at most the evaluation limit.</summary>
        public MessageInfoCollection GetContents(MailQuery query)
        {
            var messages = Items().Take(License.EvaluationItemLimit)
                .Where(e => query.Matches(MailMessage.DateOf(MimeMessage.Load(new MemoryStream(storage.Read(e))))))
                .Select(e => new MessageInfo(e));
            return new MessageInfoCollection(messages);
        }

        private List<string> Items()
        {
            return storage.Entries()
                .Where(e => !e.EndsWith("/") && e.StartsWith(Prefix) && e.IndexOf('/', Prefix.Length) < 0)
                .OrderBy(e => e, StringComparer.Ordinal).ToList();
        }
    }

    public class FolderInfoCollection : IEnumerable<FolderInfo>
    {
        private readonly List<FolderInfo> items;

        internal FolderInfoCollection(IEnumerable<FolderInfo> folders)
        {
            items = folders.ToList();
        }

        public int Count { get { return items.Count; } }

        public IEnumerator<FolderInfo> GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>A handle on one item of a PST folder.</summary>
    public class MessageInfo
    {
        internal readonly string EntryName;

        internal MessageInfo(string entryName)
        {
            EntryName = entryName;
        }
    }

    public class MessageInfoCollection : IEnumerable<MessageInfo>
    {
        private readonly List<MessageInfo> items;

        internal MessageInfoCollection(IEnumerable<MessageInfo> messages)
        {
            items = messages.ToList();
        }

        public int Count { get { return items.Count; } }

        public IEnumerator<MessageInfo> GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class PersonalStorageQueryBuilder
    {
        private readonly DateComparisonField internalDate = new DateComparisonField();

        public DateComparisonField InternalDate { get { return internalDate; } }

        public MailQuery GetQuery() { return internalDate.ToQuery(); }
    }
}
