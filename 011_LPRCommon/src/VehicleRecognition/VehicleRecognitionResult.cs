/*
 * One answer of the vehicle recognition service for a detection image: the plate it read, the
 * vehicle class, make and colour with the confidence of the reading, and the processing status
 * ("1/1", "4/4" when complete). The service sends a JSON list in kebab-case names; LPREntryID and
 * the timing and retry fields are filled in here to link the answer to its detection, and the
 * database stores it in lprentry_metadata.
 */
using System;

namespace LPRCommon.VehicleRecognition
{
    public class VehicleRecognitionResult
    {
        public string Numberplate { get; set; }
        public string Class { get; set; }
        public string Make { get; set; }
        public string Color { get; set; }
        public float Confidence { get; set; }
        public string Status { get; set; }
        public int LPREntryID { get; set; }
        public DateTime StartProcessingTime { get; set; }
        public int NumberOfRetries { get; set; }
        public int NumberOfRequeues { get; set; }
    }
}
