using System;

namespace LPRCommon.Types
{
    /// <summary>
    /// An hour of a day as the integer YYMMDDHH that the statistics tables store (2024-03-05 14:20
    /// is 24030514); converting back gives the start of that hour.
    /// </summary>
    public struct TimeSlot
    {
        private readonly DateTime start;

        public TimeSlot(DateTime time)
        {
            start = new DateTime(time.Year, time.Month, time.Day, time.Hour, 0, 0);
        }

        public TimeSlot(int slot)
        {
            start = new DateTime(2000 + slot / 1000000, slot / 10000 % 100, slot / 100 % 100, slot % 100, 0, 0);
        }

        public int ToInt()
        {
            return (start.Year % 100) * 1000000 + start.Month * 10000 + start.Day * 100 + start.Hour;
        }

        public DateTime ToDateTime()
        {
            return start;
        }
    }
}
