/*
 * Reads the sign-in details and the backup/restore and admin choices into global_var, then tries
 * to create the Exchange Web Services client that the later screens use through global_var.client.
 * The form hides itself and opens the next screen only after that client is created, so a failed
 * sign-in leaves the user here to retry.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Aspose.Email.Clients.Exchange.WebService;

namespace Office365_Backup_and_Restore
{
    /// <summary>
    /// The start: signs the mailbox in and keeps the choices (backup or restore, admin or one
    /// user) in global_var, then opens frm_backup_csv for an admin or frm_selectpstfile.
    /// </summary>
    public class frm_login : Form
    {
        #region
        private Panel panel1;
        private Panel panel2;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private TextBox txtUserName;
        private TextBox txtPassword;
        private RadioButton rdbBackup;
        private RadioButton rdbRestore;
        private CheckBox chkbAdmin;
        private Panel panel4;
        private Button btnNext;
        private Label label12;
        private IContainer components = null;
        #endregion

        public frm_login()
        {
            InitializeComponent();
        }

        private void frm_login_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Hidden screens stay open, so closing this one ends the whole program.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                Application.Exit();
            }
        }

        /// <summary>
        /// A refused sign-in is shown and the screen stays open.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            // The address is trimmed, but the password is kept exactly as typed, so leading or
            // trailing spaces remain part of it.
            global_var.userName = txtUserName.Text.Trim();
            global_var.userPass = txtPassword.Text;
            // Both radio buttons sit directly on the form, so they form one group; backUp false
            // therefore means Restore was picked.
            global_var.backUp = rdbBackup.Checked;
            // These four values are written before sign-in is tried, so a failed attempt still
            // leaves them in global_var.
            global_var.applcImprsn = chkbAdmin.Checked;

            try
            {
                // Any exception from GetEWSClient is shown by its message only, and
                // global_var.client keeps whatever it held before.
                global_var.client = EWSClient.GetEWSClient("https://outlook.office365.com/ews/exchange.asmx", global_var.userName, global_var.userPass, "");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Office 365 Backup & Restore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            //to hide window
            this.Hide();

            // The admin box alone picks the next screen; the backup or restore choice travels on
            // only through global_var.backUp.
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

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// AcceptButton is btnNext, so pressing Enter in either text box starts sign-in.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.panel2 = new Panel();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.txtUserName = new TextBox();
            this.txtPassword = new TextBox();
            this.rdbBackup = new RadioButton();
            this.rdbRestore = new RadioButton();
            this.chkbAdmin = new CheckBox();
            this.panel4 = new Panel();
            this.btnNext = new Button();
            this.label12 = new Label();
            this.panel2.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = Color.FromArgb(255, 128, 0);
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(600, 10);
            this.panel1.TabIndex = 9;
            // 
            // panel2
            // 
            this.panel2.BackColor = Color.FromArgb(228, 228, 228);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Location = new Point(0, 10);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(600, 44);
            this.panel2.TabIndex = 21;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Segoe UI", 18F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label1.Location = new Point(39, 3);
            this.label1.Name = "label1";
            this.label1.Size = new Size(260, 32);
            this.label1.TabIndex = 0;
            this.label1.Text = "Office 365 Sign In";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label2.Location = new Point(40, 85);
            this.label2.Name = "label2";
            this.label2.Size = new Size(144, 21);
            this.label2.TabIndex = 1;
            this.label2.Text = "Mailbox Address :";
            // 
            // txtUserName
            // 
            this.txtUserName.Font = new Font("Segoe UI", 9.75F);
            this.txtUserName.Location = new Point(220, 85);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new Size(330, 25);
            this.txtUserName.TabIndex = 2;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label3.Location = new Point(40, 130);
            this.label3.Name = "label3";
            this.label3.Size = new Size(88, 21);
            this.label3.TabIndex = 3;
            this.label3.Text = "Password :";
            // 
            // txtPassword
            // 
            this.txtPassword.Font = new Font("Segoe UI", 9.75F);
            this.txtPassword.Location = new Point(220, 130);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new Size(330, 25);
            this.txtPassword.TabIndex = 4;
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label4.Location = new Point(40, 175);
            this.label4.Name = "label4";
            this.label4.Size = new Size(130, 21);
            this.label4.TabIndex = 5;
            this.label4.Text = "Select Process :";
            // 
            // rdbBackup
            // 
            this.rdbBackup.AutoSize = true;
            this.rdbBackup.Checked = true;
            this.rdbBackup.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold);
            this.rdbBackup.Location = new Point(220, 176);
            this.rdbBackup.Name = "rdbBackup";
            this.rdbBackup.Size = new Size(70, 21);
            this.rdbBackup.TabIndex = 6;
            this.rdbBackup.TabStop = true;
            this.rdbBackup.Text = "Backup";
            this.rdbBackup.UseVisualStyleBackColor = true;
            // 
            // rdbRestore
            // 
            this.rdbRestore.AutoSize = true;
            this.rdbRestore.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold);
            this.rdbRestore.Location = new Point(330, 176);
            this.rdbRestore.Name = "rdbRestore";
            this.rdbRestore.Size = new Size(72, 21);
            this.rdbRestore.TabIndex = 7;
            this.rdbRestore.Text = "Restore";
            this.rdbRestore.UseVisualStyleBackColor = true;
            // 
            // chkbAdmin
            // 
            this.chkbAdmin.AutoSize = true;
            this.chkbAdmin.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold);
            this.chkbAdmin.Location = new Point(220, 220);
            this.chkbAdmin.Name = "chkbAdmin";
            this.chkbAdmin.Size = new Size(250, 21);
            this.chkbAdmin.TabIndex = 8;
            this.chkbAdmin.Text = "Admin (application impersonation)";
            this.chkbAdmin.UseVisualStyleBackColor = true;
            // 
            // panel4
            // 
            this.panel4.BackColor = Color.White;
            this.panel4.Controls.Add(this.btnNext);
            this.panel4.Controls.Add(this.label12);
            this.panel4.Location = new Point(0, 275);
            this.panel4.Name = "panel4";
            this.panel4.Size = new Size(600, 75);
            this.panel4.TabIndex = 136;
            // 
            // btnNext
            // 
            this.btnNext.BackColor = Color.FromArgb(255, 128, 0);
            this.btnNext.Cursor = Cursors.Hand;
            this.btnNext.FlatAppearance.BorderSize = 0;
            this.btnNext.FlatStyle = FlatStyle.Flat;
            this.btnNext.Font = new Font("Segoe UI Semibold", 14.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.btnNext.Location = new Point(454, 23);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new Size(114, 35);
            this.btnNext.TabIndex = 104;
            this.btnNext.Text = "Next";
            this.btnNext.UseVisualStyleBackColor = false;
            this.btnNext.Click += new EventHandler(this.btnNext_Click);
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
            // frm_login
            // 
            this.AcceptButton = this.btnNext;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.ClientSize = new Size(600, 350);
            this.Controls.Add(this.chkbAdmin);
            this.Controls.Add(this.rdbRestore);
            this.Controls.Add(this.rdbBackup);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtUserName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frm_login";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Office 365 Backup & Restore";
            this.FormClosed += new FormClosedEventHandler(this.frm_login_FormClosed);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
