using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.Utility
{
    public class LoggerControl : System.Windows.Forms.UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public bool NewMessagesAtTop { get; set; }
        public bool ShowMessageDetails { get; set; }

        public LoggerControl()
        {
            NewMessagesAtTop = true;
            ShowMessageDetails = true;
            InitializeComponent();
            if (!ShowMessageDetails)
            {
                splitContainer1.Panel2.Height = 0;
            }
        }
        private delegate void AddLogMessageCallback(LogLevelEnum level, string message, string detail = null);
        public void AddLogMessage(LogLevelEnum level, string message, string detail = null)
        {
            if (IsDisposed || lvMessages.IsDisposed)
                return;
            lock (lvMessages)
            {
                if (lvMessages.InvokeRequired)
                {
                    AddLogMessageCallback d = new AddLogMessageCallback(AddLogMessage);
                    this.BeginInvoke(d, new object[] { level, message, detail });
                    return;
                }
                LoggerControlEntry entry = new LoggerControlEntry();
                entry.Description = detail;
                entry.Message = message;
                entry.Level = level;
                if (NewMessagesAtTop)
                {
                    lvMessages.Items.Insert(0, entry);
                    if (lvMessages.Items.Count > 400)
                        lvMessages.Items.RemoveAt(lvMessages.Items.Count - 1);
                    if (lvMessages.Items.Count > 0)
                    {
                        lvMessages.SelectedIndices.Clear();
                        lvMessages.SelectedIndices.Add(0);
                    }
                }
                else
                {
                    lvMessages.Items.Add(entry);
                    if (lvMessages.Items.Count > 400)
                        lvMessages.Items.RemoveAt(0);
                    if (lvMessages.Items.Count > 0)
                    {
                        lvMessages.SelectedIndices.Clear();
                        lvMessages.SelectedIndices.Add(lvMessages.Items.Count - 1);
                    }
                }
            }
           
        }
    
        private void lvMessages_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (lvMessages.SelectedItems.Count == 1)
            {
                LoggerControlEntry item = (LoggerControlEntry)lvMessages.SelectedItems[0];
                if (item.Description != null && item.Description.Length > 0)
                {
                    MessageBox.Show(item.Description, "Details", MessageBoxButtons.OK);
                }
            }
           
        }


        private void lvMessages_MouseClick(object sender, MouseEventArgs e)
        {
            if (lvMessages.SelectedItems.Count == 1)
            {
                LoggerControlEntry item = (LoggerControlEntry)lvMessages.SelectedItems[0];
                richTextBox1.Text = "";
                if (item.Description != null && item.Description.Length > 0)
                {
                    richTextBox1.Text = item.Description;
                }
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lvMessages = new System.Windows.Forms.ListView();
            this.columnTime = new System.Windows.Forms.ColumnHeader();
            this.columnDetail = new System.Windows.Forms.ColumnHeader();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.columnLevel = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lvMessages
            // 
            this.lvMessages.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnTime,
            this.columnLevel,
            this.columnDetail});
            this.lvMessages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvMessages.FullRowSelect = true;
            this.lvMessages.GridLines = true;
            this.lvMessages.HideSelection = false;
            this.lvMessages.Location = new System.Drawing.Point(0, 0);
            this.lvMessages.Name = "lvMessages";
            this.lvMessages.Size = new System.Drawing.Size(688, 476);
            this.lvMessages.TabIndex = 2;
            this.lvMessages.UseCompatibleStateImageBehavior = false;
            this.lvMessages.View = System.Windows.Forms.View.Details;
            this.lvMessages.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lvMessages_MouseClick);
            this.lvMessages.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lvMessages_MouseDoubleClick);
            // 
            // columnTime
            // 
            this.columnTime.Text = "Time";
            this.columnTime.Width = 103;
            // 
            // columnDetail
            // 
            this.columnDetail.Text = "Detail";
            this.columnDetail.Width = 420;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.lvMessages);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.richTextBox1);
            this.splitContainer1.Size = new System.Drawing.Size(688, 586);
            this.splitContainer1.SplitterDistance = 476;
            this.splitContainer1.TabIndex = 3;
            // 
            // richTextBox1
            // 
            this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox1.Location = new System.Drawing.Point(0, 0);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(688, 106);
            this.richTextBox1.TabIndex = 0;
            this.richTextBox1.Text = "";
            // 
            // columnLevel
            // 
            this.columnLevel.Text = "Level";
            this.columnLevel.Width = 97;
            // 
            // LoggerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "LoggerControl";
            this.Size = new System.Drawing.Size(688, 586);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView lvMessages;
        private System.Windows.Forms.ColumnHeader columnTime;
        private System.Windows.Forms.ColumnHeader columnDetail;
        private System.Windows.Forms.ColumnHeader columnLevel;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.RichTextBox richTextBox1;

        public class LoggerControlEntry : ListViewItem
        {
            string _Description;
            string _Message;
            string _Time;
            ErrorHandler.LogLevelEnum _Level;
            public LoggerControlEntry()
            {
                _Time = DateTime.Now.ToLongTimeString();
                _Time = DateTime.Now.ToString("HH:mm:ss dd/MM/yy");
                Text = _Time;
            }

            public string Time
            {
                get { return _Time; }
                set
                {
                    Text = value;
                    _Time = value;
                }
            }

            public string Description
            {
                get { return _Description; }
                set
                {
                    _Description = value;
                    CreateSubItems();
                }
            }

            public string Message
            {
                get { return _Message; }
                set
                {
                    _Message = value;
                    CreateSubItems();
                }
            }

            public ErrorHandler.LogLevelEnum Level
            {
                get { return _Level; }
                set
                {
                    _Level = value;
                    CreateSubItems();
                }
            }
            public override string ToString()
            {
                return _Message;
            }
            protected void CreateSubItems()
            {
                SubItems.Clear();
                this.Text = _Time;
                SubItems.Add(new ListViewItem.ListViewSubItem(this, _Level.ToString()));
                SubItems.Add(new ListViewItem.ListViewSubItem(this, _Message));
                SubItems.Add(new ListViewItem.ListViewSubItem(this, _Description));
            }

          
        }


        #endregion

    }
}
