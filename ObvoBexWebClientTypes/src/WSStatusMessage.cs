/*
 * Represents a status reply from the service with a message, a description and two progress
 * values, along with named status strings and a check for success.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.ComponentModel;

namespace ObvoBex.WebClient.Types
{
  [JsonObject(MemberSerialization.OptIn)]
  public class WSStatusMessage : WSBaseType
  {
    /// <summary>
    /// These status names are static fields rather than constants, so they can be reassigned at run
    /// time. IsOK compares with the literal "ok", not with STATUS_OK.
    /// </summary>
    public static string STATUS_OK = "ok";
    public static string STATUS_WARNING = "warning";
    public static string STATUS_ERROR = "error";
    public static string PROGRESS = "progress";
    public static string STATUS_UNKNOWN = "unknown";

    [JsonProperty(PropertyName = "Status", Required = Required.Always)]
    public string Status { get; set; }

    [JsonProperty(PropertyName = "Message", Required = Required.Default)]
    public string Message { get; set; }

    [JsonProperty(PropertyName = "Description", Required = Required.Default)]
    public string Description { get; set; }

    [JsonProperty(PropertyName = "Progress1", Required = Required.Default)]
    public float Progress1 { get; set; }

    [JsonProperty(PropertyName = "Progress2", Required = Required.Default)]
    public float Progress2 { get; set; }

    public bool IsOK()
    {
      // The comparison ignores case, so "OK" and "Ok" both pass. A null Status, which the second
      // constructor allows, throws NullReferenceException.
      return (Status.ToLower() == "ok");
    }

    public WSStatusMessage()
    {
      Status = STATUS_UNKNOWN;
      Message = "Unitialised Status message";
    }

    public WSStatusMessage(string status, string message, string description = null)
    {
      Status = status;
      Message = message;
      Description = description;
    }
  }
}
