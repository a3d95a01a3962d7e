/*
 * Message envelopes for talking to the central database. CDBCommunicationPacket and DSPacketHeader
 * each carry a command, a session token, a message number and a payload string, while JSONObj
 * supplies an ObjectType label that is never written to JSON.
 */
using System;
using LPRCommon.CentralDatabase.Database;
using ObvoBex.WebClient.Types;
using Newtonsoft.Json;
using VRCLibrary.NET;

namespace LPRCommon.CentralDatabase.Types
{

    [JsonObject(MemberSerialization.OptIn)]
    public class JSONObj
    {

        [JsonIgnore]
        public String ObjectType = "<unknown>";

    }


    [Serializable]
    public class CDBCommunicationPacket
    {

        /// <summary>
        /// These are plain public fields with no JsonObject attribute, so Json.NET writes every
        /// field here, including PayloadType, under its own member name.
        /// </summary>
        public String Command;
        public String Token;
        public Int32 MessageID;
        public String Payload;
        public String PayloadType;

    }

    [JsonObject(MemberSerialization.OptIn)]
    public class DSPacketHeader
    {

        /// <summary>
        /// Only command is required. The payload is a string, so a structured body travels as JSON
        /// text inside it and must be parsed in a second step.
        /// </summary>
        [JsonProperty (PropertyName = "command", Required = Required.Always)]
        public String Command { get; set; }

        [JsonProperty (PropertyName = "token", Required = Required.Default)]
        public String Token { get; set; }

        [JsonProperty (PropertyName = "messageid", Required = Required.Default)]
        public Int32 MessageID { get; set; }

        [JsonProperty (PropertyName = "payload", Required = Required.Default)]
        public String Payload { get; set; }

   }

    

}
