/*
 * Defines the serializable records of a plate watch list. VehicleOfInterest holds a flagged
 * vehicle's details and its alert levels, with an optional VehicleOfInterestAnnotation whose
 * replacement levels take precedence over them in IsLevel and LevelString. The annotation can also
 * exclude the vehicle from notifications. IgnoreVehicle is a separate record for a plate to skip.
 * EncryptePlate maps a plate to a fixed-length MD5 hex digest.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;


namespace LPRCommon.Alerts
{
    [Serializable]
    public class VehicleOfInterestAnnotation
    {
        public bool ExcludeFromNotification;
        /// <summary>
        /// When this list is non-null and non-empty, IsLevel and LevelString use it in place of the
        /// vehicle's own Levels rather than adding to them.
        /// </summary>
        public List<int> ReplacementLevels;
        public String Comments;

        public VehicleOfInterestAnnotation() { }
    }

    [Serializable]
    public class IgnoreVehicle
    {
        public long DatabaseID;
        public string NumberPlate;

        public long UserID;
        public string Reason;              
        public DateTime UpdateTime;       
        public string OriginalSourceJSON;
        public bool DeleteRecord;

        public IgnoreVehicle()
        {
            DeleteRecord = false;
            DatabaseID = -1;
            OriginalSourceJSON = "";
        }
    }


    [Serializable]
    public class VehicleOfInterest
    {
        /// <summary>
        /// A single MD5 instance is created once and shared by every EncryptePlate call.
        /// </summary>
        public static MD5 MD5Hash = MD5.Create();
        /// <summary>
        /// Hashes the UTF-8 bytes of the plate repeated three times, so "AB" hashes "ABABAB". Each
        /// of the 16 digest bytes becomes two lowercase hex digits, giving a 32-character result
        /// that is the same for equal input.
        /// </summary>
        public static String EncryptePlate(String plate)
        {
            String salt = plate + plate;
            salt += plate;
            byte[] data;
            lock (MD5Hash)
            {
                data = MD5Hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(salt));
            }
            StringBuilder sBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }
            return sBuilder.ToString();
        }

        protected List<VehicleOfInterest> AlternateEntries;
        public long DatabaseID;

        public String NumberPlate;
        public String Make;
        public String Model;
        public String Colour;
        public String VehicleFeatures;
        public int Version;
        public String SiteName;
        public String SMSAlert;
        public String StatusCode;
        public String DateOfOffence;
        public String CaseNo;
        public String IOContact;
        public String CapturedBy;
        public long CapturedByID;
        public String ReportedBy;
        public String DataSource;
        public String ShortDescription;
        public String Notes;
        public String SecondaryEmail;
        public String PrimaryEmail;
        public DateTime DateCaptured;
        public String VehicleType;
        public String CrimeType;
        public String PlateStatus;
        public Boolean Deleted;
        public String ListName;

        public String VehicleGUID;

        
        public VehicleOfInterestAnnotation Annotation;

        //Resident data
        [OptionalField]
        public String ResidentFirstName;
        [OptionalField]
        public String ResidentSurname;
        [OptionalField]
        public String ResidentAddress;
        [OptionalField]
        public String ResidentTelephone;
        [OptionalField]
        public String ResidentCellphone;

        [OptionalField]
        public String JSONData;

        protected List<int> _Levels;
        /// <summary>
        /// Level is the single stored value that seeds Levels when _Levels is null.
        /// </summary>
        public int Level; //save storage place, has to be updated with access to properties Levels below.
        public List<int> Levels
        {
            // On first access with no list, a non-zero Level becomes the only entry, so Level 3
            // yields [3] and Level 0 yields an empty list. The list is then cached.
            get
            {
                if (this._Levels == null)
                {
                    this._Levels = new List<int>();

                    if (this.Level != 0)
                    {
                        this._Levels.Add(this.Level);
                    }
                }
                return this._Levels;
            }
            set
            {
                // A null assignment is ignored, so the previous list stays.
                if (value != null)
                {
                    this._Levels = value;
                }
            }
        }

        /// <summary>
        /// Each new instance gets a fresh GUID, Version 1 and an empty Levels list. Because _Levels
        /// is already set here, the getter's fallback to Level applies only when _Levels is null by
        /// another route.
        /// </summary>
        public VehicleOfInterest()
        {
            Deleted = false;
            ListName = "LocalList";
            Guid newGuid = Guid.NewGuid();
            VehicleGUID = newGuid.ToString();
            Version = 1;
            Levels = new List<int>();
            AlternateEntries = new List<VehicleOfInterest>();
            SiteName = "";
        }
        public void AddAlternateEntries(VehicleOfInterest voi)
        {
            // Appends without checking for null or duplicates.
            AlternateEntries.Add(voi);
        }

        /// <summary>
        /// Joins the levels with commas, naming 49 "Resident" and 48 "Unicode" and writing others
        /// as "L" plus the number. With replacement levels present, they lead and the originals
        /// follow in brackets. For example, Levels [2,49] with replacements [1] gives "L1
        /// (L2,Resident)". In the replacement part only 49 has a name.
        /// </summary>
        public String LevelString()
        {
            String levelString = "";
            foreach (int level in Levels)
            {
                if (levelString.Length > 0)
                    levelString += ",";
                if (level == 49)
                    levelString += "Resident";
                else if (level == 48)
                    levelString += "Unicode";
                else
                    levelString += "L" + level;
            }

            if (Annotation != null && Annotation.ReplacementLevels != null && Annotation.ReplacementLevels.Count > 0)
            {
                String replacementString = "";
                foreach (int level in Annotation.ReplacementLevels)
                {
                    if (replacementString.Length > 0)
                        replacementString += ",";
                    if (level == 49)
                        replacementString += "Resident";
                    else
                        replacementString += "L" + level;
                }
                levelString = replacementString + " (" + levelString + ")";
            }
            return levelString;
        }


        /// <summary>
        /// Tests membership in the replacement levels when any exist, otherwise in Levels.
        /// </summary>
        public bool IsLevel(int level)
        {
            List<int> levels = this.Levels;
            if (Annotation != null && Annotation.ReplacementLevels != null && Annotation.ReplacementLevels.Count > 0)
            {
                levels = Annotation.ReplacementLevels;
            }

            foreach (int value in levels)
            {
                if (value == level)
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true if any listed level matches under the single-level rule. An empty list
        /// returns false.
        /// </summary>
        public bool IsLevel(List<int> levels)
        {
            foreach (int value in levels)
            {
                if (IsLevel(value))
                    return true;
            }
            return false;
        }


        /// <summary>
        /// A vehicle without an annotation is never excluded.
        /// </summary>
        public bool ExcludeFromNotifications()
        {
            if (this.Annotation == null)
                return false;

            return this.Annotation.ExcludeFromNotification;
        }
    }
}
