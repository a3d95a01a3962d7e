/*
 * Describes one detection record: its ID, source frame ID, detection time, image file name and
 * processing start time.
 */
using System;

namespace LPRCommon.VehicleRecognition
{
    public class LPREntryDTO
    {
        public int ID { get; set; }
        public int FrameID { get; set; }
        public DateTime DetectionTime { get; set; }
        public string ImageFile { get; set; }
        public DateTime StartProcessingTime { get; set; }
    }
}
