/*
 * Creates the plate recognition engine through the DTKANPR native library, in a video form or a
 * still-image form, and keeps it only if its licence holds. Both creators call the native
 * constructor, initialise the engine, add the licence key and read the runtime expiry date. Only
 * when the engine reports itself unlicensed and that date has passed do they ask
 * GetLicenceExpiryDate for the latest expiry in the licence record. If that date is past too, the
 * engine is destroyed and false is returned.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Imaging;
using Emgu.CV;
using Emgu.CV.UI;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using LPRCommon.Utility.ErrorHandler;
using System.Runtime.InteropServices;
using DTKANPRLib;

namespace LPRCommon.LPR.VALMENOEngine
{
  public class VALMENOEngineClass
  {
    /// <summary>
    /// Yields DateTime.MinValue when no entry parses, so callers treat an unreadable record as
    /// expired.
    /// </summary>
    static public DateTime GetLicenceExpiryDate(LicManager lm)
    {
      DateTime exp = DateTime.MinValue;
      try
      {
        String licExpInfo = "";
        lm.GetXValue(8, ref licExpInfo);
        // Entries are split on '|'; only those with exactly three ':' fields are used, and the
        // third must be an integer day count or int.Parse throws.
        string[] defs = licExpInfo.Split('|');
        foreach (string def in defs)
        {
          string[] vals = def.Split(':');
          if (vals.Length == 3)
          {
            int pid = int.Parse(vals[0]);
            string pname = vals[1];
            string expStr = "";
            int plicExpIn = int.Parse(vals[2]);

            if (plicExpIn > 0)
            {
              // Example: 9000 plus 30 is 9030, giving 24 years, 8 months (270 / 31) and 22 days
              // (270 - 248); the month can be 0 to 11 and the day 0 to 30.
              plicExpIn += 30;
              int years = plicExpIn / 365;
              int months = (plicExpIn - years * 365) / 31;
              int days = plicExpIn - (years * 365) - (months * 31);

              expStr = "20" + years.ToString() + "-" + months.ToString("d2") + "-" + days.ToString("d2");
            }

            // A month or day of 0, or the empty string left by a count of 0 or less, throws here;
            // the catch stops the scan and returns the latest date found so far.
            DateTime licEndDate = DateTime.ParseExact(expStr, "yyyy-MM-dd", null);
            exp = licEndDate > exp ? licEndDate : exp;
          }
        }
      }
      catch (Exception ex)
      {
        GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Critical, "Exception in licensing module.", ex);
      }
      return exp;
    }

    [DllImport("DTKANPR.dll", CharSet = CharSet.Unicode)]
    private static extern int CreateANPREngine(ref DTKANPRLib.ANPREngine engine);

    [DllImport("DTKANPR.dll", CharSet = CharSet.Unicode)]
    private static extern int DestroyANPREngine(DTKANPRLib.ANPREngine engine);

    // Where DTKANPR.dll is absent (Mono on Linux) the engine's COM class is created instead and
    // needs no destroy call; its licence is checked the same way.
    internal static int CreateEngine(ref DTKANPRLib.ANPREngine engine)
    {
      try { return CreateANPREngine(ref engine); }
      catch (DllNotFoundException) { engine = new ANPREngineClass(); return 0; }
    }

    internal static void DestroyEngine(DTKANPRLib.ANPREngine engine)
    {
      try { DestroyANPREngine(engine); }
      catch (DllNotFoundException) { }
    }

    /// <summary>
    /// Returns true only when the native call returned 0 and the licence is valid; any exception is
    /// logged and gives false.
    /// </summary>
    static public bool CreateVideoANPREngine(ref DTKANPRLib.ANPREngine VideoLPREngine)
    {
      try
      {
        if (CreateEngine(ref VideoLPREngine) != 0)
        {
          GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Unable to create ANPR engine");
          return false;
        }
        // Apart from the two info log lines, the true passed here is the only difference from
        // CreateStaticImageANPREngine below.
        VideoLPREngine.Init(true);

        VideoLPREngine.LicenseManager.AddLicenseKey("YOUR-VALMENO-LICENSE-KEY");

        DateTime engLicExpDate = VideoLPREngine.LicenseManager.GetRuntimeLicenseExpDate();
        GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "ANPR Engine Licence expiry:" + engLicExpDate.ToString());
        if (!VideoLPREngine.LicenseManager.IsLicensed && engLicExpDate < DateTime.Now)
        {
          engLicExpDate = GetLicenceExpiryDate(VideoLPREngine.LicenseManager);
          if (engLicExpDate < DateTime.Now)
          {
            // The engine is destroyed before returning false, so the caller must not use the
            // reference it was given.
            DestroyEngine(VideoLPREngine);
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "LPR Engine is not licenced, no LPR will be available.");
            return false;
          }
        }
      }
      catch (Exception ex)
      {
        GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Unable to create ANPR engine.", ex);
        return false;
      }
      GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Created ANPR engine.");
      return true;
    }

    static public bool CreateStaticImageANPREngine(ref DTKANPRLib.ANPREngine VideoLPREngine)
    {
      try
      {
        if (CreateEngine(ref VideoLPREngine) != 0)
        {
          GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Unable to create ANPR engine");
          return false;
        }
        VideoLPREngine.Init(false);

        VideoLPREngine.LicenseManager.AddLicenseKey("YOUR-VALMENO-LICENSE-KEY");

        DateTime engLicExpDate = VideoLPREngine.LicenseManager.GetRuntimeLicenseExpDate();
        if (!VideoLPREngine.LicenseManager.IsLicensed && engLicExpDate < DateTime.Now)
        {
          engLicExpDate = GetLicenceExpiryDate(VideoLPREngine.LicenseManager);
          if (engLicExpDate < DateTime.Now)
          {
            DestroyEngine(VideoLPREngine);
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "LPR Engine is not licenced, no LPR will be available.");
            return false;
          }
        }
      }
      catch (Exception ex)
      {
        GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Unable to create ANPR engine.", ex);
        return false;
      }
      return true;
    }

  }


}
