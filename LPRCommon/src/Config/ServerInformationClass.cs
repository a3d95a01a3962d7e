/*
 * Collects a snapshot of the host machine's identity, processor, operating system and logical
 * disks, and carries it in fields that round-trip through XML. A caller constructs an instance,
 * calls GatherData to fill it from Environment and three WMI queries, then passes it to ToXML; the
 * receiving side rebuilds it with FromXML. GatherData reads every WMI property through GetString,
 * so missing values become empty strings rather than nulls. Each query runs in its own try block.
 * A failure in one query leaves that section's fields as they were, the other sections still fill,
 * and the error goes to both the program log and the Windows Application event log.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Xml;
using System.Management;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.Config
{
    /// <summary>
    /// Marked Serializable and built only from public fields and lists, so XmlSerializer writes
    /// each field as its own element, and numeric WMI values such as clock speed keep the exact
    /// text WMI returned.
    /// </summary>
    [Serializable]
    public class ServerInformationClass
    {
        public string ComputerName;
        public string DomainName;
        public string Username;

        public string CPU_Manufacturer;
        public string CPU_Name;
        public string CPU_Description;
        public string CPU_ProcessorID;
        public string CPU_Architecture;
        public string CPU_AddressWidth;
        public string CPU_NumberOfCores;
        public string CPU_DataWidth;
        public string CPU_Family;
        public string CPU_MaxClockSpeed;

        public string OS_Caption;
        public string OS_Version;
        public string OS_BuildNumber;
        public string OS_BuildType;
        public string OS_OSProductSuite;
        public string OS_OSArchitecture;
        public string OS_OSType;
        public string OS_OtherTypeDescription;
        public string OS_ServicePackMajorVersion;

        /// <summary>
        /// GatherData never sets this field, so it stays empty unless a caller fills it.
        /// </summary>
        public string LPR_Server_CameraCount;

        public List<NetworkInterfaceClass> NetworkInterfaces;
        public List<DiskDriveClass> DiskDrives;

        /// <summary>
        /// Starts every string empty so that an instance serialized before GatherData still writes
        /// its elements. DomainName and Username are not set here and stay null until GatherData
        /// runs, so XmlSerializer omits them.
        /// </summary>
        public ServerInformationClass()
        {
            ComputerName = "";
            CPU_Manufacturer = "";
            CPU_Name = "";
            CPU_Description = "";
            CPU_ProcessorID = "";
            CPU_Architecture = "";
            CPU_AddressWidth = "";
            CPU_NumberOfCores = "";
            CPU_DataWidth = "";
            CPU_Family = "";
            CPU_MaxClockSpeed = "";
            OS_Caption = "";
            OS_Version = "";
            OS_BuildNumber = "";
            OS_BuildType = "";
            OS_OSProductSuite = "";
            OS_OSArchitecture = "";
            OS_OSType = "";
            OS_OtherTypeDescription = "";
            OS_ServicePackMajorVersion = "";
            LPR_Server_CameraCount = "";
            NetworkInterfaces = new List<NetworkInterfaceClass>();
            DiskDrives = new List<DiskDriveClass>();
        }

        public void GatherData()
        {
            // Machine, domain and user names come from Environment outside any try block, so they
            // are set even when every WMI query fails.
            ComputerName = Environment.MachineName;
            DomainName = Environment.UserDomainName;
            Username = Environment.UserName;
            try
            {
                ManagementObjectSearcher result1 = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");
                // Win32_Processor returns one object per processor, and each pass overwrites the
                // CPU fields, so on a multi-socket machine the fields describe the last processor
                // enumerated.
                foreach (ManagementObject obj in result1.Get())
                {
                    this.CPU_Manufacturer = this.GetString(obj, "Manufacturer");
                    this.CPU_Name = this.GetString(obj, "Name");
                    this.CPU_Description = this.GetString(obj, "Description");
                    this.CPU_ProcessorID = this.GetString(obj, "ProcessorID");
                    this.CPU_Architecture = this.GetString(obj, "Architecture");
                    this.CPU_AddressWidth = this.GetString(obj, "AddressWidth");
                    this.CPU_NumberOfCores = this.GetString(obj, "NumberOfCores");
                    this.CPU_DataWidth = this.GetString(obj, "DataWidth");
                    this.CPU_Family = this.GetString(obj, "Family");
                    this.CPU_MaxClockSpeed = this.GetString(obj, "MaxClockSpeed");
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error gathering system data: " + ex.Message, ex);
                using (System.Diagnostics.EventLog evt = new System.Diagnostics.EventLog("Application"))
                {
                    evt.Source = "DataServer";
                    evt.WriteEntry("ServerInformationClass Error:Processor Detection:" + ex.ToString(), EventLogEntryType.Error, 101, 100);
                }
            }


            try
            {
                ManagementObjectSearcher result1 = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
                foreach (ManagementObject obj in result1.Get())
                {
                    this.OS_Caption = this.GetString(obj, "Caption");
                    this.OS_Version = this.GetString(obj, "Version");
                    this.OS_BuildNumber = this.GetString(obj, "BuildNumber");
                    this.OS_BuildType = this.GetString(obj, "BuildType");
                    this.OS_OSProductSuite = this.GetString(obj, "OSProductSuite");
                    this.OS_OSArchitecture = this.GetString(obj, "OSArchitecture");
                    this.OS_OSType = this.GetString(obj, "OSType");
                    this.OS_OtherTypeDescription = this.GetString(obj, "OtherTypeDescription");
                    // The major and minor service-pack numbers are joined with a dot, so 3 and 0
                    // give "3.0"; when both are missing the result is just ".".
                    this.OS_ServicePackMajorVersion = this.GetString(obj, "ServicePackMajorVersion") + "." + this.GetString(obj, "ServicePackMinorVersion");
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error gathering system data: " + ex.Message, ex);
                using (System.Diagnostics.EventLog evt = new System.Diagnostics.EventLog("Application"))
                {
                    evt.Source = "DataServer";
                    evt.WriteEntry("ServerInformationClass Error:Operating System Detection:" + ex.ToString(), EventLogEntryType.Error, 101, 100);
                }
            }

            try
            {
                // Clearing first keeps repeated GatherData calls from appending duplicates; if the
                // query fails part way, the list keeps the disks added before the failure.
                DiskDrives.Clear();
                ManagementObjectSearcher result1 = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDisk");
                foreach (ManagementObject obj in result1.Get())
                {
                    DiskDriveClass disk = new DiskDriveClass();
                    disk.Name = this.GetString(obj, "Name");
                    disk.Description = this.GetString(obj, "Description");
                    // Size and FreeSpace keep WMI's text form, and each is empty when WMI reports
                    // no value for that drive.
                    disk.Size = this.GetString(obj, "Size");
                    disk.FreeSpace = this.GetString(obj, "FreeSpace");

                    DiskDrives.Add(disk);
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error gathering system data: " + ex.Message, ex);
                using (System.Diagnostics.EventLog evt = new System.Diagnostics.EventLog("Application"))
                {
                    evt.Source = "DataServer";
                    evt.WriteEntry("ServerInformationClass Error:Logical Disk:" + ex.ToString(), EventLogEntryType.Error, 101, 100);
                }
            }
        }

        /// <summary>
        /// Reads one property from a WMI object and returns its ToString text, or an empty string
        /// when the property value is null, so callers never receive null.
        /// </summary>
        protected string GetString(ManagementObject obj, string parameter)
        {
            string strRet = "";
            if (obj[parameter] != null)
            {
                strRet = obj[parameter].ToString();
            }
            return strRet;
        }

        /// <summary>
        /// Serializes to indented UTF-16 XML in a memory stream and returns it as a string, using
        /// serverinfo.GetType() so a derived instance is written as its own type. The stream is
        /// rewound to zero so ReadToEnd returns the whole document. The writer is closed only after
        /// the read, because closing it also closes the stream.
        /// </summary>
        public static string ToXML(ServerInformationClass serverinfo)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            System.Xml.XmlTextWriter xw = new System.Xml.XmlTextWriter(ms, Encoding.Unicode);

            xw.Formatting = System.Xml.Formatting.Indented;

            System.Xml.Serialization.XmlSerializer xmlser = new System.Xml.Serialization.XmlSerializer(serverinfo.GetType());
            xmlser.Serialize(xw, serverinfo);
            ms.Position = 0;

            string strRet = (new System.IO.StreamReader(ms)).ReadToEnd();
            xw.Close();
            return strRet;
        }

        /// <summary>
        /// Rebuilds an instance from XML produced by ToXML. XmlSerializer runs the constructor
        /// first, so lists and strings absent from the XML keep their constructor defaults, and
        /// malformed XML throws InvalidOperationException.
        /// </summary>
        public static ServerInformationClass FromXML(string XML)
        {
            ServerInformationClass s;

            using (System.IO.TextReader reader = new System.IO.StringReader(XML))
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(ServerInformationClass));
                s = (ServerInformationClass)serializer.Deserialize(reader);
            }

            return s;
        }
    }
}
