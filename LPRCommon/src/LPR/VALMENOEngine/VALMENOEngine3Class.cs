/*
 * Creates a still-image plate recognition engine through the DTKLPR native library and keeps it
 * only if its licence holds. GetLicenceExpiryDate turns the licence manager's expiry record into
 * the latest date it names. CreateStaticImageANPREngine relies on the runtime licence check first.
 * Only when that check fails does it fall back to VALMENOEngineClass's identical parser, and if both
 * say the licence has expired it destroys the engine and returns false.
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
  public class VALMENOEngine3Class
  {
    /// <summary>
    /// Returns DateTime.MinValue when no entry parses, which a caller comparing with the current
    /// time reads as expired.
    /// </summary>
    static public DateTime GetLicenceExpiryDate(LicManager lm)
    {
      DateTime exp = DateTime.MinValue;
      try
      {
        String licExpInfo = "";
        lm.GetXValue(8, ref licExpInfo);
        string[] defs = licExpInfo.Split('|');
        foreach (string def in defs)
        {
          string[] vals = def.Split(':');
          // Only entries with exactly three ':' fields count, and the third must be an integer day
          // count or int.Parse throws.
          if (vals.Length == 3)
          {
            int pid = int.Parse(vals[0]);
            string pname = vals[1];
            string expStr = "";
            int plicExpIn = int.Parse(vals[2]);

            if (plicExpIn > 0)
            {
              // Example: 9000 plus 30 is 9030, which splits into 24 years, 8 months (270 / 31) and
              // 22 days (270 - 248); the month can be 0 to 11 and the day 0 to 30.
              plicExpIn += 30;
              int years = plicExpIn / 365;
              int months = (plicExpIn - years * 365) / 31;
              int days = plicExpIn - (years * 365) - (months * 31);

              expStr = "20" + years.ToString() + "-" + months.ToString("d2") + "-" + days.ToString("d2");
            }

            // A month or day of 0, or the empty text left when the count is not positive, makes
            // ParseExact throw; the catch then ends the loop and the latest date found so far is
            // returned.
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

    [DllImport("DTKLPR.dll", CharSet = CharSet.Unicode)]
    private static extern int CreateANPREngine(ref DTKANPRLib.ANPREngine engine);

    [DllImport("DTKLPR.dll", CharSet = CharSet.Unicode)]
    private static extern int DestroyANPREngine(DTKANPRLib.ANPREngine engine);

    static public bool CreateStaticImageANPREngine(ref DTKANPRLib.ANPREngine VideoLPREngine)
    {
      try
      {
        if (CreateANPREngine(ref VideoLPREngine) != 0)
        {
          GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Unable to create ANPR engine");
          return false;
        }
        VideoLPREngine.Init(false);

        VideoLPREngine.LicenseManager.AddLicenseKey("YOUR-VALMENO-LICENSE-KEY");

        DateTime engLicExpDate = VideoLPREngine.LicenseManager.GetRuntimeLicenseExpDate();
        // The record is parsed only when the engine reports itself unlicensed and its runtime
        // expiry has already passed.
        if (!VideoLPREngine.LicenseManager.IsLicensed && engLicExpDate < DateTime.Now)
        {
          engLicExpDate = VALMENOEngineClass.GetLicenceExpiryDate(VideoLPREngine.LicenseManager);
          if (engLicExpDate < DateTime.Now)
          {
            DestroyANPREngine(VideoLPREngine);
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
