/*
 * Runs plate recognition on single images, building on LPRDetectorClass's frame handling and
 * settings. The constructor creates a still-image engine. InternalDoWork hands each frame's
 * picture to the engine as a GDI bitmap and waits briefly for plates. It fires one detection event
 * per valid plate, or a single unknown-plate event when none is read, and then returns the frame.
 * InternalUpdateConfig copies the current Config's recognition settings onto the engine.
 */
using System;
using System.Drawing;
using System.Threading;
using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.CvEnum;
using System.Runtime.InteropServices;
using DTKANPRLib;

namespace LPRCommon.LPR.VALMENOEngine
{
  public class LPRDTKStaticImageDetector : LPRDetectorClass
  {
    /// <summary>
    /// Filled by the constructor; the creation result is not kept, so InternalUpdateConfig tests
    /// this for null before use.
    /// </summary>
    protected  DTKANPRLib.ANPREngine StaticLPREngine;

    [DllImport("gdi32.dll")]
    private static extern bool DeleteObject(IntPtr hObject);

    public LPRDTKStaticImageDetector(int framebuffersize = 40)
      : base(framebuffersize)
    {
      VALMENOEngineClass.CreateStaticImageANPREngine(ref StaticLPREngine);
    }

    protected override void ThreadFinished()
    { }
    protected override void InternalDoWork(LPRDetectorClass.LPRFrame frame)
    {
      if (frame == null)
        return;

      // A frame without its own image reuses the image of the earlier detection result it carries.
      Image<Emgu.CV.Structure.Bgr, Byte> imageFrame = frame.Bmp;
      if ((imageFrame == null) && (frame.PreviousDetectionResult != null))
        imageFrame = frame.PreviousDetectionResult.DetectionFrame;

      if (imageFrame != null)
      {
        // GetHbitmap makes a GDI bitmap that the caller must free, so the handle is deleted right
        // after the engine reads it.
        IntPtr WindowsHbitmapHandle = imageFrame.Bitmap.GetHbitmap();
        StaticLPREngine.ReadFromBitmap(WindowsHbitmapHandle.ToInt32(), 0L);
        try { DeleteObject(WindowsHbitmapHandle); } catch (DllNotFoundException) { } // no gdi32 under Mono

        int retryCount = 0;
        // Polls at most three times, 15 ms apart (about 45 ms in all), for the plate list to fill
        // before treating the image as having no plate.
        while ((StaticLPREngine.Plates.Count == 0) && (retryCount < 3))
        {
          retryCount++;
          Thread.Sleep(15);
        }

        if (StaticLPREngine.Plates.Count > 0)
        {
          DTKANPRLib.PlateCollection plates = StaticLPREngine.Plates;

          for (int platesIndex = 0; platesIndex < plates.Count; platesIndex++)
          {
            DTKANPRLib.IPlate plate = plates[platesIndex];

            // The plate's data is read into the result before the COM object is released; FrameID
            // comes from the plate's customData cast to int.
            PlateResult result = new PlateResult(plate, Config, imageFrame);
            result.FrameID = (int)plate.customData;
            result.DetectionFrame = imageFrame;
            result.DetectionTime = frame.TimeStamp;
            if (Marshal.IsComObject(plate))
              Marshal.ReleaseComObject(plate);
            plate = null;

            // Plates that fail IsValidPlate are dropped without any event.
            if (IsValidPlate(result))
            {
              // When the frame carries an earlier result, that object is filled with this plate's
              // text, outline, box and confidence and fired instead. With several valid plates it
              // is overwritten and fired once per plate.
              if (frame.PreviousDetectionResult != null)
              {
                frame.PreviousDetectionResult.NumberPlate = result.NumberPlate;
                frame.PreviousDetectionResult.NumberPlatePolygon = result.NumberPlatePolygon;
                frame.PreviousDetectionResult.NumberPlateBoundingBox = result.NumberPlateBoundingBox;
                frame.PreviousDetectionResult.NoNumberPlateFound = false;
                frame.PreviousDetectionResult.ConfidenceLevel = result.ConfidenceLevel;
                Fire_NewDetectionResult(frame.PreviousDetectionResult);
              }
              else
              {
                string DebugPlate = result.NumberPlate;
                Fire_NewDetectionResult(result);
              }
            }
          }
        }
        else
        {
          // Only an empty plate list gives this event; plates that all fail validation give none.
          PlateResult result = new PlateResult(Config, imageFrame, frame.TimeStamp);
          result.NumberPlate = "<UNKNOWN>";
          result.DetectionResultType = DetectionResult.DetectionResultTypeEnum.LPRUnknownPlate;
          string DebugPlate = result.NumberPlate;
          Fire_NewDetectionResult(result);
        }
      }

      // Runs for every non-null frame that reaches here, with or without an image, so the frame is
      // reset and handed back.
      frame.Reset();
      ReleaseFrame(frame);
    }

    protected override void ThreadStarting()
    {
    }

    protected override void IdleProcessing()
    { }

    protected override void InternalUpdateConfig()
    {
      if (Config == null)
        return;

      if (StaticLPREngine == null)
        return;

      // The update flag is cleared only once both Config and the engine exist, so a call made too
      // early leaves it set.
      _updateConfig = false;
      DroppedFrames = 0;

      if (StaticLPREngine != null)
      {
        StaticLPREngine.SetCountryCode(Config.LPRConfig.CountryCode);
        StaticLPREngine.RotateAngle = Config.LPRConfig.RotationAngle;
        StaticLPREngine.Deinterlace = Config.LPRConfig.DeinterlaceVideo;
        StaticLPREngine.DeinterlacedSource = Config.LPRConfig.VideoIsDeinterlaced;
        StaticLPREngine.DeviationAngle = Config.LPRConfig.DeviationAngle;
        StaticLPREngine.Fps = Config.LPRConfig.FramesPerSecond;
        StaticLPREngine.MaxCharHeight = Config.LPRConfig.MaximumCharacterHeight;
        StaticLPREngine.MinCharHeight = Config.LPRConfig.MinimumCharacterHeight;
        StaticLPREngine.MotionDetectionTriggering = Config.LPRConfig.MotionDetection;
        // PM_Mode3 is the default; the switch below replaces it only for the five names it knows,
        // compared in lower case.
        StaticLPREngine.PreciseMode = PreciseModeEnum.PM_Mode3;
        // Both flags give PCS_All, one flag gives that colour scheme, and neither gives
        // PCS_Unknown.
        if (Config.LPRConfig.BlackOnWhite && Config.LPRConfig.WhiteOnBlack)
          StaticLPREngine.PlateColorSchema = PlateColorSchemaEnum.PCS_All;
        else if (Config.LPRConfig.BlackOnWhite && !Config.LPRConfig.WhiteOnBlack)
          StaticLPREngine.PlateColorSchema = PlateColorSchemaEnum.PCS_BlackOnWhite;
        else if (!Config.LPRConfig.BlackOnWhite && Config.LPRConfig.WhiteOnBlack)
          StaticLPREngine.PlateColorSchema = PlateColorSchemaEnum.PCS_WhiteOnBlack;
        else
          StaticLPREngine.PlateColorSchema = PlateColorSchemaEnum.PCS_Unknown;

        switch (Config.LPRConfig.PrecisionMode.ToLower())
        {
          case "normal":
            StaticLPREngine.PreciseMode = PreciseModeEnum.PM_Normal;
            break;
          case "mode 1":
            StaticLPREngine.PreciseMode = PreciseModeEnum.PM_Mode1;
            break;
          case "mode 2":
            StaticLPREngine.PreciseMode = PreciseModeEnum.PM_Mode2;
            break;
          case "mode 3":
            StaticLPREngine.PreciseMode = PreciseModeEnum.PM_Mode3;
            break;
          case "night":
            StaticLPREngine.PreciseMode = PreciseModeEnum.PM_Night;
            break;
        }
        // Unrecognised contrast names fall back to ICL_Unknown, unlike precision mode, which keeps
        // PM_Mode3.
        switch (Config.LPRConfig.ContrastLevel.ToLower())
        {
          case "low":
            StaticLPREngine.ContrastLevel = ImageContrastLevelEnum.ICL_Low;
            break;
          case "medium":
            StaticLPREngine.ContrastLevel = ImageContrastLevelEnum.ICL_Medium;
            break;
          case "high":
            StaticLPREngine.ContrastLevel = ImageContrastLevelEnum.ICL_High;
            break;
          default:
            StaticLPREngine.ContrastLevel = ImageContrastLevelEnum.ICL_Unknown;
            break;
        }
      }
      // Raised only after a full update, once all engine settings have been applied.
      bUpdateDetectionRegion = true;
    }

  }
}
