/*
 * Turns each stored plate detection into a vehicle sighting request and sends it to an Azure
 * Service Bus topic. The request carries one plate read and up to two images. The first is the
 * scene frame, shrunk to fit 800x600 and JPEG-encoded. The second is the plate image, or else a
 * crop cut from the frame using the plate bounding box. The topic client is created lazily on the
 * first detection. Any failure while building or sending the request closes the client, so the
 * next detection builds a new one.
 */
using CLE.External.Api.Contracts;
using CLE.External.Api.Contracts.VehicleSightingRequests;
using VehicleSightingRequests = CLE.External.Api.Contracts.VehicleSightingRequests;
using LPRCommon.Alerts;
using LPRCommon.Utility.ErrorHandler;
using Microsoft.ServiceBus;
using Microsoft.ServiceBus.Messaging;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Text;
using VideoOS.Platform;
using VideoOS.Platform.SDK.Media;

namespace LPRCommon.DataServer.UploadDataSync
{
    public class DataSyncUpload_CLEClass : DataSyncUploadServerBase
    {
        private String QueueName = "pp.vehicle-sighting-request";
        private String SharedAccessKeyName = "gmt-vsr";
        private String ServiceBusConnectionString = "Endpoint=sb://sightings-pp.example/;SharedAccessKeyName=example;SharedAccessKey=YOUR_SHARED_ACCESS_KEY";   
        /// <summary>
        /// The client is static, so every instance of this class shares it. A Start or Shutdown on
        /// one instance replaces or closes the client for all of them.
        /// </summary>
        private static TopicClient _queueClient= null; // To Send Data
        protected LPRCommon.Config.DataSync_UploadCLE Config;

        public DataSyncUpload_CLEClass(LPRCommon.Config.DataSync_UploadCLE cnf):base(cnf) 
        {
            Config = cnf;
        }

        public override bool Start()
        {
            try
            {
                // The field values set above are always overwritten here. Note that the config's
                // SharedAccessKey fills the SharedAccessKeyName slot, and APIKey1 fills the
                // SharedAccessKey slot.
                ServiceBusConnectionString = "Endpoint=sb://" + Config.ServiceBusEndPoint + "/;SharedAccessKeyName=" + Config.SharedAccessKey + ";SharedAccessKey=" + Config.APIKey1;
                QueueName = "sbt-sightings-legacy-invehicle-cameras";
                // This only builds the client. A bad endpoint or key may not surface until Send,
                // where the catch in NewDetectionResult handles it.
                _queueClient = TopicClient.CreateFromConnectionString(ServiceBusConnectionString, QueueName);
                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Create QueueClient: Endpoint=sb://" + Config.ServiceBusEndPoint + " QueueName: " + QueueName);
                return (true);
            }
            catch(Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error starting CLE: " + ex.Message,ex);
            }
            return (false);
        }

        public override bool Shutdown()
        {
            try
            {
                // If Close throws, the field keeps the old client. Shutdown still reports true
                // either way.
                if (_queueClient != null)
                {
                    _queueClient.Close();
                    _queueClient = null;
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error shutting down CLE: " + ex.Message, ex);
            }
            return (true);
        }

        /// <summary>
        /// Cuts a rectangle of the requested size from the middle of srcImage. For example,
        /// 1000x800 cropped to 800x600 gives left 100 and top 100. If the request is larger than
        /// the source in either dimension, a message box is shown and null is returned.
        /// </summary>
        Bitmap CenterCrop(Emgu.CV.Image<Emgu.CV.Structure.Bgr, byte> btp,Bitmap srcImage, int newWidth, int newHeight)
        {
            Bitmap croppedImage = null;
            int originalWidth = srcImage.Width;
            int originalHeight = srcImage.Height;


            if (originalWidth < newWidth || originalHeight < newHeight)
            {
                System.Windows.Forms.MessageBox.Show("Out of boundary");
                return croppedImage;
            }

            int left = (originalWidth - newWidth) / 2;
            int top = (originalHeight - newHeight) / 2;
            Rectangle cropSection = new Rectangle(left, top, newWidth, newHeight);

            croppedImage = srcImage.Clone(cropSection, srcImage.PixelFormat);
            return croppedImage;
        }
        private static string[] WantedPlates = new string[] { };
        private static int count = 0;
        public override bool NewDetectionResult(DetectionResult dr, List<VehicleOfInterest> vois, bool historical)
        {
            // A DatabaseID of -1 is rejected before any connection is attempted. On success the ID
            // is cast to ulong and used as InstanceID on the plate read and on every image.
            if (dr.DatabaseID == -1)
                return (false);

            // The client is created lazily on the first detection, and again after any failure has
            // nulled it through Shutdown.
            if (_queueClient == null && Start() == false)
                return (false);

            try
            {               
                // The detection time is normalised to UTC and then back to local time. Only the
                // images use this value; the request and the plate read get dr.DetectionTime
                // unchanged.
                DateTime utc = DateTime.SpecifyKind(dr.DetectionTime.ToUniversalTime(), DateTimeKind.Utc);
                DateTime DetectionTime = utc.ToLocalTime();

                GlobalErrorHandler.LogMessage(LogLevelEnum.VeryVerboseDebug, "New detection result in CLE Class: " + Config.Name + " -- " + dr.NumberPlate);

                VehicleSightingRequest vsr = new VehicleSightingRequest();
                // Both parts are trimmed and joined with one space, so site "S1" and camera " 7 "
                // give "S1 7".
                vsr.CameraID = Config.SiteID.Trim()+" "+dr.CameraID.Trim();
                vsr.TimeStamp = dr.DetectionTime;
                vsr.PlateReadArray = new List<VehicleSightingRequests.PlateRead>();
                vsr.ImageArray = new List<VehicleSightingRequests.Image>();
                
                VehicleSightingRequests.PlateRead pr = new VehicleSightingRequests.PlateRead();
                pr.TimeStamp = dr.DetectionTime;
                // The country code and lane are fixed, and the timestamp error is always zero.
                pr.Country = "ZA";
                pr.InstanceID = (ulong)dr.DatabaseID;
                pr.LaneID = 1;
                pr.PlateNotRead = false;
                pr.TimeStampError = 0;
                pr.VRN = dr.NumberPlate;
                // Commas are swapped for dots, so a culture that formats -26,2041 still sends
                // -26.2041.
                pr.YCoord = dr.Latitude.ToString().Replace(",", ".");
                pr.XCoord = dr.Longitude.ToString().Replace(",", ".");
                pr.PlateNotRead = false;

                // Only Towards and Away are mapped; every other travel direction is sent as
                // Undefined.
                switch (dr.VehicleTravelDirection)
                {
                    case (DetectionResult.VehicleTravelDirectionEnum.Towards):
                        {
                            pr.VehicleDirection = CLE.External.Api.Contracts.CommonTypes.VehicleDirection.towards;
                            break;
                        }
                    case (DetectionResult.VehicleTravelDirectionEnum.Away):
                        {
                            pr.VehicleDirection = CLE.External.Api.Contracts.CommonTypes.VehicleDirection.away;
                            break;
                        }
                    default:
                        {
                            pr.VehicleDirection = CLE.External.Api.Contracts.CommonTypes.VehicleDirection.unknown;
                            break;
                        }
                }
                vsr.PlateReadArray.Add(pr);
                VehicleSightingRequests.Image i;

                Emgu.CV.Image<Emgu.CV.Structure.Bgr, byte> btp = dr.DetectionFrame;
                // With no detection frame, the landscape image is left out of the request.
                if (btp != null)
                {
                    i = new VehicleSightingRequests.Image();
                    i.ImageType = CLE.External.Api.Contracts.CommonTypes.ImageType.overviewImage;
                    i.InstanceID = (ulong)dr.DatabaseID;
                    i.LaneID = 0; // zero for landscape images
                    i.TimeStamp = DetectionTime;
                    i.VRN = dr.NumberPlate;
                    i.BinaryImage=null;
                    float heightRatio = ((float)(600) / btp.Height);
                    float widthRatio = ((float)(800) / btp.Width);
                    // The frame is resized to fit within 800x600 with its aspect ratio kept, then
                    // encoded by dr.CreateJPGData with setting 50.
                    Emgu.CV.Image<Emgu.CV.Structure.Bgr, byte> srcImage = btp.Resize(800, 600, Emgu.CV.CvEnum.INTER.CV_INTER_AREA, true);
                    i.BinaryImage = dr.CreateJPGData(srcImage, 50);
                    vsr.ImageArray.Add(i);
                }
                Emgu.CV.Image<Emgu.CV.Structure.Bgr, byte> numberPlateImage = dr.NumberPlateImage;
                // A ready-made plate image is preferred. Only without one is the plate cut from
                // the detection frame.
                if (numberPlateImage != null)
                {
                    i = new VehicleSightingRequests.Image();
                    i.ImageType = CLE.External.Api.Contracts.CommonTypes.ImageType.platePatch; // Raw number plate image
                    i.InstanceID = (ulong)dr.DatabaseID;
                    i.LaneID = 0;
                    i.TimeStamp = DetectionTime;
                    i.VRN = dr.NumberPlate;
                    i.BinaryImage = numberPlateImage.ToJpegData();
                    vsr.ImageArray.Add(i);
                }
                else if (btp != null)
                {
                    // The bounding box values are multiplied by the frame size, so they are
                    // treated as fractions of it. Adding 0.5 before truncation rounds to the
                    // nearest pixel; for example, width 0.06 of 1280 is 76.8, plus 0.5 gives 77.
                    int l = (Int32)(dr.NumberPlateBoundingBox.Left * dr.DetectionFrame.Width + 0.5);
                    int t = (Int32)(dr.NumberPlateBoundingBox.Top * dr.DetectionFrame.Height + 0.5);
                    int w = (Int32)(dr.NumberPlateBoundingBox.Width * dr.DetectionFrame.Width + 0.5);
                    int h = (Int32)(dr.NumberPlateBoundingBox.Height * dr.DetectionFrame.Height + 0.5);

                    // Narrow crops are widened to the right of the same left edge. Below 80 px the
                    // width becomes 100, so 77 becomes 100. From 80 to 99 px it grows by 30, so 90
                    // becomes 120. At 100 px or more it is kept.
                    int ow = w;
                    if (ow < 80)
                        ow = 100;
                    else
                    if (ow < 100)
                        ow += 30;
                    ow = Math.Min(ow, btp.Width - l);
                    h = Math.Min(h, btp.Height - t);
                    var RoiRect = new Rectangle(l, t, ow, h);
                    Emgu.CV.Image<Emgu.CV.Structure.Bgr, byte> img = new Emgu.CV.Image<Emgu.CV.Structure.Bgr, byte>(ow, h);
                    // Setting the ROI limits CopyTo to the plate rectangle, which fills the ow by
                    // h target. Resetting it to Empty restores the whole frame for any later use
                    // of DetectionFrame.
                    btp.ROI = RoiRect;
                    btp.CopyTo(img);
                    btp.ROI = Rectangle.Empty;
                    byte[] imgData = img.ToJpegData();

                    i = new VehicleSightingRequests.Image();
                    i.ImageType = CLE.External.Api.Contracts.CommonTypes.ImageType.platePatch;
                    i.InstanceID = (ulong)dr.DatabaseID;
                    i.LaneID = 0;
                    i.TimeStamp = DetectionTime;
                    i.VRN = dr.NumberPlate;
                    i.BinaryImage = imgData;
                    vsr.ImageArray.Add(i);
                }

                // The request is serialized into the message body with a DataContractSerializer.
                // The two properties travel as message headers alongside it.
                DataContractSerializer dcs = new DataContractSerializer(typeof(CLE.External.Api.Contracts.VehicleSightingRequest));
                BrokeredMessage qm = new BrokeredMessage(vsr, dcs);
                qm.Properties["Provider-ID"] = "GMT";
                qm.Properties.Add("NServiceBus.Transport.Encoding", "application/octect-stream");
                _queueClient.Send(qm);
                GlobalErrorHandler.LogMessage(LogLevelEnum.Verbose, "CLE: Sent :" + dr.NumberPlate +" #Images:" + vsr.ImageArray.Count() + 
                    " timestamp:"+DetectionTime.ToString()+" latlng:" + vsr.PlateReadArray[0].XCoord+","+ vsr.PlateReadArray[0].YCoord);
                return (true);
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending data to CLE: " + ex.Message,ex);
            }

            // Reached only after an exception; the client is closed and nulled so the next call
            // restarts it.
            Shutdown();
            return (false);
        }

        public override bool IsConnected()
        {
            if (_queueClient == null)
                return (false);

            // Reports false when the client was never started, after Shutdown, or once the client
            // itself is closed.
            return (_queueClient.IsClosed == false);
        }

    }
}
