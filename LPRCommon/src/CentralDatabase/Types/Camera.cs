/*
 * Data contracts for cameras and their stores, mapped to JSON by Json.NET with opt-in
 * serialization, so only members carrying a JsonProperty attribute are read or written. Camera
 * holds one camera's identity, location and flags, CameraList wraps a list of cameras under a
 * single required key, and DataStoreConfiguration adds a name and description to the WSDBObject
 * base.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using ObvoBex.WebClient;
using ObvoBex.WebClient.Types;
using Newtonsoft.Json;



namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Camera
    {

        /// <summary>
        /// ID and name use Required.Always, so deserializing JSON that lacks either key throws, and
        /// a Camera with a null Name cannot be serialized.
        /// </summary>
        [JsonProperty (PropertyName = "ID", Required = Required.Always)]
        public Int32 ID { get; set; }

        [JsonProperty (PropertyName = "name", Required = Required.Always)]
        public String Name { get; set; }

        [JsonProperty(PropertyName = "description", Required = Required.Default)]
        public String Description { get; set; }

        [JsonProperty(PropertyName = "address", Required = Required.Default)]
        public String Address { get; set; }

        /// <summary>
        /// Latitude and longitude are optional single-precision values, so a camera sent without
        /// them reads back at 0, 0.
        /// </summary>
        [JsonProperty(PropertyName = "latitude", Required = Required.Default)]
        public Single Latitude { get; set; }

        [JsonProperty(PropertyName = "longitude", Required = Required.Default)]
        public Single Longitude { get; set; }

        [JsonProperty(PropertyName = "sitedatabaseid", Required = Required.Default)]
        public Int64 SiteDatabaseID { get; set; }

        [JsonProperty(PropertyName = "deleted", Required = Required.Default)]
        public Boolean Deleted { get; set; }

        [JsonProperty (PropertyName = "lockedtolocation", Required = Required.Default)]
        public Boolean LockedToLocation { get; set; }

        [JsonProperty(PropertyName = "seldelorid", Required = Required.Default)]
        public String SeldelorID { get; set; }


        /// <summary>
        /// Both flags already default to false in C#; setting them here keeps a camera whose JSON
        /// omits these keys undeleted and not locked to its location.
        /// </summary>
        public Camera()
        {
            Deleted = false;
            LockedToLocation = false;

        }

    }

    [JsonObject(MemberSerialization.OptIn)]
    public class CameraList
    {

        [JsonProperty(PropertyName = "Cameras", Required = Required.Always)]
        public List<Camera> Cameras { get; set; }

        /// <summary>
        /// Starting with an empty list means a new CameraList serializes as an empty array rather
        /// than null, which the required Cameras key would reject.
        /// </summary>
        public CameraList()
        {
            Cameras = new List<Camera>();
        }

    }


    [JsonObject(MemberSerialization.OptIn)]
    public class DataStoreConfiguration : WSDBObject
    {

        [JsonProperty(PropertyName = "name", Required = Required.Always)]
        public String Name { get; set; }

        [JsonProperty(PropertyName = "description", Required = Required.Default)]
        public String Description { get; set; }

    }


    [JsonObject(MemberSerialization.OptIn)]
    public class DataStoreManagerConfiguration
    {



    }


}
