/*
 * One vehicle recognition answer for an uploaded detection image, read from the service's JSON
 * (kebab-case names: numberplate, class, make, color, confidence, status) and stored by
 * DetectionDatabase.InsertLPREntryMetadata. The pipeline fields carry the entry's id and timing.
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
        public double Confidence { get; set; }
        /// <summary>
        /// Processing progress as "done/total", e.g. "4/4" when every stage has finished.
        /// </summary>
        public string Status { get; set; }

        public int LPREntryID { get; set; }
        public DateTime StartProcessingTime { get; set; }
        public int NumberOfRetries { get; set; }
        public int NumberOfRequeues { get; set; }
    }
}
