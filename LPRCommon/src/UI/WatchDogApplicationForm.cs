/*
 * Keeps a second copy of this same executable running. When the form is built, it starts the copy
 * with the "--watchdogpresent" argument and stores its process id. A timer then checks that
 * process twice a second and restarts it if it has exited or has stopped responding. The Start and
 * Restart buttons do the same by hand, and each launch is logged.
 */
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace LPRCommon.UI
{
    public class WatchDogApplicationForm : Form
    {
        /// <summary>
        /// Stays 0 until the first launch; each launch overwrites it, so only the newest child is
        /// watched.
        /// </summary>
        protected int ProcessID = 0;

        private System.ComponentModel.IContainer components;
        private Button btnRestartApp;
        private Button btnStartApp;
        private Timer CheckingTimer;
        private LoggerControl loggerControl1;
        
        public WatchDogApplicationForm()
        {
            
            this.InitializeComponent();
            this.LaunchApplication();
        }

        private void btnStartApp_Click(object sender, EventArgs e)
        {
            this.LaunchApplication();
        }

        protected void LaunchApplication()
        {
            Process process = Process.Start(Application.ExecutablePath, "--watchdogpresent");
            // The previous child, if still running, is no longer tracked after this.
            this.ProcessID = process.Id;
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Launched Application");
        }

        private bool IsNotResponding(int pid)
        {
            // Returns true only when the watched process reports that its user interface is
            // responding.
            Process ProcessID = Process.GetProcessById(this.ProcessID);
            if (ProcessID != null)
            {
                // Mono always reports false here (it cannot tell), so there a running child counts
                // as responding.
                if (ProcessID.Responding || Type.GetType("Mono.Runtime") != null)
                {
                    // Responding
                    return true;
                }
            }

            return false;
        }

        private bool IsProcessRunning(int pid)
        {
            // Scans every process on the machine for a matching id.
            return Process.GetProcesses().Any(p => p.Id == pid);
        }

        private void btnRestartApp_Click(object sender, EventArgs e)
        {
            Process process = Process.GetProcessById(this.ProcessID);
            // The old child is killed before relaunching, so two copies do not run at once.
            process.Kill();
            this.LaunchApplication();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (this.ProcessID != 0)
            {
                // After a relaunch, ProcessID already holds the new id, so the check below tests
                // the new child.
                if (!this.IsProcessRunning(this.ProcessID))
                {
                    this.LaunchApplication();
                }

                // A false result means the child is not responding, so it is killed and started
                // again.
                if (!this.IsNotResponding(this.ProcessID))
                {
                    Process process = Process.GetProcessById(this.ProcessID);
                    process.Kill();
                    this.LaunchApplication();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The timer is enabled here with a 500 ms interval, and its ticks arrive on the UI thread
        /// once the message loop runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnRestartApp = new Button();
            this.btnStartApp = new Button();
            this.CheckingTimer = new Timer(this.components);
            this.loggerControl1 = new LoggerControl();
            this.SuspendLayout();
            // 
            // btnRestartApp
            // 
            this.btnRestartApp.Location = new System.Drawing.Point(364, 227);
            this.btnRestartApp.Name = "btnRestartApp";
            this.btnRestartApp.Size = new System.Drawing.Size(75, 23);
            this.btnRestartApp.TabIndex = 0;
            this.btnRestartApp.Text = "Restart App";
            this.btnRestartApp.UseVisualStyleBackColor = true;
            this.btnRestartApp.Click += new EventHandler(this.btnRestartApp_Click);
            // 
            // btnStartApp
            // 
            this.btnStartApp.Location = new System.Drawing.Point(283, 227);
            this.btnStartApp.Name = "btnStartApp";
            this.btnStartApp.Size = new System.Drawing.Size(75, 23);
            this.btnStartApp.TabIndex = 0;
            this.btnStartApp.Text = "Start App";
            this.btnStartApp.UseVisualStyleBackColor = true;
            this.btnStartApp.Click += new EventHandler(this.btnStartApp_Click);
            // 
            // CheckingTimer
            // 
            this.CheckingTimer.Enabled = true;
            this.CheckingTimer.Interval = 500;
            this.CheckingTimer.Tick += new EventHandler(this.timer1_Tick);
            // 
            // loggerControl1
            // 
            this.loggerControl1.Location = new System.Drawing.Point(12, 12);
            this.loggerControl1.Name = "loggerControl1";
            this.loggerControl1.Size = new System.Drawing.Size(427, 209);
            this.loggerControl1.TabIndex = 2;
            // 
            // WatchDogApplicationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(451, 262);
            this.Controls.Add(this.loggerControl1);
            this.Controls.Add(this.btnStartApp);
            this.Controls.Add(this.btnRestartApp);
            this.Name = "WatchDogApplicationForm";
            this.ShowIcon = false;
            this.Text = "WatchDogApplicationForm";
            this.ResumeLayout(false);
        }
    }
}
