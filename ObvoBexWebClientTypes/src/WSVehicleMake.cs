/*
 * Pairs one vehicle make with its model names, and derives from WSDBObject.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class WSVehicleMake : WSDBObject
    {

        [JsonProperty(PropertyName = "Make", Required = Required.Always)]
        public string Make { get; set; }

        [JsonProperty(PropertyName = "Models", Required = Required.Always)]
        public List<string> Models { get; set; }


        /// <summary>
        /// Make stays null here, and as a Required.Always property it makes serialization throw
        /// until it is set.
        /// </summary>
        public WSVehicleMake ()
        {
            Models = new List<string>();


        }

        /// <summary>
        /// Copies models into a new list, so later changes to the array leave Models alone. A null
        /// array throws.
        /// </summary>
        public WSVehicleMake (string make, string[] models)
        {
            Make = make;
            Models = new List<string>(models);
        }
    }
}
