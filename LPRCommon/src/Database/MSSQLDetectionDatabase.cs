using System;
using Microsoft.SqlServer.Server;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Drawing;

using LPRCommon.Utility;
using LPRCommon.Alerts;
using LPRCommon.VehicleRecognition;
using MySql.Data.MySqlClient;

namespace LPRCommon.Database
{
    public abstract partial class MSSQLDetectionDatabase : DetectionDatabase
    {
        public MSSQLDetectionDatabase()
        {

        }

        public override Image GetImageWithPlateRectangle(long id, out RectangleF platerect)
        {
            DetectionResult dr = GetDetectionResult(id, DateTime.MinValue, true, true);
            if (dr != null)
            {
                platerect = new RectangleF();
                platerect = dr.NumberPlateBoundingBox;
            }
            else
            {
                platerect = new RectangleF();
            }

            return GetImage(id, DetectionFrameEnum.DetectionFrame);
        }

        /// <summary>
        /// Gets a specific detection result (including all the date).
        /// </summary>
        /// <param name="id">The ID of the record to get.</param>
        /// <param name="includedetectionframe">Set to true to return the detection frame.</param>
        /// <returns>The detection result.</returns>
        public override DetectionResult GetDetectionResult(long id, bool IncludeDetectionFrame = true, bool IncludeOtherFrames = true)
        {
            return GetDetectionResult(id, DateTime.MinValue, IncludeDetectionFrame, IncludeOtherFrames);
        }
    }
}
