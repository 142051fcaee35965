/*
 * Collects the options for one Office 365 backup or restore run and hands them on through static
 * fields of global_var. The shared flag global_var.backUp, read in Load and in Next, picks which
 * controls are used. The backup path uses the format boxes with their split, PDF and naming
 * options. The restore path uses the panel of categories and a date range. The format check boxes
 * act as a single choice: each CheckedChanged handler unticks the others, which fires their
 * handlers in turn, and the MouseClick handlers then adjust which option panels show. Next writes
 * the chosen values to global_var, hides this form and shows frm_backupstatus, while Back returns
 * to frm_backup_csv or frm_selectpstfile depending on global_var.applcImprsn.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Net.Security;

namespace Office365_Backup_and_Restore
{
    /// <summary>
    /// Backup controls sit directly on the form, while restore controls live inside pnlRestore,
    /// which covers the same area.
    /// </summary>
    public class frm_backup_option : Form
    {
        #region
        private Panel panel1;
        internal Button btnActivate;
        internal Button btnHelp;
        internal Button btnBuy;
        internal Button btnExit;
        internal Button btnAbout;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem aboutUsToolStripMenuItem;
        private ToolStripMenuItem helpContentsToolStripMenuItem;
        private Panel panel2;
        private Label label1;
        private Label label10;
        private Label label2;
        private Label label3;
        private Label label6;
        private Label label5;
        /// <summary>
        /// Backup Mails box, separate from the restore box chkbMail; its handler mirrors it into
        /// global_var.mailChk.
        /// </summary>
        private CheckBox chkMail;
        /// <summary>
        /// The backup calendar and contact boxes have no handlers of their own; the format handlers
        /// tick, untick, enable and disable them, and only the PST handler enables them again.
        /// </summary>
        private CheckBox chkbCaldr;
        private CheckBox chkbContct;
        private Panel panel4;
        private Button btnNext;
        private Button btnBack;
        private Label label12;
        internal PictureBox pictureBox3;
        internal PictureBox pictureBox2;
        internal CheckBox chkbPst;
        internal CheckBox chkbEml;
        internal CheckBox chkbMbox;
        internal CheckBox chkbPdf;
        /// <summary>
        /// This is a drop-down list, so its Text stays empty until an item is picked; Next relies
        /// on that to demand a naming choice for PDF, EML, EMLX and MSG.
        /// </summary>
        private ComboBox cmbNameFormat;
        /// <summary>
        /// dtpFrom and dtpTo hold the backup date range; they are enabled only while chkbDtFilter
        /// is ticked, but Next reads them either way.
        /// </summary>
        private DateTimePicker dtpTo;
        private DateTimePicker dtpFrom;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        public CheckBox chkbDtFilter;
        private CheckBox chkbMsg;
        internal CheckBox chkbEmlx;
        /// <summary>
        /// These panels are PDF-only: panel5 holds the single or separate PDF choice, and panel6
        /// holds the embed or separate-folder attachment choice.
        /// </summary>
        private Panel panel6;
        private Panel panel5;
        private RadioButton rdbSnglPdf;
        private RadioButton rdbMultiPdf;
        private RadioButton rdbNotEmbd;
        private RadioButton rdbEmbd;
        private Label label4;
        /// <summary>
        /// Holds the PST-only split options: the split box, the amount and the unit.
        /// </summary>
        private Panel panel3;
        private Label label8;
        /// <summary>
        /// Split amount, whose range mb_size_SelectedIndexChanged sets for the chosen unit.
        /// </summary>
        private NumericUpDown num_updwn;
        private ComboBox mb_size;
        private Label label7;
        private CheckBox chkbSplitOptn;
        private Panel pnlRestore;
        private Panel pnl_datefilter;
        /// <summary>
        /// In the restore date filter, dateTimePicker2 is the From picker and dateTimePicker1 is
        /// the To picker, as their labels and Next show.
        /// </summary>
        private DateTimePicker dateTimePicker1;
        private DateTimePicker dateTimePicker2;
        private Label label9;
        private Label label11;
        private CheckBox chkbDate;
        private Label label13;
        private Label label14;
        private CheckBox chkbCrtFolder;
        private GroupBox groupBox1;
        private CheckBox chkbJournals;
        private CheckBox chkbTask;
        private CheckBox chkbCalender;
        private CheckBox chkbContacts;
        /// <summary>
        /// Restore Mails category, separate from the backup box chkMail.
        /// </summary>
        private CheckBox chkbMail;
        private Label label15;
        private IContainer components = null;
        #endregion

        public frm_backup_option()
        {
            InitializeComponent();
        }

        // To accept only valid security certificates
        private static bool RemoteCertificateValidationHandler(Object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Returns true only when no policy error flag is set at all, so a name mismatch, an
            // unavailable certificate or a chain error each rejects the certificate.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        private void frm_backup_option_Load(object sender, EventArgs e)
        {
            // A screen opened again after Back starts with its date filter and restore boxes
            // unticked, so the flags an earlier one left are reset to match them.
            global_var.chkDate = false;
            global_var.rstrMail = global_var.rstrContct = global_var.rstrCaldr = global_var.rstrTask = global_var.rstrJournl = false;

            if (global_var.backUp == true)
            {
                label1.Text = "Office 365 Backup Options";
                pnlRestore.Visible = false;

                global_var.split = false;

                //to select Pst radio button by default
                chkbPst.Checked = true;

                // Setting chkbPst.Checked above has already run chkbPst_CheckedChanged, which
                // shows panel3 and ticks the mail, calendar and contact boxes; this block hides
                // the naming label and list, which PST does not use.
                if (chkbPst.Checked == true)
                {
                    label3.Visible = false;
                    cmbNameFormat.Visible = false;
                }
                // Show() raises Load once the form counts as visible, so panel4 (Next and Back)
                // reads visible and the else branch keeps the designer defaults: separate PDFs
                // with embedded attachments.
                if (panel5.Visible == false && panel4.Visible == false)
                {
                    rdbMultiPdf.Checked = false;
                    rdbEmbd.Checked = false;
                }
                else
                {
                    rdbMultiPdf.Checked = true;
                    rdbEmbd.Checked = true;
                }
            }
            else
            {
                // Ticking chkbMail below runs chkbMail_CheckedChanged, so global_var.rstrMail is
                // set again right after the reset above.
                label1.Text = "Office 365 Restore Options";
                // pnlRestore is added first to Controls, so it is drawn in front of the backup
                // controls it overlaps.
                pnlRestore.Visible = true;

                //to check appropriate checkbox
                chkbMail.Checked = true;

                //to select checkbox by default
                chkbCrtFolder.Checked = true;
            }
        }

        private void frm_backup_option_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user close asks for confirmation. Application.Exit closes forms with
            // CloseReason.ApplicationExitCall, so the exit started below does not prompt a second
            // time.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                var dialogResult = MessageBox.Show("Are you sure you want to exit?", "Office 365 Backup and Restore ?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                // No cancels the close and keeps the form open; Yes ends the whole application
                // rather than only this form.
                if (dialogResult == DialogResult.No)
                {
                    e.Cancel = true;
                }
                else
                {
                    if (dialogResult == DialogResult.Yes)
                    {
                        e.Cancel = false;

                        //to exit from application
                        Application.Exit();
                    }
                }
            }
        }

        private void mb_size_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Maximum is set before Minimum. When switching to GB, Maximum 55 falls below Minimum
            // 100, so NumericUpDown lowers Minimum and Value to 55; then Minimum becomes 1 and
            // Value 1, which Next turns into "1 GB". When switching back to MB, Maximum 1023 and
            // then Minimum 100 lift Value to 100. Any other text leaves the range unchanged.
            if (mb_size.Text == "GB")
            {
                num_updwn.Maximum = 55;
                num_updwn.Minimum = 1;

                num_updwn.Value = 1;
            }
            else if (mb_size.Text == "MB")
            {
                num_updwn.Maximum = 1023;
                num_updwn.Minimum = 100;

                num_updwn.Value = 100;
            }

        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            // The Help Contents menu item is wired here too; Help and Buy open the same page
            // through the shell.
            System.Diagnostics.Process.Start("http://www.vendor.example/office-365/purchase.html");
        }

        private void chkbDate_CheckedChanged(object sender, EventArgs e)
        {
            // This restore box shares global_var.chkDate with the backup box chkbDtFilter, so
            // whichever box changed last decides the flag.
            if (chkbDate.Checked == true)
            {
                global_var.chkDate = true;

                dateTimePicker2.Enabled = true;
                dateTimePicker1.Enabled = true;
            }
            else
            {
                global_var.chkDate = false;

                dateTimePicker2.Enabled = false;
                dateTimePicker1.Enabled = false;
            }
        }

        /// <summary>
        /// Each restore category box mirrors its state into its own global_var flag. Load clears
        /// all five flags first, and Next only checks that at least one box is ticked.
        /// </summary>
        private void chkbJournals_CheckedChanged(object sender, EventArgs e)
        {
            if (chkbJournals.Checked == true)
            {
                global_var.rstrJournl = true;
            }
            else
            {
                global_var.rstrJournl = false;
            }
        }

        private void chkbTask_CheckedChanged(object sender, EventArgs e)
        {
            if (chkbTask.Checked == true)
            {
                global_var.rstrTask = true;
            }
            else
            {
                global_var.rstrTask = false;
            }
        }

        private void chkbContacts_CheckedChanged(object sender, EventArgs e)
        {
            if (chkbContacts.Checked == true)
            {
                global_var.rstrContct = true;
            }
            else
            {
                global_var.rstrContct = false;
            }
        }

        private void chkbCalender_CheckedChanged(object sender, EventArgs e)
        {
            if (chkbCalender.Checked == true)
            {
                global_var.rstrCaldr = true;
            }
            else
            {
                global_var.rstrCaldr = false;
            }
        }

        private void chkbMail_CheckedChanged(object sender, EventArgs e)
        {
            if (chkbMail.Checked == true)
            {
                global_var.rstrMail = true;
            }
            else
            {
                global_var.rstrMail = false;
            }
        }

        private void chkbSplitOptn_CheckedChanged(object sender, EventArgs e)
        {
            // Ticking enables the amount and unit, and global_var.split follows the box; Next
            // builds the size string itself only when PST is the format.
            if (chkbSplitOptn.Checked == true)
            {
                label10.Enabled = true;

                num_updwn.Enabled = true;
                mb_size.Enabled = true;

                //assigin true to split
                global_var.split = true;
            }
            else
            {
                num_updwn.Enabled = false;
                mb_size.Enabled = false;

                //assigin false to split
                global_var.split = false;
            }
        }

        /// <summary>
        /// MouseClick is raised after the click has toggled Checked, so it sees the new state. It
        /// is not raised for keyboard toggles, which get only the CheckedChanged work. Here it
        /// hides the PDF and split panels and shows the naming controls.
        /// </summary>
        private void chkbEmlx_MouseClick(object sender, MouseEventArgs e)
        {
            if (chkbEmlx.Checked == true)
            {
                panel5.Visible = false;
                panel6.Visible = false;

                panel3.Visible = false;

                label3.Visible = true;
                cmbNameFormat.Visible = true;
            }
        }

        private void chkbEmlx_CheckedChanged(object sender, EventArgs e)
        {
            // Each uncheck below first fires that box's own handler. If PST was ticked, unticking
            // it clears chkMail, calendar and contacts, which is why chkMail is ticked again
            // afterwards. Unticking EMLX itself does nothing here, so a second click can leave no
            // format ticked.
            if (chkbEmlx.Checked == true)
            {
                cmbNameFormat.Enabled = true;
                cmbNameFormat.Visible = true;

                //to uncheckBox
                chkbPst.Checked = false;
                chkbPdf.Checked = false;
                chkbEml.Checked = false;
                chkMail.Checked = true;

                chkbCaldr.Enabled = false;
                chkbContct.Enabled = false;

                //to uncheckBox
                chkbMbox.Checked = false;
                chkbMsg.Checked = false;
            }
        }

        private void chkbMsg_MouseClick(object sender, MouseEventArgs e)
        {
            if (chkbMsg.Checked == true)
            {
                panel5.Visible = false;
                panel6.Visible = false;

                panel3.Visible = false;

                label3.Visible = true;
                cmbNameFormat.Visible = true;
            }
        }

        private void chkbMsg_CheckedChanged(object sender, EventArgs e)
        {
            // MSG unticks calendar and contacts but leaves their Enabled state as it was.
            if (chkbMsg.Checked == true)
            {
                cmbNameFormat.Enabled = true;
                cmbNameFormat.Visible = true;

                //to uncheckBox
                chkbPst.Checked = false;
                chkbPdf.Checked = false;
                chkbEml.Checked = false;
                chkMail.Checked = true;

                //to uncheckBox
                chkbCaldr.Checked = false;
                chkbContct.Checked = false;

                //to uncheckBox
                chkbMbox.Checked = false;
                chkbEmlx.Checked = false;
            }
        }

        private void chkbMbox_MouseClick(object sender, MouseEventArgs e)
        {
            // The naming label and list are shown by chkbMbox_CheckedChanged, so this handler only
            // hides the other option panels.
            if (chkbMbox.Checked == true)
            {
                panel5.Visible = false;
                panel6.Visible = false;

                panel3.Visible = false;
            }
        }

        private void chkbMbox_CheckedChanged(object sender, EventArgs e)
        {
            // The naming list is shown but disabled, since Next does not ask for a naming choice
            // for MBOX.
            if (chkbMbox.Checked == true)
            {
                label3.Visible = true;
                cmbNameFormat.Visible = true;
                cmbNameFormat.Enabled = false;

                //to uncheckBox
                chkbPst.Checked = false;
                chkbPdf.Checked = false;
                chkbEml.Checked = false;
                chkMail.Checked = true;

                chkbCaldr.Enabled = false;
                chkbContct.Enabled = false;

                //to uncheckBox
                chkbEmlx.Checked = false;
                chkbMsg.Checked = false;
                chkbCaldr.Checked = false;
                chkbContct.Checked = false;
            }
        }

        private void chkbEml_CheckedChanged(object sender, EventArgs e)
        {
            if (chkbEml.Checked == true)
            {
                cmbNameFormat.Enabled = true;
                cmbNameFormat.Visible = true;

                //to uncheckBox
                chkbPst.Checked = false;
                chkbPdf.Checked = false;
                chkbMbox.Checked = false;
                chkMail.Checked = true;

                chkbCaldr.Enabled = false;
                chkbContct.Enabled = false;

                //to uncheckBox
                chkbEmlx.Checked = false;
                chkbMsg.Checked = false;
                chkbCaldr.Checked = false;
                chkbContct.Checked = false;
            }
        }

        private void chkbEml_MouseClick(object sender, MouseEventArgs e)
        {
            if (chkbEml.Checked == true)
            {
                panel5.Visible = false;
                panel6.Visible = false;

                panel3.Visible = false;

                label3.Visible = true;
                cmbNameFormat.Visible = true;
            }

        }

        private void chkbPdf_CheckedChanged(object sender, EventArgs e)
        {
            // The else branch also runs when another format's handler unticks PDF, so switching
            // away hides the PDF panels even without a mouse click.
            if (chkbPdf.Checked == true)
            {
                cmbNameFormat.Enabled = true;

                panel5.Visible = true;

                panel6.Visible = true;

                cmbNameFormat.Visible = true;



                //to uncheckBox
                chkbPst.Checked = false;
                chkbEml.Checked = false;
                chkbMbox.Checked = false;
                chkMail.Checked = true;

                chkbCaldr.Enabled = false;
                chkbContct.Enabled = false;

                //to uncheckBox
                chkbEmlx.Checked = false;
                chkbMsg.Checked = false;
                chkbCaldr.Checked = false;
                chkbContct.Checked = false;
            }
            else
            {
                panel5.Visible = false;

                panel6.Visible = false;
            }
        }

        private void chkbPdf_MouseClick(object sender, MouseEventArgs e)
        {
            // Ticking hides panel3, which chkbPdf_CheckedChanged leaves alone; unticking hides the
            // PDF panels and shows panel3.
            if (chkbPdf.Checked == true)
            {
                panel5.Visible = true;

                panel6.Visible = true;

                panel3.Visible = false;

                label3.Visible = true;
                cmbNameFormat.Visible = true;
            }
            else
            {
                panel5.Visible = false;

                panel6.Visible = false;

                panel3.Visible = true;
            }
        }

        private void chkbPst_CheckedChanged(object sender, EventArgs e)
        {
            // Unticking, whether by mouse or by another format's handler, shows the naming list
            // and clears mail, calendar and contacts; every other format handler ticks chkMail
            // again after unticking PST.
            if (chkbPst.Checked == true)
            {
                panel3.Visible = true;
                cmbNameFormat.Visible = false;

                panel5.Visible = false;

                panel6.Visible = false;



                //to uncheckBox
                chkbPdf.Checked = false;
                chkbEml.Checked = false;
                chkbMbox.Checked = false;
                chkMail.Checked = true;

                chkbCaldr.Checked = true;
                chkbContct.Checked = true;

                chkbCaldr.Enabled = true;
                chkbContct.Enabled = true;

                //to uncheckBox
                chkbEmlx.Checked = false;
                chkbMsg.Checked = false;
            }
            else
            {
                cmbNameFormat.Visible = true;
                panel3.Visible = false;
                chkMail.Checked = false;

                chkbCaldr.Checked = false;
                chkbContct.Checked = false;
            }
        }

        private void chkbPst_MouseClick(object sender, MouseEventArgs e)
        {
            if (chkbPst.Checked == true)
            {
                panel5.Visible = false;

                panel6.Visible = false;

                panel3.Visible = true;

                label3.Visible = false;
                cmbNameFormat.Visible = false;
            }
            else
            {
                panel3.Visible = false;
                label3.Visible = true;
                cmbNameFormat.Visible = true;
            }
        }

        private void btnAbout_Click(object sender, EventArgs e)
        {
            // The About Us menu item routes here too; the About form opens modally, so this form
            // waits until it closes.
            frm_about openfrm_about = new frm_about();
            openfrm_about.ShowDialog();
        }

        private void btnBuy_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.vendor.example/office-365/purchase.html");
        }

        private void chkbDtFilter_CheckedChanged(object sender, EventArgs e)
        {
            // This backup box shares global_var.chkDate with the restore box chkbDate.
            if (chkbDtFilter.Checked == true)
            {
                global_var.chkDate = true;

                dtpFrom.Enabled = true;
                dtpTo.Enabled = true;
            }
            else
            {
                global_var.chkDate = false;

                dtpFrom.Enabled = false;
                dtpTo.Enabled = false;
            }
        }

        private void chkMail_CheckedChanged(object sender, EventArgs e)
        {
            if (chkMail.Checked == true)
            {
                global_var.mailChk = true;
            }
            else
            {
                global_var.mailChk = false;
            }
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            // Calls the closing handler directly with a new args object. On No, only that object's
            // Cancel is set, so the form simply stays; on Yes, the handler exits through
            // Application.Exit. File > Exit routes here too.
            frm_backup_option_FormClosing(null, new FormClosingEventArgs(CloseReason.UserClosing, false));
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            // Hiding rather than closing skips the exit prompt in FormClosing; a new instance of
            // the previous form is built on each Back.
            this.Hide();

            if (global_var.applcImprsn == true)
            {
                frm_backup_csv openfrm_backup_csv = new frm_backup_csv();
                openfrm_backup_csv.Show();
            }
            else
            {
                frm_selectpstfile openfrm_selectpstfile = new frm_selectpstfile();
                openfrm_selectpstfile.Show();
            }
        }

        /// <summary>
        /// The format boxes are tested in a fixed order: PST, PDF, EML, MBOX, MSG, EMLX. The first
        /// ticked box sets backupFormat. With none ticked the form stays open.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            if (global_var.backUp == true)
            {
                // Both pickers are stored whatever chkbDtFilter says; whether the range applies is
                // kept separately in global_var.chkDate.
                global_var.frmDate = dtpFrom.Value;
                global_var.toDate = dtpTo.Value;

                if (chkbPst.Checked == true)
                {
                    global_var.backupFormat = "PST";//store backup Format in global variable

                    // For example, 250 with MB gives "250 MB"; an unticked split box stores an
                    // empty string.
                    if (chkbSplitOptn.Checked == true)
                    {
                        global_var.splitSize = num_updwn.Value.ToString() + " " + mb_size.Text;
                    }
                    else
                    {
                        global_var.splitSize = "";
                    }

                }
                else if (chkbPdf.Checked == true)
                {
                    global_var.backupFormat = "PDF";//store backup Format in global variable

                    if (rdbMultiPdf.Checked == true)
                    {
                        global_var.mltplPdf = true;
                    }
                    else
                    {
                        global_var.mltplPdf = false;
                    }

                    // Both attachment choices create the same folder, chosen by mltplPdf alone:
                    // separate PDFs use outputName\PDF\Attachments, a single PDF uses
                    // outputName\Attachments. The parts are joined with no separator added, so
                    // outputPath C:\Out\ with outputName Run gives C:\Out\Run\PDF\Attachments.
                    // CreateDirectory also makes missing parent folders, and any exception it
                    // throws is not caught here.
                    if (rdbEmbd.Checked == true)
                    {
                        global_var.embedAttch = true;

                        if (global_var.mltplPdf == true)
                        {
                            //to create directory Attachments
                            Directory.CreateDirectory(global_var.outputPath + global_var.outputName + "\\PDF\\Attachments");
                        }
                        else
                        {
                            //to create directory Attachments
                            Directory.CreateDirectory(global_var.outputPath + global_var.outputName + "\\Attachments");
                        }
                    }
                    else
                    {
                        global_var.embedAttch = false;

                        if (global_var.mltplPdf == true)
                        {
                            //to create directory Attachments
                            Directory.CreateDirectory(global_var.outputPath + global_var.outputName + "\\PDF\\Attachments");
                        }
                        else
                        {
                            //to create directory Attachments
                            Directory.CreateDirectory(global_var.outputPath + global_var.outputName + "\\Attachments");
                        }
                    }

                }
                else if (chkbEml.Checked == true)
                {
                    global_var.backupFormat = "EML";
                }
                else if (chkbMbox.Checked == true)
                {
                    global_var.backupFormat = "MBOX";
                }
                else if (chkbMsg.Checked == true)
                {
                    global_var.backupFormat = "MSG";
                }
                else if (chkbEmlx.Checked == true)
                {
                    global_var.backupFormat = "EMLx";
                }
                else
                {
                    MessageBox.Show("Please Select the Backup Format...");
                    return;
                }

                // Only these four formats need a naming choice. If none is picked, the message
                // leaves the form open, but backupFormat, the PDF flags and the attachment folder
                // are already set.
                if (chkbPdf.Checked == true
                    || chkbEml.Checked == true
                    || chkbEmlx.Checked == true
                    || chkbMsg.Checked == true)
                {
                    if(cmbNameFormat.Text=="")
                    {
                        MessageBox.Show("Please select input File naming options...");
                    }
                    else
                    {
                        global_var.nameFormat = cmbNameFormat.Text;
                        //to hide window
                        this.Hide();
                        //to show next form
                        frm_backupstatus openfrm_backupstatus = new frm_backupstatus();
                        openfrm_backupstatus.Show();
                    }
                }
                else
                {
                    // PST and MBOX go on without that check, so nameFormat may be stored empty.
                    global_var.nameFormat = cmbNameFormat.Text;
                    //to hide window
                    this.Hide();
                    //to show next form
                    frm_backupstatus openfrm_backupstatus = new frm_backupstatus();
                    openfrm_backupstatus.Show();
                }

            }
            else
            {
                // The From date comes from dateTimePicker2 and the To date from dateTimePicker1.
                global_var.frmDate = dateTimePicker2.Value;
                global_var.toDate = dateTimePicker1.Value;

                // The category flags were already written by the box handlers; this only requires
                // at least one box to be ticked before moving on.
                if (chkbMail.Checked == true
                || chkbCalender.Checked == true
                || chkbContacts.Checked == true
                || chkbTask.Checked == true
                || chkbJournals.Checked == true
                )
                {
                    //to hide window
                    this.Hide();
                    //to show next form
                    frm_backupstatus openfrm_backupstatus = new frm_backupstatus();
                    openfrm_backupstatus.Show();
                }
                else
                {
                    MessageBox.Show("Please Select the Category...");
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit Dispose and not from the
            // finalizer; the base Form then releases its child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the defaults that Load and the handlers build on: panel5 and panel6 start hidden,
        /// panel3 starts shown, separate PDFs and embedded attachments are preselected, and the
        /// split amount runs from 100 to 1023 and starts disabled. The backup date pickers start
        /// disabled. Each format box is wired to both CheckedChanged and MouseClick, and the Exit,
        /// About Us and Help Contents menu items reuse the button handlers.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frm_backup_option));
            this.panel1 = new Panel();
            this.pictureBox2 = new PictureBox();
            this.btnActivate = new Button();
            this.btnHelp = new Button();
            this.btnBuy = new Button();
            this.btnExit = new Button();
            this.btnAbout = new Button();
            this.menuStrip1 = new MenuStrip();
            this.fileToolStripMenuItem = new ToolStripMenuItem();
            this.exitToolStripMenuItem = new ToolStripMenuItem();
            this.helpToolStripMenuItem = new ToolStripMenuItem();
            this.aboutUsToolStripMenuItem = new ToolStripMenuItem();
            this.helpContentsToolStripMenuItem = new ToolStripMenuItem();
            this.panel2 = new Panel();
            this.label1 = new Label();
            this.label10 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.dtpTo = new DateTimePicker();
            this.dtpFrom = new DateTimePicker();
            this.label6 = new Label();
            this.label5 = new Label();
            this.chkbDtFilter = new CheckBox();
            this.chkMail = new CheckBox();
            this.chkbCaldr = new CheckBox();
            this.chkbContct = new CheckBox();
            this.panel4 = new Panel();
            this.btnNext = new Button();
            this.btnBack = new Button();
            this.label12 = new Label();
            this.pictureBox3 = new PictureBox();
            this.chkbPst = new CheckBox();
            this.chkbEml = new CheckBox();
            this.chkbMbox = new CheckBox();
            this.chkbPdf = new CheckBox();
            this.cmbNameFormat = new ComboBox();
            this.backgroundWorker1 = new BackgroundWorker();
            this.chkbMsg = new CheckBox();
            this.chkbEmlx = new CheckBox();
            this.panel5 = new Panel();
            this.label4 = new Label();
            this.rdbSnglPdf = new RadioButton();
            this.rdbMultiPdf = new RadioButton();
            this.panel6 = new Panel();
            this.rdbNotEmbd = new RadioButton();
            this.rdbEmbd = new RadioButton();
            this.panel3 = new Panel();
            this.label8 = new Label();
            this.num_updwn = new NumericUpDown();
            this.mb_size = new ComboBox();
            this.label7 = new Label();
            this.chkbSplitOptn = new CheckBox();
            this.pnlRestore = new Panel();
            this.pnl_datefilter = new Panel();
            this.dateTimePicker1 = new DateTimePicker();
            this.dateTimePicker2 = new DateTimePicker();
            this.label9 = new Label();
            this.label11 = new Label();
            this.chkbDate = new CheckBox();
            this.label13 = new Label();
            this.label14 = new Label();
            this.chkbCrtFolder = new CheckBox();
            this.groupBox1 = new GroupBox();
            this.chkbJournals = new CheckBox();
            this.chkbTask = new CheckBox();
            this.chkbCalender = new CheckBox();
            this.chkbContacts = new CheckBox();
            this.chkbMail = new CheckBox();
            this.label15 = new Label();
            this.panel1.SuspendLayout();
            ((ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.menuStrip1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel4.SuspendLayout();
            ((ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.panel5.SuspendLayout();
            this.panel6.SuspendLayout();
            this.panel3.SuspendLayout();
            ((ISupportInitialize)(this.num_updwn)).BeginInit();
            this.pnlRestore.SuspendLayout();
            this.pnl_datefilter.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.panel1.BackColor = Color.FromArgb(255, 128, 0);
            this.panel1.Controls.Add(this.pictureBox2);
            this.panel1.Controls.Add(this.btnActivate);
            this.panel1.Controls.Add(this.btnHelp);
            this.panel1.Controls.Add(this.btnBuy);
            this.panel1.Controls.Add(this.btnExit);
            this.panel1.Controls.Add(this.btnAbout);
            this.panel1.Location = new Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(957, 65);
            this.panel1.TabIndex = 9;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.pictureBox2.Image = (Image)resources.GetObject("pictureBox2.Image");
            this.pictureBox2.Location = new Point(766, 5);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new Size(179, 58);
            this.pictureBox2.SizeMode = PictureBoxSizeMode.AutoSize;
            this.pictureBox2.TabIndex = 35;
            this.pictureBox2.TabStop = false;
            // 
            // btnActivate
            // 
            this.btnActivate.BackColor = Color.FromArgb(255, 128, 0);
            this.btnActivate.Cursor = Cursors.Hand;
            this.btnActivate.FlatAppearance.BorderSize = 0;
            this.btnActivate.FlatStyle = FlatStyle.Flat;
            this.btnActivate.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.btnActivate.ForeColor = Color.Black;
            this.btnActivate.Image = (Image)resources.GetObject("btnActivate.Image");
            this.btnActivate.Location = new Point(289, -3);
            this.btnActivate.Name = "btnActivate";
            this.btnActivate.Size = new Size(81, 68);
            this.btnActivate.TabIndex = 31;
            this.btnActivate.TextAlign = ContentAlignment.BottomCenter;
            this.btnActivate.UseVisualStyleBackColor = false;
            this.btnActivate.Visible = false;
            // 
            // btnHelp
            // 
            this.btnHelp.BackColor = Color.FromArgb(255, 128, 0);
            this.btnHelp.Cursor = Cursors.Hand;
            this.btnHelp.FlatAppearance.BorderSize = 0;
            this.btnHelp.FlatStyle = FlatStyle.Flat;
            this.btnHelp.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.btnHelp.ForeColor = Color.Black;
            this.btnHelp.Image = (Image)resources.GetObject("btnHelp.Image");
            this.btnHelp.Location = new Point(10, -1);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new Size(51, 66);
            this.btnHelp.TabIndex = 29;
            this.btnHelp.TextAlign = ContentAlignment.BottomCenter;
            this.btnHelp.UseVisualStyleBackColor = false;
            this.btnHelp.Click += new EventHandler(this.btnHelp_Click);
            // 
            // btnBuy
            // 
            this.btnBuy.BackColor = Color.FromArgb(255, 128, 0);
            this.btnBuy.Cursor = Cursors.Hand;
            this.btnBuy.FlatAppearance.BorderSize = 0;
            this.btnBuy.FlatStyle = FlatStyle.Flat;
            this.btnBuy.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.btnBuy.ForeColor = Color.Black;
            this.btnBuy.Image = (Image)resources.GetObject("btnBuy.Image");
            this.btnBuy.Location = new Point(70, -2);
            this.btnBuy.Name = "btnBuy";
            this.btnBuy.Size = new Size(69, 67);
            this.btnBuy.TabIndex = 28;
            this.btnBuy.TextAlign = ContentAlignment.BottomCenter;
            this.btnBuy.UseVisualStyleBackColor = false;
            this.btnBuy.Click += new EventHandler(this.btnBuy_Click);
            // 
            // btnExit
            // 
            this.btnExit.BackColor = Color.FromArgb(255, 128, 0);
            this.btnExit.Cursor = Cursors.Hand;
            this.btnExit.FlatAppearance.BorderSize = 0;
            this.btnExit.FlatStyle = FlatStyle.Flat;
            this.btnExit.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.btnExit.ForeColor = Color.Black;
            this.btnExit.Image = (Image)resources.GetObject("btnExit.Image");
            this.btnExit.Location = new Point(215, -3);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new Size(55, 70);
            this.btnExit.TabIndex = 27;
            this.btnExit.TextAlign = ContentAlignment.BottomCenter;
            this.btnExit.UseVisualStyleBackColor = false;
            this.btnExit.Click += new EventHandler(this.btnExit_Click);
            // 
            // btnAbout
            // 
            this.btnAbout.BackColor = Color.FromArgb(255, 128, 0);
            this.btnAbout.Cursor = Cursors.Hand;
            this.btnAbout.FlatAppearance.BorderSize = 0;
            this.btnAbout.FlatStyle = FlatStyle.Flat;
            this.btnAbout.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.btnAbout.ForeColor = Color.Black;
            this.btnAbout.Image = (Image)resources.GetObject("btnAbout.Image");
            this.btnAbout.Location = new Point(151, -3);
            this.btnAbout.Name = "btnAbout";
            this.btnAbout.Size = new Size(47, 68);
            this.btnAbout.TabIndex = 26;
            this.btnAbout.TextAlign = ContentAlignment.BottomCenter;
            this.btnAbout.UseVisualStyleBackColor = false;
            this.btnAbout.Click += new EventHandler(this.btnAbout_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.BackColor = Color.Black;
            this.menuStrip1.Items.AddRange(new ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new Size(957, 24);
            this.menuStrip1.TabIndex = 8;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.ForeColor = Color.White;
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Image = (Image)resources.GetObject("exitToolStripMenuItem.Image");
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new Size(92, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new EventHandler(this.btnExit_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.aboutUsToolStripMenuItem,
            this.helpContentsToolStripMenuItem});
            this.helpToolStripMenuItem.ForeColor = Color.White;
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // aboutUsToolStripMenuItem
            // 
            this.aboutUsToolStripMenuItem.Image = (Image)resources.GetObject("aboutUsToolStripMenuItem.Image");
            this.aboutUsToolStripMenuItem.Name = "aboutUsToolStripMenuItem";
            this.aboutUsToolStripMenuItem.Size = new Size(150, 22);
            this.aboutUsToolStripMenuItem.Text = "About Us";
            this.aboutUsToolStripMenuItem.Click += new EventHandler(this.btnAbout_Click);
            // 
            // helpContentsToolStripMenuItem
            // 
            this.helpContentsToolStripMenuItem.Image = (Image)resources.GetObject("helpContentsToolStripMenuItem.Image");
            this.helpContentsToolStripMenuItem.Name = "helpContentsToolStripMenuItem";
            this.helpContentsToolStripMenuItem.Size = new Size(150, 22);
            this.helpContentsToolStripMenuItem.Text = "Help Contents";
            this.helpContentsToolStripMenuItem.Click += new EventHandler(this.btnHelp_Click);
            // 
            // panel2
            // 
            this.panel2.BackColor = Color.FromArgb(228, 228, 228);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Location = new Point(0, 92);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(957, 44);
            this.panel2.TabIndex = 21;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Segoe UI", 18F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label1.Location = new Point(39, 3);
            this.label1.Name = "label1";
            this.label1.Size = new Size(319, 32);
            this.label1.TabIndex = 0;
            this.label1.Text = "Office 365 Backup Options";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label10.Location = new Point(53, 160);
            this.label10.Name = "label10";
            this.label10.Size = new Size(173, 21);
            this.label10.TabIndex = 88;
            this.label10.Text = "Select output Format :";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label2.Location = new Point(53, 223);
            this.label2.Name = "label2";
            this.label2.Size = new Size(180, 21);
            this.label2.TabIndex = 89;
            this.label2.Text = "Select Items to Export :";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label3.Location = new Point(53, 326);
            this.label3.Name = "label3";
            this.label3.Size = new Size(170, 21);
            this.label3.TabIndex = 90;
            this.label3.Text = "Naming Conventions :";
            // 
            // dtpTo
            // 
            this.dtpTo.Enabled = false;
            this.dtpTo.Location = new Point(576, 402);
            this.dtpTo.Name = "dtpTo";
            this.dtpTo.Size = new Size(200, 20);
            this.dtpTo.TabIndex = 121;
            // 
            // dtpFrom
            // 
            this.dtpFrom.Enabled = false;
            this.dtpFrom.Location = new Point(282, 400);
            this.dtpFrom.Name = "dtpFrom";
            this.dtpFrom.Size = new Size(200, 20);
            this.dtpFrom.TabIndex = 120;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label6.Image = (Image)resources.GetObject("label6.Image");
            this.label6.ImageAlign = ContentAlignment.MiddleLeft;
            this.label6.Location = new Point(506, 402);
            this.label6.Name = "label6";
            this.label6.Size = new Size(59, 17);
            this.label6.TabIndex = 119;
            this.label6.Text = "       To -";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label5.Image = (Image)resources.GetObject("label5.Image");
            this.label5.ImageAlign = ContentAlignment.MiddleLeft;
            this.label5.Location = new Point(212, 400);
            this.label5.Name = "label5";
            this.label5.Size = new Size(69, 17);
            this.label5.TabIndex = 118;
            this.label5.Text = "     From -";
            // 
            // chkbDtFilter
            // 
            this.chkbDtFilter.AutoSize = true;
            this.chkbDtFilter.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold);
            this.chkbDtFilter.ForeColor = SystemColors.ControlText;
            this.chkbDtFilter.Location = new Point(48, 395);
            this.chkbDtFilter.Name = "chkbDtFilter";
            this.chkbDtFilter.Size = new Size(158, 25);
            this.chkbDtFilter.TabIndex = 117;
            this.chkbDtFilter.Text = "Apply Date Filters";
            this.chkbDtFilter.UseVisualStyleBackColor = true;
            this.chkbDtFilter.CheckedChanged += new EventHandler(this.chkbDtFilter_CheckedChanged);
            // 
            // chkMail
            // 
            this.chkMail.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.chkMail.ForeColor = SystemColors.ControlText;
            this.chkMail.Image = (Image)resources.GetObject("chkMail.Image");
            this.chkMail.ImageAlign = ContentAlignment.MiddleLeft;
            this.chkMail.Location = new Point(151, 246);
            this.chkMail.Name = "chkMail";
            this.chkMail.Size = new Size(88, 25);
            this.chkMail.TabIndex = 133;
            this.chkMail.Text = "      Mails ";
            this.chkMail.UseVisualStyleBackColor = true;
            this.chkMail.CheckedChanged += new EventHandler(this.chkMail_CheckedChanged);
            // 
            // chkbCaldr
            // 
            this.chkbCaldr.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.chkbCaldr.ForeColor = SystemColors.ControlText;
            this.chkbCaldr.Image = (Image)resources.GetObject("chkbCaldr.Image");
            this.chkbCaldr.ImageAlign = ContentAlignment.MiddleLeft;
            this.chkbCaldr.Location = new Point(257, 246);
            this.chkbCaldr.Name = "chkbCaldr";
            this.chkbCaldr.Size = new Size(103, 25);
            this.chkbCaldr.TabIndex = 134;
            this.chkbCaldr.Text = "  Calenders";
            this.chkbCaldr.TextAlign = ContentAlignment.MiddleCenter;
            this.chkbCaldr.UseVisualStyleBackColor = true;
            // 
            // chkbContct
            // 
            this.chkbContct.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.chkbContct.ForeColor = SystemColors.ControlText;
            this.chkbContct.Image = (Image)resources.GetObject("chkbContct.Image");
            this.chkbContct.ImageAlign = ContentAlignment.MiddleLeft;
            this.chkbContct.Location = new Point(384, 246);
            this.chkbContct.Name = "chkbContct";
            this.chkbContct.Size = new Size(117, 25);
            this.chkbContct.TabIndex = 135;
            this.chkbContct.Text = "      Contacts";
            this.chkbContct.UseVisualStyleBackColor = true;
            // 
            // panel4
            // 
            this.panel4.BackColor = Color.White;
            this.panel4.Controls.Add(this.btnNext);
            this.panel4.Controls.Add(this.btnBack);
            this.panel4.Controls.Add(this.label12);
            this.panel4.Controls.Add(this.pictureBox3);
            this.panel4.Location = new Point(0, 483);
            this.panel4.Name = "panel4";
            this.panel4.Size = new Size(957, 75);
            this.panel4.TabIndex = 136;
            // 
            // btnNext
            // 
            this.btnNext.BackColor = Color.FromArgb(255, 128, 0);
            this.btnNext.Cursor = Cursors.Hand;
            this.btnNext.FlatAppearance.BorderSize = 0;
            this.btnNext.FlatStyle = FlatStyle.Flat;
            this.btnNext.Font = new Font("Segoe UI Semibold", 14.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.btnNext.Image = (Image)resources.GetObject("btnNext.Image");
            this.btnNext.ImageAlign = ContentAlignment.MiddleRight;
            this.btnNext.Location = new Point(811, 23);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new Size(114, 35);
            this.btnNext.TabIndex = 104;
            this.btnNext.Text = "Next";
            this.btnNext.UseVisualStyleBackColor = false;
            this.btnNext.Click += new EventHandler(this.btnNext_Click);
            // 
            // btnBack
            // 
            this.btnBack.BackColor = Color.FromArgb(255, 128, 0);
            this.btnBack.Cursor = Cursors.Hand;
            this.btnBack.FlatAppearance.BorderSize = 0;
            this.btnBack.FlatStyle = FlatStyle.Flat;
            this.btnBack.Font = new Font("Segoe UI Semibold", 14.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.btnBack.Image = (Image)resources.GetObject("btnBack.Image");
            this.btnBack.ImageAlign = ContentAlignment.MiddleLeft;
            this.btnBack.Location = new Point(686, 23);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new Size(114, 35);
            this.btnBack.TabIndex = 103;
            this.btnBack.Text = "Back";
            this.btnBack.UseVisualStyleBackColor = false;
            this.btnBack.Click += new EventHandler(this.btnBack_Click);
            // 
            // label12
            // 
            this.label12.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.label12.AutoSize = true;
            this.label12.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label12.Location = new Point(7, 53);
            this.label12.Name = "label12";
            this.label12.Size = new Size(231, 15);
            this.label12.TabIndex = 10;
            this.label12.Text = "Copyright © 2017 Example Vendor Ltd.";
            // 
            // pictureBox3
            // 
            this.pictureBox3.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.pictureBox3.Image = (Image)resources.GetObject("pictureBox3.Image");
            this.pictureBox3.Location = new Point(21, 9);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new Size(206, 42);
            this.pictureBox3.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictureBox3.TabIndex = 11;
            this.pictureBox3.TabStop = false;
            // 
            // chkbPst
            // 
            this.chkbPst.AutoSize = true;
            this.chkbPst.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.chkbPst.ForeColor = Color.Black;
            this.chkbPst.Image = (Image)resources.GetObject("chkbPst.Image");
            this.chkbPst.ImageAlign = ContentAlignment.MiddleLeft;
            this.chkbPst.Location = new Point(143, 188);
            this.chkbPst.Margin = new Padding(4);
            this.chkbPst.Name = "chkbPst";
            this.chkbPst.Padding = new Padding(9);
            this.chkbPst.Size = new Size(89, 38);
            this.chkbPst.TabIndex = 140;
            this.chkbPst.Text = "PST";
            this.chkbPst.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.chkbPst.UseVisualStyleBackColor = true;
            this.chkbPst.CheckedChanged += new EventHandler(this.chkbPst_CheckedChanged);
            this.chkbPst.MouseClick += new MouseEventHandler(this.chkbPst_MouseClick);
            // 
            // chkbEml
            // 
            this.chkbEml.AutoSize = true;
            this.chkbEml.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.chkbEml.ForeColor = Color.Black;
            this.chkbEml.Image = (Image)resources.GetObject("chkbEml.Image");
            this.chkbEml.ImageAlign = ContentAlignment.MiddleLeft;
            this.chkbEml.Location = new Point(331, 188);
            this.chkbEml.Margin = new Padding(4);
            this.chkbEml.Name = "chkbEml";
            this.chkbEml.Padding = new Padding(9);
            this.chkbEml.Size = new Size(89, 38);
            this.chkbEml.TabIndex = 139;
            this.chkbEml.Text = "EML";
            this.chkbEml.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.chkbEml.UseVisualStyleBackColor = true;
            this.chkbEml.CheckedChanged += new EventHandler(this.chkbEml_CheckedChanged);
            this.chkbEml.MouseClick += new MouseEventHandler(this.chkbEml_MouseClick);
            // 
            // chkbMbox
            // 
            this.chkbMbox.AutoSize = true;
            this.chkbMbox.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.chkbMbox.ForeColor = Color.Black;
            this.chkbMbox.Image = (Image)resources.GetObject("chkbMbox.Image");
            this.chkbMbox.ImageAlign = ContentAlignment.MiddleLeft;
            this.chkbMbox.Location = new Point(432, 188);
            this.chkbMbox.Margin = new Padding(4);
            this.chkbMbox.Name = "chkbMbox";
            this.chkbMbox.Padding = new Padding(9);
            this.chkbMbox.Size = new Size(99, 38);
            this.chkbMbox.TabIndex = 138;
            this.chkbMbox.Text = "MBOX";
            this.chkbMbox.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.chkbMbox.UseVisualStyleBackColor = true;
            this.chkbMbox.CheckedChanged += new EventHandler(this.chkbMbox_CheckedChanged);
            this.chkbMbox.MouseClick += new MouseEventHandler(this.chkbMbox_MouseClick);
            // 
            // chkbPdf
            // 
            this.chkbPdf.AutoSize = true;
            this.chkbPdf.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.chkbPdf.ForeColor = Color.Black;
            this.chkbPdf.Image = (Image)resources.GetObject("chkbPdf.Image");
            this.chkbPdf.ImageAlign = ContentAlignment.MiddleLeft;
            this.chkbPdf.Location = new Point(237, 190);
            this.chkbPdf.Margin = new Padding(4);
            this.chkbPdf.Name = "chkbPdf";
            this.chkbPdf.Padding = new Padding(8, 7, 8, 7);
            this.chkbPdf.Size = new Size(86, 34);
            this.chkbPdf.TabIndex = 137;
            this.chkbPdf.Text = "PDF";
            this.chkbPdf.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.chkbPdf.UseVisualStyleBackColor = true;
            this.chkbPdf.CheckedChanged += new EventHandler(this.chkbPdf_CheckedChanged);
            this.chkbPdf.MouseClick += new MouseEventHandler(this.chkbPdf_MouseClick);
            // 
            // cmbNameFormat
            // 
            this.cmbNameFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbNameFormat.FormattingEnabled = true;
            this.cmbNameFormat.Items.AddRange(new object[] {
            "Subject",
            "Subject +Date(DD-MM-YYYY)",
            "From + Subject +(DD-MM-YYYY)",
            "From + Subject + Date(YYYY - MM - DD)",
            "Date(DD - MM - YYYY) + From + Subject",
            "Date(YYYY - MM - DD) + From + Subject",
            "Date(MM - DD - YYYY) + From + Subject",
            "Date(YYYY - MM - DD) + Subject"});
            this.cmbNameFormat.Location = new Point(234, 328);
            this.cmbNameFormat.Name = "cmbNameFormat";
            this.cmbNameFormat.Size = new Size(331, 21);
            this.cmbNameFormat.TabIndex = 141;
            // 
            // chkbMsg
            // 
            this.chkbMsg.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.chkbMsg.ForeColor = SystemColors.ControlText;
            this.chkbMsg.Image = (Image)resources.GetObject("chkbMsg.Image");
            this.chkbMsg.ImageAlign = ContentAlignment.MiddleLeft;
            this.chkbMsg.Location = new Point(549, 194);
            this.chkbMsg.Name = "chkbMsg";
            this.chkbMsg.Size = new Size(88, 25);
            this.chkbMsg.TabIndex = 142;
            this.chkbMsg.Text = "      MSG";
            this.chkbMsg.UseVisualStyleBackColor = true;
            this.chkbMsg.CheckedChanged += new EventHandler(this.chkbMsg_CheckedChanged);
            this.chkbMsg.MouseClick += new MouseEventHandler(this.chkbMsg_MouseClick);
            // 
            // chkbEmlx
            // 
            this.chkbEmlx.AutoSize = true;
            this.chkbEmlx.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.chkbEmlx.ForeColor = Color.Black;
            this.chkbEmlx.Image = (Image)resources.GetObject("chkbEmlx.Image");
            this.chkbEmlx.ImageAlign = ContentAlignment.MiddleLeft;
            this.chkbEmlx.Location = new Point(632, 187);
            this.chkbEmlx.Margin = new Padding(4);
            this.chkbEmlx.Name = "chkbEmlx";
            this.chkbEmlx.Padding = new Padding(9);
            this.chkbEmlx.Size = new Size(97, 38);
            this.chkbEmlx.TabIndex = 145;
            this.chkbEmlx.Text = "EMLX";
            this.chkbEmlx.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.chkbEmlx.UseVisualStyleBackColor = true;
            this.chkbEmlx.CheckedChanged += new EventHandler(this.chkbEmlx_CheckedChanged);
            this.chkbEmlx.MouseClick += new MouseEventHandler(this.chkbEmlx_MouseClick);
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.label4);
            this.panel5.Controls.Add(this.rdbSnglPdf);
            this.panel5.Controls.Add(this.rdbMultiPdf);
            this.panel5.Location = new Point(57, 271);
            this.panel5.Name = "panel5";
            this.panel5.Size = new Size(508, 56);
            this.panel5.TabIndex = 146;
            this.panel5.Visible = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label4.Location = new Point(3, 0);
            this.label4.Name = "label4";
            this.label4.Size = new Size(115, 21);
            this.label4.TabIndex = 90;
            this.label4.Text = "Other Option :";
            // 
            // rdbSnglPdf
            // 
            this.rdbSnglPdf.AutoSize = true;
            this.rdbSnglPdf.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold);
            this.rdbSnglPdf.Location = new Point(306, 19);
            this.rdbSnglPdf.Name = "rdbSnglPdf";
            this.rdbSnglPdf.Size = new Size(198, 21);
            this.rdbSnglPdf.TabIndex = 89;
            this.rdbSnglPdf.Text = "Save All Emails in Single PDF";
            this.rdbSnglPdf.UseVisualStyleBackColor = true;
            // 
            // rdbMultiPdf
            // 
            this.rdbMultiPdf.AutoSize = true;
            this.rdbMultiPdf.Checked = true;
            this.rdbMultiPdf.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold);
            this.rdbMultiPdf.Location = new Point(13, 19);
            this.rdbMultiPdf.Name = "rdbMultiPdf";
            this.rdbMultiPdf.Size = new Size(272, 21);
            this.rdbMultiPdf.TabIndex = 88;
            this.rdbMultiPdf.TabStop = true;
            this.rdbMultiPdf.Text = "Save Separated PDF Files for each emails";
            this.rdbMultiPdf.UseVisualStyleBackColor = true;
            // 
            // panel6
            // 
            this.panel6.Controls.Add(this.rdbNotEmbd);
            this.panel6.Controls.Add(this.rdbEmbd);
            this.panel6.Location = new Point(57, 353);
            this.panel6.Name = "panel6";
            this.panel6.Size = new Size(508, 42);
            this.panel6.TabIndex = 8;
            this.panel6.Visible = false;
            // 
            // rdbNotEmbd
            // 
            this.rdbNotEmbd.AutoSize = true;
            this.rdbNotEmbd.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold);
            this.rdbNotEmbd.Location = new Point(217, 9);
            this.rdbNotEmbd.Name = "rdbNotEmbd";
            this.rdbNotEmbd.Size = new Size(266, 21);
            this.rdbNotEmbd.TabIndex = 91;
            this.rdbNotEmbd.Text = "Save Attachments in Separated Folder  ";
            this.rdbNotEmbd.UseVisualStyleBackColor = true;
            // 
            // rdbEmbd
            // 
            this.rdbEmbd.AutoSize = true;
            this.rdbEmbd.Checked = true;
            this.rdbEmbd.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold);
            this.rdbEmbd.Location = new Point(10, 10);
            this.rdbEmbd.Name = "rdbEmbd";
            this.rdbEmbd.Size = new Size(193, 21);
            this.rdbEmbd.TabIndex = 90;
            this.rdbEmbd.TabStop = true;
            this.rdbEmbd.Text = "Embed Attachments in PDF";
            this.rdbEmbd.UseVisualStyleBackColor = true;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.label8);
            this.panel3.Controls.Add(this.num_updwn);
            this.panel3.Controls.Add(this.mb_size);
            this.panel3.Controls.Add(this.label7);
            this.panel3.Controls.Add(this.chkbSplitOptn);
            this.panel3.Location = new Point(58, 276);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(248, 84);
            this.panel3.TabIndex = 147;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label8.Location = new Point(3, 3);
            this.label8.Name = "label8";
            this.label8.Size = new Size(115, 21);
            this.label8.TabIndex = 91;
            this.label8.Text = "Other Option :";
            // 
            // num_updwn
            // 
            this.num_updwn.BorderStyle = BorderStyle.FixedSingle;
            this.num_updwn.Enabled = false;
            this.num_updwn.Location = new Point(113, 55);
            this.num_updwn.Maximum = new decimal(new int[] { 1023, 0, 0, 0 });
            this.num_updwn.Minimum = new decimal(new int[] { 100, 0, 0, 0 });
            this.num_updwn.Name = "num_updwn";
            this.num_updwn.Size = new Size(76, 20);
            this.num_updwn.TabIndex = 59;
            this.num_updwn.Value = new decimal(new int[] { 100, 0, 0, 0 });
            // 
            // mb_size
            // 
            this.mb_size.Enabled = false;
            this.mb_size.FlatStyle = FlatStyle.Flat;
            this.mb_size.FormattingEnabled = true;
            this.mb_size.ItemHeight = 13;
            this.mb_size.Items.AddRange(new object[] {
            "MB",
            "GB"});
            this.mb_size.Location = new Point(198, 54);
            this.mb_size.Name = "mb_size";
            this.mb_size.Size = new Size(44, 21);
            this.mb_size.TabIndex = 58;
            this.mb_size.Text = "MB";
            this.mb_size.SelectedIndexChanged += new EventHandler(this.mb_size_SelectedIndexChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label7.Location = new Point(20, 56);
            this.label7.Name = "label7";
            this.label7.Size = new Size(87, 17);
            this.label7.TabIndex = 57;
            this.label7.Text = "Split file after";
            // 
            // chkbSplitOptn
            // 
            this.chkbSplitOptn.AutoSize = true;
            this.chkbSplitOptn.Font = new Font("Segoe UI", 9.75F);
            this.chkbSplitOptn.Location = new Point(7, 35);
            this.chkbSplitOptn.Name = "chkbSplitOptn";
            this.chkbSplitOptn.Size = new Size(181, 21);
            this.chkbSplitOptn.TabIndex = 56;
            this.chkbSplitOptn.Text = "Split Option for PST file(s) ";
            this.chkbSplitOptn.UseVisualStyleBackColor = true;
            this.chkbSplitOptn.CheckedChanged += new EventHandler(this.chkbSplitOptn_CheckedChanged);
            // 
            // pnlRestore
            // 
            this.pnlRestore.Controls.Add(this.pnl_datefilter);
            this.pnlRestore.Controls.Add(this.label13);
            this.pnlRestore.Controls.Add(this.label14);
            this.pnlRestore.Controls.Add(this.chkbCrtFolder);
            this.pnlRestore.Controls.Add(this.groupBox1);
            this.pnlRestore.Location = new Point(0, 136);
            this.pnlRestore.Name = "pnlRestore";
            this.pnlRestore.Size = new Size(957, 350);
            this.pnlRestore.TabIndex = 148;
            // 
            // pnl_datefilter
            // 
            this.pnl_datefilter.BackColor = SystemColors.Window;
            this.pnl_datefilter.Controls.Add(this.dateTimePicker1);
            this.pnl_datefilter.Controls.Add(this.dateTimePicker2);
            this.pnl_datefilter.Controls.Add(this.label9);
            this.pnl_datefilter.Controls.Add(this.label11);
            this.pnl_datefilter.Controls.Add(this.chkbDate);
            this.pnl_datefilter.Location = new Point(198, 201);
            this.pnl_datefilter.Name = "pnl_datefilter";
            this.pnl_datefilter.Size = new Size(617, 105);
            this.pnl_datefilter.TabIndex = 144;
            // 
            // dateTimePicker1
            // 
            this.dateTimePicker1.Location = new Point(101, 64);
            this.dateTimePicker1.Name = "dateTimePicker1";
            this.dateTimePicker1.Size = new Size(200, 20);
            this.dateTimePicker1.TabIndex = 121;
            // 
            // dateTimePicker2
            // 
            this.dateTimePicker2.Location = new Point(101, 41);
            this.dateTimePicker2.Name = "dateTimePicker2";
            this.dateTimePicker2.Size = new Size(200, 20);
            this.dateTimePicker2.TabIndex = 120;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label9.Image = (Image)resources.GetObject("label9.Image");
            this.label9.ImageAlign = ContentAlignment.MiddleLeft;
            this.label9.Location = new Point(25, 66);
            this.label9.Name = "label9";
            this.label9.Size = new Size(59, 17);
            this.label9.TabIndex = 119;
            this.label9.Text = "       To -";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label11.Image = (Image)resources.GetObject("label11.Image");
            this.label11.ImageAlign = ContentAlignment.MiddleLeft;
            this.label11.Location = new Point(25, 43);
            this.label11.Name = "label11";
            this.label11.Size = new Size(69, 17);
            this.label11.TabIndex = 118;
            this.label11.Text = "     From -";
            // 
            // chkbDate
            // 
            this.chkbDate.AutoSize = true;
            this.chkbDate.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.chkbDate.ForeColor = SystemColors.ControlText;
            this.chkbDate.Location = new Point(20, 13);
            this.chkbDate.Name = "chkbDate";
            this.chkbDate.Size = new Size(128, 19);
            this.chkbDate.TabIndex = 117;
            this.chkbDate.Text = "   Apply Date Filters";
            this.chkbDate.UseVisualStyleBackColor = true;
            this.chkbDate.CheckedChanged += new EventHandler(this.chkbDate_CheckedChanged);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.ForeColor = Color.Red;
            this.label13.Location = new Point(112, 145);
            this.label13.Name = "label13";
            this.label13.Size = new Size(349, 13);
            this.label13.TabIndex = 143;
            this.label13.Text = "This option will maintain the same folder structure of PST file in Office365";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label14.Location = new Point(91, 201);
            this.label14.Name = "label14";
            this.label14.Size = new Size(100, 21);
            this.label14.TabIndex = 142;
            this.label14.Text = "Date Filters :";
            // 
            // chkbCrtFolder
            // 
            this.chkbCrtFolder.AutoSize = true;
            this.chkbCrtFolder.Font = new Font("Segoe UI", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.chkbCrtFolder.ForeColor = SystemColors.ControlText;
            this.chkbCrtFolder.Location = new Point(94, 118);
            this.chkbCrtFolder.Name = "chkbCrtFolder";
            this.chkbCrtFolder.Size = new Size(208, 25);
            this.chkbCrtFolder.TabIndex = 141;
            this.chkbCrtFolder.Text = "Create Folder Hierarchy";
            this.chkbCrtFolder.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkbJournals);
            this.groupBox1.Controls.Add(this.chkbTask);
            this.groupBox1.Controls.Add(this.chkbCalender);
            this.groupBox1.Controls.Add(this.chkbContacts);
            this.groupBox1.Controls.Add(this.chkbMail);
            this.groupBox1.Controls.Add(this.label15);
            this.groupBox1.Location = new Point(27, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(851, 87);
            this.groupBox1.TabIndex = 140;
            this.groupBox1.TabStop = false;
            // 
            // chkbJournals
            // 
            this.chkbJournals.AutoSize = true;
            this.chkbJournals.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold);
            this.chkbJournals.Image = (Image)resources.GetObject("chkbJournals.Image");
            this.chkbJournals.Location = new Point(672, 37);
            this.chkbJournals.Name = "chkbJournals";
            this.chkbJournals.Size = new Size(95, 21);
            this.chkbJournals.TabIndex = 9;
            this.chkbJournals.Text = "Journals";
            this.chkbJournals.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.chkbJournals.UseVisualStyleBackColor = true;
            this.chkbJournals.CheckedChanged += new EventHandler(this.chkbJournals_CheckedChanged);
            // 
            // chkbTask
            // 
            this.chkbTask.AutoSize = true;
            this.chkbTask.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold);
            this.chkbTask.Image = (Image)resources.GetObject("chkbTask.Image");
            this.chkbTask.Location = new Point(515, 37);
            this.chkbTask.Name = "chkbTask";
            this.chkbTask.Size = new Size(81, 21);
            this.chkbTask.TabIndex = 8;
            this.chkbTask.Text = "Tasks";
            this.chkbTask.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.chkbTask.UseVisualStyleBackColor = true;
            this.chkbTask.CheckedChanged += new EventHandler(this.chkbTask_CheckedChanged);
            // 
            // chkbCalender
            // 
            this.chkbCalender.AutoSize = true;
            this.chkbCalender.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold);
            this.chkbCalender.Image = (Image)resources.GetObject("chkbCalender.Image");
            this.chkbCalender.ImageAlign = ContentAlignment.MiddleLeft;
            this.chkbCalender.Location = new Point(196, 37);
            this.chkbCalender.Name = "chkbCalender";
            this.chkbCalender.Size = new Size(104, 21);
            this.chkbCalender.TabIndex = 7;
            this.chkbCalender.Text = "Calenders";
            this.chkbCalender.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.chkbCalender.UseVisualStyleBackColor = true;
            this.chkbCalender.CheckedChanged += new EventHandler(this.chkbCalender_CheckedChanged);
            // 
            // chkbContacts
            // 
            this.chkbContacts.AutoSize = true;
            this.chkbContacts.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold);
            this.chkbContacts.Image = (Image)resources.GetObject("chkbContacts.Image");
            this.chkbContacts.ImageAlign = ContentAlignment.MiddleLeft;
            this.chkbContacts.Location = new Point(350, 37);
            this.chkbContacts.Name = "chkbContacts";
            this.chkbContacts.Size = new Size(102, 21);
            this.chkbContacts.TabIndex = 6;
            this.chkbContacts.Text = "Contacts";
            this.chkbContacts.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.chkbContacts.UseVisualStyleBackColor = true;
            this.chkbContacts.CheckedChanged += new EventHandler(this.chkbContacts_CheckedChanged);
            // 
            // chkbMail
            // 
            this.chkbMail.AutoSize = true;
            this.chkbMail.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.chkbMail.Image = (Image)resources.GetObject("chkbMail.Image");
            this.chkbMail.ImageAlign = ContentAlignment.MiddleLeft;
            this.chkbMail.Location = new Point(47, 37);
            this.chkbMail.Name = "chkbMail";
            this.chkbMail.Size = new Size(76, 21);
            this.chkbMail.TabIndex = 5;
            this.chkbMail.Text = "Mails";
            this.chkbMail.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.chkbMail.UseVisualStyleBackColor = true;
            this.chkbMail.CheckedChanged += new EventHandler(this.chkbMail_CheckedChanged);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label15.Location = new Point(29, -5);
            this.label15.Name = "label15";
            this.label15.Size = new Size(135, 21);
            this.label15.TabIndex = 1;
            this.label15.Text = "Select Category :";
            // 
            // frm_backup_option
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = SystemColors.Control;
            this.ClientSize = new Size(957, 556);
            this.Controls.Add(this.pnlRestore);
            this.Controls.Add(this.panel6);
            this.Controls.Add(this.dtpTo);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.dtpFrom);
            this.Controls.Add(this.chkbEmlx);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.chkbMsg);
            this.Controls.Add(this.chkbDtFilter);
            this.Controls.Add(this.cmbNameFormat);
            this.Controls.Add(this.chkbPst);
            this.Controls.Add(this.chkbEml);
            this.Controls.Add(this.chkbMbox);
            this.Controls.Add(this.chkbPdf);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.chkbContct);
            this.Controls.Add(this.chkbCaldr);
            this.Controls.Add(this.chkMail);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel5);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.Name = "frm_backup_option";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Office 365 Backup & Restore";
            this.FormClosing += new FormClosingEventHandler(this.frm_backup_option_FormClosing);
            this.Load += new EventHandler(this.frm_backup_option_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((ISupportInitialize)(this.pictureBox2)).EndInit();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            ((ISupportInitialize)(this.pictureBox3)).EndInit();
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.panel6.ResumeLayout(false);
            this.panel6.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            ((ISupportInitialize)(this.num_updwn)).EndInit();
            this.pnlRestore.ResumeLayout(false);
            this.pnlRestore.PerformLayout();
            this.pnl_datefilter.ResumeLayout(false);
            this.pnl_datefilter.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
