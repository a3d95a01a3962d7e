/*
 * Posts one new forum topic for a single detection, working on a background thread. The
 * constructor passes the detection, vehicle and config through ObjectCopier.Clone. Start launches
 * a worker thread, which creates the login, hooks its events, calls Login and then waits until a
 * handler sets bFinished. When login finishes, the handler picks a template and fills its text
 * fields and image attachments through UpdateTemplate. It then posts the topic, unhooks itself and
 * sets the flag. Error and logout events also set the flag, which is the only state shared between
 * the waiting worker and the handlers.
 */
using Emgu.CV;
using Emgu.CV.Structure;
using LPRCommon.Config;
using LPRCommon.Properties;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using static LPRCommon.Utility.ErrorHandler.GlobalErrorHandler;

namespace LPRCommon.Alerts.PhpBB
{
    public class PhpBBNotificationProcessor : BaseNotificationClass
    {
        protected PhpBBNotificationConfig Config;
        protected PhpBBTemplateManagerClass ForumTemplateManager;
        protected PhpBBLogin ForumConnection;
        protected PhpBBForumClass Forum;

        /// <summary>
        /// Written by the three connection handlers and polled by the worker loop; if none of those
        /// events ever fires, the worker thread never returns.
        /// </summary>
        protected bool bFinished;


        public PhpBBNotificationProcessor(DetectionResult dr, VehicleOfInterest vi, PhpBBNotificationConfig conf, PhpBBTemplateManagerClass TemplateManager, PhpBBForumClass forum)
        {
            Result = ObjectCopier.Clone<DetectionResult>(dr);
            VOI = ObjectCopier.Clone<VehicleOfInterest>(vi);
            Config = ObjectCopier.Clone<PhpBBNotificationConfig>(conf);
            Forum = forum;
            ForumTemplateManager = TemplateManager;
        }

        /// <summary>
        /// Returns at once; the login and post happen on a separate named TrackedThread.
        /// </summary>
        public void Start()
        {
            new TrackedThread(() => {
                WorkerProcessAlerts(null);
            })
            { Name = "PhpBB Notification Processor" }.Start();
        }

        private void WorkerProcessAlerts(object obj)
        {
            try
            {
                ForumConnection = new PhpBBLogin(Forum);
                // Handlers are attached before Login is called, so a finish or error raised during
                // that call still reaches them.
                ForumConnection.OnError += ForumConnection_OnError;
                ForumConnection.OnLoginFinish += ForumConnection_OnLoginFinish;
                ForumConnection.OnLogoutFinish += ForumConnection_OnLogoutFinish;

                ForumConnection.Login(Config.UserName, Config.Password);

                // Polls every 500 ms only to keep this thread alive until a handler reports
                // completion; an exception from the PhpBBLogin constructor or Login skips the loop
                // and is logged below.
                while (!this.bFinished)
                {
                    Thread.Sleep(500);
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Exception posting to forum.", ex);
            }
        }

        private void ForumConnection_OnLogoutFinish(object sender, EventArgs e)
        {
            bFinished = true;
        }

        private void ForumConnection_OnLoginFinish(object sender, EventArgs e)
        {
            if (this.ForumConnection.IsLoggedIn)
            {
                // The template configured by GUID is used when present; otherwise the criminal
                // detail default is used, which the manager's constructor adds if it is missing.
                var template = ForumTemplateManager.GetTemplate(Config.MessageTemplateGUID);
                if (template == null) template = ForumTemplateManager.GetTemplate(PhpBBTemplateManagerClass.DetailTemplateCriminalGuid);
                // Substitutes are added to the result of ObjectCopier.Clone rather than to the
                // instance held by the template manager.
                template = ObjectCopier.Clone<PhpBBTemplateClass>(template);

                List<PhpBBAttachments> Attachments = new List<PhpBBAttachments>();
                this.UpdateTemplate(template, Attachments);

                // The order of the array matches the [attachment=n] indexes written into the body
                // by InsertImageIntoMessage.
                ForumConnection.PostNewTopicToForum(Config.ForumID, template.GetProcessedSubject(), template.GetProcessedBody(), Attachments.ToArray());
            }

            // Runs whether or not login succeeded, so a failed login still detaches the handlers
            // and releases the waiting worker.
            ForumConnection.OnError -= ForumConnection_OnError;
            ForumConnection.OnLoginFinish -= ForumConnection_OnLoginFinish;
            ForumConnection.OnLogoutFinish -= ForumConnection_OnLogoutFinish;
            bFinished = true;
        }

        private void ForumConnection_OnError(object sender, EventArgs e)
        {
            this.bFinished = true;
        }


        protected void UpdateTemplate(PhpBBTemplateClass template, List<PhpBBAttachments> attachments)
        {
            // Old substitutes are cleared before the detection and vehicle fields are filled;
            // image fields are added afterwards.
            template.ClearSubstitutes();
            template.PopulateSubstituteFields(Result, VOI);

            if (Result.NumberPlateImage != null)
            {
                InsertImageIntoMessage(Result.NumberPlateImage.Bitmap, "NUMBERPLATEIMAGE", template, attachments);

            }
            else
            {
                // With no plate image, the NoImage resource is used at quarter size; if that
                // resource is missing, no image is inserted.
                var tmp = Resources.ResourceManager.GetObject("NoImage");
                if (tmp != null)
                {
                    var x = (Image)tmp;
                    InsertImageIntoMessage(x, "NUMBERPLATEIMAGE", template, attachments, 0.25);
                }
            }


            // Each frame is offered under three fields: the base name at full size, _HALF at 0.5
            // and _QUARTER at 0.25.
            Image<Bgr, byte> mat = Result.DetectionFrame;
            if (mat != null)
            {
                InsertImageIntoMessage(mat.Bitmap, "FRAME", template, attachments);
                InsertImageIntoMessage(mat.Bitmap, "FRAME_HALF", template, attachments, 0.5);
                InsertImageIntoMessage(mat.Bitmap, "FRAME_QUARTER", template, attachments, 0.25);
            }
            else
            {
                var tmp = Resources.ResourceManager.GetObject("NoImage");
                if (tmp != null)
                {
                    var x = (Image)tmp;
                    InsertImageIntoMessage(x, "FRAME", template, attachments);
                    InsertImageIntoMessage(x, "FRAME_HALF", template, attachments, 0.5);
                    InsertImageIntoMessage(x, "FRAME_QUARTER", template, attachments, 0.25);
                }
            }


            mat = Result.PreviousFrame;
            if (mat != null)
            {
                InsertImageIntoMessage(mat.Bitmap, "FRAMEPREVIOUS", template, attachments);
                InsertImageIntoMessage(mat.Bitmap, "FRAMEPREVIOUS_HALF", template, attachments, 0.5);
                InsertImageIntoMessage(mat.Bitmap, "FRAMEPREVIOUS_QUARTER", template, attachments, 0.25);
            }
            else
            {
                var tmp = Resources.ResourceManager.GetObject("NoImage");
                if (tmp != null)
                {
                    var x = (Image)tmp;
                    InsertImageIntoMessage(x, "FRAMEPREVIOUS", template, attachments);
                    InsertImageIntoMessage(x, "FRAMEPREVIOUS_HALF", template, attachments, 0.5);
                    InsertImageIntoMessage(x, "FRAMEPREVIOUS_QUARTER", template, attachments, 0.25);
                }
            }

            mat = Result.NextFrame;
            if (mat != null)
            {
                InsertImageIntoMessage(mat.Bitmap, "FRAMENEXT", template, attachments);
                InsertImageIntoMessage(mat.Bitmap, "FRAMENEXT_HALF", template, attachments, 0.5);
                InsertImageIntoMessage(mat.Bitmap, "FRAMENEXT_QUARTER", template, attachments, 0.25);
            }
            else
            {
                var tmp = Resources.ResourceManager.GetObject("NoImage");
                if (tmp != null)
                {
                    var x = (Image)tmp;
                    InsertImageIntoMessage(x, "FRAMENEXT", template, attachments);
                    InsertImageIntoMessage(x, "FRAMENEXT_HALF", template, attachments, 0.5);
                    InsertImageIntoMessage(x, "FRAMENEXT_QUARTER", template, attachments, 0.25);
                }
            }
        }

        /// <summary>
        /// Size is truncated to whole pixels, so a 1001x601 image at 0.5 becomes 500x300.
        /// </summary>
        private Image ScaleImage(Image orig, double scale)
        {
            int w = (int)(orig.Width * scale);
            int h = (int)(orig.Height * scale);

            var img = new Bitmap(w, h);
            var gr = Graphics.FromImage(img);

            gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            gr.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            gr.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

            // The new bitmap is filled with black before drawing, so any area the drawn image does
            // not cover is black.
            gr.Clear(Color.Black);
            gr.DrawImage(orig, 0, 0, w, h);

            return img;
        }
        
        /// <summary>
        /// Only the body is searched for {FIELD}, so placeholders that appear only in the subject
        /// never get images, and images the body doesn't use are never scaled or encoded.
        /// </summary>
        private void InsertImageIntoMessage(Image img, string field, PhpBBTemplateClass template, List<PhpBBAttachments> attachments, double scale = 1.0)
        {
            if (!template.Body.Contains("{" + field + "}"))
            {
                return;
            }

            if (img != null)
            {
                if (scale != 1.0)
                {
                    img = ScaleImage(img, scale);
                }

                var att = new PhpBBAttachments();
                // A new GUID per file keeps attachment names distinct within one post.
                att.Filename = Guid.NewGuid().ToString() + ".jpg";
                att.Name = "Logo";
                att.MimeType = "image/jpeg";
                att.FileContents = new JpgConversion().ConvertImageToJpg(img, 75);

                // The index is the list count before Add, so it is zero-based: the first image is
                // [attachment=0] and the third is [attachment=2].
                string code = "[attachment=" + attachments.Count.ToString() + "]" + att.Filename + "[/attachment]";
                attachments.Add(att);
                template.AddSubstitute(field, code);
            }
        }
    }
}
