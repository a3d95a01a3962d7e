using System.Windows.Forms;

namespace LPRCommon.Utility.ErrorHandler
{
    /// <summary>
    /// The log window: a LoggerControl filling a form; closing it only hides it.
    /// </summary>
    public class LoggerForm : Form
    {
        public LoggerControl loggerControl;

        public LoggerForm()
        {
            loggerControl = new LoggerControl();
            loggerControl.Dock = DockStyle.Fill;
            Controls.Add(loggerControl);
            Text = "Log";
            Width = 800;
            Height = 500;
            FormClosing += (s, e) =>
            {
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    Hide();
                }
            };
        }
    }
}
