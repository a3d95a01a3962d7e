/*
 * Holds the autocomplete option lists keyed by VOIDatabaseID: makes with their models, flat make
 * and model lists, colours, vehicle types, crime types and verification states. Three static
 * fields hold built-in vehicle-type, colour and crime lists. They are shared by every caller, are
 * never serialized, and the constructor does not copy them into the instance lists, which all
 * start empty.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace ObvoBex.WebClient.Types
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]

    public class WSVOIAutoComplete
    {
        /// <summary>
        /// This list is static and mutable, so adding or removing an entry changes it for every
        /// later reader in the process.
        /// </summary>
        public static List<string> DefaultVehicleTypes = new List<string>() { "Sedan", "Hatchback", "SUV", "Bakkie/Pickup", "Trailer", "Caravan", "Taxi", "Motor Cycle / Motor Bike"};

        public static List<string> DefaultColours = new List<string>(){ "Black", "White", "Green", "Red", "Light Blue", "Dark Blue", "Brown", "Cream", "Silver", "Grey", "Orange", "Pink", "Yellow" };

        public static List<string> DefaultCrimeOptions = new List<string>() {"Abduction", "Arrest", "Arson", "Assault - Common", "Assault - Indecent", "Assault With The Intent to do Greivous Bodily Harm", "Attempted armed robbery (aggravated)", "Attempted Burglary - Business Premises", "Attempted Burglary - Residential Premises", "Attempted Hi-Jacking", "Attempted Murder", "Attempted Theft", "Attempted Theft - of M/Vehicle or M/cycle", "Attempted Theft - Out of/from M/Vehicle or M/cycle", "Bestiality", "Burglary - Business Premises", "Burglary - Residential Premises", "Commercial Crime", "Culpable Homicide", "Damage caused by domestic animals ","Disturbance of peace – noise nuisance","Drugs - Unlawful Dealing","Drugs - Unlawful Use or Possession","Fraud","General Incident Report","General Notice","Harassment","Illegal Possession of Firearms and/or Ammunition","Internet fraud","Kidnapping","Malicious Damage to Property (includes Graffiti)","Media releases","Mugging","Murder","Neglect and Ill Treatment of Children","Public Indecency","Public Violence","Rape ","Robbery - Armed (General Aggravated)","Robbery - Business Premises","Robbery - Cash-in-Transit","Robbery - Common","Robbery - Motor Vehicle (Car Hijacking)","Robbery - Residential Premises","Robbery - Truck (Truck Hijacking)","Shoplifting","Street Robbery","Suspect Trailer Thieves","Suspicious Person(s)","Suspicious Vehicle(s)","Theft - Common","Theft - of M/Vehicle or M/cycle","Theft - Out of/from M/Vehicle or M/cycle","Trespassing","Vandalism"};


        /// <summary>
        /// VOIDatabaseID is a Required.Always long. Its constructor value is 0, but JSON must still
        /// supply the key.
        /// </summary>
        [JsonProperty(PropertyName = "VOIDatabaseID", Required = Required.Always)]
        public long VOIDatabaseID { get; set; }
        /// <summary>
        /// VehicleMakeAndModel and the flat VehicleMake and VehicleModel lists are separate
        /// properties, and nothing in this type keeps them in step.
        /// </summary>
        [JsonProperty(PropertyName = "VehicleMakeAndModel", Required = Required.Default)]
        public List<WSVehicleMake> VehicleMakeAndModel { get; set; }

        [JsonProperty(PropertyName = "VehicleMake", Required = Required.Default)]
        public List<string> VehicleMake { get; set; }

        [JsonProperty(PropertyName = "VehicleModel", Required = Required.Default)]
        public List<string> VehicleModel { get; set; }

        /// <summary>
        /// The colour, type, crime and verification lists are Required.Always. JSON must include
        /// each key with a non-null array, though an empty array passes.
        /// </summary>
        [JsonProperty(PropertyName = "VehicleColour", Required = Required.Always)]
        public List<string> VehicleColour { get; set; }

        [JsonProperty(PropertyName = "VehicleType", Required = Required.Always)]
        public List<string> VehicleType { get; set; }

        [JsonProperty(PropertyName = "CrimeType", Required = Required.Always)]
        public List<string> CrimeType { get; set; }

        [JsonProperty(PropertyName = "VOIVerificationStates", Required = Required.Always)]
        public List<string> VOIVerificationStates { get; set; }


        /// <summary>
        /// Creating every list up front lets a new instance serialize without a Required.Always
        /// error before any option is added.
        /// </summary>
        public WSVOIAutoComplete ()
        {
            VOIDatabaseID = 0;
            VehicleMake = new List<string>();
            VehicleModel = new List<string>();
            VehicleColour = new List<string>();
            VehicleType = new List<string>();
            CrimeType = new List<string>();
            VOIVerificationStates = new List<string>();
            VehicleMakeAndModel = new List<WSVehicleMake>();
        }
    }
}
