/*
 * Housekeeping and contact storage for the MySQL detection store. The delete methods share one
 * pattern: they open a connection with Connect, collect the IDs of matching rows into a list, then
 * delete those rows by ID. Between rows or batches they poll EndHouseKeepingThread so a stop
 * request can cut the work short. The contact methods each open their own connection for every
 * step and close it before the next one. GetAllContactInformation rebuilds contacts, groups and
 * membership links from three tables, while UpdateContact and UpdateContactGroup save one object
 * and then rewrite its membership rows. Database errors are logged and reported as a false or
 * empty result rather than thrown.
 */
using LPRCommon.Security;
using LPRCommon.Utility.ErrorHandler;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace LPRCommon.Database
{
    /// <summary>
    /// Underlying database for MySQL
    /// </summary>
    public partial class MySQLDetectionDatabase : DetectionDatabase
    {
        /// <summary>
        /// Delete old images from the database form format
        /// </summary>
        /// <returns></returns>
        public override bool DeleteOldImages(Int32 Days, DetectionFrameEnum type)
        {
            // Passes zero as the row count, which selects the date-and-type filter in the overload
            // below. Frames of the given type that are older than Days are removed, along with
            // their image files.
            return DeleteOldImages(0, Days, type);
        }

        /// <summary>
        /// When number is zero, this removes frames of the given type captured before now minus
        /// Days. When number is positive, it removes the oldest number frames by date, whatever
        /// their type or age. Image files are deleted while the rows are read, and the rows
        /// themselves are deleted afterwards in batches. It returns true once a connection was
        /// obtained and no exception escaped, even if nothing matched. It returns false if Connect
        /// gives null or an exception is caught.
        /// </summary>
        protected bool DeleteOldImages(Int32 number, Int32 Days, DetectionFrameEnum type)
        {
            // Stays false unless the whole sequence finishes, so a null connection or any caught
            // exception reports failure.
            bool rVal = false;

            // Local time is used. For example, Days = 30 with a current time of noon gives a
            // cutoff of noon thirty days earlier, and Days = 0 matches every frame before this
            // moment.
            DateTime olderThan = DateTime.Now.AddDays(-Days);

            string curSqlCommand;
            // Zero picks the parameterised age filter. Any other value sorts by date ascending, so
            // the LIMIT takes the oldest rows, and the type and cutoff are not used at all.
            if (number==0)
            {
                curSqlCommand = "SELECT * FROM lprframe WHERE Date<?date AND FrameType=?type";
            }
            else
            {
                // With number = 500 this reads as "... order by date asc limit 500". It has no
                // placeholders, which is why the parameter block further down is skipped in this
                // case.
                curSqlCommand = "SELECT * FROM lprframe order by date asc limit " + number.ToString();
            }

            MySqlConnection curConnection = null;

            try
            {
                curConnection = Connect();
                if (curConnection != null)
                {
                    // Frame IDs are gathered first and deleted later, so no DELETE runs on the
                    // connection while the reader is still open on it.
                    List<Int32> deleteEntryArray = new List<Int32>();

                    Int32 totalNumberDeletedFrames = 0;

                    using (MySqlCommand curLoadData = new MySqlCommand(curSqlCommand, curConnection))
                    {

                        if (number == 0)
                        {
                            curLoadData.Parameters.AddWithValue("date", olderThan);
                            curLoadData.Parameters.AddWithValue("type", (Int32)type);
                        }

                        // MySqlCommand.CommandTimeout is in seconds, so the read may run for up to
                        // two hours before it is abandoned.
                        curLoadData.CommandTimeout = 7200;

                        using (var reader = curLoadData.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                // The stop flag is checked before every row. If a stop is
                                // requested partway through, the rows already read still have
                                // their files removed and their IDs queued, but no further rows
                                // are read.
                                while (reader.Read() && !EndHouseKeepingThread)
                                {
                                    deleteEntryArray.Add(reader.GetInt32("ID"));

                                    try
                                    {
                                        // This lookup is inside its own try block. If the
                                        // ImageFile column cannot be found, the failure is logged
                                        // at Debug level and the frame's ID stays queued for
                                        // deletion without any file being touched.
                                        Int32 idxImageFile = reader.GetOrdinal("ImageFile");
                                        if (!reader.IsDBNull(idxImageFile))
                                        {
                                            String ImageFilename = reader.GetString(idxImageFile);

                                            try
                                            {
                                                // The stored file name is appended straight onto
                                                // ImageStorageDirectory with no separator in
                                                // between, so the directory value must already end
                                                // with one. A file that is already gone is skipped
                                                // quietly, and a failed delete is logged without
                                                // stopping the loop.
                                                if (File.Exists(ImageStorageDirectory + ImageFilename))
                                                {
                                                    File.Delete(ImageStorageDirectory + ImageFilename);
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to delete file:" + ImageFilename, e);
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Error getting ordinal: " + e.Message, e);
                                    }
                                }
                            }
                        }
                    }

                    // With no matching frames, nothing is logged and the method still returns
                    // true.
                    if (deleteEntryArray.Count > 0)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Deleting old frames:" + deleteEntryArray.Count.ToString() + " frames scheduled for deletion.");

                        // Because the counter flushes only when it reaches zero after counting
                        // down from this value, each full batch holds 1001 IDs. For example, 2500
                        // queued IDs are deleted as 1001, 1001 and then 498, where the last batch
                        // is sent because x reaches the final index.
                        Int32 deleteBatchCount = 1000;

                        Int32 batchCount = deleteBatchCount;
                        List<Int32> curDeleteBatch = new List<Int32>();
                        for (int x = 0; x < deleteEntryArray.Count && !EndHouseKeepingThread; x++)
                        {
                            curDeleteBatch.Add(deleteEntryArray[x]);

                            // The second condition flushes whatever is left at the last element.
                            // Without it, a final batch smaller than a full one would never be
                            // deleted.
                            if (batchCount==0 || x==deleteEntryArray.Count - 1)
                            {
                                string join = string.Join(", ", curDeleteBatch);
                                // The IDs are Int32 values read from the table, and string.Join
                                // renders them as plain numbers, such as "DELETE FROM lprframe
                                // WHERE lprframe.ID in (4, 9, 12)".
                                curSqlCommand = "DELETE FROM lprframe WHERE lprframe.ID in (" + join + ")";
                                using (MySqlCommand curDeleteData = new MySqlCommand(curSqlCommand, curConnection))
                                {
                                    curDeleteData.Prepare();

                                    Int32 numberDeleted = curDeleteData.ExecuteNonQuery();

                                    totalNumberDeletedFrames += numberDeleted;
                                }
                                // The counter is reset and the batch emptied after each flush, so
                                // the next batch starts from zero entries.
                                batchCount = deleteBatchCount;
                                curDeleteBatch.Clear();
                            }
                            else
                            {
                                batchCount--;
                            }
                        }

                        // This total is the sum of rows reported by each DELETE. It can fall below
                        // the scheduled count if rows disappear in between, or if the stop flag
                        // ends the loop early.
                        GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Info, "Deleted old frames:" + totalNumberDeletedFrames.ToString() + " frames deleted", null);
                    }

                    rVal = true;
                }
            }
            catch (MySqlException e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error deleting old frames:" + e.Message, e);
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error deleting old frames:" + e.Message, e);
            }

            // The connection is closed here, after the try block, rather than in a finally clause.
            // This line is reached on success and after either caught exception.
            if (curConnection != null)
            {
                curConnection.Close();
            }

            return rVal;
        }

        /// <summary>
        /// Delete all the detections with no VOI detections that are older than the days specified
        /// </summary>
        /// <param name="Days"></param>
        /// <returns></returns>
        public override bool DeleteOldDetectionsWithNoVOIDetection(Int32 Days)
        {
            // Removes detections older than Days that have no vehicle-of-interest match. The
            // pattern is the same as for frames: collect the IDs, then delete them in batches of
            // up to 1001. There are no files to remove here. It returns true once the batches have
            // run on an open connection, and only MySqlException is caught.
            MySqlConnection curConnection = null;

            bool rVal = false;

            // As in the frame cleanup, the cutoff is local now minus Days, compared against
            // lprentry.DetectionTime.
            DateTime olderThan = DateTime.Now.AddDays(-Days);

            // The LEFT JOIN fills the voi_detection columns with NULL when an entry has no
            // matching row. Filtering on voi_detection.ID being null therefore keeps only entries
            // that never matched.
            string curSqlCommand = "SELECT lprentry.ID FROM lprentry LEFT JOIN voi_detection \r\n" +
                                    "\t\t                    ON lprentry.ID=voi_detection.LPREntryID\r\n" +
                                    "\t\t                    WHERE voi_detection.ID is null and \r\n" +
                                    "\t\t                    lprentry.DetectionTime < ?date";
            try
            {
                curConnection = Connect();
                if (curConnection != null)
                {
                    List<Int32> deleteEntryArray = new List<Int32>();

                    Int32 totalNumberDeletedFrames = 0;

                    using (MySqlCommand curLoadData = new MySqlCommand(curSqlCommand, curConnection))
                    {

                        curLoadData.Parameters.AddWithValue("date", olderThan);

                        // Ten minutes, in seconds, for the ID query.
                        curLoadData.CommandTimeout = 600;

                        using (var reader = curLoadData.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    // Column 0 is lprentry.ID, the only column selected.
                                    deleteEntryArray.Add(reader.GetInt32(0));
                                }
                            }
                        }
                    }

                    Int32 deleteBatchCount = 1000;
             
                    Int32 batchCount = deleteBatchCount;
                    List<Int32> curDeleteBatch = new List<Int32>();
                    // The same countdown as in the frame cleanup applies. For example, 1001 IDs go
                    // in a single DELETE, and 1002 go as 1001 followed by 1.
                    for (int x = 0; x < deleteEntryArray.Count && !EndHouseKeepingThread; x++)
                    {
                        curDeleteBatch.Add(deleteEntryArray[x]);

                        if (batchCount == 0 || x == deleteEntryArray.Count - 1)
                        {
                            string join = string.Join(", ", curDeleteBatch);
                            curSqlCommand = "DELETE FROM lprentry WHERE lprentry.ID in (" + join + ")";
                            using (MySqlCommand curDeleteData = new MySqlCommand(curSqlCommand, curConnection))
                            {
                                curDeleteData.Prepare();

                                Int32 numberDeleted = curDeleteData.ExecuteNonQuery();

                                totalNumberDeletedFrames += numberDeleted;
                            }
                            batchCount = deleteBatchCount;
                            curDeleteBatch.Clear();
                        }
                        else
                        {
                            batchCount--;
                        }
                    }

                    // Unlike the frame cleanup, this logs only when at least one row was actually
                    // removed.
                    if (totalNumberDeletedFrames > 0) 
                    {
                        GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Info, "Deleted old detections:" + totalNumberDeletedFrames.ToString() + " detections deleted", null);
                    }

                    rVal = true;
                }
            }
            catch (MySqlException e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error deleting old detections:" + e.Message, e);
            }

            if (curConnection != null)
            {
                curConnection.Close();
            }
            return rVal;
        }

        /// <summary>
        /// Delete all the detections with VOI detections that are older than the days specified
        /// </summary>
        /// <param name="Days"></param>
        /// <returns></returns>
        public override bool DeleteOldDetectionsWithVOIDetection(Int32 Days)
        {
            // Removes detections older than Days that do have a vehicle-of-interest match. Each
            // entry is deleted with its own statement. If anything was removed, a second pass
            // finds voi_detection rows whose LPREntryID no longer points at an existing entry and
            // deletes them one at a time.
            MySqlConnection curConnection = null;

            bool rVal = false;

            DateTime olderThan = DateTime.Now.AddDays(-Days);

            // This join keeps entries that have at least one voi_detection row. An entry with two
            // matches is returned twice. Its second DELETE affects zero rows, so the total still
            // counts each entry only once.
            string curSqlCommand = "SELECT lprentry.ID FROM lprentry LEFT JOIN voi_detection \r\n" +
                                    "\t\t                    ON lprentry.ID=voi_detection.LPREntryID\r\n" +
                                    "\t\t                    WHERE voi_detection.ID is not null and \r\n" +
                                    "\t\t                    lprentry.DetectionTime < ?date";
            try
            {
                curConnection = Connect();
                if (curConnection != null)
                {
                    List<Int32> deleteEntryArray = new List<Int32>();

                    Int32 totalNumberDeletedFrames = 0;

                    using (MySqlCommand curLoadData = new MySqlCommand(curSqlCommand, curConnection))
                    {

                        curLoadData.Parameters.AddWithValue("date", olderThan);

                        curLoadData.CommandTimeout = 600;

                        using (var reader = curLoadData.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    deleteEntryArray.Add(reader.GetInt32(0));
                                }
                            }
                        }
                    }

                    // Entries are deleted one statement at a time, not in batches. The stop flag
                    // is tested after each delete, so the entry in progress is always finished
                    // first.
                    foreach (int curH in deleteEntryArray)
                    {
                        curSqlCommand = "DELETE FROM lprentry WHERE lprentry.ID = " + curH.ToString();
                        using (MySqlCommand curDeleteData = new MySqlCommand(curSqlCommand, curConnection))
                        {
                            curDeleteData.Prepare();

                            Int32 numberDeleted = curDeleteData.ExecuteNonQuery();

                            totalNumberDeletedFrames += numberDeleted;
                        }

                        if (EndHouseKeepingThread)
                        {
                            break;
                        }
                    }

                    // The orphan sweep runs only when this pass removed something. When it does
                    // run, it also picks up orphans left over from any earlier run.
                    if (totalNumberDeletedFrames > 0)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Deleted old detections:" + totalNumberDeletedFrames.ToString() + " detections deleted", null);

                        // Reversing the join finds voi_detection rows with no surviving lprentry,
                        // which includes the ones whose entries were just deleted above.
                        curSqlCommand = "SELECT voi_detection.ID FROM voi_detection LEFT JOIN lprentry\r\n" +
                                        "\t\t                        ON voi_detection.LPREntryID=lprentry.ID\r\n" +
                                        "\t\t                        WHERE lprentry.ID is null";
                        using (MySqlCommand curLoadData = new MySqlCommand(curSqlCommand, curConnection))
                        {
                            curLoadData.Prepare();

                            // The list and counter are reused for the second pass, so the log line
                            // below reports only the voi_detection deletions.
                            deleteEntryArray = new List<Int32>();
                            totalNumberDeletedFrames = 0;

                            using (var reader = curLoadData.ExecuteReader())
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        deleteEntryArray.Add(reader.GetInt32(0));
                                    }
                                }
                            }
                        }

                        // Unlike the first loop, this one does not check the stop flag. Once
                        // started, every orphan found is deleted.
                        foreach (int curH in deleteEntryArray)
                        {
                            curSqlCommand = "DELETE FROM voi_detection WHERE voi_detection.ID = " + curH.ToString();
                            using (MySqlCommand curDeleteData = new MySqlCommand(curSqlCommand, curConnection))
                            {
                                curDeleteData.Prepare();

                                Int32 numberDeleted = curDeleteData.ExecuteNonQuery();

                                totalNumberDeletedFrames += numberDeleted;
                            }
                        }

                        if (totalNumberDeletedFrames > 0)
                        {
                            GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Info, "Deleted old VOI detection entries:" + totalNumberDeletedFrames.ToString() + " entries deleted", null);
                        }
                    }

                    // Reaching this line means every query ran on an open connection. It is true
                    // even when nothing was old enough to delete.
                    rVal = true;
                }
            }
            catch (MySqlException e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error deleting old detections:" + e.Message, e);
            }

            if (curConnection != null)
            {
                curConnection.Close();
            }
            return rVal;
        }

        /// <summary>
        /// Return all the contact information
        /// </summary>
        /// <returns></returns>
        public override AllContactInformation GetAllContactInformation()
        {
            // Builds a full snapshot in three steps, each with its own connection: contacts, then
            // groups, then membership links. A database error in any step replaces the snapshot
            // with an empty one, and the later steps still run on that empty object. For example,
            // if the contact query fails, the groups still load, but no membership rows can match
            // a contact, so the groups come back with no members.
            MySqlConnection curConnection = null;

            AllContactInformation cachedInformation = new AllContactInformation();

            string cmdText = "SELECT ID,FirstName,Surname,CellPhone,Email,GUID FROM contact";
            try
            {
                curConnection = Connect();
                if (curConnection != null)
                {
                    using (MySqlCommand curLoadData = new MySqlCommand(cmdText, curConnection))
                    {
                        curLoadData.Prepare();

                        using (var reader = curLoadData.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    Contact i = new Contact();
                                    i.ID = GetInt32(reader, "ID");
                                    // The GUID column is parsed with the Guid constructor. A value
                                    // that does not parse throws from that constructor, which is
                                    // not a MySqlException, so it propagates out of this method.
                                    i.GUID = new Guid(GetString(reader, "GUID"));
                                    i.FirstName = GetString(reader, "FirstName");
                                    i.Surname = GetString(reader, "Surname");
                                    i.CellPhone = GetString(reader, "CellPhone");
                                    i.Email = GetString(reader, "Email");

                                    cachedInformation.Contacts.Add(i);
                                }
                            }
                        }
                    }
                }
            }
            catch (MySqlException e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for user details:" + e.Message, e);
                cachedInformation = new AllContactInformation();
            }
            if (curConnection != null)
            {
                curConnection.Close();
                // The connection is set to null after closing so the check after the next step
                // cannot close it a second time if Connect fails there.
                curConnection = null;
            }

            cmdText = "SELECT ID,Name,GUID FROM contactgroup";
            try
            {
                curConnection = Connect();
                if (curConnection != null)
                {
                    using (MySqlCommand curLoadData = new MySqlCommand(cmdText, curConnection))
                    {
                        curLoadData.Prepare();

                        using (var reader = curLoadData.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    ContactGroup i = new ContactGroup();
                                    i.ID = GetInt32(reader, "ID");
                                    i.GUID = new Guid(GetString(reader, "GUID"));
                                    i.Name = GetString(reader, "Name");

                                    cachedInformation.ContactGroups.Add(i);
                                }
                            }
                        }
                    }
                }
            }
            catch (MySqlException e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for user details:" + e.Message, e);
                cachedInformation = new AllContactInformation();
            }
            if (curConnection != null)
            {
                curConnection.Close();
                curConnection = null;
            }

            // Membership rows hold integer IDs, but the in-memory objects refer to each other by
            // GUID. Each row is therefore matched to loaded objects before any link is added.
            cmdText = "SELECT GroupID,ContactID FROM contactgroupmembership";
            try
            {
                curConnection = Connect();
                if (curConnection != null)
                {
                    using (MySqlCommand curLoadData = new MySqlCommand(cmdText, curConnection))
                    {
                        curLoadData.Prepare();

                        using (var reader = curLoadData.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    Int32 GroupID = GetInt32(reader, "GroupID");
                                    Int32 ContactID = GetInt32(reader, "ContactID");
                                    ContactGroup matchingGroup = null;
                                    Contact matchingContact = null;

                                    // This is a linear scan with no early exit. If two groups
                                    // shared an ID, the last one found would win, and the same
                                    // holds for the contact scan below.
                                    foreach (ContactGroup curG in cachedInformation.ContactGroups)
                                    {
                                        if (curG.ID == GroupID)
                                        {
                                            matchingGroup = curG;
                                        }
                                    }

                                    foreach (Contact curG in cachedInformation.Contacts)
                                    {
                                        if (curG.ID == ContactID)
                                        {
                                            matchingContact = curG;
                                        }
                                    }

                                    // A row whose group or contact was not loaded is skipped, so
                                    // links to deleted or unparsed records never appear.
                                    if (matchingContact != null && matchingGroup !=null)
                                    {
                                        // The link is recorded on both sides, so a group lists its
                                        // member GUIDs and a contact lists its group GUIDs. A
                                        // duplicated membership row would add the same GUID twice.
                                        matchingGroup.Members.Add(matchingContact.GUID);
                                        matchingContact.GroupMembership.Add(matchingGroup.GUID);
                                    }                                    
                                }
                            }
                        }
                    }
                }
            }
            catch (MySqlException e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying for user details:" + e.Message, e);
                cachedInformation = new AllContactInformation();
            }
            if (curConnection != null)
            {
                curConnection.Close();
                curConnection = null;
            }

            // Callers always receive an object, never null. After a failure it is simply empty.
            return cachedInformation;
        }

        /// <summary>
        /// Update a contact
        /// </summary>
        /// <returns></returns>
        public override bool UpdateContact(Contact contact)
        {
            // Saves one contact and then replaces its membership rows. An ID of -1 marks a contact
            // that has not been stored yet; it is inserted, and the new key is written back to
            // contact.ID. Any other ID updates the existing row. Each stage opens and closes its
            // own connection.
            MySqlConnection curConnection = null;

            bool bSuccess = false;

            if (contact.ID == -1)
            {
                String SqlCommand = "INSERT INTO contact (FirstName,Surname,CellPhone,Email,GUID) ";
                SqlCommand += "VALUES(";
                SqlCommand += "?FirstName,";
                SqlCommand += "?Surname,";
                SqlCommand += "?CellPhone,";
                SqlCommand += "?Email,";
                SqlCommand += "?GUID);";

                try
                {
                    curConnection = Connect();
                    if (curConnection != null)
                    {
                        using(MySqlCommand curSaveData=new MySqlCommand(SqlCommand, curConnection))
                        {

                            curSaveData.Parameters.AddWithValue("FirstName", contact.FirstName);
                            curSaveData.Parameters.AddWithValue("Surname", contact.Surname);
                            curSaveData.Parameters.AddWithValue("CellPhone", contact.CellPhone);
                            curSaveData.Parameters.AddWithValue("Email", contact.Email);
                            curSaveData.Parameters.AddWithValue("GUID", contact.GUID.ToString());

                            curSaveData.ExecuteNonQuery();

                            // The key generated by the insert is copied back into the object, so
                            // the membership step below, and later saves, use the stored ID
                            // instead of -1.
                            contact.ID = (Int32)curSaveData.LastInsertedId;
                        }

                        bSuccess = true;
                    }
                }
                catch (MySqlException e)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error adding vehicle of interest:" + e.Message, e);
                }
            }
            else
            {
                // The update matches the row by ID. FirstName, Surname, CellPhone, Email and the
                // GUID are all overwritten from the object.
                String SqlCommand = "UPDATE contact SET FirstName=?FirstName, Surname=?Surname, CellPhone=?CellPhone, Email=?Email, Guid=?Guid WHERE ID=?ID";
                try
                {
                    curConnection = Connect();
                    if (curConnection != null)
                    {
                        using (MySqlCommand curSaveData = new MySqlCommand(SqlCommand, curConnection))
                        {

                            curSaveData.Parameters.AddWithValue("ID", contact.ID);
                            curSaveData.Parameters.AddWithValue("FirstName", contact.FirstName);
                            curSaveData.Parameters.AddWithValue("Surname", contact.Surname);
                            curSaveData.Parameters.AddWithValue("CellPhone", contact.CellPhone);
                            curSaveData.Parameters.AddWithValue("Email", contact.Email);
                            curSaveData.Parameters.AddWithValue("GUID", contact.GUID.ToString());

                            curSaveData.ExecuteNonQuery();
                        }
                        bSuccess = true;
                    }
                }
                catch (MySqlException e)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error adding vehicle of interest:" + e.Message, e);
                }
            }

            if (curConnection != null)
            {
                curConnection.Close();
                curConnection = null;
            }

            // Membership is rebuilt from scratch: every existing row for this contact is deleted,
            // then one row is inserted per listed group. Removing a group from
            // contact.GroupMembership therefore removes the link in the database.
            try
            {
                curConnection = bSuccess ? Connect() : null;
                bSuccess = false;
                if (curConnection != null)
                {
                    String SqlCommand = "DELETE FROM contactgroupmembership WHERE ContactID=?ID";
                    using (MySqlCommand curSaveData = new MySqlCommand(SqlCommand, curConnection))
                    {

                        curSaveData.Parameters.AddWithValue("ID", contact.ID);

                        curSaveData.ExecuteNonQuery();
                    }

                    // With an empty GroupMembership list, only the delete runs, and the contact
                    // ends up in no groups.
                    if (contact.GroupMembership.Count > 0)
                    {
                        // INSERT ... SELECT turns group GUIDs into group IDs inside the database.
                        // For example, contact 7 with two groups produces "... SELECT 7,ID FROM
                        // contactgroup WHERE GUID IN ("g1","g2")". A GUID that matches no group
                        // simply inserts nothing.
                        SqlCommand = "INSERT INTO contactgroupmembership (ContactID,GroupID) SELECT " + contact.ID.ToString() + ",ID FROM contactgroup WHERE GUID IN (";

                        String AddList = null;

                        // AddList starts as null, so the comma goes in only before the second and
                        // later items. One GUID yields a single quoted value, and three yield
                        // three values separated by two commas.
                        foreach (Guid curG in contact.GroupMembership)
                        {
                            if(AddList!=null)
                            {
                                AddList += ",";
                            }

                            AddList += "\"" + curG.ToString() + "\"";
                        }

                        SqlCommand += AddList + ")";

                        using (MySqlCommand curSaveData = new MySqlCommand(SqlCommand, curConnection))
                        {
                            curSaveData.Prepare();

                            curSaveData.ExecuteNonQuery();
                        }
                    }

                    // bSuccess is set to true after this membership step completes on an open
                    // connection.
                    bSuccess = true;
                }
            }
            catch (MySqlException e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error adding vehicle of interest:" + e.Message, e);
            }

            if (curConnection != null)
            {
                curConnection.Close();
                curConnection = null;
            }
            return bSuccess;
        }

        /// <summary>
        /// Mirrors UpdateContact for groups. An ID of -1 inserts a new group and takes the
        /// generated key, and any other ID updates Name and GUID. The group's membership rows are
        /// then rebuilt from group.Members, which holds contact GUIDs.
        /// </summary>
        public override bool UpdateContactGroup(ContactGroup group)
        {
            MySqlConnection curConnection = null;

            bool bSuccess = false;

            if (group.ID == -1)
            {
                String SqlCommand = "INSERT INTO contactgroup (Name,GUID) ";
                SqlCommand += "VALUES(";
                SqlCommand += "?Name,";
                SqlCommand += "?GUID);";

                try
                {
                    curConnection = Connect();
                    if (curConnection != null)
                    {
                        using (MySqlCommand curSaveData = new MySqlCommand(SqlCommand, curConnection))
                        {

                            curSaveData.Parameters.AddWithValue("Name", group.Name);
                            curSaveData.Parameters.AddWithValue("GUID", group.GUID.ToString());

                            curSaveData.ExecuteNonQuery();

                            // The new key must be set before the membership step, because both the
                            // DELETE and the INSERT ... SELECT below use group.ID.
                            group.ID = (Int32)curSaveData.LastInsertedId;
                        }

                        bSuccess = true;
                    }
                }
                catch (MySqlException e)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error adding vehicle of interest:" + e.Message, e);
                }
            }
            else
            {
                String SqlCommand = "UPDATE contactgroup SET Name=?Name, Guid=?Guid WHERE ID=?ID";
                try
                {
                    curConnection = Connect();
                    if (curConnection != null)
                    {
                        using (MySqlCommand curSaveData = new MySqlCommand(SqlCommand, curConnection))
                        {

                            curSaveData.Parameters.AddWithValue("ID", group.ID);
                            curSaveData.Parameters.AddWithValue("Name", group.Name);
                            curSaveData.Parameters.AddWithValue("GUID", group.GUID.ToString());

                            curSaveData.ExecuteNonQuery();
                        }

                        bSuccess = true;
                    }
                }
                catch (MySqlException e)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error adding vehicle of interest:" + e.Message, e);
                }
            }

            if (curConnection != null)
            {
                curConnection.Close();
                curConnection = null;
            }


            try
            {
                curConnection = bSuccess ? Connect() : null;
                bSuccess = false;
                if (curConnection != null)
                {
                    // This clears every link for the group, so a contact left out of Members loses
                    // its membership in this group. Links the contact has to other groups are not
                    // touched.
                    String SqlCommand = "DELETE FROM contactgroupmembership WHERE GroupID=?ID";
                    using (MySqlCommand curSaveData = new MySqlCommand(SqlCommand, curConnection))
                    {

                        curSaveData.Parameters.AddWithValue("ID", group.ID);

                        curSaveData.ExecuteNonQuery();
                    }

                    if (group.Members.Count > 0)
                    {
                        // Here the SELECT runs against the contact table, turning member GUIDs
                        // into contact IDs. For example, group 3 with members m1 and m2 yields
                        // "... SELECT 3,ID FROM contact WHERE GUID IN ("m1","m2")".
                        SqlCommand = "INSERT INTO contactgroupmembership (GroupID,ContactID) SELECT "+ group.ID.ToString() +",ID FROM contact WHERE GUID IN (";

                        String AddList=null;

                        foreach(Guid curG in group.Members)
                        {
                            if(AddList!=null)
                            {
                                AddList += ",";
                            }

                            AddList += "\"" + curG.ToString() + "\"";
                        }

                        SqlCommand += AddList + ")";

                        using (MySqlCommand curSaveData = new MySqlCommand(SqlCommand, curConnection))
                        {
                            curSaveData.Prepare();

                            curSaveData.ExecuteNonQuery();
                        }
                    }

                    // As in UpdateContact, bSuccess is set to true after the membership step
                    // completes on an open connection.
                    bSuccess = true;
                }
            }
            catch (MySqlException e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error adding vehicle of interest:" + e.Message, e);
            }

            if (curConnection != null)
            {
                curConnection.Close();
                curConnection = null;
            }
            return bSuccess;
        }

        /// <summary>
        /// Removes a contact by ID, and then its membership rows, using one connection. Groups keep
        /// their own rows; only the links that point at this contact are removed.
        /// </summary>
        public override bool DeleteContact(Contact contact)
        {
            MySqlConnection curConnection = null;

            bool bSuccess = false;

            // The match is on the integer ID only, so the contact must have been loaded or saved
            // first. With an ID of -1, the statement matches no stored contact.
            String SqlCommand = "DELETE FROM contact WHERE ID=?ID";
            try
            {
                curConnection = Connect();
                if (curConnection != null)
                {
                    using (MySqlCommand curSaveData = new MySqlCommand(SqlCommand, curConnection))
                    {

                        curSaveData.Parameters.AddWithValue("ID", contact.ID);

                        curSaveData.ExecuteNonQuery();
                    }

                    // Membership rows are deleted after the contact row, on the same open
                    // connection. If the first statement throws, this one never runs and the
                    // method returns false.
                    SqlCommand = "DELETE FROM contactgroupmembership WHERE ContactID=?ID";
                    using (MySqlCommand curSaveData = new MySqlCommand(SqlCommand, curConnection))
                    {

                        curSaveData.Parameters.AddWithValue("ID", contact.ID);

                        curSaveData.ExecuteNonQuery();
                    }

                    // This is reached once both statements have run, whether or not they matched
                    // any rows.
                    bSuccess = true;
                }
            }
            catch (MySqlException e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error adding vehicle of interest:" + e.Message, e);
            }

            if (curConnection != null)
            {
                curConnection.Close();
                curConnection = null;
            }
            return bSuccess;
        }
    }
}
