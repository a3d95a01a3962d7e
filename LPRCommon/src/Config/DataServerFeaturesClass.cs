/*
 * Serializable description of a data server's capabilities: free-form feature strings, per-bridge
 * configuration, an optional custom logo as JPEG bytes and a display name, plus a version check
 * over the feature strings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LPRCommon.Config
{
    [Serializable]
    public class DataServerFeaturesClass
    {
        public List<string> Features;
        /// <summary>
        /// Fields marked OptionalField may be missing from older serialized data; because the
        /// constructor does not run during binary deserialization, such fields then stay null
        /// instead of taking the values set below.
        /// </summary>
        [OptionalField]
        public List<BoschPOSBridgeConfig> BVMSBridgeConfig;
        [OptionalField]
        public byte[] CustomLogoJPG;
        [OptionalField]
        public string DataServerName;

        public DataServerFeaturesClass()
        {
            BVMSBridgeConfig = new List<BoschPOSBridgeConfig>();
            Features = new List<string>();
            DataServerName = "";

            CustomLogoJPG = null;
        }

        /// <summary>
        /// This method inspects the Features list to see if the version is less
        /// than the value provided as arguments. If a "version:" feature contains
        /// three values first, second, third
        /// it compares these against the values provided
        /// </summary>
        public bool IsLessThanVersion(int first, int second, int third)
        {
            // The last feature starting with "version", in any letter case, wins, and the text
            // after its first eight characters is parsed, so a shorter feature throws. Example:
            // "Version:2.3.15" gives 2003015 and the arguments (2, 4, 0) give 2004000, so the
            // result is true. With no such feature, or with fewer than three parts, the result
            // stays true; a non-numeric part throws FormatException.
            bool result = true;
            string vs = null;
            foreach (string feature in Features)
                if (feature.ToLower().StartsWith("version"))
                    vs = feature.Substring("version:".Length);

            if (vs != null)
            {
                string[] items = vs.Split('.');
                if (items.Length >= 3)
                {
                    Int64 myversion = (Int32.Parse(items[0]) * 1000000 + Int32.Parse(items[1]) * 1000 + Int32.Parse(items[2]));
                    Int64 providedversion = (first * 1000000 + second * 1000 + third);
                    result = (myversion < providedversion);
                }
            }

            return result;
        }
    }
}
