/*
 * Declares the JSON messages exchanged with the data server over the packet framing: client
 * identity, log entries and new detections. Each type opts in to serialization, so only
 * JsonProperty members are sent, under the wire names given there.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using Newtonsoft.Json;

namespace LPRCommon.DataServer.RemoteCommunication
{

  /// <summary>
  /// Identifies a connecting client along with its credentials and software version.
  /// </summary>
  [JsonObject(MemberSerialization.OptIn)]
  public class ClientDetailsClass
  {

    [JsonProperty(PropertyName = "clientname", Required = Required.Default)]
    public String ClientName { get; set; }

    [JsonProperty(PropertyName = "softwareversion", Required = Required.Default)]
    public String SoftwareVersion { get; set; }

    [JsonProperty(PropertyName = "username", Required = Required.Default)]
    public String Username { get; set; }

    [JsonProperty(PropertyName = "password", Required = Required.Default)]
    public String Password { get; set; }

    [JsonProperty(PropertyName = "pin", Required = Required.Default)]
    public String Pin { get; set; }

    /// <summary>
    /// Fills SoftwareVersion from the entry assembly, falling back to the assembly holding this
    /// class when there is no entry assembly.
    /// </summary>
    public ClientDetailsClass()
    {
      Assembly ass = Assembly.GetExecutingAssembly();
      Version ver = (Assembly.GetEntryAssembly() ?? ass).GetName().Version;
      SoftwareVersion = ver.ToString();
    }
  }


  [JsonObject(MemberSerialization.OptIn)]
  public class LogMessageDetailsClass
  {
    /// <summary>
    /// DisallowNull makes deserialization fail when the field is present with a null value; an
    /// absent field is still accepted.
    /// </summary>
    [JsonProperty(PropertyName = "msgdatetime", Required = Required.DisallowNull)]
    public DateTime MSGDateTime { get; set; }

    /// <summary>
    /// Written as its numeric value, the serializer's default for enums.
    /// </summary>
    [JsonProperty(PropertyName = "level", Required = Required.DisallowNull)]
    public LogLevelEnum Level { get; set; }

    [JsonProperty(PropertyName = "message", Required = Required.DisallowNull)]
    public String Message { get; set; }

    [JsonProperty(PropertyName = "details", Required = Required.Default)]
    public String Details { get; set; }
  }


  /// <summary>
  /// One plate read with optional image, location and motion data.
  /// </summary>
  [JsonObject(MemberSerialization.OptIn)]
  public class NewDetectionClass
  {
    [JsonProperty(PropertyName = "detectiontime", Required = Required.DisallowNull)]
    public DateTime DetectionTime { get; set; }

    [JsonProperty(PropertyName = "numberplate", Required = Required.DisallowNull)]
    public String NumberPlate { get; set; }

    [JsonProperty(PropertyName = "cameraname", Required = Required.DisallowNull)]
    public String CameraName { get; set; }

    [JsonProperty(PropertyName = "cameraid", Required = Required.Default)]
    public String CameraID { get; set; }

    [JsonProperty(PropertyName = "dataservername", Required = Required.Default)]
    public String DataServerName { get; set; }

    [JsonProperty(PropertyName = "lprservername", Required = Required.Default)]
    public String LPRServerName { get; set; }

    [JsonProperty(PropertyName = "latitude", Required = Required.DisallowNull)]
    public Single Latitude { get; set; }

    [JsonProperty(PropertyName = "longitude", Required = Required.DisallowNull)]
    public Single Longitude { get; set; }

    /// <summary>
    /// Byte arrays are written as base64 strings, so a JPEG grows by about a third inside the
    /// packet.
    /// </summary>
    [JsonProperty(PropertyName = "jpgimagedata", Required = Required.Default)]
    public byte[] JPGImageData { get; set; }

    [JsonProperty(PropertyName = "numberplateboundingbox", Required = Required.Default)]
    public RectangleF NumberPlateBoundingBox { get; set; }

    [JsonProperty(PropertyName = "speed", Required = Required.Default)]
    public Int32 Speed { get; set; }

    [JsonProperty(PropertyName = "height", Required = Required.Default)]
    public Int32 Height { get; set; }

    [JsonProperty(PropertyName = "heading", Required = Required.Default)]
    public Int32 Heading { get; set; }

    /// <summary>
    /// Unlike the other wire names, this one keeps its capitals.
    /// </summary>
    [JsonProperty(PropertyName = "SyncDataServerGUIDs", Required = Required.Default)]
    public List<string> SyncDataServerGUIDs{ get; set; }

    /// <summary>
    /// Defaults: zero coordinates, an empty bounding box, no image, and an empty GUID list so
    /// callers can add without a null check.
    /// </summary>
    public NewDetectionClass()
    {
      Latitude = 0;
      Longitude = 0;
      NumberPlateBoundingBox = new RectangleF();
      JPGImageData = null;
      SyncDataServerGUIDs = new List<string>();
    }
  }

}
