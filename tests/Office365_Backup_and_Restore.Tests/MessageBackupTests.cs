using System;
using System.IO;
using Office365_Backup_and_Restore;
using Xunit;

namespace Office365_Backup_and_Restore.Tests
{
    public class MessageBackupTests
    {
        [Fact]
        public void EmlBackupWritesEachSelectedFolder()
        {
            using (var store = new TestStore())
            {
                store.Message("alice@contoso.example", "Inbox", "Hello", new DateTime(2026, 3, 1, 10, 0, 0), "note.txt");
                global_var.folderList.Add("Inbox");
                TestStore.Run(Conversion.EmlBackup);
                Assert.Equal(new[] { "alice@contoso.example/Inbox/Hello.eml" }, store.Files("Backup/EML"));
            }
        }
    }
}
