using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUARATRO.GUI;
namespace QUARATRO.GUI
{
    public partial class GUI_Settings
    {
        private IContainer components;
        private TabControl tabControl1;
        private TabPage tabPage1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.components = new Container();
            this.tabControl1 = new TabControl();
            this.tabPage1 = new TabPage();
            this.propertyGrid_setting = new PropertyGrid();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.collapseAllToolStripMenuItem = new ToolStripMenuItem();
            this.expandAllToolStripMenuItem = new ToolStripMenuItem();
            this.sortToolStripMenuItem = new ToolStripMenuItem();
            this.noSortToolStripMenuItem = new ToolStripMenuItem();
            this.alphabeticalToolStripMenuItem = new ToolStripMenuItem();
            this.categorizedToolStripMenuItem = new ToolStripMenuItem();
            this.categorizedAlphabeticalToolStripMenuItem = new ToolStripMenuItem();
            this.button_close = new Button();
            this.label2 = new Label();
            this.linkLabel1 = new LinkLabel();
            this.treeView1 = new TreeView();
            this.button_savetofile = new Button();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.tabControl1.Appearance = TabAppearance.FlatButtons;
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Location = new System.Drawing.Point(151, 5);
            this.tabControl1.Multiline = true;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(439, 307);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.propertyGrid_setting);
            this.tabPage1.Location = new System.Drawing.Point(4, 25);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(431, 278);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "SettingsTab";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // propertyGrid_setting
            // 
            this.propertyGrid_setting.ContextMenuStrip = this.contextMenuStrip1;
            this.propertyGrid_setting.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid_setting.Location = new System.Drawing.Point(3, 3);
            this.propertyGrid_setting.Name = "propertyGrid_setting";
            this.propertyGrid_setting.Size = new System.Drawing.Size(425, 272);
            this.propertyGrid_setting.TabIndex = 4;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
            this.collapseAllToolStripMenuItem,
            this.expandAllToolStripMenuItem,
            this.sortToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.ShowImageMargin = false;
            this.contextMenuStrip1.Size = new System.Drawing.Size(115, 70);
            // 
            // collapseAllToolStripMenuItem
            // 
            this.collapseAllToolStripMenuItem.Name = "collapseAllToolStripMenuItem";
            this.collapseAllToolStripMenuItem.Size = new System.Drawing.Size(114, 22);
            this.collapseAllToolStripMenuItem.Text = "Collapse All";
            this.collapseAllToolStripMenuItem.Click += new System.EventHandler(this.collapseAllToolStripMenuItem_Click);
            // 
            // expandAllToolStripMenuItem
            // 
            this.expandAllToolStripMenuItem.Name = "expandAllToolStripMenuItem";
            this.expandAllToolStripMenuItem.Size = new System.Drawing.Size(114, 22);
            this.expandAllToolStripMenuItem.Text = "Expand All";
            this.expandAllToolStripMenuItem.Click += new System.EventHandler(this.expandAllToolStripMenuItem_Click);
            // 
            // sortToolStripMenuItem
            // 
            this.sortToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.noSortToolStripMenuItem,
            this.alphabeticalToolStripMenuItem,
            this.categorizedToolStripMenuItem,
            this.categorizedAlphabeticalToolStripMenuItem});
            this.sortToolStripMenuItem.Name = "sortToolStripMenuItem";
            this.sortToolStripMenuItem.Size = new System.Drawing.Size(114, 22);
            this.sortToolStripMenuItem.Text = "Sort";
            // 
            // noSortToolStripMenuItem
            // 
            this.noSortToolStripMenuItem.Name = "noSortToolStripMenuItem";
            this.noSortToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
            this.noSortToolStripMenuItem.Text = "No Sort";
            this.noSortToolStripMenuItem.Click += new System.EventHandler(this.noSortToolStripMenuItem_Click);
            // 
            // alphabeticalToolStripMenuItem
            // 
            this.alphabeticalToolStripMenuItem.Name = "alphabeticalToolStripMenuItem";
            this.alphabeticalToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
            this.alphabeticalToolStripMenuItem.Text = "Alphabetical";
            this.alphabeticalToolStripMenuItem.Click += new System.EventHandler(this.alphabeticalToolStripMenuItem_Click);
            // 
            // categorizedToolStripMenuItem
            // 
            this.categorizedToolStripMenuItem.Name = "categorizedToolStripMenuItem";
            this.categorizedToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
            this.categorizedToolStripMenuItem.Text = "Categorized";
            this.categorizedToolStripMenuItem.Click += new System.EventHandler(this.categorizedToolStripMenuItem_Click);
            // 
            // categorizedAlphabeticalToolStripMenuItem
            // 
            this.categorizedAlphabeticalToolStripMenuItem.Name = "categorizedAlphabeticalToolStripMenuItem";
            this.categorizedAlphabeticalToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
            this.categorizedAlphabeticalToolStripMenuItem.Text = "Categorized Alphabetical";
            this.categorizedAlphabeticalToolStripMenuItem.Click += new System.EventHandler(this.categorizedAlphabeticalToolStripMenuItem_Click);
            // 
            // button_close
            // 
            this.button_close.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_close.Location = new System.Drawing.Point(531, 311);
            this.button_close.Name = "button_close";
            this.button_close.Size = new System.Drawing.Size(55, 20);
            this.button_close.TabIndex = 4;
            this.button_close.Text = "Close";
            this.button_close.UseVisualStyleBackColor = true;
            this.button_close.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(155, 315);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(136, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Developed by QUARATRO Team";
            // 
            // linkLabel1
            // 
            this.linkLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new System.Drawing.Point(296, 315);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(146, 13);
            this.linkLabel1.TabIndex = 7;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "http://project-home.example/dc/";
            // 
            // treeView1
            // 
            this.treeView1.HideSelection = false;
            this.treeView1.Location = new System.Drawing.Point(3, 5);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(146, 321);
            this.treeView1.TabIndex = 5;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            // 
            // button_savetofile
            // 
            this.button_savetofile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_savetofile.Location = new System.Drawing.Point(448, 311);
            this.button_savetofile.Name = "button_savetofile";
            this.button_savetofile.Size = new System.Drawing.Size(75, 20);
            this.button_savetofile.TabIndex = 8;
            this.button_savetofile.Text = "Save To File";
            this.button_savetofile.UseVisualStyleBackColor = true;
            this.button_savetofile.Click += new System.EventHandler(this.button_savetofile_Click);
            // 
            // GUI_Settings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(592, 331);
            this.Controls.Add(this.button_savetofile);
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.button_close);
            this.Controls.Add(this.tabControl1);
            this.MinimumSize = new Size(600, 250);
            this.Name = "GUI_Settings";
            this.ShowIcon = false;
            this.Text = "GUI_Settings";
            this.TopMost = true;
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private PropertyGrid propertyGrid_setting;
        private Button button_close;
        private Label label2;
        private LinkLabel linkLabel1;
        private TreeView treeView1;
        private Button button_savetofile;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem collapseAllToolStripMenuItem;
        private ToolStripMenuItem expandAllToolStripMenuItem;
        private ToolStripMenuItem sortToolStripMenuItem;
        private ToolStripMenuItem noSortToolStripMenuItem;
        private ToolStripMenuItem alphabeticalToolStripMenuItem;
        private ToolStripMenuItem categorizedToolStripMenuItem;
        private ToolStripMenuItem categorizedAlphabeticalToolStripMenuItem;
    }
}
