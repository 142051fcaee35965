/*
 * On the single-user path, shows one of two panels depending on global_var.backUp. In backup mode
 * it fills a checkable tree with the mailbox folder hierarchy fetched through global_var.client.
 * In restore mode it reads the chosen PST's top-level folders into a checked list. Both panels
 * occupy the same area, so Load hides the unused one. Next validates the selection, writes it to
 * global_var and opens frm_backup_option; Back opens a new frm_login, and closing by the user
 * exits the program.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Storage.Pst;

namespace Office365_Backup_and_Restore
{
    /// <summary>
    /// One user's selection. Backup: the mailbox folders to save and the output location.
    /// Restore: the PST file and its top folders. btnNext_Click copies the choice into global_var
    /// before opening frm_backup_option.
    /// </summary>
    public class frm_selectpstfile : Form
    {
        #region
        private Panel panel1;
        private Panel panel2;
        private Label label1;
        private Panel pnlBackup;
        private Label label2;
        private TreeView treeView1;
        private Label label3;
        private TextBox txtOutputPath;
        private Button btnBrowseOutput;
        private Label label4;
        private TextBox txtOutputName;
        private Panel pnlRestore;
        private Label label5;
        private TextBox txtPstFile;
        private Button btnBrowsePst;
        private Label label6;
        private CheckedListBox chklstFolders;
        private Panel panel4;
        private Button btnNext;
        private Button btnBack;
        private Label label12;
        private FolderBrowserDialog folderBrowserDialog1;
        private OpenFileDialog openFileDialog1;
        private IContainer components = null;
        #endregion

        public frm_selectpstfile()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Backup lists the signed-in mailbox's folders under a root node named after the user.
        /// </summary>
        private void frm_selectpstfile_Load(object sender, EventArgs e)
        {
            if (global_var.backUp == true)
            {
                label1.Text = "Select Mailbox Folders";
                pnlRestore.Visible = false;

                // The root node is checkable too, and its text becomes the first segment of every
                // FullPath read in btnNext_Click.
                TreeNode root = treeView1.Nodes.Add(global_var.userName);
                // Only the top-level folders come from this call; AddFolders makes one more
                // ListSubFolders call for each folder that has children, all during Load.
                AddFolders(root, global_var.client.ListSubFolders(global_var.client.GetMailboxInfo().RootUri));
                treeView1.ExpandAll();
            }
            else
            {
                label1.Text = "Select PST File";
                pnlBackup.Visible = false;
            }
        }

        /// <summary>
        /// Depth-first. Leaf folders cost no server call; for example, an Inbox with two subfolders
        /// adds its node, then fetches and adds those two beneath it.
        /// </summary>
        private static void AddFolders(TreeNode parent, ExchangeFolderInfoCollection folders)
        {
            foreach (ExchangeFolderInfo folderInfo in folders)
            {
                TreeNode node = parent.Nodes.Add(folderInfo.DisplayName);
                if (folderInfo.ChildFolderCount > 0)
                {
                    AddFolders(node, global_var.client.ListSubFolders(folderInfo.Uri));
                }
            }
        }

        private void frm_selectpstfile_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                Application.Exit();
            }
        }

        /// <summary>
        /// Pre-order walk that collects ticked nodes at any depth. If a parent and its child are
        /// both ticked, both are collected, with the parent first.
        /// </summary>
        private static void CheckedNodes(TreeNodeCollection nodes, List<TreeNode> checkedNodes)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Checked == true)
                {
                    checkedNodes.Add(node);
                }
                CheckedNodes(node.Nodes, checkedNodes);
            }
        }

        private void btnBrowseOutput_Click(object sender, EventArgs e)
        {
            // Cancelling the dialog keeps the previous path.
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                txtOutputPath.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void btnBrowsePst_Click(object sender, EventArgs e)
        {
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // Setting Text raises txtPstFile_TextChanged, which loads the folder list.
                txtPstFile.Text = openFileDialog1.FileName;
            }
        }

        /// <summary>
        /// Lists the top folders of the PST once the box names an existing file, all ticked.
        /// </summary>
        private void txtPstFile_TextChanged(object sender, EventArgs e)
        {
            // This runs on every edit of the box. Clearing first means a path that no longer
            // exists leaves an empty list, and Next then refuses.
            chklstFolders.Items.Clear();
            if (File.Exists(txtPstFile.Text))
            {
                // The PST is opened only to read folder names and is disposed before the list
                // repaints.
                using (PersonalStorage pst = PersonalStorage.FromFile(txtPstFile.Text))
                {
                    foreach (FolderInfo folder in pst.RootFolder.GetSubFolders())
                    {
                        // The second argument adds the item already ticked.
                        chklstFolders.Items.Add(folder.DisplayName, true);
                    }
                }
                // Mono draws the last ticked item unticked until the list is redrawn.
                chklstFolders.Invalidate();
            }
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            // A fresh frm_login starts with empty fields; this form stays alive but hidden.
            this.Hide();

            frm_login openfrm_login = new frm_login();
            openfrm_login.Show();
        }

        /// <summary>
        /// Backup: folderList holds the ticked node names, pstPaths their full paths
        /// ("user\Inbox\Projects"), and outputPath ends in a separator because the jobs append
        /// to it directly.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            if (global_var.backUp == true)
            {
                List<TreeNode> checkedNodes = new List<TreeNode>();
                CheckedNodes(treeView1.Nodes, checkedNodes);

                // Folders are checked before the output fields, so only the first missing input is
                // reported.
                if (checkedNodes.Count == 0)
                {
                    MessageBox.Show("Please select the folders...");
                    return;
                }
                // Only empty text is refused; text made of spaces passes.
                if (txtOutputPath.Text == "" || txtOutputName.Text == "")
                {
                    MessageBox.Show("Please select output location and name...");
                    return;
                }

                global_var.folderList = new List<string>();
                global_var.pstPaths = new List<string>();
                foreach (TreeNode node in checkedNodes)
                {
                    // folderList and pstPaths are parallel: entry i in each comes from the same
                    // node. A ticked leaf "Projects" adds "Projects" to the first list and its
                    // full path to the second.
                    global_var.folderList.Add(node.Text);
                    global_var.pstPaths.Add(node.FullPath);
                }
                // prgsPst is the number of ticked nodes, for example 3 for three ticked folders.
                global_var.prgsPst = checkedNodes.Count;
                // "D:\Backup\" and "D:\Backup" both become "D:\Backup" plus one separator, so a
                // trailing separator is never doubled.
                global_var.outputPath = txtOutputPath.Text.TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                global_var.outputName = txtOutputName.Text;
            }
            else
            {
                // The list is filled only for an existing file, so a nonzero count means the text
                // named a file at its last change.
                if (chklstFolders.CheckedItems.Count == 0)
                {
                    MessageBox.Show("Please select the PST file and its folders...");
                    return;
                }

                // chkItemName holds the ticked display names in list order. These are top-level
                // folder names only.
                global_var.pstPath = txtPstFile.Text;
                global_var.chkItemName = new List<string>();
                foreach (object item in chklstFolders.CheckedItems)
                {
                    global_var.chkItemName.Add(item.ToString());
                }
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

        /// <summary>
        /// PathSeparator "\\" on treeView1 fixes the format of the FullPath values stored in
        /// pstPaths, and the file dialog filter limits selection to .pst files.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.panel2 = new Panel();
            this.label1 = new Label();
            this.pnlBackup = new Panel();
            this.label2 = new Label();
            this.treeView1 = new TreeView();
            this.label3 = new Label();
            this.txtOutputPath = new TextBox();
            this.btnBrowseOutput = new Button();
            this.label4 = new Label();
            this.txtOutputName = new TextBox();
            this.pnlRestore = new Panel();
            this.label5 = new Label();
            this.txtPstFile = new TextBox();
            this.btnBrowsePst = new Button();
            this.label6 = new Label();
            this.chklstFolders = new CheckedListBox();
            this.panel4 = new Panel();
            this.btnNext = new Button();
            this.btnBack = new Button();
            this.label12 = new Label();
            this.folderBrowserDialog1 = new FolderBrowserDialog();
            this.openFileDialog1 = new OpenFileDialog();
            this.panel2.SuspendLayout();
            this.pnlBackup.SuspendLayout();
            this.pnlRestore.SuspendLayout();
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
            this.label1.Size = new Size(290, 32);
            this.label1.TabIndex = 0;
            this.label1.Text = "Select Mailbox Folders";
            // 
            // pnlBackup
            // 
            this.pnlBackup.Controls.Add(this.label2);
            this.pnlBackup.Controls.Add(this.treeView1);
            this.pnlBackup.Controls.Add(this.label3);
            this.pnlBackup.Controls.Add(this.txtOutputPath);
            this.pnlBackup.Controls.Add(this.btnBrowseOutput);
            this.pnlBackup.Controls.Add(this.label4);
            this.pnlBackup.Controls.Add(this.txtOutputName);
            this.pnlBackup.Location = new Point(0, 54);
            this.pnlBackup.Name = "pnlBackup";
            this.pnlBackup.Size = new Size(700, 420);
            this.pnlBackup.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label2.Location = new Point(40, 12);
            this.label2.Name = "label2";
            this.label2.Size = new Size(127, 21);
            this.label2.TabIndex = 0;
            this.label2.Text = "Select Folders :";
            // 
            // treeView1
            // 
            this.treeView1.CheckBoxes = true;
            this.treeView1.Font = new Font("Segoe UI", 9.75F);
            this.treeView1.Location = new Point(40, 40);
            this.treeView1.Name = "treeView1";
            this.treeView1.PathSeparator = "\\";
            this.treeView1.Size = new Size(620, 260);
            this.treeView1.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label3.Location = new Point(40, 320);
            this.label3.Name = "label3";
            this.label3.Size = new Size(143, 21);
            this.label3.TabIndex = 2;
            this.label3.Text = "Output Location :";
            // 
            // txtOutputPath
            // 
            this.txtOutputPath.Font = new Font("Segoe UI", 9.75F);
            this.txtOutputPath.Location = new Point(200, 320);
            this.txtOutputPath.Name = "txtOutputPath";
            this.txtOutputPath.Size = new Size(360, 25);
            this.txtOutputPath.TabIndex = 3;
            // 
            // btnBrowseOutput
            // 
            this.btnBrowseOutput.BackColor = Color.FromArgb(255, 128, 0);
            this.btnBrowseOutput.Cursor = Cursors.Hand;
            this.btnBrowseOutput.FlatAppearance.BorderSize = 0;
            this.btnBrowseOutput.FlatStyle = FlatStyle.Flat;
            this.btnBrowseOutput.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold);
            this.btnBrowseOutput.Location = new Point(570, 318);
            this.btnBrowseOutput.Name = "btnBrowseOutput";
            this.btnBrowseOutput.Size = new Size(90, 28);
            this.btnBrowseOutput.TabIndex = 4;
            this.btnBrowseOutput.Text = "Browse";
            this.btnBrowseOutput.UseVisualStyleBackColor = false;
            this.btnBrowseOutput.Click += new EventHandler(this.btnBrowseOutput_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label4.Location = new Point(40, 365);
            this.label4.Name = "label4";
            this.label4.Size = new Size(121, 21);
            this.label4.TabIndex = 5;
            this.label4.Text = "Output Name :";
            // 
            // txtOutputName
            // 
            this.txtOutputName.Font = new Font("Segoe UI", 9.75F);
            this.txtOutputName.Location = new Point(200, 365);
            this.txtOutputName.Name = "txtOutputName";
            this.txtOutputName.Size = new Size(360, 25);
            this.txtOutputName.TabIndex = 6;
            // 
            // pnlRestore
            // 
            this.pnlRestore.Controls.Add(this.label5);
            this.pnlRestore.Controls.Add(this.txtPstFile);
            this.pnlRestore.Controls.Add(this.btnBrowsePst);
            this.pnlRestore.Controls.Add(this.label6);
            this.pnlRestore.Controls.Add(this.chklstFolders);
            this.pnlRestore.Location = new Point(0, 54);
            this.pnlRestore.Name = "pnlRestore";
            this.pnlRestore.Size = new Size(700, 420);
            this.pnlRestore.TabIndex = 2;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label5.Location = new Point(40, 22);
            this.label5.Name = "label5";
            this.label5.Size = new Size(82, 21);
            this.label5.TabIndex = 0;
            this.label5.Text = "PST File :";
            // 
            // txtPstFile
            // 
            this.txtPstFile.Font = new Font("Segoe UI", 9.75F);
            this.txtPstFile.Location = new Point(200, 22);
            this.txtPstFile.Name = "txtPstFile";
            this.txtPstFile.Size = new Size(360, 25);
            this.txtPstFile.TabIndex = 1;
            this.txtPstFile.TextChanged += new EventHandler(this.txtPstFile_TextChanged);
            // 
            // btnBrowsePst
            // 
            this.btnBrowsePst.BackColor = Color.FromArgb(255, 128, 0);
            this.btnBrowsePst.Cursor = Cursors.Hand;
            this.btnBrowsePst.FlatAppearance.BorderSize = 0;
            this.btnBrowsePst.FlatStyle = FlatStyle.Flat;
            this.btnBrowsePst.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold);
            this.btnBrowsePst.Location = new Point(570, 20);
            this.btnBrowsePst.Name = "btnBrowsePst";
            this.btnBrowsePst.Size = new Size(90, 28);
            this.btnBrowsePst.TabIndex = 2;
            this.btnBrowsePst.Text = "Browse";
            this.btnBrowsePst.UseVisualStyleBackColor = false;
            this.btnBrowsePst.Click += new EventHandler(this.btnBrowsePst_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label6.Location = new Point(40, 70);
            this.label6.Name = "label6";
            this.label6.Size = new Size(127, 21);
            this.label6.TabIndex = 3;
            this.label6.Text = "Select Folders :";
            // 
            // chklstFolders
            // 
            this.chklstFolders.CheckOnClick = true;
            this.chklstFolders.Font = new Font("Segoe UI", 9.75F);
            this.chklstFolders.Location = new Point(40, 100);
            this.chklstFolders.Name = "chklstFolders";
            this.chklstFolders.Size = new Size(620, 290);
            this.chklstFolders.TabIndex = 4;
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
            this.openFileDialog1.Filter = "PST files (*.pst)|*.pst";
            // 
            // frm_selectpstfile
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.ClientSize = new Size(700, 556);
            this.Controls.Add(this.pnlRestore);
            this.Controls.Add(this.pnlBackup);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frm_selectpstfile";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Office 365 Backup & Restore";
            this.FormClosed += new FormClosedEventHandler(this.frm_selectpstfile_FormClosed);
            this.Load += new EventHandler(this.frm_selectpstfile_Load);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.pnlBackup.ResumeLayout(false);
            this.pnlBackup.PerformLayout();
            this.pnlRestore.ResumeLayout(false);
            this.pnlRestore.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
