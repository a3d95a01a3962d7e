/*
 * Builds a list of vehicle makes and their models by fetching two JSON facet responses over HTTP
 * and merging them. The public GetVehicleMakeModels calls the protected overload twice, passing
 * the first result into the second, so both responses add to one list without duplicate makes or
 * models. Each successful parse also makes sure an "Unknown" make with "Trailer" and "Unknown"
 * models is present. A download or parsing failure is written to the console, and the list
 * gathered so far is returned, so the public method does not throw for these errors.
 */
using LPRCommon.CentralDatabase.Types;
using ObvoBex.WebClient.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using static LPRCommon.CentralDatabase.VOIManagement.VehicleMakeModelDownloader;

namespace LPRCommon.CentralDatabase.VOIManagement
{
    public class VehicleMakeModelDownloader
    {

        /// <summary>
        /// Facet query over all listings, asking for counts grouped by make and model.
        /// </summary>
        protected string URL1 = @"https://www.cars.co.za/search/b/facet_count?new_or_used=&make_model=&vfs_area=&agent_locality=&price_range=&os=&locality=&param=make_model";
        /// <summary>
        /// Second query limited to new vehicles. It is merged after the first, so any make found
        /// only here is appended at the end.
        /// </summary>
        protected string URL2 = @"https://www.cars.co.za/search/b/facet_count?new_or_used=New&make_model=&vfs_area=&agent_locality=&price_range=&os=&locality=&commercial_type=&body_type_exact=&transmission=&fuel_type=&login_type=&mapped_colour=&vfs_year=&vfs_mileage=&vehicle_axle_config=&keyword=&sort=vfs_price&param=make_model";

        public VehicleMakeModelDownloader()
        {
        }

        public List<WSVehicleMake> GetVehicleMakeModels()
        {
            var Data = GetVehicleMakeModels(URL1);
            // The second call receives the first list and changes it in place, so Data ends up as
            // the same list object.
            Data = GetVehicleMakeModels(URL2, Data);
            return Data;            
        }
        /// <summary>
        /// When input is null a new list is created. Otherwise input itself is modified and
        /// returned.
        /// </summary>
        protected List<WSVehicleMake> GetVehicleMakeModels(string url, List<WSVehicleMake> input = null)
        {
            List<WSVehicleMake> Data = input;
            if (Data == null)
            {
                Data = new List<WSVehicleMake>();
            }

            try
            {
                var client = new HttpClient();
                // .Result blocks the calling thread until the response arrives, and again until
                // the body has been read.
                var response = client.GetAsync(url).Result;
                // A non-success status throws into the catch, which leaves Data as it was before
                // this call.
                response.EnsureSuccessStatusCode();
                JObject o = JObject.Parse(response.Content.ReadAsStringAsync().Result);

                var total = o["total"];

                // "make-model" is expected to be an object keyed by make. Each value holds a
                // "name" and a "children" object of models. If the key is missing, o2 is null and
                // the foreach throws into the catch.
                JObject o2 = o["make-model"] as JObject;


                foreach (var item in o2)
                {
                    string name1 = item.Key;
                    JToken child = item.Value;
                    string MakeName = child["name"].ToString();
                    JObject childjson = child["children"] as JObject;

                    // Makes are matched by exact, case-sensitive name, so a make found in both
                    // responses keeps a single entry.
                    var makemodel = Data.Find(a => a.Make == MakeName);
                    if (makemodel == null)
                    {
                        makemodel = new WSVehicleMake();
                        makemodel.Make = MakeName;
                        Data.Add(makemodel);
                    }

                    foreach (var child1 in childjson)
                    {
                        var mdl = child1.Value;

                        string ModelName = mdl["name"].ToString();

                        // A model is added only if that exact name is not already listed. For
                        // example, a model appearing under the same make in both responses is
                        // stored once.
                        if (makemodel.Models.FindIndex(a => a == ModelName) == -1)
                        {
                            makemodel.Models.Add(ModelName);
                        }
                    }

                }

                //Add unknown makes for LPR
                if (Data.Find(a => a.Make == "Unknown") == null)
                {
                    // Because of the Find check this is added at most once per list. It is reached
                    // only after a successful parse, so a call that fails before this point
                    // returns without the entry.
                    var unknown = new WSVehicleMake();
                    unknown.Make = "Unknown";
                    unknown.Models.Add("Trailer");
                    unknown.Models.Add("Unknown");
                    Data.Add(unknown);
                }
            } 
            catch(Exception e)
            {
                Console.Out.WriteLine(e.Message);
            }
            return Data;
        }



        [JsonObject(MemberSerialization.OptIn)]
        protected class ResultClass
        {
            [JsonProperty(PropertyName = "make-model", Required = Required.Default)]
            public MakeModelClass[] make_model;
            [JsonProperty(PropertyName = "Total", Required = Required.Default)]
            public int Total { get; set; }
        }

        [JsonObject(MemberSerialization.OptIn)]
        protected class MakeModelClass
        {
            [JsonProperty(PropertyName = "Count", Required = Required.Default)]
            public int Count { get; set; }
            [JsonProperty(PropertyName = "Name", Required = Required.Default)]
            public String Name { get; set; }
            [JsonProperty(PropertyName = "Children", Required = Required.Default)]
            public ModelClass[] Children { get; set; }


        }

        [JsonObject(MemberSerialization.OptIn)]
        protected class ModelClass
        {
            [JsonProperty(PropertyName = "Count", Required = Required.Default)]
            public int Count { get; set; }
            [JsonProperty(PropertyName = "Name", Required = Required.Default)]
            public String Name { get; set; }
        }



    }
}
