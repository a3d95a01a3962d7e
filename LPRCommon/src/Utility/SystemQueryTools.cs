/*
 * Reports the installed .NET Framework version as a double by reading the 32-bit registry view
 * under the NDP setup key. It first takes the v4 Release number from the Client and Full subkeys
 * and maps it to a version. Only when neither holds a Release value does it walk every version
 * subkey, parse their Version strings and keep the highest. Versions found are written to the
 * global error handler's log at Debug level, and parse failures at Error level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.Utility
{
    public class SystemQueryTools
    {
        public static double GetDotNetVersion()
        {
            List<string> dotNetVersions = new List<string>();

            // Both stay 0 when a subkey is missing, so a result of 0 below means neither v4 key
            // reported a Release value.
            int releaseKey = 0;
            int releaseKey2 = 0;
            using (RegistryKey registryKeyClient = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).
                     OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Client"))
            {
                using (RegistryKey registryKeyFull = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).
                        OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
                {
                    if (registryKeyClient != null)
                    {
                        // GetValue returns the default 0 when the key has no Release value.
                        releaseKey = (int)registryKeyClient.GetValue("Release", 0);
                    }

                    if (registryKeyFull != null)
                    {
                        releaseKey2 = (int)registryKeyFull.GetValue("Release", 0);
                    }
                    
                }
            }

            // The larger of the two Release numbers decides the result.
            int release = Math.Max(releaseKey, releaseKey2);
            double retValue = 0;
            // Any value at or above this threshold reports 4.8 without consulting the table.
            if (release >= 528049)
            {
                retValue = 4.8;
            }
            else
            {
                // Listed Release values map to fixed versions; for example, 461808 gives 4.72. A
                // nonzero value that is not listed leaves retValue at 0, and because release is
                // not 0 the fallback below is skipped as well.
                switch (release)
                {
                    case 378389:
                        retValue = 4.5;
                        break;
                    case 378675:
                    case 378758:
                        retValue = 4.51;
                        break;
                    case 379893:
                        retValue = 4.52;
                        break;
                    case 393295:
                    case 393297:
                        retValue = 4.6;
                        break;
                    case 394254:
                    case 394271:
                        retValue = 4.61;
                        break;
                    case 394802:
                    case 394806:
                        retValue = 4.62;
                        break;
                    case 460798:
                    case 460805:
                        retValue = 4.7;
                        break;
                    case 461308:
                    case 461310:
                        retValue = 4.71;
                        break;
                    case 461808:
                    case 461814:
                        retValue = 4.72;
                        break;
                    case 528049:
                    case 528040:
                        retValue = 4.8;
                        break;
                }

            }
            // Fallback for systems with no v4 Release value: scan each subkey under NDP whose name
            // starts with "v".
            if (release == 0)
            {
                using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).
                    OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\"))
                {
                    foreach (String versionKeyName in ndpKey.GetSubKeyNames())
                    {
                        if (versionKeyName.StartsWith("v"))
                        {

                            RegistryKey versionKey = ndpKey.OpenSubKey(versionKeyName);
                            String name = (String)versionKey.GetValue("Version", "");
                            String SP = versionKey.GetValue("SP", "").ToString();
                            String Install = versionKey.GetValue("Install", "").ToString();
                            // A version key without its own Version value is searched one level
                            // deeper, for example the Client and Full subkeys of a v4 entry.
                            if (name != "")
                            {
                                dotNetVersions.Add(name);
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, ".NET Version: " + name + " SP:" + SP + " Install: " + Install);
                            }
                            else
                            {
                                foreach (String subKeyName in versionKey.GetSubKeyNames())
                                {
                                    RegistryKey subKey = versionKey.OpenSubKey(subKeyName);
                                    name = (String)subKey.GetValue("Version", "");
                                    if (name != "")
                                    {
                                        dotNetVersions.Add(name);
                                        SP = subKey.GetValue("SP", "").ToString();
                                    }
                                }
                            }
                        }
                    }
                }

                // Only the first two parts count, so "3.5.30729" becomes 3 + 5/10 = 3.5. The
                // highest value across all entries wins.
                foreach(string Version in dotNetVersions)
                {
                    try
                    {
                        string[] splitVersion = Version.Split('.');
                        if(splitVersion.Length >= 2)
                        {
                            double tempVersion = Convert.ToInt32(splitVersion[0]) + ((double)Convert.ToInt32(splitVersion[1])/10);
                            retValue = tempVersion > retValue ? tempVersion : retValue;
                        }
                    }
                    catch(Exception ex)
                    {
                        // A non-numeric part makes Convert.ToInt32 throw; that entry is logged and
                        // skipped so the remaining ones are still compared.
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.ToString(), ex);
                    }
                }
                    
            }

            return retValue;
        }
    }
}
