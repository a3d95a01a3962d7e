/*
 * The CatBrowser control's triggered-event notification: the video source does nothing with
 * server events beyond logging them, like the control's other status messages.
 */
using AxCATBROWSERLib;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.VideoSource.Cathexis
{
    public partial class CathexisVideoServer
    {
        private void CathexisControl_handleEventTriggered(object sender, _DCatbrowserEvents_handleEventTriggeredEvent e)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Cathexis Event " + e.event_number.ToString() + " '" + e.event_name + "' on cameras: " + e.cameras);
        }
    }
}
