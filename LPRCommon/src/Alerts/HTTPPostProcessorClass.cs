/*
 * Builds one multipart form POST from a detection, an optional watch-list vehicle and
 * configuration, and sends it on a background thread. Like the GET processor, it stores clones of
 * its inputs, and Start runs WorkerProcessAlerts on a TrackedThread. The worker assembles the URI
 * from server, port and path. It flattens the plate polygon and bounding box into text, then adds
 * credentials and detection fields, adds vehicle fields only when a vehicle is present, and
 * attaches the selected JPEG frames. It posts synchronously, and any exception is caught and
 * logged, with no retry.
 */
using LPRCommon.Config;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;

namespace LPRCommon.Alerts
{
    public class HTTPPostProcessorClass : BaseNotificationClass
    {
        protected HttpPostNotificationConfig Config;

        public HTTPPostProcessorClass(
          DetectionResult dr,
          VehicleOfInterest vi,
          HttpPostNotificationConfig conf)
        {
            Result = ObjectCopier.Clone<DetectionResult>(dr);
            VOI = ObjectCopier.Clone<VehicleOfInterest>(vi);
            Config = ObjectCopier.Clone<HttpPostNotificationConfig>(conf);
        }

        /// <summary>
        /// Maps null to an empty string so StringContent always receives a string and every field
        /// is sent, even when it has no value.
        /// </summary>
        protected string ValidPostString(string input)
        {
            if (input == null)
                return "";
            return input;
        }

        public void Start()
        {
            new TrackedThread(new ThreadStart(() => this.WorkerProcessAlerts()))
            {
                Name = "HTTP Post Processor"
            }.Start();
        }

        protected void WorkerProcessAlerts()
        {
            try
            {
                string uri = "";
                if (Config.UseSSL)
                    uri = "https://" + Config.Server;
                else
                    uri = "http://" + Config.Server;

                // Ports 80, 443 and 0 are left out whichever scheme is chosen, so the scheme's
                // default port applies.
                if (Config.Port != 80 && Config.Port != 0 && Config.Port != 443)
                    uri += (":" + Config.Port.ToString());

                // A slash is added only when Path lacks one, so "alerts" and "/alerts" produce the
                // same URI.
                if (!Config.Path.StartsWith("/"))
                    uri = uri + "/";

                uri += Config.Path;

                string polygon = "";

                // Points are joined as x,y pairs separated by "|": the points (10,20) and (30,40)
                // become "10,20|30,40". An empty polygon gives an empty field. ToString follows
                // the current culture, so the decimal separator may be a comma.
                for (int i = 0; i < this.Result.NumberPlatePolygon.Count; i++)
                {
                    if (i > 0)
                        polygon += "|";

                    float x = Result.NumberPlatePolygon[i].X;
                    float y = Result.NumberPlatePolygon[i].Y;

                    polygon += (x.ToString() + "," + y.ToString());
                }

                float xleft = this.Result.NumberPlateBoundingBox.Left;
                float xright = this.Result.NumberPlateBoundingBox.Right;
                float ytop = this.Result.NumberPlateBoundingBox.Top;
                float ybottom = this.Result.NumberPlateBoundingBox.Bottom;

                // Four numbers separated by spaces, in the order left, top, right, bottom. For
                // example, a box from x 10 to 110 and y 20 to 60 gives "10 20 110 60".
                string boundingbox = xleft.ToString() + " " + ytop.ToString() + " " + xright.ToString() + " " + ybottom.ToString();

                // Each value becomes its own part, named by the second argument, and these names
                // are the field names the receiving server sees.
                MultipartFormDataContent data = new MultipartFormDataContent();
                data.Add(new StringContent(ValidPostString(Config.Username)), "Username");
                data.Add(new StringContent(ValidPostString(Config.Password)), "Password");
                data.Add(new StringContent(ValidPostString(Result.NumberPlate)), "Detection_NumberPlate");
                data.Add(new StringContent(ValidPostString(Result.CountryCode)), "Detection_CountryCode");
                data.Add(new StringContent(ValidPostString(Result.TrendX.ToString())), "Detection_TrendX");
                data.Add(new StringContent(ValidPostString(Result.TrendY.ToString())), "Detection_TrendY");
                data.Add(new StringContent(ValidPostString(Result.LPRServerName)), "Detection_LPRServerName");
                data.Add(new StringContent(ValidPostString(Result.CameraName)), "Detection_CameraName");
                data.Add(new StringContent(ValidPostString(Result.CameraID)), "Detection_CameraID");
                // ObvoBexID is sent under the field name Detection_CentralDBID.
                data.Add(new StringContent(ValidPostString(Result.ObvoBexID)), "Detection_CentralDBID");
                data.Add(new StringContent(ValidPostString(Result.CameraP1)), "Detection_CameraP1");
                data.Add(new StringContent(ValidPostString(Result.CameraP2)), "Detection_CameraP2");
                data.Add(new StringContent(ValidPostString(Result.Latitude.ToString())), "Detection_Latitude");
                data.Add(new StringContent(ValidPostString(Result.Longitude.ToString())), "Detection_Longitude");
                data.Add(new StringContent(ValidPostString(Result.ConfidenceLevel.ToString())), "Detection_ConfidenceLevel");
                // The time is written in 24-hour form, with dots separating both the date parts
                // and the time parts.
                data.Add(new StringContent(ValidPostString(Result.DetectionTime.ToString("yyyy.MM.dd HH.mm.ss"))), "Detection_Time");
                data.Add(new StringContent(ValidPostString(polygon)), "Detection_NumberPlatePolygon");
                data.Add(new StringContent(ValidPostString(boundingbox)), "Detection_NumberPlateBoundingBox");
                data.Add(new StringContent(ValidPostString(Result.XMLExtra)), "Detection_XMLExtra");
                data.Add(new StringContent(ValidPostString(Result.DatabaseID.ToString())), "DetectionID");

                // Without a matched vehicle, the VOI_ fields are absent from the form rather than
                // sent empty.
                if (VOI != null)
                {
                    data.Add(new StringContent(ValidPostString(VOI.CapturedBy)), "VOI_CapturedBy");
                    data.Add(new StringContent(ValidPostString(VOI.CaseNo)), "VOI_CaseNo");
                    data.Add(new StringContent(ValidPostString(VOI.Colour)), "VOI_Colour");
                    data.Add(new StringContent(ValidPostString(VOI.CrimeType)), "VOI_CrimeType");
                    data.Add(new StringContent(ValidPostString(VOI.DataSource)), "VOI_Datasource");
                    data.Add(new StringContent(ValidPostString(VOI.IOContact)), "VOI_IOContact");
                    data.Add(new StringContent(ValidPostString(VOI.PrimaryEmail)), "VOI_PrimaryContact");
                    data.Add(new StringContent(ValidPostString(VOI.SecondaryEmail)), "VOI_SecondaryContact");
                    data.Add(new StringContent(ValidPostString(VOI.LevelString())), "VOI_Level");
                    data.Add(new StringContent(ValidPostString(VOI.Make)), "VOI_Make");
                    data.Add(new StringContent(ValidPostString(VOI.Model)), "VOI_Model");
                    data.Add(new StringContent(ValidPostString(VOI.Notes)), "VOI_Notes");
                    data.Add(new StringContent(ValidPostString(VOI.PlateStatus)), "VOI_PlateStatus");
                    data.Add(new StringContent(ValidPostString(VOI.SMSAlert)), "VOI_SMSAlert");
                    data.Add(new StringContent(ValidPostString(VOI.StatusCode)), "VOI_StatusCode");
                    data.Add(new StringContent(ValidPostString(VOI.VehicleFeatures)), "VOI_VehicleFeatures");
                    data.Add(new StringContent(ValidPostString(VOI.VehicleType)), "VOI_VehicleType");
                    data.Add(new StringContent(ValidPostString(VOI.ResidentFirstName)), "VOI_ResidentFirstName");
                    data.Add(new StringContent(ValidPostString(VOI.ResidentSurname)), "VOI_ResidentSurname");
                    data.Add(new StringContent(ValidPostString(VOI.ResidentAddress)), "VOI_ResidentAddress");
                    data.Add(new StringContent(ValidPostString(VOI.ResidentTelephone)), "VOI_ResidentTelepone");
                    data.Add(new StringContent(ValidPostString(VOI.ResidentCellphone)), "VOI_ResidentCellphone");
                }

                // Each enabled frame is attached as a file part with a JPEG content type and a
                // fixed part name and file name. A null image leaves the part out even when its
                // option is on.
                if (Config.IncludeFrame)
                {
                    byte[] imagedata = Result.DetectionFrameJPG;
                    if (imagedata != null)
                    {
                        ByteArrayContent frame = new ByteArrayContent(imagedata);
                        frame.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
                        frame.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");
                        frame.Headers.ContentDisposition.Name = "FRAME";
                        frame.Headers.ContentDisposition.FileName = "frame.jpg";
                        data.Add(frame);
                    }
                    imagedata = null;
                }

                if (Config.IncludePreviousFrame)
                {
                    byte[] imagedata = Result.PreviousFrameJPG;
                    if (imagedata != null)
                    {
                        ByteArrayContent frame = new ByteArrayContent(imagedata);
                        frame.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
                        frame.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");
                        frame.Headers.ContentDisposition.Name = "PREVIOUSFRAME";
                        frame.Headers.ContentDisposition.FileName = "previous_frame.jpg";
                        data.Add(frame);
                    }
                    imagedata = null;
                }

                if (Config.IncludeNextFrame)
                {
                    byte[] imagedata = Result.NextFrameJPG;
                    if (imagedata != null)
                    {
                        ByteArrayContent frame = new ByteArrayContent(imagedata);
                        frame.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
                        frame.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");
                        frame.Headers.ContentDisposition.Name = "NEXTFRAME";
                        frame.Headers.ContentDisposition.FileName = "next_frame.jpg";
                        data.Add(frame);
                    }
                    imagedata = null;
                }

                // Reading Result blocks the worker thread until the response arrives. Only 200 OK
                // counts as success, so any other status, including other 2xx codes, is logged.
                HttpClient client = new HttpClient();
                var resultData = client.PostAsync(uri, data);

                HttpResponseMessage response = resultData.Result;
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    string reason = response.StatusCode.ToString();
                    // The name of the status code is passed as the extra reason argument.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to post to the http notification.", null, reason);
                }

                client.Dispose();
                data.Dispose();
            }
            catch (Exception ex)
            {
                // Logs the full exception text, including the stack trace, for errors from
                // building the form, connecting or sending.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.ToString(), ex);
            }
        }
    }
}
