/*
 * Runs one long job (ProcessingFunction) on a worker thread while a modal window shows its progress
 * bar and messages. Start shows the window, runs the job once it is on screen, closes the window when
 * the job returns and hands back the job's return value. SetProgress and AddMessage may be called from
 * the job's thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;

namespace LPRCommon.UI
{
    public class ThreadedProcessProgressForm : Form
    {
        public delegate int ProcessingFunctionHandler(ThreadedProcessProgressForm form, object obj);

        /// <summary>
        /// The job; it receives this form and the object given to the constructor.
        /// </summary>
        public event ProcessingFunctionHandler ProcessingFunction;

        protected object ProcessingObject;
        protected int ReturnValue;
        protected ProgressBar pbProgress;
        protected ListBox lbMessages;

        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        public int ProgressSteps
        {
            get { return pbProgress.Maximum; }
            set { pbProgress.Maximum = Math.Max(1, value); }
        }

        public ThreadedProcessProgressForm(object obj)
        {
            ProcessingObject = obj;
            ReturnValue = 0;
            SimpleFormLayout.SetupDialog(this, "Processing", 480, 260);
            ControlBox = false;
            pbProgress = new ProgressBar() { Location = new Point(10, 10), Size = new Size(460, 22), Minimum = 0, Maximum = 1 };
            lbMessages = new ListBox() { Location = new Point(10, 40), Size = new Size(460, 210) };
            Controls.Add(pbProgress);
            Controls.Add(lbMessages);
            Shown += ThreadedProcessProgressForm_Shown;
        }

        /// <summary>
        /// Shows the window modally, runs the job and returns its result (0 when there is no job or it throws).
        /// </summary>
        public int Start()
        {
            ShowDialog();
            return ReturnValue;
        }

        public void SetProgress(int step)
        {
            RunOnUIThread(() => pbProgress.Value = Math.Max(pbProgress.Minimum, Math.Min(pbProgress.Maximum, step)));
        }

        public void AddMessage(string message)
        {
            RunOnUIThread(() =>
            {
                lbMessages.Items.Add(message);
                lbMessages.TopIndex = lbMessages.Items.Count - 1;
            });
        }

        protected void RunOnUIThread(Action a)
        {
            if (IsHandleCreated && InvokeRequired)
            {
                BeginInvoke(a);
            }
            else
            {
                a();
            }
        }

        private void ThreadedProcessProgressForm_Shown(object sender, EventArgs e)
        {
            TrackedThread worker = new TrackedThread(() =>
            {
                try
                {
                    if (ProcessingFunction != null)
                    {
                        ReturnValue = ProcessingFunction(this, ProcessingObject);
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in " + Text + ": " + ex.Message, ex);
                    ReturnValue = 0;
                }
                BeginInvoke(new Action(() =>
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }));
            });
            worker.Name = "Threaded process: " + Text;
            worker.Start();
        }
    }
}
