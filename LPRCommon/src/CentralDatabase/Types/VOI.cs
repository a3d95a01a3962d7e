/*
 * Models a watched vehicle record exchanged with the central database: plate, status, description,
 * crime and resident details, expiry and verification states, attachments and owning database. It
 * also supplies a 24-bit plate hash that first folds look-alike characters together, so plates
 * read as one another produce the same value. LevelString renders the numeric access levels for
 * display.
 */
using ObvoBex.WebClient.Types;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class VOI : WSDBObject
    {
        /// <summary>
        /// These labels are static fields rather than constants, so any code can reassign them at
        /// run time.
        /// </summary>
        public static string PS_ORIGINAL = "Original";
        public static string PS_FALSE = "False";
        public static string PS_CLONED = "Cloned";
        public static string PS_UNREGISTERED = "Unregistered";
        public static string PS_UNKNOWN = "Unknown";

        [JsonProperty(PropertyName = "CreationDate", Required = Required.Default)]
        public DateTime CreationDate { get; set; }

        [JsonProperty(PropertyName = "CreatorID", Required = Required.Default)]
        public Int64 CreatorID { get; set; }

        [JsonProperty(PropertyName = "NumberPlate", Required = Required.Always)]
        public string NumberPlate { get; set; }

        /// <summary>
        /// The setter is protected, so outside callers cannot overwrite it; the static hash method
        /// returns its value and does not store it here.
        /// </summary>
        [JsonProperty(PropertyName = "HashedNumberPlate", Required = Required.Default)]
        public string HashedNumberPlate { get; protected set; }

        /// <summary>
        /// Groups of look-alike characters. The groups share no character, so each character maps
        /// to the first of its own group regardless of group order.
        /// </summary>
        private static string[] mixups = new string[]
        {
            "OD0Q",
            "I1",
            "S5",
            "VY",
            "38B",
            "2Z",
            "EF",
            "GC",
            "HMNW"
        };

        /// <summary>
        /// Copies the plate with every grouped character swapped for its group's first one, while
        /// other characters, including lower-case letters, pass through unchanged. For example, 8O5
        /// becomes 3OS, and ABI and AB1 both become A3I. A null plate throws when enumerated.
        /// Contains with a char argument comes from System.Linq.
        /// </summary>
        protected static string merge_ambiguous_characters(string plate)
        {
            string plate_second = "";

            foreach (char c in plate)
            {
                Int16 i;
                string group;
                char c2;

                c2 = c;

                for (i = 0; i < mixups.Length; i++)
                {
                    group = mixups[i];

                    if (group.Contains(c2))
                    {
                        c2 = group.ToCharArray()[0];
                    }
                }

                plate_second = plate_second + c2.ToString();
            }

            return plate_second;

        }

        [JsonProperty(PropertyName = "PlateStatus", Required = Required.Default)]
        public string PlateStatus { get; set; }

        [JsonProperty(PropertyName = "Make", Required = Required.Default)]
        public string Make { get; set; }

        [JsonProperty(PropertyName = "Model", Required = Required.Default)]
        public string Model { get; set; }

        [JsonProperty(PropertyName = "Color", Required = Required.Default)]
        public string Color { get; set; }

        [JsonProperty(PropertyName = "VehicleFeatures", Required = Required.Default)]
        public string VehicleFeatures { get; set; }

        [JsonProperty(PropertyName = "IgnoreVehicleFeatures", Required = Required.Default)]
        public string IgnoreVehicleFeatures { get; set; }

        [JsonProperty(PropertyName = "VehicleType", Required = Required.Default)]
        public string VehicleType { get; set; }

        [JsonProperty(PropertyName = "VehicleGUID", Required = Required.Default)]
        public string VehicleGUID { get; set; }

        [JsonProperty(PropertyName = "Levels", Required = Required.Default)]
        public List<int> Levels { get; set; }

        [JsonProperty(PropertyName = "CrimeDetails", Required = Required.Default)]
        public VOICrimeDetails CrimeDetails { get; set; }

        [JsonProperty(PropertyName = "ResidentDetails", Required = Required.Default)]
        public VOIResidentDetails ResidentDetails { get; set; }

        [JsonProperty(PropertyName = "Notes", Required = Required.Default)]
        public string Notes { get; set; }

        [JsonProperty(PropertyName = "SecondaryEmail", Required = Required.Default)]
        public string SecondaryEmail { get; set; }

        [JsonProperty(PropertyName = "PrimaryEmail", Required = Required.Default)]
        public string PrimaryEmail { get; set; }

        [JsonProperty(PropertyName = "DataSource", Required = Required.Default)]
        public string DataSource { get; set; }

        [JsonProperty(PropertyName = "ExpiryDate", Required = Required.Default)]
        public DateTime ExpiryDate { get; set; }

        /// <summary>
        /// This is a public field rather than a property; opt-in serialisation still includes it
        /// because of the attribute.
        /// </summary>
        [JsonProperty(PropertyName = "ExpiryReason", Required = Required.Default)]
        public string ExpiryReason;

        [JsonProperty(PropertyName = "VehicleVerificationStatusAfterExpiry", Required = Required.Default)]
        public WSDefaults.VOIVerificationStatesEnum VehicleVerificationStatusAfterExpiry { get; set; }

        [JsonProperty(PropertyName = "VehicleCategory", Required = Required.Default)]
        public string VehicleCategory { get; set; }

        [JsonProperty(PropertyName = "VehicleVerificationStatus", Required = Required.Default)]
        public WSDefaults.VOIVerificationStatesEnum VehicleVerificationStatus { get; set; }

        [JsonProperty(PropertyName = "AttachmentIDs", Required = Required.Default)]
        public List<Int64> AttachmentIDs { get; set; }

        [JsonProperty(PropertyName = "VOIDatabaseGUID", Required = Required.Default)]
        public string VOIDatabaseGUID { get; set; }

        [JsonProperty(PropertyName = "VOIDatabaseName", Required = Required.Default)]
        public string VOIDatabaseName { get; set; }

        /// <summary>
        /// Extra JSON kept with the record; the attachment handling stores a UniqueIDClass or the
        /// list of attachments added here.
        /// </summary>
        [JsonProperty(PropertyName = "AdditionalData", Required = Required.Default)]
        public string AdditionalData { get; set; }

        /// <summary>
        /// Lists start empty, ExpiryDate starts at the WSDefaults unset marker, and CreationDate
        /// starts at local time. A new vehicle is unverified, and its after-expiry status defaults
        /// to verified.
        /// </summary>
        public VOI()
        {
            Levels = new List<int>();
            ExpiryDate = WSDefaults.UNSET_DATETIME;
            CreationDate = System.DateTime.Now;
            VehicleVerificationStatus = WSDefaults.VOIVerificationStatesEnum.Unknown;
            VehicleVerificationStatusAfterExpiry = WSDefaults.VOIVerificationStatesEnum.Verified;
            AttachmentIDs = new List<long>();
        }

        /// <summary>
        /// Joins the levels with commas in list order. The resident and unicode values from
        /// FileVaultLevelEnum are written as names, and any other level n becomes Ln, so the levels
        /// n then resident give Ln,Resident.
        /// </summary>
        public string LevelString()
        {
            string sRet = "";

            foreach (var l in Levels)
            {
                if(sRet.Length > 0)
                {
                    sRet += ",";
                }

                if (l==(int)ObvoBex.WebClient.Types.WSDefaults.FileVaultLevelEnum.eRESIDENT)
                {
                    sRet += "Resident";
                }
                else
                {
                    if (l == (int)ObvoBex.WebClient.Types.WSDefaults.FileVaultLevelEnum.eUNICODE)
                    {
                        sRet += "Unicode";
                    }
                    else
                    {
                        sRet += "L"+l;
                    }
                }
            }
            return sRet;
        }

        /// <summary>
        /// Folds look-alike characters first, then applies the add, shift and xor steps of Jenkins'
        /// one-at-a-time hash to each UTF-16 code unit. Sums wrap in the default unchecked context.
        /// The work uses 64-bit arithmetic, so its values need not match a 32-bit implementation.
        /// ABI and AB1 hash alike.
        /// </summary>
        public static ulong hash(string plate)
        {
            int numleft, i;
            ulong hash;

            string merged = merge_ambiguous_characters(plate);

            numleft = merged.Length;
            hash = 0;

            //String processing loop: add the value for this character
            for (i = 0; i < numleft; i++)
            {
                hash += merged[i];
                hash += hash << 10;
                hash ^= hash >> 6;
            }

            //Final bit twiddling 
            hash += (hash << 3);
            hash ^= (hash >> 11);
            hash += (hash << 15);

            // Keeps only the low 24 bits, giving values from 0 to 16777215; stored hashes must be
            // compared at this same width.
            return hash & 0xFFFFFF;
        }
    }
}
