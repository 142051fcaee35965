// Stand-in for the mail library's mbox writer and its PST-to-mbox converter. The writer keeps the
// mboxrd layout: a "From " separator line before each message, and a '>' added to every body line
// that starts with any number of '>' followed by "From ".
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Storage.Pst;
using MimeKit;

namespace Aspose.Email.Storage.Mbox
{
    public class MboxStorageWriter : IDisposable
    {
        private readonly Stream file;

        internal MboxStorageWriter(string filePath)
        {
            file = File.Create(filePath);
        }

        internal virtual string Quote(string line)
        {
            return line;
        }

        internal void WriteMessage(MimeMessage message)
        {
            // Latin-1 maps each byte to one char and back, so the MIME data passes unchanged.
            Encoding bytes = Encoding.GetEncoding("ISO-8859-1");
            var text = new StringBuilder();
            string sender = message.From.Mailboxes.Select(m => m.Address).FirstOrDefault() ?? "MAILER-DAEMON";
            DateTime date = message.Date == DateTimeOffset.MinValue ? DateTime.UtcNow : message.Date.UtcDateTime;
            text.Append("From ").Append(sender).Append(' ')
                .Append(date.ToString("ddd MMM ", CultureInfo.InvariantCulture)).Append(date.Day.ToString().PadLeft(2))
                .Append(date.ToString(" HH:mm:ss yyyy", CultureInfo.InvariantCulture)).Append('\n');
            using (var mime = new MemoryStream())
            {
                message.WriteTo(new FormatOptions { NewLineFormat = NewLineFormat.Unix }, mime);
                foreach (string line in bytes.GetString(mime.ToArray()).TrimEnd('\n').Split('\n'))
                    text.Append(Quote(line)).Append('\n');
            }
            text.Append('\n');
            byte[] data = bytes.GetBytes(text.ToString());
            file.Write(data, 0, data.Length);
        }

        public void Dispose()
        {
            file.Dispose();
        }
    }

    public class MboxrdStorageWriter : MboxStorageWriter
    {
        private static readonly Regex FromLine = new Regex("^>*From ");

        /// <summary>Starts a new file at the path; leaveOpen concerns a caller's stream, and a path has none.</summary>
        public MboxrdStorageWriter(string filePath, bool leaveOpen) : base(filePath)
        {
        }

        internal override string Quote(string line)
        {
            return FromLine.IsMatch(line) ? ">" + line : line;
        }
    }
}

namespace Aspose.Email.Storage
{
    public static class MailboxConverter
    {
        /// <summary>Writes every item of every folder of the PST into the mbox writer.</summary>
        public static void ConvertPersonalStorageToMbox(PersonalStorage storage, MboxStorageWriter writer)
        {
            Convert(storage, storage.RootFolder, writer);
        }

        private static void Convert(PersonalStorage storage, FolderInfo folder, MboxStorageWriter writer)
        {
            foreach (MessageInfo info in folder.GetContents())
                writer.WriteMessage(storage.ExtractMessage(info).Mime);
            foreach (FolderInfo subFolder in folder.GetSubFolders())
                Convert(storage, subFolder, writer);
        }
    }
}
