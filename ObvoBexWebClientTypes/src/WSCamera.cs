/*
 * Defines an integer rectangle and an image result carrying encoded image bytes, their size and
 * the plate's rectangle within them, for JSON exchange with the service. Both classes opt in, so
 * only members tagged with JsonProperty are serialized.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace ObvoBex.WebClient.Types
{
  [JsonObject(MemberSerialization.OptIn)]
  public class IntRectangle
  {
    /// <summary>
    /// All four values are Required.Always, so deserializing a rectangle that lacks any of X, Y,
    /// Width or Height throws.
    /// </summary>
    [JsonProperty(PropertyName = "X", Required = Required.Always)]
    public int X { get; set; }

    [JsonProperty(PropertyName = "Y", Required = Required.Always)]
    public int Y { get; set; }

    [JsonProperty(PropertyName = "Width", Required = Required.Always)]
    public int Width { get; set; }

    [JsonProperty(PropertyName = "Height", Required = Required.Always)]
    public int Height { get; set; }

    public IntRectangle()
    {
      X = 0;
      Y = 0;
      Width = 0;
      Height = 0;
    }

    public IntRectangle(int x, int y, int width, int height)
    {
      X = x;
      Y = y;
      Width = width;
      Height = height;
    }
  }

  [JsonObject(MemberSerialization.OptIn)]
  public class WSImageResult_Old : WSBaseType
  {
    [JsonProperty(PropertyName = "SiteGUID", Required = Required.Always)]
    public string SiteGUID { get; set; }

    [JsonProperty(PropertyName = "DetectionID", Required = Required.Always)]
    public long DetectionID { get; set; }

    [JsonProperty(PropertyName = "ImageWidth", Required = Required.Default)]
    public int ImageWidth { get; set; }

    [JsonProperty(PropertyName = "ImageHeight", Required = Required.Default)]
    public int ImageHeight { get; set; }

    /// <summary>
    /// Newtonsoft.Json writes a byte array as a base64 string, so ImageData travels as text.
    /// </summary>
    [JsonProperty(PropertyName = "ImageData", Required = Required.Default)]
    public byte[] ImageData { get; set; }

    /// <summary>
    /// The constructor does not create this rectangle, so it stays null unless it is assigned or
    /// present in the JSON.
    /// </summary>
    [JsonProperty(PropertyName = "NumberPlateRect", Required = Required.Default)]
    public IntRectangle NumberPlateRect { get; set; }

    public WSImageResult_Old()
    {
    }
  }
}
