/*
 * First plate-reading stage of a camera (LPRProcessorClass): reads the frames passed on by the
 * motion detector with the DTK engine in video mode. Only frames flagged with motion inside the
 * detection polygon are read. Every plate the engine reports is raised as a raw result, and each
 * that passes IsValidPlate (confidence, length, characters, repeat timeout) as a detection. A
 * frame read without a plate, when RecordMissingPlates is on and its motion level reaches
 * MissingPlateImageCaptureLevel, is raised as a NoNumberPlateFound result, which the processor
 * hands to the static image detector for a second reading. Without a licensed engine nothing is
 * read.
 */
using System;
using System.Runtime.InteropServices;
using DTKANPRLib;
using LPRCommon.Config;

namespace LPRCommon.LPR.VALMENOEngine
{
    public class LPRDTKVideoDetector : LPRDetectorClass
    {
        /// <summary>
        /// Null when the engine could not be created or is not licensed.
        /// </summary>
        protected DTKANPRLib.ANPREngine VideoLPREngine;

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        public LPRDTKVideoDetector(int framebuffersize = 40)
            : base(framebuffersize)
        {
            if (!VALMENOEngineClass.CreateVideoANPREngine(ref VideoLPREngine))
            {
                VideoLPREngine = null;
            }
        }

        protected override void InternalDoWork(LPRFrame frame)
        {
            if (frame == null)
                return;

            if (frame.Bmp != null && frame.MotionDetected && VideoLPREngine != null && Config != null)
            {
                IntPtr hBitmap = frame.Bmp.Bitmap.GetHbitmap();
                try
                {
                    VideoLPREngine.ReadFromBitmap(hBitmap.ToInt32(), frame.ID);
                }
                finally
                {
                    DeleteHbitmap(hBitmap);
                }

                DTKANPRLib.PlateCollection plates = VideoLPREngine.Plates;
                int count = plates.Count;
                for (int i = 0; i < count; i++)
                {
                    DTKANPRLib.IPlate plate = plates[i];
                    PlateResult result = new PlateResult(plate, Config, frame.Bmp);
                    result.FrameID = (int)plate.customData;
                    result.DetectionFrame = frame.Bmp;
                    result.DetectionTime = frame.TimeStamp;
                    if (Marshal.IsComObject(plate))
                        Marshal.ReleaseComObject(plate);

                    Fire_NewRawDetectionResult(new RawDetectionResult { DetectionFrame = frame.Bmp, NumberPlate = result.NumberPlate });

                    if (IsValidPlate(result))
                    {
                        Fire_NewDetectionResult(result);
                    }
                }

                if (count == 0 && Config.LPRConfig.RecordMissingPlates && frame.MotionLevel >= Config.LPRConfig.MissingPlateImageCaptureLevel)
                {
                    PlateResult missing = new PlateResult(Config, frame.Bmp, frame.TimeStamp);
                    missing.NoNumberPlateFound = true;
                    Fire_NewDetectionResult(missing);
                }
            }

            frame.Reset();
            ReleaseFrame(frame);
        }

        /// <summary>
        /// Frees the GDI bitmap handed to the engine; where gdi32 is absent (Mono) there is none to free.
        /// </summary>
        private static void DeleteHbitmap(IntPtr hBitmap)
        {
            try
            {
                DeleteObject(hBitmap);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
            }
        }

        /// <summary>
        /// Copies the recognition settings onto the engine, as the static image detector does.
        /// </summary>
        protected override void InternalUpdateConfig()
        {
            if (Config == null || VideoLPREngine == null)
                return;

            _updateConfig = false;
            DroppedFrames = 0;

            LPRConfig c = Config.LPRConfig;
            VideoLPREngine.SetCountryCode(c.CountryCode);
            VideoLPREngine.RotateAngle = c.RotationAngle;
            VideoLPREngine.Deinterlace = c.DeinterlaceVideo;
            VideoLPREngine.DeinterlacedSource = c.VideoIsDeinterlaced;
            VideoLPREngine.DeviationAngle = c.DeviationAngle;
            VideoLPREngine.Fps = c.FramesPerSecond;
            VideoLPREngine.MaxCharHeight = c.MaximumCharacterHeight;
            VideoLPREngine.MinCharHeight = c.MinimumCharacterHeight;
            VideoLPREngine.MotionDetectionTriggering = c.MotionDetection;

            if (c.BlackOnWhite && c.WhiteOnBlack)
                VideoLPREngine.PlateColorSchema = PlateColorSchemaEnum.PCS_All;
            else if (c.BlackOnWhite)
                VideoLPREngine.PlateColorSchema = PlateColorSchemaEnum.PCS_BlackOnWhite;
            else if (c.WhiteOnBlack)
                VideoLPREngine.PlateColorSchema = PlateColorSchemaEnum.PCS_WhiteOnBlack;
            else
                VideoLPREngine.PlateColorSchema = PlateColorSchemaEnum.PCS_Unknown;

            switch ((c.PrecisionMode ?? "").ToLower())
            {
                case "normal": VideoLPREngine.PreciseMode = PreciseModeEnum.PM_Normal; break;
                case "mode 1": VideoLPREngine.PreciseMode = PreciseModeEnum.PM_Mode1; break;
                case "mode 2": VideoLPREngine.PreciseMode = PreciseModeEnum.PM_Mode2; break;
                case "night": VideoLPREngine.PreciseMode = PreciseModeEnum.PM_Night; break;
                default: VideoLPREngine.PreciseMode = PreciseModeEnum.PM_Mode3; break;
            }

            switch ((c.ContrastLevel ?? "").ToLower())
            {
                case "low": VideoLPREngine.ContrastLevel = ImageContrastLevelEnum.ICL_Low; break;
                case "medium": VideoLPREngine.ContrastLevel = ImageContrastLevelEnum.ICL_Medium; break;
                case "high": VideoLPREngine.ContrastLevel = ImageContrastLevelEnum.ICL_High; break;
                default: VideoLPREngine.ContrastLevel = ImageContrastLevelEnum.ICL_Unknown; break;
            }

            bUpdateDetectionRegion = true;
        }
    }
}
