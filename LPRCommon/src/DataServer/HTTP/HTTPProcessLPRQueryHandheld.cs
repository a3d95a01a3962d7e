using System;
using System.Net;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.DataServer.HTTP
{
    /// <summary>This class processes the handheld module query coming in over HTTP from the gatekeeper.exe.
    /// </summary>
    class HTTPProcessLPRQueryHandheld
    {
        protected HttpListenerContext ListenerContext;
        protected DataServerClass DataServer;

        /// <summary>Required constructor which must be exposed by HTTP query classes.
        /// </summary>
        /// <param name="context">The HTTP listener context to obtain network query results from.</param>
        /// <param name="ds">A reference to the dataserver infrastructure.</param>
        public HTTPProcessLPRQueryHandheld(HttpListenerContext context, DataServerClass ds)
        {
            ListenerContext = context;
            this.DataServer = ds;
        }

        /// <summary>This method is called by the dataserver network connection handler to handle the http post request.
        /// </summary>
        public void ProcessQuery()
        {
            if (!DataServer.LicenceManager.IsLicensed)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "The software is not licensed, incoming connection ignored.");
                ListenerContext.Response.StatusCode = (int)HttpStatusCode.ServiceUnavailable;
                ListenerContext.Response.Close();
                return;
            }

            try
            {
                DataServer.LPRCameraManager.ProcessGateKeeperHandheldResult(ListenerContext);

                // Send the response back.
                ListenerContext.Response.SendChunked = true;
                ListenerContext.Response.Close();
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "HTTPProcessLPRQuery:" + ex.Message, ex);
            }

        }

    }
}
