/*
 * Defines the JSON shapes the REST server returns from its search endpoint. Each class uses opt-in
 * serialization, so only members marked with JsonProperty appear in the output, under the names
 * given there. ProcessSearch fills a SearchResults with one SearchResult per detection and
 * serializes it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using LPRCommon.Database;
using LPRCommon.Utility.ErrorHandler;
using Newtonsoft.Json;

namespace LPRCommon.DataServer.REST
{

  /// <summary>
  /// Container only; the nested types are what get serialized.
  /// </summary>
  public class ReturnObjects
  {
    public ReturnObjects()
    {
    }


    /// <summary>
    /// Describes a search by plate and time range; SearchResults carries it under the key
    /// "SearchParamters".
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SearchParameters
    {
      // Parameters to use for searching
      // Number Plate to search for [Optional]
      [JsonProperty(PropertyName = "NumberPlate", Required = Required.Default)]
      public String NumberPlate { get; set; }

      // Date Time Start for Search [Optional]
      [JsonProperty(PropertyName = "Start", Required = Required.Default)]
      public DateTime Start { get; set; }

      // Date Time End for search [Optional]
      [JsonProperty(PropertyName = "End", Required = Required.Default)]
      public DateTime End { get; set; }

    }

    [JsonObject(MemberSerialization.OptIn)]
    public class SearchResults
    {
      [JsonProperty(PropertyName = "SearchTime", Required = Required.Default)]
      public DateTime SearchTime { get; set; }

      [JsonProperty(PropertyName = "Results", Required = Required.Default)]
      public List<SearchResult> Results { get; set; }

      /// <summary>
      /// ProcessSearch never sets this, so it is written as null.
      /// </summary>
      [JsonProperty(PropertyName = "SearchParamters", Required = Required.Default)]
      public SearchParameters SearchParamters { get; set; }

      [JsonProperty(PropertyName = "ServerName", Required = Required.Default)]
      public String ServerName { get; set; }

      /// <summary>
      /// Starts with an empty list so callers can Add without a null check, and stamps SearchTime
      /// with local time at construction.
      /// </summary>
      public SearchResults()
      {
        Results = new List<SearchResult>();
        SearchTime = DateTime.Now;
      }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class SearchResult
    {
      [JsonProperty(PropertyName = "DetectionID", Required = Required.Default)]
      public long DetectionID { get; set; }

      [JsonProperty(PropertyName = "NumberPlate", Required = Required.Default)]
      public String NumberPlate { get; set; }

      [JsonProperty(PropertyName = "CameraName", Required = Required.Default)]
      public String CameraName { get; set; }

      [JsonProperty(PropertyName = "ServerName", Required = Required.Default)]
      public String ServerName { get; set; }

      [JsonProperty(PropertyName = "DetectionTime", Required = Required.Default)]
      public DateTime DetectionTime { get; set; }

      /// <summary>
      /// Not filled by ProcessSearch, so written as 0, as is Longitude.
      /// </summary>
      [JsonProperty(PropertyName = "Latitude", Required = Required.Default)]
      public float Latitude { get; set; }

      [JsonProperty(PropertyName = "Longitude", Required = Required.Default)]
      public float Longitude { get; set; }

      /// <summary>
      /// Points of the plate outline as copied from the detection.
      /// </summary>
      [JsonProperty(PropertyName = "NumberPlatePolygon", Required = Required.Default)]
      public List<PointF> NumberPlatePolygon { get; set; }
    }
  }


}
