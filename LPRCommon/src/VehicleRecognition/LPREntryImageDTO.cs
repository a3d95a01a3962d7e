/*
 * Holds the image bytes for one detection record, linked by LPREntryID, with a recognition image
 * ID, retry and requeue counts and a processing start time.
 */
using System;

namespace LPRCommon.VehicleRecognition
{
    public class LPREntryImageDTO
    {
        public int LPREntryID { get; set; }
        public byte[] Image { get; set; }
        public string VehicleRecognitionImageID { get; set; }
        public int NumberOfRetries { get; set; }
        public int NumberOfRequeues { get; set; }
        public DateTime StartProcessingTime { get; set; }
    }
}
