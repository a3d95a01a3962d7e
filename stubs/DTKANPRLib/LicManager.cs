// Stand-in for the DTK plate engine's licence manager (DTKANPRLib): the licensed native engine is
// not in the repo. It answers unlicensed: no key is accepted, the runtime expiry is the empty COM
// date (1899-12-30), the licence record is empty and online activation is unavailable. Only a
// test's own call to SetLicensedForTests(true) makes it answer licensed (no expiry).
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
        private static volatile bool licensedForTests;

        /// <summary>For tests only: every licence manager then answers licensed.</summary>
        public static void SetLicensedForTests(bool licensed)
        {
            licensedForTests = licensed;
        }

        public bool IsLicensed
        {
            get { return licensedForTests; }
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
            return licensedForTests ? DateTime.MaxValue : new DateTime(1899, 12, 30);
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
