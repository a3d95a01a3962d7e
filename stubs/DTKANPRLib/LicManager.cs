// Stand-in for the DTK plate engine's licence manager (DTKANPRLib): the licensed native engine is
// not in the repo. It always answers unlicensed: no key is accepted, the runtime expiry is the
// empty COM date (1899-12-30), the licence record is empty and online activation is unavailable.
using System;

namespace DTKANPRLib
{
    public interface LicManager
    {
        bool IsLicensed { get; }
        LicenseTypeEnum LicenseType { get; }
        void AddLicenseKey(string key);
        DateTime GetRuntimeLicenseExpDate();
        void GetXValue(int id, ref string value);
        string RequestTrialLicenseKey();
        void ActivateLicenseOnline(string key, ref string error);
    }

    public class LicManagerClass : LicManager
    {
        public bool IsLicensed
        {
            get { return false; }
        }

        public LicenseTypeEnum LicenseType
        {
            get { return LicenseTypeEnum.LT_Undefined; }
        }

        /// <summary>Keys are not checked by the stand-in, so none is accepted.</summary>
        public void AddLicenseKey(string key)
        {
        }

        public DateTime GetRuntimeLicenseExpDate()
        {
            return new DateTime(1899, 12, 30);
        }

        /// <summary>No licence record exists, so every value is empty.</summary>
        public void GetXValue(int id, ref string value)
        {
            value = "";
        }

        public string RequestTrialLicenseKey()
        {
            return "";
        }

        public void ActivateLicenseOnline(string key, ref string error)
        {
            error = "Licence activation is not available: the DTK plate engine is not installed.";
        }
    }
}
