namespace LPRCommon.UI
{
    partial class DetailedImagedViewForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DetailedImagedViewForm));
            this.pbFrame = new System.Windows.Forms.PictureBox();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.pnlFramePanel = new System.Windows.Forms.Panel();
            this.btnToolStripSave = new System.Windows.Forms.ToolStripButton();
            ((System.ComponentModel.ISupportInitialize)(this.pbFrame)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.pnlFramePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // pbFrame
            // 
            this.pbFrame.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbFrame.Location = new System.Drawing.Point(0, 0);
            this.pbFrame.Name = "pbFrame";
            this.pbFrame.Size = new System.Drawing.Size(595, 494);
            this.pbFrame.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbFrame.TabIndex = 0;
            this.pbFrame.TabStop = false;
            this.pbFrame.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pbFrame_MouseDown);
            this.pbFrame.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pbFrame_MouseMove);
            this.pbFrame.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pbFrame_MouseUp);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.btnToolStripSave});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(596, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(40, 22);
            this.toolStripButton1.Text = "Close";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // pnlFramePanel
            // 
            this.pnlFramePanel.Controls.Add(this.pbFrame);
            this.pnlFramePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlFramePanel.Location = new System.Drawing.Point(0, 25);
            this.pnlFramePanel.Name = "pnlFramePanel";
            this.pnlFramePanel.Padding = new System.Windows.Forms.Padding(5);
            this.pnlFramePanel.Size = new System.Drawing.Size(596, 494);
            this.pnlFramePanel.TabIndex = 2;
            // 
            // btnToolStripSave
            // 
            this.btnToolStripSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnToolStripSave.Image = ((System.Drawing.Image)(resources.GetObject("btnToolStripSave.Image")));
            this.btnToolStripSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnToolStripSave.Name = "btnToolStripSave";
            this.btnToolStripSave.Size = new System.Drawing.Size(35, 22);
            this.btnToolStripSave.Text = "Save";
            this.btnToolStripSave.Click += new System.EventHandler(this.btnToolStripSave_Click);
            // 
            // DetailedImagedViewForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(596, 519);
            this.Controls.Add(this.pnlFramePanel);
            this.Controls.Add(this.toolStrip1);
            this.Name = "DetailedImagedViewForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Detailed Image View";
            ((System.ComponentModel.ISupportInitialize)(this.pbFrame)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.pnlFramePanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox pbFrame;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.Panel pnlFramePanel;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripButton btnToolStripSave;


    }
}
