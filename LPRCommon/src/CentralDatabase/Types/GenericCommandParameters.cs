/*
 * A loose bag of named string arguments for a command, kept as an ordered list of key/value pairs
 * that is created on the first AddStringParameter call and searched linearly by
 * GetStringParameter.
 */
using System.Collections.Generic;
using LPRCommon.CentralDatabase.Database;
using ObvoBex.WebClient.Types;
using Newtonsoft.Json;

namespace LPRCommon.CentralDatabase.Types
{
    
    [JsonObject(MemberSerialization.OptIn)]
    public class GenericCommandParameters
    {

        [JsonProperty(PropertyName = "stringparameters", Required = Required.Default)]
        public List<KeyValuePair<string, string>> StringParameters { get; set; }


        public GenericCommandParameters()
        {
            // The list is null until the first add, so a command with no parameters serializes
            // stringparameters as null.
            StringParameters = null;
        }

        public void AddStringParameter(string name, string value)
        {
            if (StringParameters == null) StringParameters = new List<KeyValuePair<string, string>>();
            StringParameters.Add(new KeyValuePair<string, string> (name, value));
        }


        /// <summary>
        /// Returns the value of the first pair whose key equals name by exact, case-sensitive
        /// comparison. After adding ("a","1") and then ("a","2"), it returns "1". A missing name
        /// and a null list both give "", which cannot be told apart from a stored empty value.
        /// </summary>
        public string GetStringParameter(string name)
        {
            if (StringParameters != null)
            {
                foreach (KeyValuePair<string, string> p in StringParameters)
                {
                    if (p.Key == name) return p.Value;
                }
            }
            return "";
        }


    }

}
