/*
 * The client's settings, kept by Program and written to ClientConfig.ecfg with the XmlSerializer.
 * It holds the data server connection profiles and which of them is in use. Only LoadConfig swaps
 * the whole object; ServerLogin and the main form edit the profiles in place.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using LPRCommon.Config;

namespace DataServerClient
{
    [Serializable]
    public class ClientConfig
    {
        /// <summary>
        /// Every connection profile the user has set up, in the order ServerLogin lists them.
        /// </summary>
        public List<DataServerConnectionConfig> DataServers;

        /// <summary>
        /// Index into DataServers of the profile chosen at the last login.
        /// </summary>
        public int CurrentDataserver;

        /// <summary>
        /// The chosen profile, or null when the index is outside the list. Not stored; it follows
        /// CurrentDataserver.
        /// </summary>
        [XmlIgnore]
        public DataServerConnectionConfig CurrentDataServerConfig
        {
            get
            {
                if (CurrentDataserver < 0 || CurrentDataserver >= DataServers.Count)
                {
                    return null;
                }
                return DataServers[CurrentDataserver];
            }
        }

        public ClientConfig()
        {
            DataServers = new List<DataServerConnectionConfig>();
            CurrentDataserver = 0;
        }
    }
}
