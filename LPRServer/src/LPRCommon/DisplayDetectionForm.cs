/*
 * Shows one detection in a window that consists only of a DetectionDisplayControl docked to fill
 * the client area; the form itself only creates and disposes that control.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using LPRCommon;
using VideoOS.Platform;
using LPRCommon.Config;
using LPRCommon.UI;

namespace LPRCommon
{
    public class DisplayDetectionForm : Form
    {

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Created by InitializeComponent with no detection and no data server connection set.
        /// </summary>
        private DetectionDisplayControl detectionDisplayControl1;

        public DisplayDetectionForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }
 

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            this.detectionDisplayControl1 = new LPRCommon.UI.DetectionDisplayControl();
            this.SuspendLayout();
            // 
            // detectionDisplayControl1
            // 
            this.detectionDisplayControl1.DataServerConnection = null;
            this.detectionDisplayControl1.Detection = null;
            this.detectionDisplayControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.detectionDisplayControl1.Location = new System.Drawing.Point(0, 0);
            this.detectionDisplayControl1.Name = "detectionDisplayControl1";
            this.detectionDisplayControl1.Size = new System.Drawing.Size(790, 499);
            this.detectionDisplayControl1.TabIndex = 0;
            // 
            // DisplayDetectionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(790, 499);
            this.Controls.Add(this.detectionDisplayControl1);
            this.Name = "DisplayDetectionForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "DisplayDetectionForm";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
