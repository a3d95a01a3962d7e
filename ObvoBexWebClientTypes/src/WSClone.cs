/*
 * Carries clone-plate searches as JSON: a request or stored configuration with thresholds and
 * plate exclusions, and a result listing plates seen twice, with the distance, elapsed time and
 * speed between the two sightings. Each entry holds a start and an end detection point with
 * camera, table, detection ID, time and position. The request and the configuration share the same
 * fields and the same defaults.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ObvoBex.WebClient.Types
{
  [JsonObject(MemberSerialization.OptIn)]
  public class WSClonePlateEntry : WSBaseType
  {
    /// <summary>
    /// These are public fields, not properties, and they still serialize because each one carries
    /// JsonProperty.
    /// </summary>
    [JsonProperty(PropertyName = "NumberPlate", Required = Required.Default)]
    public string NumberPlate;

    [JsonProperty(PropertyName = "Distance", Required = Required.Default)]
    public float Distance;

    [JsonProperty(PropertyName = "ElapsedSeconds", Required = Required.Default)]
    public float ElapsedSeconds;

    /// <summary>
    /// The field SpeedKph travels under the JSON name "Speed", so code reading raw JSON must use
    /// that key.
    /// </summary>
    [JsonProperty(PropertyName = "Speed", Required = Required.Default)]
    public float SpeedKph;

    [JsonProperty(PropertyName = "Start", Required = Required.Default)]
    public DetectionPoint Start;

    [JsonProperty(PropertyName = "End", Required = Required.Default)]
    public DetectionPoint End;

    [JsonProperty(PropertyName = "VOIDatabaseID", Required = Required.Default)]
    public long VOIDatabaseID;

    public WSClonePlateEntry()
    {
      // Start and End are created up front, so an entry never has null points unless the JSON sets
      // them to null. VOIDatabaseID starts at -1.
      Start = new DetectionPoint();
      End = new DetectionPoint();
      VOIDatabaseID = -1;
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class DetectionPoint
    {
      [JsonProperty(PropertyName = "DetectionTime", Required = Required.Default)]
      public DateTime DetectionTime;

      [JsonProperty(PropertyName = "CameraID", Required = Required.Default)]
      public long CameraID;

      [JsonProperty(PropertyName = "TableName", Required = Required.Default)]
      public string TableName;

      [JsonProperty(PropertyName = "DetectionID", Required = Required.Default)]
      public long DetectionID;

      [JsonProperty(PropertyName = "Latitude", Required = Required.Default)]
      public float Latitude;

      [JsonProperty(PropertyName = "Longitude", Required = Required.Default)]
      public float Longitude;
      public DetectionPoint()
      {
        // DetectionTime starts at WSDefaults.UNSET_DATETIME rather than DateTime's default, so an
        // unset time can be recognised by comparing it with that value.
        DetectionTime = WSDefaults.UNSET_DATETIME;
      }
    }
  }

  [JsonObject(MemberSerialization.OptIn)]
  public class WSCloneListRequest : WSBaseType
  {
    /// <summary>
    /// Date is Required.Always and starts at WSDefaults.UNSET_DATETIME, so it is serialized even
    /// when never set and must be present when deserializing.
    /// </summary>
    [JsonProperty(PropertyName = "Date", Required = Required.Always)]
    public DateTime Date { get; set; }

    [JsonProperty(PropertyName = "MinPlateLength", Required = Required.Default)]
    public int MinPlateLength { get; set; }

    [JsonProperty(PropertyName = "MinSpeed", Required = Required.Default)]
    public int MinSpeed { get; set; }

    [JsonProperty(PropertyName = "MinDistance", Required = Required.Default)]
    public int MinDistance { get; set; }

    /// <summary>
    /// IgnorePlateRegExp is Required.Always: it may be empty, but it must appear in the JSON and
    /// must not be null.
    /// </summary>
    [JsonProperty(PropertyName = "IgnorePlateRegExp", Required = Required.Always)]
    public List<string> IgnorePlateRegExp { get; set; }

    [JsonProperty(PropertyName = "DatabaseGUID", Required = Required.Default)]
    public string DatabaseGUID { get; set; }

    public WSCloneListRequest()
    {
      IgnorePlateRegExp = new List<string>();
      // These defaults match those of WSCloneApplicationConfiguration, so either object starts
      // with the same thresholds.
      MinPlateLength = 5;
      MinSpeed = 150;
      MinDistance = 10;
      DatabaseGUID = null;
      Date = WSDefaults.UNSET_DATETIME;
    }
  }

  [JsonObject(MemberSerialization.OptIn)]
  public class WSCloneApplicationConfiguration : WSDBObject
  {
    [JsonProperty(PropertyName = "Date", Required = Required.Always)]
    public DateTime Date { get; set; }

    [JsonProperty(PropertyName = "MinPlateLength", Required = Required.Default)]
    public int MinPlateLength { get; set; }

    [JsonProperty(PropertyName = "MinSpeed", Required = Required.Default)]
    public int MinSpeed { get; set; }

    [JsonProperty(PropertyName = "MinDistance", Required = Required.Default)]
    public int MinDistance { get; set; }

    [JsonProperty(PropertyName = "IgnorePlateRegExp", Required = Required.Always)]
    public List<string> IgnorePlateRegExp { get; set; }

    [JsonProperty(PropertyName = "DatabaseGUID", Required = Required.Default)]
    public string DatabaseGUID { get; set; }

    public WSCloneApplicationConfiguration()
    {
      IgnorePlateRegExp = new List<string>();
      MinPlateLength = 5;
      MinSpeed = 150;
      MinDistance = 10;
      DatabaseGUID = null;
      Date = WSDefaults.UNSET_DATETIME;
    }
  }

  [JsonObject(MemberSerialization.OptIn)]
  public class WSCloneListResult : WSBaseType
  {
    [JsonProperty(PropertyName = "Clones", Required = Required.Always)]
    public List<WSClonePlateEntry> Clones { get; set; }

    public WSCloneListResult()
    {
      // Clones is Required.Always, so an empty result still sends an empty array.
      Clones = new List<WSClonePlateEntry>();
    }
  }
}
