// Stand-in for the DTK plate engine's plate result interfaces (DTKANPRLib): the licensed native
// engine is not in the repo. Members are those PlateResult, LPRDTKStaticImageDetector and
// DataServerImageProcessor (011) read.
using System.Collections.Generic;

namespace DTKANPRLib
{
    public interface IPlate
    {
        string Text { get; }
        /// <summary>GDI bitmap handle of the plate's frame, 0 when there is none.</summary>
        int Bitmap { get; }
        int left { get; }
        int top { get; }
        int right { get; }
        int bottom { get; }
        int Corner1X { get; }
        int Corner1Y { get; }
        int Corner2X { get; }
        int Corner2Y { get; }
        int Corner3X { get; }
        int Corner3Y { get; }
        int Corner4X { get; }
        int Corner4Y { get; }
        string countryCode { get; }
        int TrendX { get; }
        int TrendY { get; }
        ConfidenceLevelEnum ConfidenceLevel { get; }
        /// <summary>The value given to ReadFromBitmap with the frame.</summary>
        long customData { get; }
    }

    public interface PlateCollection
    {
        int Count { get; }
        IPlate this[int index] { get; }
    }

    /// <summary>Plates of the last read; empty unless a plate was supplied for that read.</summary>
    public class PlateCollectionClass : PlateCollection
    {
        private readonly List<IPlate> plates = new List<IPlate>();

        public int Count
        {
            get { lock (plates) return plates.Count; }
        }

        public IPlate this[int index]
        {
            get { lock (plates) return plates[index]; }
        }

        internal void Replace(IEnumerable<IPlate> newPlates)
        {
            lock (plates)
            {
                plates.Clear();
                plates.AddRange(newPlates);
            }
        }
    }
}
