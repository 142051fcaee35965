/*
 * Drives one backup or restore run and mirrors its progress on screen. Once shown, the form resets
 * the shared stop and pause flags and starts a 200 ms timer. It then runs RunJob on the worker,
 * which picks a Conversion method from backUp, backupFormat and applcImprsn. Each timer tick
 * copies the current folder, paths and counts from global_var into the labels and bars. When the
 * worker finishes, the timer stops, one last refresh runs and the buttons are disabled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Office365_Backup_and_Restore
{
    /// <summary>
    /// Progress screen. When shown it runs the job chosen on the previous screens on
    /// backgroundWorker1, so the UI thread stays free: timer1 redraws the progress from global_var
    /// and the Pause and Stop clicks reach the job through global_var.pause and global_var.stop.
    /// </summary>
    public class frm_backupstatus : Form
    {
        #region
        private Panel panel1;
        private Panel panel2;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private Label lblCurrentFolder;
        private Label lblSource;
        private Label lblTarget;
        private ProgressBar progressBar1;
        private ProgressBar progressBar2;
        private Panel panel4;
        private Button btnPause;
        private Button btnStop;
        private Label label12;
        private Timer timer1;
        private BackgroundWorker backgroundWorker1;
        private IContainer components = null;
        #endregion

        public frm_backupstatus()
        {
            InitializeComponent();
        }

        private void frm_backupstatus_Shown(object sender, EventArgs e)
        {
            // stop and pause are static, so they are cleared before the worker starts. Otherwise a
            // Stop left over from an earlier run would end the new job at once.
            label1.Text = global_var.backUp == true ? "Backup in Progress" : "Restore in Progress";
            global_var.stop = false;
            global_var.pause = false;

            // The timer starts before the worker, so progress appears from the first tick.
            timer1.Start();
            backgroundWorker1.RunWorkerAsync();
        }

        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            RunJob();
        }

        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // BackgroundWorker raises this on the thread that called RunWorkerAsync, the UI
            // thread, so the controls can be touched directly here.
            timer1.Stop();
            // Closing the screen during the run ends the program; there is nothing left to show.
            if (this.IsDisposed)
            {
                return;
            }

            // The last counts of the finished job stay on screen.
            timer1_Tick(null, null);
            btnPause.Enabled = false;
            btnStop.Enabled = false;
        }

        /// <summary>
        /// Runs the Conversion method for the choice made: restore or the backup format, for one
        /// user or, with application impersonation, for the admin's users.
        /// </summary>
        private void RunJob()
        {
            // applcImprsn is read once, so every branch below uses the same value.
            bool admin = global_var.applcImprsn;
            try
            {
                // A backupFormat that matches none of the branches runs no Conversion method, and
                // the job ends at once.
                if (global_var.backUp == false)
                {
                    if (admin) Conversion.AdminRestore(); else Conversion.PstRestore();
                }
                else if (global_var.backupFormat == "PST")
                {
                    if (admin) Conversion.PstAdminBackup(); else Conversion.PstBackup();
                }
                else if (global_var.backupFormat == "MSG")
                {
                    if (admin) Conversion.MsgAdminBackup(); else Conversion.MsgBackup();
                }
                else if (global_var.backupFormat == "EMLx")
                {
                    if (admin) Conversion.EmlxAdminBackup(); else Conversion.EmlxBackup();
                }
                else if (global_var.backupFormat == "EML")
                {
                    if (admin) Conversion.EmlAdminBackup(); else Conversion.EmlBackup();
                }
                else if (global_var.backupFormat == "MBOX")
                {
                    if (admin) Conversion.MboxAdminBackup(); else Conversion.MboxBackup();
                }
                else if (global_var.backupFormat == "PDF")
                {
                    if (admin) Conversion.PdfAdminBackup(); else Conversion.PdfBackup();
                }
            }
            catch (Exception ex)
            {
                // Any exception from a Conversion method is shown here and swallowed.
                // RunWorkerCompleted then sees a normal finish with no e.Error.
                MessageBox.Show(ex.Message, "Office 365 Backup & Restore", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The counts can pass their totals (see the jobs), so each bar is held to its range.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            // The labels show whatever values the job last stored in global_var.
            lblCurrentFolder.Text = global_var.currentFlder;
            lblSource.Text = global_var.currentFilePath;
            lblTarget.Text = global_var.currentSavePath;

            // Maximum is kept at least 1 for totals that are still 0. Maximum is set before Value
            // so the clamped Value always fits the new range. For example, ttlFlder 0 and
            // fldrCount 0 give Maximum 1 and Value 0, while ttlFlder 10 and fldrCount 12 give
            // Value 10.
            progressBar1.Maximum = Math.Max(global_var.ttlFlder, 1);
            progressBar1.Value = Math.Max(0, Math.Min(global_var.fldrCount, progressBar1.Maximum));
            progressBar2.Maximum = Math.Max(global_var.ttlMsgCount, 1);
            progressBar2.Value = Math.Max(0, Math.Min(global_var.msgCount, progressBar2.Maximum));
        }

        private void btnPause_Click(object sender, EventArgs e)
        {
            // This only flips the flag. The caption switches between Pause and Resume so the same
            // button undoes it.
            if (global_var.pause == false)
            {
                global_var.pause = true;
                btnPause.Text = "Resume";
            }
            else
            {
                global_var.pause = false;
                btnPause.Text = "Pause";
            }
        }

        /// <summary>
        /// The jobs wait in a loop while paused and look at stop only after it, so pause is
        /// cleared too.
        /// </summary>
        private void btnStop_Click(object sender, EventArgs e)
        {
            global_var.stop = true;
            global_var.pause = false;
            // The caption goes back to Pause to match the pause flag, which is now cleared.
            btnPause.Text = "Pause";
        }

        private void frm_backupstatus_FormClosed(object sender, FormClosedEventArgs e)
        {
            // A job still running sees stop and ends, then the program ends.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                global_var.stop = true;
                global_var.pause = false;
                Application.Exit();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components holds timer1, so disposing the form also disposes the timer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.panel1 = new Panel();
            this.panel2 = new Panel();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.label5 = new Label();
            this.label6 = new Label();
            this.lblCurrentFolder = new Label();
            this.lblSource = new Label();
            this.lblTarget = new Label();
            this.progressBar1 = new ProgressBar();
            this.progressBar2 = new ProgressBar();
            this.panel4 = new Panel();
            this.btnPause = new Button();
            this.btnStop = new Button();
            this.label12 = new Label();
            this.timer1 = new Timer(this.components);
            this.backgroundWorker1 = new BackgroundWorker();
            this.panel2.SuspendLayout();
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
            this.label1.Size = new Size(250, 32);
            this.label1.TabIndex = 0;
            this.label1.Text = "Backup in Progress";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label2.Location = new Point(40, 80);
            this.label2.Name = "label2";
            this.label2.Size = new Size(136, 21);
            this.label2.TabIndex = 1;
            this.label2.Text = "Current Folder :";
            // 
            // lblCurrentFolder
            // 
            this.lblCurrentFolder.AutoEllipsis = true;
            this.lblCurrentFolder.Font = new Font("Segoe UI", 9.75F);
            this.lblCurrentFolder.Location = new Point(200, 82);
            this.lblCurrentFolder.Name = "lblCurrentFolder";
            this.lblCurrentFolder.Size = new Size(460, 21);
            this.lblCurrentFolder.TabIndex = 2;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label3.Location = new Point(40, 115);
            this.label3.Name = "label3";
            this.label3.Size = new Size(70, 21);
            this.label3.TabIndex = 3;
            this.label3.Text = "Source :";
            // 
            // lblSource
            // 
            this.lblSource.AutoEllipsis = true;
            this.lblSource.Font = new Font("Segoe UI", 9.75F);
            this.lblSource.Location = new Point(200, 117);
            this.lblSource.Name = "lblSource";
            this.lblSource.Size = new Size(460, 21);
            this.lblSource.TabIndex = 4;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label4.Location = new Point(40, 150);
            this.label4.Name = "label4";
            this.label4.Size = new Size(66, 21);
            this.label4.TabIndex = 5;
            this.label4.Text = "Target :";
            // 
            // lblTarget
            // 
            this.lblTarget.AutoEllipsis = true;
            this.lblTarget.Font = new Font("Segoe UI", 9.75F);
            this.lblTarget.Location = new Point(200, 152);
            this.lblTarget.Name = "lblTarget";
            this.lblTarget.Size = new Size(460, 21);
            this.lblTarget.TabIndex = 6;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label5.Location = new Point(40, 195);
            this.label5.Name = "label5";
            this.label5.Size = new Size(77, 21);
            this.label5.TabIndex = 7;
            this.label5.Text = "Folders :";
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new Point(200, 195);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new Size(460, 23);
            this.progressBar1.TabIndex = 8;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label6.Location = new Point(40, 235);
            this.label6.Name = "label6";
            this.label6.Size = new Size(64, 21);
            this.label6.TabIndex = 9;
            this.label6.Text = "Items :";
            // 
            // progressBar2
            // 
            this.progressBar2.Location = new Point(200, 235);
            this.progressBar2.Name = "progressBar2";
            this.progressBar2.Size = new Size(460, 23);
            this.progressBar2.TabIndex = 10;
            // 
            // panel4
            // 
            this.panel4.BackColor = Color.White;
            this.panel4.Controls.Add(this.btnPause);
            this.panel4.Controls.Add(this.btnStop);
            this.panel4.Controls.Add(this.label12);
            this.panel4.Location = new Point(0, 285);
            this.panel4.Name = "panel4";
            this.panel4.Size = new Size(700, 75);
            this.panel4.TabIndex = 136;
            // 
            // btnPause
            // 
            this.btnPause.BackColor = Color.FromArgb(255, 128, 0);
            this.btnPause.Cursor = Cursors.Hand;
            this.btnPause.FlatAppearance.BorderSize = 0;
            this.btnPause.FlatStyle = FlatStyle.Flat;
            this.btnPause.Font = new Font("Segoe UI Semibold", 14.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.btnPause.Location = new Point(429, 23);
            this.btnPause.Name = "btnPause";
            this.btnPause.Size = new Size(114, 35);
            this.btnPause.TabIndex = 103;
            this.btnPause.Text = "Pause";
            this.btnPause.UseVisualStyleBackColor = false;
            this.btnPause.Click += new EventHandler(this.btnPause_Click);
            // 
            // btnStop
            // 
            this.btnStop.BackColor = Color.FromArgb(255, 128, 0);
            this.btnStop.Cursor = Cursors.Hand;
            this.btnStop.FlatAppearance.BorderSize = 0;
            this.btnStop.FlatStyle = FlatStyle.Flat;
            this.btnStop.Font = new Font("Segoe UI Semibold", 14.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.btnStop.Location = new Point(554, 23);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new Size(114, 35);
            this.btnStop.TabIndex = 104;
            this.btnStop.Text = "Stop";
            this.btnStop.UseVisualStyleBackColor = false;
            this.btnStop.Click += new EventHandler(this.btnStop_Click);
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
            // timer1
            // 
            this.timer1.Interval = 200;
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.DoWork += new DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            // 
            // frm_backupstatus
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.ClientSize = new Size(700, 360);
            this.Controls.Add(this.progressBar2);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.lblTarget);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.lblSource);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lblCurrentFolder);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frm_backupstatus";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Office 365 Backup & Restore";
            this.FormClosed += new FormClosedEventHandler(this.frm_backupstatus_FormClosed);
            this.Shown += new EventHandler(this.frm_backupstatus_Shown);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
