/*
 * Builds the list of users for a backup or restore from a CSV file. Typing or browsing a path
 * refills a checked list with the first field of each line. The second field goes into a separate
 * list that keeps the same order. When Next is pressed, the form checks the choices for the
 * current mode and writes the ticked users to global_var. For backup it also writes the output
 * folder and name; for restore it writes the PST paths. It then hides itself and shows the options
 * screen. Back opens a new sign-in form instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Office365_Backup_and_Restore
{
    /// <summary>
    /// The admin's selection: the users listed in a CSV file, one "mailbox" or "mailbox,pst-file"
    /// a line. btnNext_Click copies the ticked users (and on restore their PST files) into
    /// global_var before opening frm_backup_option.
    /// </summary>
    public class frm_backup_csv : Form
    {
        #region
        private Panel panel1;
        private Panel panel2;
        private Label label1;
        private Label label2;
        private TextBox txtCsvPath;
        private Button btnBrowseCsv;
        private Label label3;
        private CheckedListBox chklstUsers;
        private Panel pnlOutput;
        private Label label4;
        private TextBox txtOutputPath;
        private Button btnBrowseOutput;
        private Label label5;
        private TextBox txtOutputName;
        private Panel panel4;
        private Button btnNext;
        private Button btnBack;
        private Label label12;
        private FolderBrowserDialog folderBrowserDialog1;
        private OpenFileDialog openFileDialog1;
        private IContainer components = null;
        #endregion

        // PST file of each listed user, in the order of chklstUsers ("" when the line has none).
        private List<string> userPsts = new List<string>();

        public frm_backup_csv()
        {
            InitializeComponent();
        }

        private void frm_backup_csv_Load(object sender, EventArgs e)
        {
            // backUp is set before this form opens. In restore mode the output panel is hidden
            // because btnNext_Click reads the output boxes only when backing up.
            if (global_var.backUp == true)
            {
                label1.Text = "Office 365 Backup Users";
            }
            else
            {
                label1.Text = "Office 365 Restore Users";
                pnlOutput.Visible = false;
            }
        }

        private void frm_backup_csv_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Application.Run in Main is tied to the first sign-in form, so closing this form
            // alone would not end the message loop. Exit ends it. Hide() in Back and Next raises
            // no FormClosed, so those paths never reach this.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                Application.Exit();
            }
        }

        private void btnBrowseCsv_Click(object sender, EventArgs e)
        {
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                txtCsvPath.Text = openFileDialog1.FileName;
            }
        }

        private void btnBrowseOutput_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                txtOutputPath.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        /// <summary>
        /// Lists the users of the CSV once the box names an existing file, all ticked.
        /// </summary>
        private void txtCsvPath_TextChanged(object sender, EventArgs e)
        {
            // Both lists are cleared together on every change so their indices stay matched. A
            // half-typed path that names no file leaves the list empty.
            chklstUsers.Items.Clear();
            userPsts.Clear();
            if (File.Exists(txtCsvPath.Text))
            {
                foreach (string line in File.ReadAllLines(txtCsvPath.Text))
                {
                    // Blank or whitespace-only lines are skipped, so they add neither a user nor a
                    // PST entry.
                    if (line.Trim() == "")
                    {
                        continue;
                    }
                    string[] fields = line.Split(',');
                    chklstUsers.Items.Add(fields[0].Trim(), true);
                    userPsts.Add(fields.Length > 1 ? fields[1].Trim() : "");
                }
                // Mono draws the last ticked item unticked until the list is redrawn.
                chklstUsers.Invalidate();
            }
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            // The form is hidden rather than closed, so its FormClosed handler never calls
            // Application.Exit.
            this.Hide();

            frm_login openfrm_login = new frm_login();
            openfrm_login.Show();
        }

        /// <summary>
        /// lstbUsers and, on restore, pstPaths are parallel lists: the PST at index n is restored
        /// into user n.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            if (chklstUsers.CheckedItems.Count == 0)
            {
                MessageBox.Show("Please select the users...");
                return;
            }

            // A new list replaces any left from an earlier pass instead of appending to it. This
            // assignment happens before the checks below, so it stays in place even when one of
            // them returns.
            global_var.lstbUsers = new List<string>();
            List<string> psts = new List<string>();
            // CheckedIndices index both chklstUsers and userPsts, which were filled in the same
            // loop, so each user is paired with its own PST.
            foreach (int index in chklstUsers.CheckedIndices)
            {
                global_var.lstbUsers.Add(chklstUsers.Items[index].ToString());
                psts.Add(userPsts[index]);
            }

            if (global_var.backUp == true)
            {
                if (txtOutputPath.Text == "" || txtOutputName.Text == "")
                {
                    MessageBox.Show("Please select output location and name...");
                    return;
                }
                // All trailing slashes are trimmed and exactly one separator is added. On Windows,
                // "D:\out\\" and "D:\out" both become "D:\out\".
                global_var.outputPath = txtOutputPath.Text.TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                global_var.outputName = txtOutputName.Text;
            }
            else
            {
                // A ticked user whose line had no second field, or an empty one, blocks the
                // restore. pstPaths is set only after this check passes.
                if (psts.Contains(""))
                {
                    MessageBox.Show("Please give the PST file of each selected user in the CSV file...");
                    return;
                }
                global_var.pstPaths = psts;
            }

            //to hide window
            this.Hide();
            //to show next form
            frm_backup_option openfrm_backup_option = new frm_backup_option();
            openfrm_backup_option.Show();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.panel2 = new Panel();
            this.label1 = new Label();
            this.label2 = new Label();
            this.txtCsvPath = new TextBox();
            this.btnBrowseCsv = new Button();
            this.label3 = new Label();
            this.chklstUsers = new CheckedListBox();
            this.pnlOutput = new Panel();
            this.label4 = new Label();
            this.txtOutputPath = new TextBox();
            this.btnBrowseOutput = new Button();
            this.label5 = new Label();
            this.txtOutputName = new TextBox();
            this.panel4 = new Panel();
            this.btnNext = new Button();
            this.btnBack = new Button();
            this.label12 = new Label();
            this.folderBrowserDialog1 = new FolderBrowserDialog();
            this.openFileDialog1 = new OpenFileDialog();
            this.panel2.SuspendLayout();
            this.pnlOutput.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = Color.FromArgb(255, 128, 0);
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(700, 10);
            this.panel1.TabIndex = 9;
            // 
            // panel2
            // 
            this.panel2.BackColor = Color.FromArgb(228, 228, 228);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Location = new Point(0, 10);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(700, 44);
            this.panel2.TabIndex = 21;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Segoe UI", 18F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label1.Location = new Point(39, 3);
            this.label1.Name = "label1";
            this.label1.Size = new Size(310, 32);
            this.label1.TabIndex = 0;
            this.label1.Text = "Office 365 Backup Users";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label2.Location = new Point(40, 76);
            this.label2.Name = "label2";
            this.label2.Size = new Size(142, 21);
            this.label2.TabIndex = 1;
            this.label2.Text = "Users CSV File :";
            // 
            // txtCsvPath
            // 
            this.txtCsvPath.Font = new Font("Segoe UI", 9.75F);
            this.txtCsvPath.Location = new Point(200, 76);
            this.txtCsvPath.Name = "txtCsvPath";
            this.txtCsvPath.Size = new Size(360, 25);
            this.txtCsvPath.TabIndex = 2;
            this.txtCsvPath.TextChanged += new EventHandler(this.txtCsvPath_TextChanged);
            // 
            // btnBrowseCsv
            // 
            this.btnBrowseCsv.BackColor = Color.FromArgb(255, 128, 0);
            this.btnBrowseCsv.Cursor = Cursors.Hand;
            this.btnBrowseCsv.FlatAppearance.BorderSize = 0;
            this.btnBrowseCsv.FlatStyle = FlatStyle.Flat;
            this.btnBrowseCsv.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold);
            this.btnBrowseCsv.Location = new Point(570, 74);
            this.btnBrowseCsv.Name = "btnBrowseCsv";
            this.btnBrowseCsv.Size = new Size(90, 28);
            this.btnBrowseCsv.TabIndex = 3;
            this.btnBrowseCsv.Text = "Browse";
            this.btnBrowseCsv.UseVisualStyleBackColor = false;
            this.btnBrowseCsv.Click += new EventHandler(this.btnBrowseCsv_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label3.Location = new Point(40, 120);
            this.label3.Name = "label3";
            this.label3.Size = new Size(113, 21);
            this.label3.TabIndex = 4;
            this.label3.Text = "Select Users :";
            // 
            // chklstUsers
            // 
            this.chklstUsers.CheckOnClick = true;
            this.chklstUsers.Font = new Font("Segoe UI", 9.75F);
            this.chklstUsers.Location = new Point(40, 150);
            this.chklstUsers.Name = "chklstUsers";
            this.chklstUsers.Size = new Size(620, 220);
            this.chklstUsers.TabIndex = 5;
            // 
            // pnlOutput
            // 
            this.pnlOutput.Controls.Add(this.label4);
            this.pnlOutput.Controls.Add(this.txtOutputPath);
            this.pnlOutput.Controls.Add(this.btnBrowseOutput);
            this.pnlOutput.Controls.Add(this.label5);
            this.pnlOutput.Controls.Add(this.txtOutputName);
            this.pnlOutput.Location = new Point(0, 380);
            this.pnlOutput.Name = "pnlOutput";
            this.pnlOutput.Size = new Size(700, 95);
            this.pnlOutput.TabIndex = 6;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label4.Location = new Point(40, 10);
            this.label4.Name = "label4";
            this.label4.Size = new Size(143, 21);
            this.label4.TabIndex = 0;
            this.label4.Text = "Output Location :";
            // 
            // txtOutputPath
            // 
            this.txtOutputPath.Font = new Font("Segoe UI", 9.75F);
            this.txtOutputPath.Location = new Point(200, 10);
            this.txtOutputPath.Name = "txtOutputPath";
            this.txtOutputPath.Size = new Size(360, 25);
            this.txtOutputPath.TabIndex = 1;
            // 
            // btnBrowseOutput
            // 
            this.btnBrowseOutput.BackColor = Color.FromArgb(255, 128, 0);
            this.btnBrowseOutput.Cursor = Cursors.Hand;
            this.btnBrowseOutput.FlatAppearance.BorderSize = 0;
            this.btnBrowseOutput.FlatStyle = FlatStyle.Flat;
            this.btnBrowseOutput.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold);
            this.btnBrowseOutput.Location = new Point(570, 8);
            this.btnBrowseOutput.Name = "btnBrowseOutput";
            this.btnBrowseOutput.Size = new Size(90, 28);
            this.btnBrowseOutput.TabIndex = 2;
            this.btnBrowseOutput.Text = "Browse";
            this.btnBrowseOutput.UseVisualStyleBackColor = false;
            this.btnBrowseOutput.Click += new EventHandler(this.btnBrowseOutput_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label5.Location = new Point(40, 55);
            this.label5.Name = "label5";
            this.label5.Size = new Size(121, 21);
            this.label5.TabIndex = 3;
            this.label5.Text = "Output Name :";
            // 
            // txtOutputName
            // 
            this.txtOutputName.Font = new Font("Segoe UI", 9.75F);
            this.txtOutputName.Location = new Point(200, 55);
            this.txtOutputName.Name = "txtOutputName";
            this.txtOutputName.Size = new Size(360, 25);
            this.txtOutputName.TabIndex = 4;
            // 
            // panel4
            // 
            this.panel4.BackColor = Color.White;
            this.panel4.Controls.Add(this.btnNext);
            this.panel4.Controls.Add(this.btnBack);
            this.panel4.Controls.Add(this.label12);
            this.panel4.Location = new Point(0, 481);
            this.panel4.Name = "panel4";
            this.panel4.Size = new Size(700, 75);
            this.panel4.TabIndex = 136;
            // 
            // btnNext
            // 
            this.btnNext.BackColor = Color.FromArgb(255, 128, 0);
            this.btnNext.Cursor = Cursors.Hand;
            this.btnNext.FlatAppearance.BorderSize = 0;
            this.btnNext.FlatStyle = FlatStyle.Flat;
            this.btnNext.Font = new Font("Segoe UI Semibold", 14.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.btnNext.Location = new Point(554, 23);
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
            this.btnBack.Location = new Point(429, 23);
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
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*";
            // 
            // frm_backup_csv
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.ClientSize = new Size(700, 556);
            this.Controls.Add(this.pnlOutput);
            this.Controls.Add(this.chklstUsers);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btnBrowseCsv);
            this.Controls.Add(this.txtCsvPath);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frm_backup_csv";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Office 365 Backup & Restore";
            this.FormClosed += new FormClosedEventHandler(this.frm_backup_csv_FormClosed);
            this.Load += new EventHandler(this.frm_backup_csv_Load);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.pnlOutput.ResumeLayout(false);
            this.pnlOutput.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
