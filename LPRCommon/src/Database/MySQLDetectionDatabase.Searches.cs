/*
 * Runs number-plate detection searches against a MySQL database, turns stored frame data into
 * images or raw bytes, and fills the autocomplete lists for the vehicle watch-list from distinct
 * VehicleOfInterest values. The image helpers read one reader column that holds either a file name
 * under ImageStorageDirectory or the image bytes themselves; the by-name overloads resolve the
 * column first and return null instead of throwing. PopulateSearchResults works in two phases on
 * one connection: a filtered, ordered and limited query collects entry IDs, then a second query
 * over exactly those IDs joins frame geometry, location and verification data. Frames are loaded
 * per result row through a GetImage overload keyed by entry ID and frame kind. Each search or
 * lookup method opens its own connection through Connect, logs any exception it catches and
 * returns false, and always replaces its output object (SearchResults, SearchParameters or
 * AutocompleteSuggestions) before filling it.
 */
using System;
using LPRCommon.Utility.ErrorHandler;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using MySql.Data.MySqlClient;
using System.Data;
using Emgu.CV;
using Emgu.CV.Structure;
using System.Drawing;
using System.IO;
using VALMENO.LPR;
using VideoOS.Platform;
using ObvoBex.WebClient;
using LPRCommon.Database;

namespace LPRCommon.Database
{
    /// <summary>
    /// MySQL-backed DetectionDatabase that overrides the search, search-parameter and autocomplete
    /// population steps and adds reader helpers that treat NULL columns as missing values.
    /// </summary>
    public partial class MySQLDetectionDatabase : DetectionDatabase
    {

        /// <summary>
        /// PopulateSearchParameters assigns this same list instance to SearchParameters.Cameras, so
        /// later changes to the cache also show up there; the list must be non-null before that
        /// call because its Count is read without a check.
        /// </summary>
        protected List<string> CachedCameraList;
        /// <summary>
        /// Handed by reference to SearchParameters.Servers; PopulateSearchParameters refreshes it
        /// only through the camera-cache refresh, never on its own.
        /// </summary>
        protected List<string> CachedServerList;
        /// <summary>
        /// Both search queries compare this against 8 to choose between ST_AsText and AsText when
        /// reading the geometry columns as text.
        /// </summary>
        protected Int32 V1;
        /// <summary>
        /// Reader must be an executed MySqlReader
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="columnindex"></param>
        /// <returns></returns>
        protected Image GetImage(MySqlDataReader reader, Int32 columnindex)
        {
            // Stays null when the column is NULL, so callers must handle a null image rather than
            // expect an exception.
            Image frame = null;


            if (!reader.IsDBNull(columnindex))
            {
                // A string column is read as a file name and anything else as a binary blob, so
                // one table can mix both storage styles row by row.
                if (reader.GetFieldType(columnindex) == typeof(string))
                { 
                    // open by file
                    string frame_file = reader.GetString(columnindex);
                 

                    // The path is plain concatenation, so ImageStorageDirectory must end with a
                    // separator or the stored name must start with one; for example "img\" +
                    // "a.jpg" gives "img\a.jpg". A missing file throws here, and the by-name
                    // overload turns that into a logged null.
                    FileStream indata = System.IO.File.OpenRead(ImageStorageDirectory + frame_file);
                   
                    // The file is copied into memory so it can be closed straight away; GDI+ needs
                    // the stream behind an Image to stay alive for the image's lifetime, and this
                    // MemoryStream becomes that stream.
                    MemoryStream stream = new MemoryStream();
                    indata.CopyTo(stream);
                    stream.Position = 0;

                 
                    // Close the file.
                    indata.Close();


                    // The MemoryStream is deliberately left undisposed because the returned Image
                    // keeps reading from it.
                    frame = Image.FromStream(stream);
                }
                else
                {
                    // get bytes
                    int FrameSize =
                        (int)reader.GetBytes(columnindex, 0, null, 0, 0);
                    // Calling GetBytes with a null buffer returns the field length, which sizes
                    // the buffer to hold the whole blob.
                    byte[] buffer = new byte[FrameSize];
                    int start = 0;
                    // Reads until start reaches the field length, advancing by the count each call
                    // actually returned. A zero-length blob skips the loop and leaves an empty
                    // buffer, which Image.FromStream would reject with an ArgumentException.
                    while (start < FrameSize)
                    {
                        int bytesRead = (int)reader.GetBytes(columnindex, start, buffer, 0,
                            Math.Max(buffer.Length, FrameSize - start));
                        start += bytesRead;

                    }

                    // Bitmap.FromStream is the inherited Image.FromStream. The new MemoryStream is
                    // not disposed because the decoded image depends on it.
                    frame = Bitmap.FromStream(new MemoryStream(buffer));
                    // Only clears the local reference; the MemoryStream still holds the array for
                    // the image.
                    buffer = null;
                }
            }

            // Null when the column was NULL, otherwise the decoded image. Decoding failures
            // propagate as exceptions.
            return frame;
        }

        /// <summary>
        /// Same two storage paths as GetImage, but returns the stored bytes as they are, without
        /// decoding or converting them to any format.
        /// </summary>
        protected byte[] GetImageJPG(MySqlDataReader reader, Int32 columnindex)
        {
            byte[] image_bytes = null;


            // A NULL column gives null rather than an empty array.
            if (!reader.IsDBNull(columnindex))
            {
                // Text values are file names relative to ImageStorageDirectory, joined the same
                // way as in GetImage.
                if (reader.GetFieldType(columnindex) == typeof(string))
                {
                    // open by file
                    string frame_file = reader.GetString(columnindex);
             

                    // Throws when the file is missing; only the by-name overload catches this.
                    FileStream indata = System.IO.File.OpenRead(ImageStorageDirectory + frame_file);
              

                    MemoryStream stream = new MemoryStream();
                  
                    // The whole file is buffered in memory before the file is closed.
                    indata.CopyTo(stream);

                    // Close the file.
                    indata.Close();


                    // ToArray copies the stream contents into a new array of exactly the file
                    // length.
                    image_bytes = stream.ToArray();
                }
                else
                {
                    // get bytes
                    int FrameSize =
                        (int)reader.GetBytes(columnindex, 0, null, 0, 0);
                    // Sized from the field length that the null-buffer GetBytes call reported.
                    byte[] buffer = new byte[FrameSize];
                    int start = 0;
                    // Keeps reading until the reported length is covered; an empty blob yields an
                    // empty array instead of null.
                    while (start < FrameSize)
                    {
                        int bytesRead = (int)reader.GetBytes(columnindex, start, buffer, 0,
                            Math.Max(buffer.Length, FrameSize - start));
                        start += bytesRead;

                    }


                    // The filled buffer itself is returned, with no extra copy.
                    image_bytes = buffer;
                }
            }

            // Null only when the column was NULL.
            return image_bytes;
        }

        /// <summary>
        /// Resolves the column by name. Any exception is caught here and logged at Debug with the
        /// "Error getting ordinal" text, then null is returned: an absent column, a missing image
        /// file or undecodable bytes in the index overload. A null result therefore does not show
        /// which of these happened.
        /// </summary>
        protected Image GetImage(MySqlDataReader reader, string column)
        {
            try
            {
                int columnindex = reader.GetOrdinal(column);
                return GetImage(reader, columnindex);
            }
            catch (Exception ex)
            {

                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Error getting ordinal: " + ex.Message, ex);
            }
            return null;
        }


        /// <summary>
        /// Name-based wrapper for the byte version. As in the image version, every failure is
        /// logged at Debug and becomes null, so a NULL column and an error look the same to the
        /// caller.
        /// </summary>
        protected byte[] GetImageJPG(MySqlDataReader reader, string column)
        {
            try
            {
                int columnindex = reader.GetOrdinal(column);
                return GetImageJPG(reader, columnindex);
            }
            catch (Exception ex)
            {

                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Error getting ordinal: " + ex.Message, ex);
            }
            return null;
        }

        /// <summary>
        /// Single-pass search: one query joins LPREntry to LPRFrame, applies the ID, time, server,
        /// camera and plate filters, and builds each result straight from the reader. Compared with
        /// PopulateSearchResults it has no colour or make filter and no verification fields, and it
        /// breaks ties on equal times by plate ascending.
        /// </summary>
        protected bool PopulateSearchResults_test(DBSearchQueryParameters qp)
        {
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();

            // Results are replaced before anything else, so a failed search leaves an empty result
            // set rather than the results of an earlier search.
            qp.SearchResults = new DBSearchResults();

            // Clauses are joined with AND later. Values go through named parameters, except the ID
            // and dates, which are written into the text.
            List<string> WhereClauses = new List<string>();
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            string query = "SELECT ";

            query += "LPREntry.ID, LPRentry.NumberPlate, CameraName, LPRServerName, LPRServerType, DetectionTime, XMLExtra, ";
            query += "LPRFrame.FrameWidth, LPRFrame.FrameHeight, ";
            // Geometry is converted to WKT text in SQL so the parse helpers receive strings.
            if (V1 >= 8)
            {
                query += "ST_AsText(LPRFrame.DetectionBox) as DetectionBox, ";
                // IFNULL turns a missing polygon or location into an empty string, so the later
                // IsFieldNull check passes and the parse helpers receive "". DetectionBox has no
                // IFNULL and stays NULL when there is no frame row.
                query += "IFNULL(ST_AsText(LPRFrame.PlatePolygon),'') as PlatePolygon, ";
                query += "IFNULL(ST_AsText(LPRFrame.DetectionAreaPolygon),'') as DetectionAreaPolygon, IFNULL(ST_AsText(Location),'') as Location ";
            }
            else
            {
                query += "AsText(LPRFrame.DetectionBox) as DetectionBox, ";
                query += "IFNULL(AsText(LPRFrame.PlatePolygon),'') as PlatePolygon, ";
                query += "IFNULL(AsText(LPRFrame.DetectionAreaPolygon),'') as DetectionAreaPolygon, IFNULL(AsText(Location),'') as Location ";
            }
            // The LEFT JOIN keeps entries that have no frame row; all LPRFrame columns are NULL
            // for them, which the IsFieldNull checks below handle.
            query += " FROM LPREntry LEFT JOIN LPRFrame ON LPRentry.FrameID=LPRFrame.ID";
            query += " WHERE ";

            // A negative DetectionDatabaseID disables the ID filter; zero or more restricts the
            // search to that one entry.
            if (qp.DetectionDatabaseID >= 0)
            {
                WhereClauses.Add("LPREntry.ID = " + qp.DetectionDatabaseID.ToString());
            }

            // The time range applies only when both bounds are set; setting just one bound adds no
            // time filter. Both ends are inclusive, and the values are formatted as text and
            // parsed back by STR_TO_DATE.
            if (qp.Start != DateTime.MinValue && qp.End != DateTime.MinValue)
            {
                WhereClauses.Add("DetectionTime >= STR_TO_DATE('" + qp.Start.ToString("yyyy-MM-dd HH:mm:ss") +
                    "', '%Y-%m-%d %H:%i:%s')");
                WhereClauses.Add("DetectionTime <= STR_TO_DATE('" + qp.End.ToString("yyyy-MM-dd HH:mm:ss") +
                    "', '%Y-%m-%d %H:%i:%s')");
            }

            // ... where the server is in the servers list
            if (qp.Servers.Count == 1)
            {
                // One server uses equality with the fixed name @server0, which cannot collide
                // because no parameter has been added yet.
                WhereClauses.Add("LPRServerName = @server0 ");
                parameters.Add("@server0", qp.Servers[0]);
            }

            // Parameter names come from parameters.Count so they stay unique across servers and
            // cameras. With three servers and no earlier parameters the clause is "LPRServerName
            // IN (@server0,@server1,@server2)". An empty list adds no filter.
            if (qp.Servers.Count > 1)
            {
                String foldersToSearch = "";
                foreach (var server in qp.Servers)
                {
                    if (foldersToSearch.Length == 0)
                    {
                        foldersToSearch = "LPRServerName IN (";
                    }
                    else
                    {
                        foldersToSearch += ",";
                    }
                    String parameterName = "@server" + parameters.Count.ToString();
                    foldersToSearch += parameterName;
                    parameters.Add(parameterName, server);
                }

                foldersToSearch += ")";

                WhereClauses.Add(foldersToSearch);
            }

            // One camera uses the fixed name @camera0, which cannot collide because parameter
            // names differ by prefix.
            if (qp.Cameras.Count == 1)
            {
                WhereClauses.Add("CameraName = @camera0");
                parameters.Add("@camera0", qp.Cameras[0]);

            }

            // Numbering continues from the parameter count. With two servers already added, three
            // cameras become @camera2, @camera3 and @camera4.
            if (qp.Cameras.Count > 1)
            {
                String foldersToSearch = "";
                foreach (var folder in qp.Cameras)
                {
                    if (foldersToSearch.Length == 0)
                    {
                        foldersToSearch = "CameraName IN (";
                    }
                    else
                    {
                        foldersToSearch += ",";
                    }
                    String parameterName = "@camera" + parameters.Count.ToString();
                    foldersToSearch += parameterName;
                    parameters.Add(parameterName, folder);
                }

                foldersToSearch += ")";

                WhereClauses.Add(foldersToSearch);
            }

            // Query building runs before the try block, so an exception here (for example from a
            // null NumberPlate, Servers or Cameras) reaches the caller instead of producing false.
            if (qp.NumberPlate.Length > 0)
            {

                if (qp.UseRegularExpressions)
                {
                    // Anchored so the whole plate must match. Only '*' and '?' are rewritten, so
                    // other regex syntax passes through: "AB*1?" becomes "^AB*1?$", then
                    // "^AB.*1?$", then "^AB.*1.$".
                    String regularExpression = "^" + qp.NumberPlate + "$";

                    // convert wildcard characters
                    regularExpression = regularExpression.Replace("*", ".*");
                    regularExpression = regularExpression.Replace('?', '.');

                    WhereClauses.Add("NumberPlate REGEXP @numberplate");
                    parameters.Add("@numberplate", regularExpression);
                }
                else
                {
                    // Without the regex flag the plate must match exactly; '*' and '?' are
                    // compared as literal characters.
                    WhereClauses.Add("NumberPlate = @numberplate");
                    parameters.Add("@numberplate", qp.NumberPlate);
                }
            }

            // The first clause is appended bare and each later one gets " AND ", after the WHERE
            // already in the query text.
            bool first = true;
            foreach (var element in WhereClauses)
            {
                if (first)
                {
                    first = false;
                    query += element;
                }
                else
                {
                    query += " AND " + element;
                }
            }

            // Newest detections first. Entries with the same time are ordered by plate so the
            // order of a page is repeatable.
            query += " ORDER BY DetectionTime DESC, Numberplate ASC";
            // MaximumResults of -1 means no LIMIT; above zero it is the limit; zero or any other
            // negative gives LIMIT 1000. OFFSET is added only together with a LIMIT, so
            // MaximumResults 50 with ResultsToSkip 100 gives " LIMIT 50  OFFSET 100 ".
            if (qp.MaximumResults != -1)
            {

                if (qp.MaximumResults > 0)
                {
                    query += " LIMIT " + qp.MaximumResults.ToString() + " ";
                }
                else
                {
                    query += " LIMIT 1000 ";
                }

                if (qp.ResultsToSkip != 0)
                {
                    query += " OFFSET " + qp.ResultsToSkip.ToString() + " ";
                }
            }

            MySqlConnection conn = null;

            try
            {
                // When Connect returns null the method falls through and returns false with empty
                // results.
                conn = Connect();

                if (conn != null)
                {

                    using (MySqlCommand cmd = new MySqlCommand(query, conn))
                    {
                        // Allows up to 300 seconds for large date ranges before the command times
                        // out into the catch.
                        cmd.CommandTimeout = 300;
                        foreach (var parameter in parameters)
                        {
                            // AddWithValue infers each parameter's type from its .NET value; all
                            // the values here are strings.
                            cmd.Parameters.AddWithValue(parameter.Key, parameter.Value);
                        }
                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            // Caps the rows that are read when a positive maximum was given;
                            // otherwise the LIMIT in the SQL, or the lack of one, bounds the loop.
                            int maxSearchResults = (qp.MaximumResults > 0) ? qp.MaximumResults : Int32.MaxValue;

                            String regularExpression = null;
                            if (qp.UseRegularExpressions)
                            {
                                regularExpression = "^" + qp.NumberPlate + "$";

                                regularExpression = regularExpression.Replace("*", ".*");
                                regularExpression = regularExpression.Replace('?', '.');
                            }


                            if (reader != null)
                            {
                                // Only added results count toward the cap, so residents dropped by
                                // the filter below do not use up places.
                                while (reader.Read() && qp.SearchResults.Results.Count < maxSearchResults)
                                {
                                    DetectionResult result = new DetectionResult();


                                    // These columns are read without NULL checks, so a NULL in any
                                    // of them throws and the whole search returns false.
                                    result.DatabaseID = reader.GetInt32("ID");
                                    result.NumberPlate = reader.GetString("NumberPlate");
                                    result.CameraName = reader.GetString("CameraName");
                                    result.LPRServerName = reader.GetString("LPRServerName");
                                    result.LPRServerType = reader.GetString("LPRServerType");
                                    result.DetectionTime = reader.GetDateTime("DetectionTime");

                                    // Frame columns are NULL when the entry has no LPRFrame row,
                                    // in which case the result keeps its default sizes.
                                    if (!IsFieldNull(reader, "FrameWidth"))
                                        result.FrameWidth = reader.GetInt32("FrameWidth");

                                    if (!IsFieldNull(reader, "FrameHeight"))
                                        result.FrameHeight = reader.GetInt32("FrameHeight");


                                    // Only the bounding box of the stored detection polygon is
                                    // kept here.
                                    if (!IsFieldNull(reader, "DetectionBox"))
                                        result.NumberPlateBoundingBox = GetBoundingBoxFromPolygonGeom(reader.GetString("DetectionBox"));

                                    if (!IsFieldNull(reader, "DetectionAreaPolygon"))
                                        result.CameraDetectionArea = ParsePolygonGeom(reader.GetString("DetectionAreaPolygon"));

                                    if (!IsFieldNull(reader, "PlatePolygon"))
                                        result.NumberPlatePolygon = ParsePolygonGeom(reader.GetString("PlatePolygon"));

                                    // The WKT point is stored as X then Y; Y becomes Latitude and
                                    // X becomes Longitude.
                                    if (!IsFieldNull(reader, "Location"))
                                    {
                                        PointF point = ParsePointGeom(reader.GetString("Location"));
                                        result.Latitude = point.Y;
                                        result.Longitude = point.X;
                                    }

                                    // Each frame is a separate lookup by entry ID while this
                                    // reader is still open, so IncludeFrame adds one fetch per
                                    // row. The Bitmap is copied into an Emgu image in BGR byte
                                    // format.
                                    if (qp.IncludeFrame)
                                    {
                                        Bitmap frame = (Bitmap)GetImage(result.DatabaseID, DetectionFrameEnum.DetectionFrame);
                                        if (frame != null)
                                            result.DetectionFrame = new Image<Bgr, byte>(frame);
                                    }
                                    // Extra frames cost two more lookups per row, one each for the
                                    // next and previous frame; a missing frame leaves that field
                                    // null.
                                    if (qp.IncludeExtraFrames)
                                    {
                                        Bitmap frame = (Bitmap)GetImage(result.DatabaseID, DetectionFrameEnum.NextFrame);
                                        if (frame != null)
                                            result.NextFrame = new Image<Bgr, byte>(frame);

                                        frame = (Bitmap)GetImage(result.DatabaseID, DetectionFrameEnum.PreviousFrame);
                                        if (frame != null)
                                            result.PreviousFrame = new Image<Bgr, byte>(frame);
                                    }

                                    // Levels must have at least 50 characters when non-null, or
                                    // indexing throws and the search fails into the catch.
                                    if (!qp.ExcludeResidents
                                        || result.Levels == null    // Null levels should indicate a non-resident
                                        || result.Levels[49] != '1') // 49 is the residence level
                                    {
                                        qp.SearchResults.Results.Add(result);
                                    }
                                }

                            }
                        }
                    }
                    // Closed on success here and in the catch on failure; the readers and commands
                    // are disposed by their using blocks.
                    conn.Close();

                    return true;

                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
                if (conn != null)
                {
                    conn.Close();
                    conn = null;
                }
            }

            // Reached on an exception or when no connection could be opened.
            return false;
        }

        /// <summary>
        /// Two-phase search: the first query applies every filter, sorts and limits, returning only
        /// IDs. The second query loads full rows, frame geometry and verification data for exactly
        /// those IDs, so the heavier joins touch at most one page of entries.
        /// </summary>
        protected override bool PopulateSearchResults(DBSearchQueryParameters qp)
        {
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();

            // Cleared first so any failure path returns with empty results.
            qp.SearchResults = new DBSearchResults();

            List<string> WhereClauses = new List<string>();
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            // Without a time range the ID query reads LPREntry directly, and the colour and make
            // filters are never applied.
            string query = "SELECT ID, NumberPlate FROM LPREntry WHERE ";

            if (qp.DetectionDatabaseID >= 0)
            {
                WhereClauses.Add("ID = " + qp.DetectionDatabaseID.ToString());
            }



            // With a time range the query reads from a derived table Tmp that left-joins
            // lprentry_metadata so Color and Make can be filtered. The outer clauses on server,
            // camera and plate resolve against Tmp's columns. An entry with several metadata rows
            // appears once per row here, so its ID can repeat in the ID list.
            if (qp.Start != DateTime.MinValue && qp.End != DateTime.MinValue)
            {
                query = "SELECT ID, NumberPlate FROM (";
                query += "Select e.ID, e.Numberplate, e.DetectionTime, e.LPRServerName, e.CameraName, md.Color, md.Make from LPREntry e ";
                query += "left outer join lprentry_metadata md on e.ID = md.LPREntryID where ";
                query += "DetectionTime >= STR_TO_DATE('" + qp.Start.ToString("yyyy-MM-dd HH:mm:ss") +
                    "', '%Y-%m-%d %H:%i:%s') AND ";
                query += "DetectionTime <= STR_TO_DATE('" + qp.End.ToString("yyyy-MM-dd HH:mm:ss") +
                    "', '%Y-%m-%d %H:%i:%s') ";

                // "[all]" or no value turns the colour filter off; any other value is a substring
                // match, so "Red" also matches "Dark Red".
                if (!string.IsNullOrEmpty(qp.Color) && qp.Color != "[all]")
                {
                    query += "AND Color like @color ";
                    parameters.Add("@color", "%" + qp.Color + "%");
                }
                // Same "[all]" rule and substring match for the vehicle make.
                if (!string.IsNullOrEmpty(qp.Make) && qp.Make != "[all]")
                {
                    query += "AND Make like @make ";
                    parameters.Add("@make", "%" + qp.Make + "%");
                }

                // The outer WHERE on Tmp receives the remaining clauses built below.
                query += ") as Tmp WHERE ";
            }

            // ... where the server is in the servers list
            if (qp.Servers.Count == 1)
            {
                // Server and camera clauses are built the same way as in the single-pass search,
                // with parameter names numbered by the current parameter count. Any @color and
                // @make entries therefore shift the numbers, for example to @server2.
                WhereClauses.Add("LPRServerName = @server0 ");
                parameters.Add("@server0", qp.Servers[0]);
            }

            if (qp.Servers.Count > 1)
            {
                String foldersToSearch = "";
                foreach (var server in qp.Servers)
                {
                    if (foldersToSearch.Length == 0)
                    {
                        foldersToSearch = "LPRServerName IN (";
                    }
                    else
                    {
                        foldersToSearch += ",";
                    }
                    String parameterName = "@server" + parameters.Count.ToString();
                    foldersToSearch += parameterName;
                    parameters.Add(parameterName, server);
                }

                foldersToSearch += ")";

                WhereClauses.Add(foldersToSearch);
            }

            if (qp.Cameras.Count == 1)
            {
                WhereClauses.Add("CameraName = @camera0");
                parameters.Add("@camera0", qp.Cameras[0]);

            }

            if (qp.Cameras.Count > 1)
            {
                String foldersToSearch = "";
                foreach (var folder in qp.Cameras)
                {
                    if (foldersToSearch.Length == 0)
                    {
                        foldersToSearch = "CameraName IN (";
                    }
                    else
                    {
                        foldersToSearch += ",";
                    }
                    String parameterName = "@camera" + parameters.Count.ToString();
                    foldersToSearch += parameterName;
                    parameters.Add(parameterName, folder);
                }

                foldersToSearch += ")";

                WhereClauses.Add(foldersToSearch);
            }

            // With the regex flag, a plain plate is matched exactly, a plate with only a trailing
            // '*' becomes a prefix LIKE, and any other wildcard use becomes REGEXP.
            if (qp.NumberPlate.Length > 0)
            {
                String theNumberplate = qp.NumberPlate;

                if (qp.UseRegularExpressions)
                {
                    // Patterns without '?' or '*' skip the pattern logic even when the regex flag
                    // is set.
                    if (theNumberplate.Contains('?') || theNumberplate.Contains('*'))
                    {
                        // remove trailing '*'
                        if (theNumberplate.EndsWith("*"))
                        {
                            // Only one trailing '*' is removed: "AB12*" becomes "AB12", but "AB**"
                            // becomes "AB*", which still holds a wildcard and goes to REGEXP.
                            theNumberplate = theNumberplate.Substring(0, theNumberplate.Length - 1);
                        }

                        if (!theNumberplate.Contains('?') && !theNumberplate.Contains('*'))
                        {
                            // A prefix search such as "AB12" + "%" can use LIKE instead of REGEXP.
                            WhereClauses.Add("NumberPlate LIKE @numberplate");
                            parameters.Add("@numberplate", theNumberplate + "%");
                        }
                        else
                        {
                            // Built from the original plate, including any trailing '*': "A?C*"
                            // becomes "^A?C*$", then "^A?C.*$", then "^A.C.*$".
                            String regularExpression = "^" + qp.NumberPlate + "$";

                            // convert wildcard characters
                            regularExpression = regularExpression.Replace("*", ".*");
                            regularExpression = regularExpression.Replace('?', '.');

                            WhereClauses.Add("NumberPlate REGEXP @numberplate");
                            parameters.Add("@numberplate", regularExpression);
                        }
                    }
                    else
                    {
                        // No wildcards means literal equality, so other regex characters such as
                        // '.' are compared as plain characters here.
                        if (qp.NumberPlate.Length > 0)
                        {
                            WhereClauses.Add("NumberPlate = @numberplate");
                            parameters.Add("@numberplate", qp.NumberPlate);
                        }
                    }
                }
                else
                {
                    if (qp.NumberPlate.Length > 0)
                    {
                        WhereClauses.Add("NumberPlate = @numberplate");
                        parameters.Add("@numberplate", qp.NumberPlate);
                    }
                }
            }

            // A search by time alone (the daily upload's) still needs a condition after WHERE.
            if (WhereClauses.Count == 0)
                WhereClauses.Add("1 = 1");
            bool first = true;
            foreach (var element in WhereClauses)
            {
                if (first)
                {
                    first = false;
                    query += element;
                }
                else
                {
                    query += " AND " + element;
                }
            }

            // Orders by time only. The second query re-sorts its rows the same way because an IN
            // list does not keep this order.
            query += " ORDER BY DetectionTime DESC";
            // Same limit rules as the single-pass search: -1 means no limit, zero or other
            // negatives mean 1000, and OFFSET is added only with a LIMIT.
            if (qp.MaximumResults != -1)
            {

                if (qp.MaximumResults > 0)
                {
                    query += " LIMIT " + qp.MaximumResults.ToString() + " ";
                }
                else
                {
                    query += " LIMIT 1000 ";
                }

                if (qp.ResultsToSkip != 0)
                {
                    query += " OFFSET " + qp.ResultsToSkip.ToString() + " ";
                }
            }

            MySqlConnection conn = null;

            try
            {
                conn = Connect();

                if (conn != null)
                {

                    // Holds the IDs of the entries on the requested page, in time order, and feeds
                    // the IN list of the second query.
                    List<int> ids = new List<int>();

                    using (MySqlCommand cmd = new MySqlCommand(query, conn))
                    {
                        cmd.CommandTimeout = 300;
                        foreach (var parameter in parameters)
                        {
                            cmd.Parameters.AddWithValue(parameter.Key, parameter.Value);
                        }
                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            int maxSearchResults = (qp.MaximumResults > 0) ? qp.MaximumResults : Int32.MaxValue;

                            if (reader != null)
                            {
                                // The count includes repeated IDs from several metadata rows, so a
                                // page can hold fewer distinct entries than the maximum.
                                while (reader.Read() && ids.Count < maxSearchResults)
                                {
                                    String NumberPlate = reader.GetString("NumberPlate");
                                    Int32 LPREntryID = reader.GetInt32("ID");

                                    ids.Add(LPREntryID);

                                }

                            }
                        }
                    }


                    // The stopwatch is never reset, so this figure covers query building and the
                    // ID query, and the later log line reports the total.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Processing time for retrieving IDs : "+ stopwatch.ElapsedMilliseconds.ToString()+"ms", null, null, "PopulateSearchResults");

                    // With no matching IDs the second query is skipped and the method still
                    // returns true with empty results.
                    if (ids.Count > 0)
                    {
                        query = "SELECT ";

                        query += "LPREntry.ID, LPRentry.NumberPlate, LPRentry.CameraName, LPRServerName, LPRServerType, DetectionTime, XMLExtra, ";
                        if (V1 >= 8)
                        {
                            query += "LPRFrame.FrameWidth, LPRFrame.FrameHeight, ST_AsText(LPRFrame.DetectionBox) as DetectionBox, ";
                            query += "IFNULL(ST_AsText(LPRFrame.PlatePolygon),'') as PlatePolygon, ";
                            query += "IFNULL(ST_AsText(LPRFrame.DetectionAreaPolygon),'') as DetectionAreaPolygon, IFNULL(ST_AsText(Location),'') as Location, ";
                        }
                        else
                        {
                            query += "LPRFrame.FrameWidth, LPRFrame.FrameHeight, AsText(LPRFrame.DetectionBox) as DetectionBox, ";
                            query += "IFNULL(AsText(LPRFrame.PlatePolygon),'') as PlatePolygon, ";
                            query += "IFNULL(AsText(LPRFrame.DetectionAreaPolygon),'') as DetectionAreaPolygon, IFNULL(AsText(Location),'') as Location, ";
                        }
                        query += "voi_detection.Levels as Levels, voi_detection.VerificationStatus as VerificationStatus, ";
                        query += "voi_detection.VerificationTime as VerificationTime, users.FullName as FullName ";
                        query += " FROM LPREntry LEFT JOIN LPRFrame ON LPRentry.FrameID=LPRFrame.ID";
                        query += " LEFT JOIN voi_detection ON LPRentry.ID=voi_detection.LPREntryID";
                        query += " LEFT JOIN users ON voi_detection.VerifiedByID=users.ID";
                        // The IDs come from GetInt32, so the IN list contains only integers, for
                        // example "IN (42,17)", and needs no parameters.
                        query += " WHERE LPREntry.ID IN (" + string.Join(",", ids) + ")";
                        // GROUP BY ID returns one row per entry even when the voi_detection or
                        // users joins match several rows; which matching row supplies Levels and
                        // the verification fields is not fixed by the query.
                        query += " GROUP BY ID";
                        query += " ORDER BY DetectionTime DESC";

                        using (MySqlCommand cmd = new MySqlCommand(query, conn))
                        {
                            // This command has no parameters because every value it needs is
                            // already in the query text.
                            cmd.CommandTimeout = 300;
                            using (MySqlDataReader reader = cmd.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    // Every row is read because the ID list already enforces the
                                    // page size.
                                    while (reader.Read())
                                    {
                                        DetectionResult result = new DetectionResult();


                                        result.DatabaseID = reader.GetInt32("ID");
                                        result.NumberPlate = reader.GetString("NumberPlate");
                                        result.CameraName = reader.GetString("CameraName");
                                        result.LPRServerName = reader.GetString("LPRServerName");
                                        result.LPRServerType = reader.GetString("LPRServerType");
                                        result.DetectionTime = reader.GetDateTime("DetectionTime");

                                        if (!IsFieldNull(reader, "FrameWidth"))
                                            result.FrameWidth = reader.GetInt32("FrameWidth");

                                        if (!IsFieldNull(reader, "FrameHeight"))
                                            result.FrameHeight = reader.GetInt32("FrameHeight");


                                        if (!IsFieldNull(reader, "DetectionBox"))
                                            result.NumberPlateBoundingBox = GetBoundingBoxFromPolygonGeom(reader.GetString("DetectionBox"));

                                        if (!IsFieldNull(reader, "DetectionAreaPolygon"))
                                            result.CameraDetectionArea = ParsePolygonGeom(reader.GetString("DetectionAreaPolygon"));

                                        if (!IsFieldNull(reader, "PlatePolygon"))
                                            result.NumberPlatePolygon = ParsePolygonGeom(reader.GetString("PlatePolygon"));

                                        if (!IsFieldNull(reader, "Location"))
                                        {
                                            PointF point = ParsePointGeom(reader.GetString("Location"));
                                            result.Latitude = point.Y;
                                            result.Longitude = point.X;
                                        }




                                        // New optional export fields
                                        if (!IsFieldNull(reader, "Levels"))
                                            result.Levels = reader.GetString("Levels");

                                        // The verification columns are NULL when the entry has no
                                        // voi_detection row, and FullName is also NULL when no
                                        // user matches VerifiedByID.
                                        if (!IsFieldNull(reader, "VerificationStatus"))
                                            result.VerificationStatus = reader.GetString("VerificationStatus");

                                        if (!IsFieldNull(reader, "VerificationTime"))
                                            result.VerificationTime = reader.GetDateTime("VerificationTime");

                                        if (!IsFieldNull(reader, "FullName"))
                                            result.VerifierFullName = reader.GetString("FullName");

                                        // Frames are looked up per entry ID as in the single-pass
                                        // search, so large pages with frames enabled cost one or
                                        // three extra lookups per row.
                                        if (qp.IncludeFrame)
                                        {
                                            Bitmap frame = (Bitmap)GetImage(result.DatabaseID, DetectionFrameEnum.DetectionFrame);
                                            if (frame != null)
                                                result.DetectionFrame = new Image<Bgr, byte>(frame);
                                        }
                                        if (qp.IncludeExtraFrames)
                                        {
                                            Bitmap frame = (Bitmap)GetImage(result.DatabaseID, DetectionFrameEnum.NextFrame);
                                            if (frame != null)
                                                result.NextFrame = new Image<Bgr, byte>(frame);

                                            frame = (Bitmap)GetImage(result.DatabaseID, DetectionFrameEnum.PreviousFrame);
                                            if (frame != null)
                                                result.PreviousFrame = new Image<Bgr, byte>(frame);
                                        }

                                        // Residents are removed after the limit was applied, so a
                                        // page can be short: with MaximumResults 50 and 10
                                        // residents among them, 40 results come back.
                                        if (!qp.ExcludeResidents
                                            || result.Levels == null    // Null levels should indicate a non-resident
                                            || result.Levels[49] != '1') // 49 is the residence level
                                        {
                                            qp.SearchResults.Results.Add(result);
                                        }

                                    }

                                }
                            }
                        }
                    }

                    // Reports the cumulative time since the start of the method, covering both
                    // queries.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Processing time for retrieving all results : " + stopwatch.ElapsedMilliseconds.ToString() + "ms", null, null, "PopulateSearchResults");
                    conn.Close();

                    return true;

                }
            }
            catch (Exception ex)
            {
                // Any failure in either query discards the partial result state by returning
                // false; results added before the exception stay in qp.SearchResults.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
                if (conn != null)
                {
                    conn.Close();
                    conn = null;
                }
            }

            return false;
        }

        /// <summary>
        /// Rebuilds SearchParameters from the cached lists and refreshes the cache only when the
        /// camera list is empty. An empty server list alone does not trigger a refresh, and the
        /// method always returns true.
        /// </summary>
        protected override bool PopulateSearchParameters()
        {
            if (CachedCameraList.Count == 0)
            {
                UpdateCachedCameraList(true, false);
            }

            SearchParameters = new DBSearchParameters();

            SearchParameters.Servers = CachedServerList;
            SearchParameters.Cameras = CachedCameraList;

            return true;
        }

        protected override bool PopulateAutocompleteSuggestions()
        {
            // Replaced up front, so a failed run leaves any earlier suggestions unreachable.
            AutocompleteSuggestions = new DBAutocompleteSuggestions();
            MySqlConnection conn = null;

            try
            {
               
                // All six lookups share this one connection. Each reader is disposed by its using
                // block before the next command runs, as a MySQL connection allows only one open
                // reader at a time.
                conn = Connect();

                if (conn != null)
                {
                    // for Make
                    using (MySqlCommand cmd = new MySqlCommand("SELECT DISTINCT make FROM VehicleOfInterest GROUP BY make ORDER BY make ASC;", conn))
                    {
                        // NULL values are skipped, and DISTINCT with GROUP BY gives each make
                        // once, in ascending order.
                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    if (!reader.IsDBNull(0))
                                    {
                                        string name = reader.GetFieldValue<string>(0);
                                        AutocompleteSuggestions.VehicleMake.Add(name);
                                    }
                                }

                            }
                        }
                    }

                    // For model
                    using (MySqlCommand cmd = new MySqlCommand("SELECT DISTINCT model FROM VehicleOfInterest GROUP BY model ORDER BY model ASC;", conn))
                    {
                        // Same pattern for model: NULLs are skipped and values are unique and
                        // sorted.
                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    if (!reader.IsDBNull(0))
                                    {
                                        string name = reader.GetFieldValue<string>(0);
                                        AutocompleteSuggestions.VehicleModel.Add(name);
                                    }
                                }
                            }
                        }
                    }


                    // For colour
                    using (MySqlCommand cmd = new MySqlCommand("SELECT DISTINCT colour FROM VehicleOfInterest GROUP BY colour ORDER BY colour ASC;", conn))
                    {
                        // Colour values are unique and sorted; NULLs are left out.
                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    if (!reader.IsDBNull(0))
                                    {
                                        string name = reader.GetFieldValue<string>(0);
                                        AutocompleteSuggestions.VehicleColour.Add(name);
                                    }
                                }

                            }
                        }
                    }

                    // For type
                    using (MySqlCommand cmd = new MySqlCommand("SELECT DISTINCT vehicletype FROM VehicleOfInterest GROUP BY vehicletype ORDER BY vehicletype ASC;", conn))
                    {
                        // Vehicle type values are unique and sorted; NULLs are left out.
                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    if (!reader.IsDBNull(0))
                                    {
                                        string name = reader.GetFieldValue<string>(0);
                                        AutocompleteSuggestions.VehicleType.Add(name);
                                    }
                                }

                            }
                        }
                    }

                    // For Crime type
                    using (MySqlCommand cmd = new MySqlCommand("SELECT DISTINCT crimetype FROM VehicleOfInterest GROUP BY crimetype ORDER BY crimetype ASC;", conn))
                    {
                        // Crime type values are unique and sorted; NULLs are left out.
                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    if (!reader.IsDBNull(0))
                                    {
                                        string name = reader.GetFieldValue<string>(0);
                                        AutocompleteSuggestions.CrimeType.Add(name);
                                    }
                                }

                            }
                        }
                    }

                    // For status type
                    using (MySqlCommand cmd = new MySqlCommand("SELECT DISTINCT statuscode FROM VehicleOfInterest GROUP BY statuscode ORDER BY statuscode ASC;", conn))
                    {
                        // Status code values are read as strings through GetFieldValue<string>, so
                        // this column must be text-typed or the read throws into the catch.
                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    if (!reader.IsDBNull(0))
                                    {
                                        string name = reader.GetFieldValue<string>(0);
                                        AutocompleteSuggestions.StatusType.Add(name);
                                    }
                                }

                            }
                        }
                    }


                    // Closed after the last lookup; the second Close below then finds the
                    // connection already closed.
                    conn.Close();
                }
                else
                {
                    // With no connection, false is returned and AutocompleteSuggestions is left as
                    // a new, empty object.
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Lists filled before the failure stay in AutocompleteSuggestions, so a false
                // result can come with partial suggestions.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
                return false;
            }

            // Runs only on the success path, after the connection was already closed above.
            if (conn != null)
            {
                conn.Close();
                conn = null;
            }
            return true;
        }


        // Checks whether the named field is null
        protected bool IsFieldNull(MySqlDataReader reader, String Column)
        {
            // GetOrdinal throws when the name is not in the result set, so the names passed in
            // must match the SELECT column names or aliases.
            int ColumnIndex = reader.GetOrdinal(Column);
            return (reader.IsDBNull(ColumnIndex));
        }

        /// <summary>
        /// Returns null for a NULL column instead of throwing as reader.GetString does.
        /// </summary>
        protected string GetString(MySqlDataReader reader, String Column)
        {
            int ColumnIndex = reader.GetOrdinal(Column);
            if (reader.IsDBNull(ColumnIndex))
            {
                return null;
            }
            else
            {
                return reader.GetString(ColumnIndex);
            }
        }

        /// <summary>
        /// Maps NULL to '\0', so a caller cannot tell a NULL from a stored '\0' character.
        /// </summary>
        protected char GetChar(MySqlDataReader reader, String Column)
        {
            int ColumnIndex = reader.GetOrdinal(Column);
            if (reader.IsDBNull(ColumnIndex))
            {
                return '\0';
            }
            else
            {
                return reader.GetChar(ColumnIndex);
            }
        }

    }
}
