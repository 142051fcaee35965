using System;
using System.Collections.Generic;
using Aspose.Email.Clients.Exchange.WebService;

namespace Office365_Backup_and_Restore
{
    /// <summary>
    /// Values shared between the screens and the Conversion jobs: the screens fill them in, the
    /// jobs read them and report their progress back through them.
    /// </summary>
    public static class global_var
    {
        // Sign-in (frm_login)
        public static IEWSClient client;
        /// <summary>
        /// The strings here stay null and the flags false until a screen assigns them.
        /// </summary>
        public static string userName;
        public static string userPass;
        public static string userId;
        public static bool backUp;
        public static bool applcImprsn;

        // Selection (frm_selectpstfile, frm_backup_csv)
        public static List<string> lstbUsers = new List<string>();
        /// <summary>
        /// These lists, like lstbUsers, are created once and, being static, keep their entries from
        /// one job to the next unless something clears them.
        /// </summary>
        public static List<string> folderList = new List<string>();
        public static List<string> pstPaths = new List<string>();
        public static List<string> chkItemName = new List<string>();
        public static string pstPath;
        public static int prgsPst;
        public static string outputPath;
        public static string outputName;

        // Options (frm_backup_option)
        public static string backupFormat;
        public static string nameFormat;
        public static bool mailChk;
        public static bool chkDate;
        public static DateTime frmDate;
        public static DateTime toDate;
        public static bool split;
        public static string splitSize;
        public static bool mltplPdf;
        public static bool embedAttch;
        public static bool rstrMail;
        public static bool rstrContct;
        public static bool rstrCaldr;
        public static bool rstrTask;
        public static bool rstrJournl;

        // Progress (frm_backupstatus)
        public static string savePath;
        /// <summary>
        /// The counters start at 0 and the pause and stop flags at false; none of these fields is
        /// guarded by a lock.
        /// </summary>
        public static int ttlFlder;
        public static int fldrCount;
        public static int ttlMsgCount;
        public static int msgCount;
        public static string currentFlder;
        public static string currentFilePath;
        public static string currentSavePath;
        public static bool pause;
        public static bool stop;
    }
}
