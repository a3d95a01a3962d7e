/*
 * Defines the body posted for each plate read. Opt-in serialization writes only the attributed
 * properties, under their lowercase names. Required.Always makes Json.NET reject a null string or
 * a missing field, both when reading and when writing.
 */
using Newtonsoft.Json;
using System;

namespace LPRCommon.CentralDatabase.VOIManagement.ITS
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class JSONPlateRead
    {
        [JsonProperty(PropertyName = "locationid", Required = Required.Always)]
        public string LocationID { get; set; }

		[JsonProperty(PropertyName = "deviceid", Required = Required.Always)]
		public string DeviceID { get; set; }

		[JsonProperty(PropertyName = "devicename", Required = Required.Always)]
		public string DeviceName { get; set; }

		[JsonProperty(PropertyName = "devicetype", Required = Required.Always)]
		public string DeviceType { get; set; }

		[JsonProperty(PropertyName = "latitude", Required = Required.Always)]
		public double Latitude { get; set; }

		[JsonProperty(PropertyName = "longitude", Required = Required.Always)]
		public double Longitude { get; set; }

		[JsonProperty(PropertyName = "detectiontime", Required = Required.Always)]
		public DateTime DetectionTime { get; set; }

        [JsonProperty(PropertyName = "registrationnumber", Required = Required.Always)]
        public string RegistrationNumber { get; set; }

		[JsonProperty(PropertyName = "detectionid", Required = Required.Always)]
		public long DetectionID { get; set; }

        /// <summary>
        /// DeviceType starts as "lpr", so a read built without setting it still carries a value for
        /// that required field.
        /// </summary>
        public JSONPlateRead()
        {
            DeviceType = "lpr";
        }

	}
}
