// Stand-in for the mail library's MAPI item model: a message is MIME data with an Outlook message
// class (IPM.Note, IPM.Contact, IPM.Appointment, IPM.Task, IPM.Activity) kept in a header.
using MimeKit;

namespace Aspose.Email.Mapi
{
    public interface IMapiMessageItem { }

    public class MapiMessage : IMapiMessageItem
    {
        internal readonly MimeMessage Mime;
        internal readonly string MessageClass;

        internal MapiMessage(MimeMessage mime)
        {
            Mime = mime;
            MessageClass = mime.Headers[MailMessage.MessageClassHeader] ?? "IPM.Note";
        }

        public static MapiMessage FromMailMessage(MailMessage message)
        {
            return new MapiMessage(message.Mime);
        }

        /// <summary>The typed item that the message class names, else the message itself.</summary>
        public IMapiMessageItem ToMapiMessageItem()
        {
            if (MessageClass.StartsWith("IPM.Contact"))
                return new MapiContact(this);
            if (MessageClass.StartsWith("IPM.Appointment"))
                return new MapiCalendar(this);
            if (MessageClass.StartsWith("IPM.Task"))
                return new MapiTask(this);
            // An IPM.Activity item comes back here as the plain message, while the library gives a
            // MapiJournal for it.
            return this;
        }
    }

    /// <summary>A typed item: the message it was read from.</summary>
    public abstract class MapiMessageItemBase : IMapiMessageItem
    {
        internal readonly MapiMessage Message;

        internal MapiMessageItemBase(MapiMessage message)
        {
            Message = message;
        }
    }

    public class MapiContact : MapiMessageItemBase
    {
        internal MapiContact(MapiMessage message) : base(message) { }
    }

    public class MapiCalendar : MapiMessageItemBase
    {
        internal MapiCalendar(MapiMessage message) : base(message) { }
    }

    public class MapiTask : MapiMessageItemBase
    {
        internal MapiTask(MapiMessage message) : base(message) { }
    }

    public class MapiJournal : MapiMessageItemBase
    {
        public MapiJournal(string subject, string body, string journalType, string journalTypeDescription)
            : base(new MapiMessage(Journal(subject, body, journalType, journalTypeDescription)))
        {
        }

        private static MimeMessage Journal(string subject, string body, string journalType, string journalTypeDescription)
        {
            var mime = new MimeMessage { Subject = subject, Body = new TextPart("plain") { Text = body } };
            mime.Headers[MailMessage.MessageClassHeader] = "IPM.Activity";
            mime.Headers["X-Journal-Type"] = journalType;
            mime.Headers["X-Journal-Type-Description"] = journalTypeDescription;
            return mime;
        }
    }
}
