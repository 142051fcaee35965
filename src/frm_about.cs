/*
 * Shows a fixed-size dialog with the program's title. Its OK button is also the form's accept
 * button, so pressing Enter closes the dialog too.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Office365_Backup_and_Restore
{
    /// <summary>
    /// About dialog: the program's name and copyright.
    /// </summary>
    public class frm_about : Form
    {
        #region
        private Panel panel1;
        private Label label1;
        private Label label12;
        private Button btnOk;
        private IContainer components = null;
        #endregion

        public frm_about()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            // components stays null in this form because InitializeComponent never assigns it, so
            // only the base disposal runs here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.label1 = new Label();
            this.label12 = new Label();
            this.btnOk = new Button();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = Color.FromArgb(255, 128, 0);
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(420, 10);
            this.panel1.TabIndex = 9;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Segoe UI", 18F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label1.Location = new Point(30, 35);
            this.label1.Name = "label1";
            this.label1.Size = new Size(350, 32);
            this.label1.TabIndex = 0;
            this.label1.Text = "Office 365 Backup && Restore";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label12.Location = new Point(34, 85);
            this.label12.Name = "label12";
            this.label12.Size = new Size(231, 15);
            this.label12.TabIndex = 1;
            this.label12.Text = "Copyright © 2017 Example Vendor Ltd.";
            // 
            // btnOk
            // 
            this.btnOk.BackColor = Color.FromArgb(255, 128, 0);
            this.btnOk.Cursor = Cursors.Hand;
            this.btnOk.FlatAppearance.BorderSize = 0;
            this.btnOk.FlatStyle = FlatStyle.Flat;
            this.btnOk.Font = new Font("Segoe UI Semibold", 14.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.btnOk.Location = new Point(276, 125);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(114, 35);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = false;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // frm_about
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.ClientSize = new Size(420, 180);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_about";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Office 365 Backup & Restore";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
