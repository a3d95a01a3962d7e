/*
 * Stores and loads user accounts, vehicle-of-interest records, detection frames and recognition
 * metadata in a MySQL database, and tidies the image folders on disk. Most database methods open
 * their own connection through Connect, run one statement, log MySQL errors through
 * GlobalErrorHandler, close the connection, and return -1, null or false when nothing was found or
 * the work failed. Password and PIN values go through StringEncryptor: they are encrypted on every
 * save, and stored values read back that start with "EN:" are decrypted. InsertDetectionFrame
 * instead works on a connection handed in by its caller. It inserts an LPRFrame row, writes the
 * watermarked JPEG under a dated folder tree built by CreateImageFileName and
 * CheckAndCreateDirectory, and stores that relative path on the row. DeleteEmptyDirectories walks
 * the image tree bottom-up to remove folders that were left empty.
 */
using LPRCommon.Alerts;
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using LPRCommon.Utility.ErrorHandler;
using AForge.Vision.Motion;
using LPRCommon.Utility;
using LPRCommon.VehicleRecognition;
using Microsoft.ServiceBus.Messaging;
using MySql.Data.MySqlClient;

namespace LPRCommon.Database
{
    public partial class MySQLDetectionDatabase : DetectionDatabase
    {
        /// <summary>
        /// Saves one user. An ID of -1 inserts a new row and writes the new key back into user.ID;
        /// any other ID updates that row in place. Returns true only when exactly one row is
        /// reported affected. A MySqlException is logged and gives false.
        /// </summary>
        public override bool UpdateUser(UserDetails user)
        {
            MySqlConnection connection = null;
            string sql = "";
            if (user.ID == -1)
            {
                sql = "INSERT INTO users (Username, Password, Fullname, Deleted, Active, Email, Permissions, PhoneNumber, SeldelorRegistered, Pin)\r\n" + 
                        "                        VALUES (?Username, ?Password, ?Fullname, ?Deleted, ?Active, ?Email, ?Permissions, ?PhoneNumber, ?SeldelorRegistered, ?Pin)";
            }
            else
            {
                // The UPDATE has no Username column, so a saved user's username never changes
                // through this method; only the INSERT sets it.
                sql = "UPDATE users SET \r\n" + 
                        "                        Password = ?Password,\r\n" + 
                        "                        Fullname = ?Fullname,\r\n" + 
                        "                        Deleted = ?Deleted, \r\n" + 
                        "                        Active = ?Active, \r\n" + 
                        "                        Email = ?Email, \r\n" + 
                        "                        Permissions = ?Permissions,\r\n" + 
                        "                        PhoneNumber = ?PhoneNumber,\r\n" + 
                        "                        SeldelorRegistered = ?SeldelorRegistered,\r\n" + 
                        "                        Pin = ?Pin\r\n" + 
                        "                        WHERE ID = ?ID";
            }

            // Stays false on every path except a one-row result, including when Connect returns
            // null.
            bool success = false;

            try
            {
                connection = this.Connect();
                if (connection != null)
                {
                    using (MySqlCommand mySQLCommand = new MySqlCommand(sql, connection))
                    {
                        // Password and PIN pass through StringEncryptor.Encrypt on every save,
                        // whatever form they arrived in. The GetUser overloads decrypt stored
                        // values that start with "EN:" on the way back.
                        string Password = StringEncryptor.Encrypt(user.Password);

                        mySQLCommand.Parameters.AddWithValue("Password", Password);
                        mySQLCommand.Parameters.AddWithValue("Fullname", user.Fullname);
                        // Deleted is converted to 1 or 0 here. Active and SeldelorRegistered are
                        // bound as they are and left to the connector's conversion.
                        mySQLCommand.Parameters.AddWithValue("Deleted", user.Deleted ? 1 : 0);
                        mySQLCommand.Parameters.AddWithValue("Active", user.Active);
                        mySQLCommand.Parameters.AddWithValue("Email", user.Email);
                        mySQLCommand.Parameters.AddWithValue("Permissions", user.Permissions);
                        mySQLCommand.Parameters.AddWithValue("PhoneNumber", user.TelephoneNumber);
                        mySQLCommand.Parameters.AddWithValue("SeldelorRegistered", user.IsSeldelorRegistered);
                        string pin = StringEncryptor.Encrypt(user.Pin);
                        mySQLCommand.Parameters.AddWithValue("Pin", pin);

                        // The bound parameters must match the chosen SQL: ?Username appears only
                        // in the INSERT, and ?ID only in the UPDATE's WHERE clause.
                        if (user.ID == -1)
                        {
                            mySQLCommand.Parameters.AddWithValue("Username", user.Username);
                        }
                        else
                        {
                            mySQLCommand.Parameters.AddWithValue("ID", user.ID);
                        }

                        // Any affected-row count other than 1 is logged as a failure and leaves
                        // success false, so an update that matches no ID returns false.
                        if (mySQLCommand.ExecuteNonQuery() == 1)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "User successfully updated: " + user.Username);
                            success = true;
                            if (user.ID == -1)
                            {
                                // LastInsertedId is a long and is cast to the int ID. After an
                                // insert, the caller's object carries its new database key.
                                user.ID = (int)mySQLCommand.LastInsertedId;
                            }
                        }
                        else
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to update user details for user: " + user.Username);
                        }
                    }
                }
            }
            catch (MySqlException mex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error saving to database:" + mex.Message, mex);
            }
            
            // Placed after the try so that a caught MySqlException still releases the connection.
            if (connection != null)
            {
                connection.Close();
            }
            return success;

        }

        /// <summary>
        /// Delegates to GetUser(username, password) and keeps only the ID.
        /// </summary>
        public override int GetUserID(string username, string password)
        {
            // Returned as is when no active, undeleted user matches the credentials.
            int id = -1;
                       

            UserDetails user = this.GetUser(username, password);

            if (user != null)
            {
                id = user.ID;
            }

            return id;
        }

        /// <summary>
        /// Finds an active, undeleted user by username and password. A row matches in one of two
        /// ways: its stored password equals the given text and does not start with "EN:", or it
        /// equals StringEncryptor.Encrypt of the given text. Accounts stored in either form can
        /// therefore be found. Returns null when no row matches or a MySqlException is logged.
        /// </summary>
        public override UserDetails GetUser(string username, string password)
        {
            MySqlConnection connection = null;
            // Computed before the query so that both the entered form and the encrypted form can
            // be bound.
            string encryptedpassword = StringEncryptor.Encrypt(password);
            
            string sql = "SELECT ID, Username, Password, Fullname, Deleted, Active, Email, Permissions, PhoneNumber, SeldelorRegistered, Pin\r\n" + 
                  "                  FROM users WHERE Deleted = 0 AND Active = 1 AND username=?Username AND ( (password=?Password AND password NOT LIKE 'EN:%') or password=?EncryptedPassword)";

            // Stays null unless at least one row is read.
            UserDetails userDetails = null;

            try
            {
                connection = this.Connect();
                if (connection != null)
                {
                   
                    using (MySqlCommand m = new MySqlCommand(sql, connection))
                    {
                        // Null arguments bind as empty strings, so they are compared with empty
                        // column values rather than with SQL NULL.
                        m.Parameters.AddWithValue("Username", username ?? "");
                        m.Parameters.AddWithValue("Password", password ?? "");
                        m.Parameters.AddWithValue("EncryptedPassword", encryptedpassword ?? "");

                        using (MySqlDataReader reader = m.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                // If several rows match, each replaces the previous object, so the
                                // last row read is returned.
                                while (reader.Read())
                                {
                                    userDetails = new UserDetails();

                                    userDetails.ID = GetInt32(reader, "ID");

                                    userDetails.Username = GetString(reader, "Username");
                                    userDetails.Password = GetString(reader, "Password");
                                    // Only values carrying the "EN:" prefix are decrypted. A
                                    // password stored without the prefix is returned exactly as
                                    // stored.
                                    if (userDetails.Password != null && userDetails.Password.StartsWith("EN:"))
                                    {
                                        userDetails.Password = StringEncryptor.Decrypt(userDetails.Password);
                                    }
                                    userDetails.Fullname = GetString(reader, "Fullname");
                                    userDetails.Email = GetString(reader, "Email");
                                    userDetails.Permissions = GetString(reader, "Permissions");
                                    userDetails.Deleted = GetBool(reader, "Deleted");
                                    userDetails.Active = GetBool(reader, "Active");

                                    userDetails.TelephoneNumber = GetString(reader, "PhoneNumber");
                                    userDetails.IsSeldelorRegistered = GetBool(reader, "SeldelorRegistered");
                                    userDetails.Pin = GetString(reader, "Pin");
                                    // The PIN follows the same rule as the password: it is
                                    // decrypted only when it starts with "EN:".
                                    if (userDetails.Pin != null && userDetails.Pin.StartsWith("EN:"))
                                    {
                                        userDetails.Pin = StringEncryptor.Decrypt(userDetails.Pin);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (MySqlException mex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error query for user details:" + mex.Message, mex);
            }

            if (connection != null)
            {
                connection.Close();
            }

            return userDetails;
        }

        /// <summary>
        /// Finds an active, undeleted user whose stored PIN equals the encrypted form of the given
        /// PIN. Only the encrypted form is compared, so a PIN stored without encryption is not
        /// found here. Returns null on empty input, when no row matches, or when a MySqlException
        /// is logged.
        /// </summary>
        public override UserDetails GetUser(string pin)
        {
            // A user saved without a PIN holds the encrypted empty PIN, so an empty PIN names no one.
            if (String.IsNullOrEmpty(pin))
            {
                return null;
            }
            MySqlConnection connection = null;
            // Encrypted once here and compared directly with the Pin column by the query.
            string encryptedpin = StringEncryptor.Encrypt(pin);

            string sql = "SELECT ID, Username, Password, Fullname, Deleted, Active, Email, Permissions, PhoneNumber, SeldelorRegistered, Pin\r\n" +
                  "                  FROM users WHERE Deleted = 0 AND Active = 1 AND " +
                  " pin=?Pin";

            // Stays null unless at least one row is read.
            UserDetails userDetails = null;

            try
            {
                connection = this.Connect();
                if (connection != null)
                {

                    using (MySqlCommand m = new MySqlCommand(sql, connection))
                    {
                        m.Parameters.AddWithValue("Pin", encryptedpin ?? "");

                        using (MySqlDataReader reader = m.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                // If two active users share the same PIN, the last row read is the
                                // one returned.
                                while (reader.Read())
                                {
                                    userDetails = new UserDetails();

                                    userDetails.ID = GetInt32(reader, "ID");

                                    userDetails.Username = GetString(reader, "Username");
                                    userDetails.Password = GetString(reader, "Password");
                                    if (userDetails.Password != null && userDetails.Password.StartsWith("EN:"))
                                    {
                                        userDetails.Password = StringEncryptor.Decrypt(userDetails.Password);
                                    }
                                    userDetails.Fullname = GetString(reader, "Fullname");
                                    userDetails.Email = GetString(reader, "Email");
                                    userDetails.Permissions = GetString(reader, "Permissions");
                                    userDetails.Deleted = GetBool(reader, "Deleted");
                                    userDetails.Active = GetBool(reader, "Active");

                                    userDetails.TelephoneNumber = GetString(reader, "PhoneNumber");
                                    userDetails.IsSeldelorRegistered = GetBool(reader, "SeldelorRegistered");
                                    userDetails.Pin = GetString(reader, "Pin");
                                    if (userDetails.Pin != null && userDetails.Pin.StartsWith("EN:"))
                                    {
                                        userDetails.Pin = StringEncryptor.Decrypt(userDetails.Pin);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (MySqlException mex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error query for user details:" + mex.Message, mex);
            }

            if (connection != null)
            {
                connection.Close();
            }

            return userDetails;
        }

        /// <summary>
        /// Loads an active, undeleted user by primary key. The numeric id is formatted straight
        /// into the WHERE clause, so no parameters are bound. Returns null when no row matches or a
        /// MySqlException is logged.
        /// </summary>
        public override UserDetails GetUser(long id)
        {
            MySqlConnection connection = null;

            string sql = "SELECT ID, Username, Password, Fullname, Deleted, Active, Email, Permissions, PhoneNumber, SeldelorRegistered, Pin\r\n" + 
                  "                  FROM users WHERE Deleted = 0 AND Active = 1 AND ID = " + id.ToString();

            // Stays null when the ID does not exist or belongs to a deleted or inactive user.
            UserDetails userDetails = null;

            try
            {
                connection = this.Connect();
                if (connection != null)
                {
                   
                    using (MySqlCommand m = new MySqlCommand(sql, connection))
                    {
                        using (MySqlDataReader reader = m.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    userDetails = new UserDetails();

                                    userDetails.ID = this.GetInt32(reader, "ID");

                                    userDetails.Username = this.GetString(reader, "Username");
                                    userDetails.Password = this.GetString(reader, "Password");
                                    // Field mapping and "EN:" decryption are the same as in the
                                    // other two GetUser overloads, so all three return users in
                                    // the same shape.
                                    if (userDetails.Password != null && userDetails.Password.StartsWith("EN:"))
                                    {
                                        userDetails.Password = StringEncryptor.Decrypt(userDetails.Password);
                                    }
                                    userDetails.Fullname = this.GetString(reader, "Fullname");
                                    userDetails.Email = this.GetString(reader, "Email");
                                    userDetails.Permissions = this.GetString(reader, "Permissions");
                                    userDetails.Deleted = this.GetBool(reader, "Deleted");
                                    userDetails.Active = this.GetBool(reader, "Active");

                                    userDetails.TelephoneNumber = this.GetString(reader, "PhoneNumber");
                                    userDetails.IsSeldelorRegistered = this.GetBool(reader, "SeldelorRegistered");
                                    userDetails.Pin = this.GetString(reader, "Pin");
                                    if (userDetails.Pin != null && userDetails.Pin.StartsWith("EN:"))
                                    {
                                        userDetails.Pin = StringEncryptor.Decrypt(userDetails.Pin);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (MySqlException mex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for user details:" + mex.Message, mex);
            }

            if (connection != null)
            {
                connection.Close();
            }

            return userDetails;
        }

        /// <summary>
        /// Looks the user up through GetUser(long), which only returns active, undeleted users. A
        /// missing, deleted or inactive user therefore gets false for any permission. Otherwise
        /// UserDetails.GetPermission decides.
        /// </summary>
        public override bool CheckPermissions(long userid, DetectionDatabase.PermissionEnum permission)
        {
            UserDetails user = GetUser(userid);
            if (user == null)
            {
                return false;
            }
            return user.GetPermission(permission);
        }

        /// <summary>
        /// Marks every vehicle of interest in the named list as deleted by setting Deleted = 1; the
        /// rows themselves are kept. A null name binds as an empty string and so matches rows whose
        /// ListName is empty. Errors are only logged, and the caller gets no count of affected
        /// rows.
        /// </summary>
        public override void DeleteVOIList(string ListName)
        {
            MySqlConnection connection = null;

            // The filter is on ListName, so any number of rows, including none, can be affected by
            // one call.
            string sql = "UPDATE VehicleOfInterest SET Deleted=1 WHERE ListName = ?ListName";


            try
            {
                connection = this.Connect();
                if (connection != null)
                {

                    using (MySqlCommand mySQLCommand = new MySqlCommand(sql, connection))
                    {
                        mySQLCommand.Parameters.AddWithValue("ListName", ListName ?? "");
                        mySQLCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (MySqlException mex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error saving to database:" + mex.Message, mex);
            }

            if (connection != null)
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Returns the ID of the vehicle of interest with the given GUID. The result is -1 when
        /// none matches or a MySqlException is logged. With several matches, the last row read
        /// wins.
        /// </summary>
        public override int GetVehicleOfInterestID(string GUID)
        {
            MySqlConnection connection = null;

            string sql = "SELECT ID FROM vehicleofinterest WHERE GUID = ?GUID";
            int id = -1;

            try
            {
                connection = Connect();
                if (connection != null)
                {

                    using (MySqlCommand m = new MySqlCommand(sql, connection))
                    {
                        m.Parameters.AddWithValue("GUID", GUID);

                        using (MySqlDataReader reader = m.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    id = GetInt32(reader, "ID");
                                }
                            }
                        }
                    }
                }
            }
            catch (MySqlException mex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for vehicle of interest id: " + mex.Message, mex);
            }

            if (connection != null)
            {
                connection.Close();
            }

            return id;
        }

        /// <summary>
        /// Inserts one LPRFrame row for the chosen frame of a detection and saves its JPEG to disk.
        /// Works on the caller's open connection and leaves it open. Returns -1 when the connection
        /// is null, the chosen frame has no JPEG, or the insert throws. An exception after the
        /// insert is logged, and the new ID is still returned.
        /// </summary>
        protected int InsertDetectionFrame(DetectionResult dr, DetectionFrameEnum frametype, MySqlConnection connection)
        {
            if (connection == null)
            {
                return -1;
            }

            // Set only after the insert succeeds. Later failures, such as the file write or the
            // UPDATE, do not reset it.
            int frameid = -1;

            byte[] jpgdata = null;

            // Frame types other than the three listed leave jpgdata null and so return -1 below.
            switch (frametype)
            {
                case DetectionFrameEnum.DetectionFrame:
                    jpgdata = dr.DetectionFrameJPG;
                    break;
                case DetectionFrameEnum.NextFrame:
                    jpgdata = dr.NextFrameJPG;
                    break;
                case DetectionFrameEnum.PreviousFrame:
                    jpgdata = dr.PreviousFrameJPG;
                    break;
            }

            // No row is written without an image, so every LPRFrame row inserted here has an image
            // file to go with it.
            if (jpgdata == null)
            {
                return -1;
            }

            string sql = null;

            try
            {
                // The corners go round the bounding box as left-top, right-top, right-bottom,
                // left-bottom. detectionPoint0 is repeated at the end to close the WKT ring. "R"
                // with the invariant culture writes round-trip numbers with a dot as the decimal
                // separator on any locale. Example: Left 10, Top 20, Right 50, Bottom 40 give
                // POLYGON((10 20, 50 20, 50 40, 10 40, 10 20)).
                string detectionPoint0 = dr.NumberPlateBoundingBox.Left.ToString("R", CultureInfo.InvariantCulture) + " " + dr.NumberPlateBoundingBox.Top.ToString("R", CultureInfo.InvariantCulture);
                string detectionPoint1 = dr.NumberPlateBoundingBox.Right.ToString("R", CultureInfo.InvariantCulture) + " " + dr.NumberPlateBoundingBox.Top.ToString("R", CultureInfo.InvariantCulture);
                string detectionPoint2 = dr.NumberPlateBoundingBox.Right.ToString("R", CultureInfo.InvariantCulture) + " " + dr.NumberPlateBoundingBox.Bottom.ToString("R", CultureInfo.InvariantCulture);
                string detectionPoint3 = dr.NumberPlateBoundingBox.Left.ToString("R", CultureInfo.InvariantCulture) + " " + dr.NumberPlateBoundingBox.Bottom.ToString("R", CultureInfo.InvariantCulture);
                string detectionBoxGeom;
                // When V1 is 8 or higher, the ST_GeomFromText function name is written; otherwise
                // GeomFromText is used. The WKT text is the same in both branches, as it is for
                // the two polygons below.
                if (V1 >= 8)
                {
                    // The trailing comma belongs to the VALUES list, so this piece and the plate
                    // polygon piece can be concatenated directly before the detection area piece.
                    detectionBoxGeom = "ST_GeomFromText('POLYGON((" + detectionPoint0 + ", " + detectionPoint1 + ", " + detectionPoint2 + ", " + detectionPoint3 + ", " + detectionPoint0 + "))'),";
                }
                else
                {
                    detectionBoxGeom = "GeomFromText('POLYGON((" + detectionPoint0 + ", " + detectionPoint1 + ", " + detectionPoint2 + ", " + detectionPoint3 + ", " + detectionPoint0 + "))'),";
                }

                string platePolygonGeom = "";
                // An empty plate polygon stores SQL NULL in PlatePolygon, keeping its comma so the
                // VALUES list stays well formed.
                if (dr.NumberPlatePolygon.Count == 0)
                {
                    platePolygonGeom += "NULL,";
                }
                else
                {
                    bool firstPoint = true;
                    if (V1 >= 8)
                    {
                        platePolygonGeom = "ST_GeomFromText('POLYGON((";
                    }
                    else
                    {
                        platePolygonGeom = "GeomFromText('POLYGON((";
                    }
                    
                    // Points are joined with ", ", and the first point is appended again after the
                    // loop to close the ring. Example: points (1,2), (3,4), (5,6) give
                    // GeomFromText('POLYGON((1 2, 3 4, 5 6, 1 2))'),
                    foreach (PointF point in dr.NumberPlatePolygon)
                    {
                        if (!firstPoint)
                        {
                            platePolygonGeom += ", ";
                        }

                        platePolygonGeom += point.X.ToString("r", CultureInfo.InvariantCulture) + " " + point.Y.ToString("r", CultureInfo.InvariantCulture);
                        firstPoint = false;
                    }

                    // Indexing [0] is reached only when the list is non-empty, because the empty
                    // case was handled above.
                    platePolygonGeom += ", " + dr.NumberPlatePolygon[0].X.ToString("r", CultureInfo.InvariantCulture) + " " + dr.NumberPlatePolygon[0].Y.ToString("r", CultureInfo.InvariantCulture);

                    platePolygonGeom += "))'),";
                }

                string detectionAreaPolygonGeom = "";
                // Built the same way as the plate polygon. As the last column, it has no trailing
                // comma, and the closing ")" of VALUES is added when the SQL is assembled.
                if (dr.CameraDetectionArea.Count == 0)
                {
                    detectionAreaPolygonGeom = "NULL";
                }
                else
                {
                    bool firstPoint = true;
                    if (V1 >= 8)
                    {
                        detectionAreaPolygonGeom = "ST_GeomFromText('POLYGON((";
                    }
                    else
                    {
                        detectionAreaPolygonGeom = "GeomFromText('POLYGON((";
                    }
                    foreach (PointF point in dr.CameraDetectionArea)
                    {
                        if (!firstPoint)
                        {
                            detectionAreaPolygonGeom += ", ";
                        }

                        detectionAreaPolygonGeom += point.X.ToString("r", CultureInfo.InvariantCulture) + " " + point.Y.ToString("r", CultureInfo.InvariantCulture);
                        firstPoint = false;
                    }

                    detectionAreaPolygonGeom += ", " + dr.CameraDetectionArea[0].X.ToString("r", CultureInfo.InvariantCulture) + " " + dr.CameraDetectionArea[0].Y.ToString("r", CultureInfo.InvariantCulture);

                    detectionAreaPolygonGeom += "))')";
                }

                // Only frame type, date and dimensions are bound parameters. The three geometry
                // pieces are spliced in as SQL text because they are function calls or NULL, not
                // plain values.
                sql = "INSERT INTO LPRFrame (FrameType, Date, FrameWidth, FrameHeight, ";
                sql += "DetectionBox, PlatePolygon, DetectionAreaPolygon) VALUES (@param_frametype,@param_date,@param_framewidth,@param_frameheight,";
                sql += detectionBoxGeom + platePolygonGeom + detectionAreaPolygonGeom + ")";

                // Kept outside the using block so that the file name and the UPDATE below can use
                // the new row's ID.
                long lastinsertedid = -1;
                using (MySqlCommand mySQLCommand = new MySqlCommand(sql, connection))
                {

                    mySQLCommand.Parameters.AddWithValue("param_frametype", (int)frametype);
                    mySQLCommand.Parameters.AddWithValue("param_date", dr.DetectionTime);
                    mySQLCommand.Parameters.AddWithValue("param_framewidth", dr.FrameWidth);
                    mySQLCommand.Parameters.AddWithValue("param_frameheight", dr.FrameHeight);

                    mySQLCommand.ExecuteNonQuery();
                    // Read from this command straight after its insert on the same connection. The
                    // ID names both the image file and the row updated below.
                    lastinsertedid = mySQLCommand.LastInsertedId;
                    frameid = (int)lastinsertedid;
                }

                //we only insert the image file if the is an image
                if (jpgdata != null)
                {
                    //save image to file for faster reading
                    string imageFileName = this.CreateImageFileName(dr, lastinsertedid);

                    // FileMode.CreateNew throws if the file already exists. The catch below then
                    // logs the error, the row keeps no ImageFile value, and the frame ID is still
                    // returned. The relative name starts with a backslash and is appended directly
                    // to ImageStorageDirectory.
                    FileStream imagestream = new FileStream(this.ImageStorageDirectory + imageFileName, FileMode.CreateNew, FileAccess.Write);
                    // The watermark is applied before the write, so the file on disk carries the
                    // DataServerName watermark.
                    jpgdata = ImageProcessing.WatermarkImage(jpgdata, dr.DataServerName);
                    imagestream.Write(jpgdata, 0, jpgdata.Length);
                    imagestream.Flush();
                    imagestream.Close();
                    imagestream.Dispose();

                    //Updating the lpr entry with an image filename
                    sql = "UPDATE LPRFrame SET ImageFile=@imagefilename WHERE ID = @id";
                    // Only the relative path is stored, so a file is located by joining it with
                    // ImageStorageDirectory.
                    using (MySqlCommand mySQLCommand = new MySqlCommand(sql, connection))
                    {
                        mySQLCommand.Parameters.AddWithValue("imagefilename", imageFileName);
                        mySQLCommand.Parameters.AddWithValue("id", lastinsertedid);
                        mySQLCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs whichever SQL text was assigned last, so a failure in the image step
                // reports the UPDATE statement.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex, sql);
            }

            return frameid;
        }

        /// <summary>
        /// Inserts one recognition-metadata row for an LPR entry and returns its new ID. Returns -1
        /// if Connect gives null or any exception is logged. CreatedTime is the local DateTime.Now
        /// at insert time, not a value from the metadata.
        /// </summary>
        public override int InsertLPREntryMetadata(VehicleRecognitionResult metadata, long lprEntryId)
        {
            MySqlConnection connection = null;
            int id = -1;

            string sql = "INSERT INTO lprentry_metadata (LPREntryID, Numberplate, Class, Make, Color, Confidence, Status, CreatedTime)\r\n" +
                        "                        VALUES (?lprEntryId, ?numberplate, ?class, ?make, ?color, ?confidence, ?status, ?createdTime);";

            try
            {
                connection = this.Connect();

                if (connection != null)
                {
                    using (MySqlCommand mySQLCommand = new MySqlCommand(sql, connection))
                    {
                        mySQLCommand.Parameters.AddWithValue("lprEntryId", lprEntryId);
                        mySQLCommand.Parameters.AddWithValue("numberplate", metadata.Numberplate);
                        mySQLCommand.Parameters.AddWithValue("class", metadata.Class);
                        mySQLCommand.Parameters.AddWithValue("make", metadata.Make);
                        mySQLCommand.Parameters.AddWithValue("color", metadata.Color);
                        mySQLCommand.Parameters.AddWithValue("confidence", metadata.Confidence);
                        mySQLCommand.Parameters.AddWithValue("status", metadata.Status);
                        mySQLCommand.Parameters.AddWithValue("createdTime", DateTime.Now);

                        mySQLCommand.ExecuteNonQuery();
                        // LastInsertedId is read from the same command right after its insert,
                        // then cast to int.
                        id = (int)mySQLCommand.LastInsertedId;
                    }
                }
            } 
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
            }

            if (connection != null)
            {
                connection.Close();
            }

            return id;
        }

        /// <summary>
        /// Builds the relative path "\year\month\day\hour\Img{id}.jpg" from the detection time and
        /// creates each folder level under ImageStorageDirectory along the way. Month, day and hour
        /// are zero-padded to two digits with "d2"; the year is not. Example: month 3, day 5, hour
        /// 7 and id 42 end in "\03\05\07\Img42.jpg".
        /// </summary>
        protected string CreateImageFileName(DetectionResult dr, long id)
        {
            String dir = "\\" + dr.DetectionTime.Year.ToString();
            // Each level starts with a backslash, so it is appended directly to
            // ImageStorageDirectory and to the level before it.
            CheckAndCreateDirectory(this.ImageStorageDirectory + dir);
            
            dir = dir + "\\" + dr.DetectionTime.Month.ToString("d2");
            CheckAndCreateDirectory(this.ImageStorageDirectory + dir);
            
            dir = dir + "\\" + dr.DetectionTime.Day.ToString("d2");
            CheckAndCreateDirectory(this.ImageStorageDirectory + dir);
           
            dir = dir + "\\" + dr.DetectionTime.Hour.ToString("d2");
            CheckAndCreateDirectory(this.ImageStorageDirectory + dir);

            // The returned value is relative. The caller prefixes ImageStorageDirectory to open
            // the file and stores the relative form in LPRFrame.ImageFile.
            dir = dir + "\\Img" + id.ToString() + ".jpg";

            return dir;
        }

        /// <summary>
        /// Creates the path one segment at a time. It splits on backslashes and calls
        /// Directory.CreateDirectory for each growing prefix; CreateDirectory does nothing for a
        /// prefix that already exists. Example: "D:\img\a" creates "D:", then "D:\img", then
        /// "D:\img\a". The method always returns true, and failures surface as exceptions from
        /// Directory.
        /// </summary>
        protected bool CheckAndCreateDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                string tmp = "";
                string[] parts = path.Split('\\');
                foreach (string subdir in parts)
                {
                    tmp = tmp + subdir;
                    Directory.CreateDirectory(tmp);
                    // The separator is added after each segment so that the next prefix extends
                    // the path correctly.
                    tmp = tmp + "\\";
                }
            }

            return true;
        }

        /// <summary>
        /// Loads one vehicle of interest by ID together with its annotation, if any. The annotation
        /// comes from a LEFT JOIN on GUID, so a vehicle without an annotation row is still
        /// returned. Returns null when no row matches or any exception is logged.
        /// </summary>
        public override VehicleOfInterest GetVehicleOfInterest(long id)
        {
            MySqlConnection connection = null;
            // Stays null when no row has this ID. The query has no Deleted filter, so deleted
            // vehicles are returned with Deleted set.
            VehicleOfInterest vehicleOfInterest = null;

            try
            {
                string sql = "SELECT ID,NumberPlate,Make,";
                     sql += "Model,Colour,VehicleFeatures,";
                     sql += "Level,SiteName,SMSAlert,StatusCode,DateOfOffence,CaseNo,IOContact,";
                     sql += "CapturedBy,ReportedBy,Datasource,Notes,ShortEmailAlerts,";
                     // vehicleofinterest.GUID is qualified because voi_annotation also has a GUID
                     // column. The annotation's GUID is aliased AnnotationGUID so the reader can
                     // tell the two apart.
                     sql += "LongEmailAlerts,Deleted,ListName,vehicleofinterest.GUID,PlateStatus,Version,VehicleType,CrimeType,DateCaptured,Levels, ";
                     sql += "ResidentFirstName, ResidentSurname, ResidentAddress, ResidentTelephone, ResidentCellphone, JSONData, ";
                     sql += "voi_annotation.Comments as Comments, voi_annotation.ExcludeFromNotifications as ExcludeFromNotification, ";
                     sql += "voi_annotation.ReplacementLevels as ReplacementLevels, voi_annotation.GUID as AnnotationGUID ";
                     sql += "FROM VehicleOfInterest ";
                     sql += "LEFT JOIN voi_annotation ON VehicleOfInterest.GUID=voi_annotation.GUID ";
                     sql += "WHERE ID = " + id.ToString();
                
                connection = this.Connect();
                if (connection != null)
                {

                    using (MySqlCommand mySQLCommand = new MySqlCommand(sql, connection))
                    {
                        mySQLCommand.Prepare();

                        using (MySqlDataReader reader = mySQLCommand.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    vehicleOfInterest = new VehicleOfInterest();

                                    vehicleOfInterest.DatabaseID = this.GetInt32(reader, "ID");
                                    vehicleOfInterest.NumberPlate = this.GetString(reader, "NumberPlate");
                                    vehicleOfInterest.Make = this.GetString(reader, "Make");
                                    vehicleOfInterest.Model = this.GetString(reader, "Model");
                                    vehicleOfInterest.Colour = this.GetString(reader, "Colour");
                                    vehicleOfInterest.VehicleFeatures = this.GetString(reader, "VehicleFeatures");
                                    vehicleOfInterest.Levels = CreateLevelsList(GetString(reader, "Levels"));
                                    vehicleOfInterest.SiteName = this.GetString(reader, "SiteName");
                                    vehicleOfInterest.SMSAlert = this.GetString(reader, "SMSAlert");
                                    vehicleOfInterest.StatusCode = this.GetString(reader, "StatusCode");
                                    vehicleOfInterest.DateOfOffence = this.GetString(reader, "DateOfOffence");
                                    vehicleOfInterest.CaseNo = this.GetString(reader, "CaseNo");
                                    vehicleOfInterest.IOContact = this.GetString(reader, "IOContact");
                                    vehicleOfInterest.CapturedBy = this.GetString(reader, "CapturedBy");
                                    vehicleOfInterest.ReportedBy = this.GetString(reader, "ReportedBy");
                                    vehicleOfInterest.DataSource = this.GetString(reader, "Datasource");
                                    vehicleOfInterest.Notes = this.GetString(reader, "Notes");
                                    // The column and property names differ here: ShortEmailAlerts
                                    // maps to SecondaryEmail, and LongEmailAlerts maps to
                                    // PrimaryEmail.
                                    vehicleOfInterest.SecondaryEmail = this.GetString(reader, "ShortEmailAlerts");
                                    vehicleOfInterest.PrimaryEmail = this.GetString(reader, "LongEmailAlerts");
                                    vehicleOfInterest.Deleted = this.GetBool(reader, "Deleted");
                                    vehicleOfInterest.ListName = this.GetString(reader, "ListName");
                                    vehicleOfInterest.VehicleGUID = this.GetString(reader, "GUID");
                                    vehicleOfInterest.PlateStatus = this.GetString(reader, "PlateStatus");
                                    vehicleOfInterest.CrimeType = this.GetString(reader, "CrimeType");
                                    vehicleOfInterest.VehicleType = this.GetString(reader, "VehicleType");
                                    vehicleOfInterest.Version = this.GetInt32(reader, "Version");
                                    vehicleOfInterest.DateCaptured =  this.GetDateTime(reader, "DateCaptured");
                                    vehicleOfInterest.ResidentFirstName = this.GetString(reader, "ResidentFirstName");
                                    vehicleOfInterest.ResidentSurname = this.GetString(reader, "ResidentSurname");
                                    vehicleOfInterest.ResidentAddress = this.GetString(reader, "ResidentAddress");
                                    vehicleOfInterest.ResidentTelephone = this.GetString(reader, "ResidentTelephone");
                                    vehicleOfInterest.ResidentCellphone = this.GetString(reader, "ResidentCellphone");
                                    vehicleOfInterest.JSONData = this.GetString(reader, "JSONData");
                                    // Annotation is built only when GetString returns non-null for
                                    // AnnotationGUID. Through the LEFT JOIN, a vehicle with no
                                    // annotation row has that column NULL, and its Annotation
                                    // property is left unset.
                                    if (this.GetString(reader, "AnnotationGUID") != null)
                                    {
                                        vehicleOfInterest.Annotation = new VehicleOfInterestAnnotation();
                                        int dbvalue = this.GetInt32(reader, "ExcludeFromNotification");
                                        // Only a stored value of exactly 1 counts as excluded; any
                                        // other number gives false.
                                        vehicleOfInterest.Annotation.ExcludeFromNotification = (dbvalue == 1);
                                        vehicleOfInterest.Annotation.Comments = this.GetString(reader, "Comments");
                                        vehicleOfInterest.Annotation.ReplacementLevels = CreateLevelsList(this.GetString(reader, "ReplacementLevels"));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The stack trace is passed as the log message, along with the exception itself.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.StackTrace, ex);
            }

            if (connection != null)
            {
                connection.Close();
            }

            return vehicleOfInterest;
        }
                

        #region DISK_HOUSE_KEEPING

        /// <summary>
        /// Recursively removes empty subfolders of targetDirectory, deepest first. Returns true
        /// when targetDirectory ends with no entries, but never deletes it; the caller one level up
        /// does that. Example: for root\a\b with b empty, b's call returns true and a's loop
        /// deletes b. Then a is empty, returns true, and root's loop deletes a.
        /// </summary>
        public bool DeleteEmptyDirectories(string targetDirectory)
        {
            // Checked at every level of recursion, so setting EndHouseKeepingThread stops the
            // walk. Returning false keeps the current folder from being deleted by its parent.
            if (this.EndHouseKeepingThread)
            {
                return false;
            }

            // An empty path is reported as empty without being walked.
            if (targetDirectory.Length == 0)
            {
                return true;
            }

            
            try
            {
                int numberOfEntries;
                // Each subfolder is handled fully before its own deletion is decided, so whole
                // empty branches go in one pass.
                foreach (string directory in Directory.GetDirectories(targetDirectory))
                {
                    if (this.DeleteEmptyDirectories(directory))
                    {
                        Directory.Delete(directory);
                    }
                }

                // Entries are counted again after the loop, so subfolders deleted above no longer
                // count.
                string[] directoryEntries = Directory.GetDirectories(targetDirectory);
                string[] FileEntries = Directory.GetFiles(targetDirectory);
                numberOfEntries = directoryEntries.Length + FileEntries.Length;
                return (numberOfEntries == 0);

            }
            catch (Exception ex)
            {
                // Any exception is logged and leads to the false below, so the folder is kept.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
            }

            return false;

        }

        /// <summary>
        /// Forwards to the three-argument overload, passing 0 and DetectionFrameEnum.Unknown as the
        /// other two arguments.
        /// </summary>
        public override bool DeleteOldImages(int number)
        {
            return (DeleteOldImages(number, 0, DetectionFrameEnum.Unknown));
        }
        #endregion

    }
}
