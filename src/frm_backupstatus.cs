using System.Windows.Forms;

namespace Office365_Backup_and_Restore
{
    // Placeholder until the screen is written.
    public class frm_backupstatus : Form
    {
    }
}
