/*
 * Holds connection details and level and resident filter flags for one remote VOI list source,
 * with defaults set in the constructor. L5 to L10 and Levels are marked OptionalField, so binary
 * data saved without them still deserializes. Because the constructor does not run during binary
 * deserialization, those members are then left at their type defaults (false or null) rather than
 * the constructor values.
 */
using System;
using System.Collections.Generic;

namespace LPRCommon.Config
{
    public class RemoteVOIListSiteConfig
    {
        public String Name;
        public String Description;
        public String Server;
        public String Username;
        public String Password;
        public Int32 Port;
        public bool L1;
        public bool L2;
        public bool L3;
        public bool L4;
        [System.Runtime.Serialization.OptionalField]
        public bool L5;
        [System.Runtime.Serialization.OptionalField]
        public bool L6;
        [System.Runtime.Serialization.OptionalField]
        public bool L7;
        [System.Runtime.Serialization.OptionalField]
        public bool L8;
        [System.Runtime.Serialization.OptionalField]
        public bool L9;
        [System.Runtime.Serialization.OptionalField]
        public bool L10;
        [System.Runtime.Serialization.OptionalField]
        public List<int> Levels;
        public bool Residents;

        public DateTime LastUpdate;
        public String LastUpdateStatus;
        public Int32 UpdateFrequencyInMinutes;
        public Guid GuidID;
        
        public RemoteVOIListSiteConfig()
        {
            Name = "";
            Description = "";
            Server = "";
            Username = "";
            Password = "";
            // Default port used when nothing else is configured.
            Port = 6280;
            Levels = new List<int>();
            L1 = true;
            L2 = true;
            L3 = false;
            L4 = false;
            L5 = false;
            L6 = false;
            L7 = false;
            L8 = false;
            L9 = false;
            L10 = false;
            Residents = false;
            // DateTime.MinValue together with the "Unknown" status is the starting state before
            // any update result has been recorded.
            LastUpdate = DateTime.MinValue;
            LastUpdateStatus = "Unknown";
            UpdateFrequencyInMinutes = 15;
            // Every constructed instance gets a new GUID, so two configs created separately never
            // share an ID.
            GuidID = System.Guid.NewGuid();
        }

    }
}
