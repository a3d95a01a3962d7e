/*
 * Turns objects into JSON text and reads JSON text back into a typed object. Both directions use
 * Json.NET, so writing keeps the properties' own names. Reading can map the names of the chosen
 * convention onto the type's properties through a naming strategy.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace LPRCommon.Utility
{
    /// <summary>The property-name styles of the JSON the suite reads from web services.</summary>
    public enum JSONNamingConvention
    {
        Default,
        CamelCase,
        SnakeCase,
        KebabCase,
    }

    public static class JSONUtilities
    {
        public static string SerialiseToString(object value)
        {
            // The default settings are used here, so property names are written as declared,
            // whatever convention the reader expects.
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>Reads JSON whose property names follow the given convention into T.</summary>
        public static T FromJson<T>(this string json, JSONNamingConvention convention = JSONNamingConvention.Default)
        {
            // Default, or any value the switch does not list, leaves the strategy null, so the
            // settings keep Json.NET's own contract resolver.
            NamingStrategy strategy = null;
            switch (convention)
            {
                case JSONNamingConvention.CamelCase: strategy = new CamelCaseNamingStrategy(); break;
                // For example, StartProcessingTime is matched to "start_processing_time" here, and
                // to "start-processing-time" with KebabCase.
                case JSONNamingConvention.SnakeCase: strategy = new SnakeCaseNamingStrategy(); break;
                case JSONNamingConvention.KebabCase: strategy = new KebabCaseNamingStrategy(); break;
            }
            JsonSerializerSettings settings = new JsonSerializerSettings();
            if (strategy != null)
                settings.ContractResolver = new DefaultContractResolver { NamingStrategy = strategy };
            return JsonConvert.DeserializeObject<T>(json, settings);
        }
    }
}
