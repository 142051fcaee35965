using System;
using System.Windows.Forms;

namespace Office365_Backup_and_Restore
{
    static class Program
    {
        /// <summary>
        /// The start: the sign-in screen leads to every other screen.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new frm_login());
        }
    }
}
