/*
 * Wraps Stopwatch to report elapsed time in microseconds, and refuses to construct where the
 * high-resolution counter is missing.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.Utility
{
    public class MicroStopwatch : Stopwatch
    {
        /// <summary>
        /// Microseconds per tick. At a frequency of 10,000,000 Hz this is 0.1, so 25 ticks read as
        /// 2 microseconds after truncation.
        /// </summary>
        readonly double _microSecPerTick =
            1000000.0D / Stopwatch.Frequency;

        public MicroStopwatch()
        {
            if (!IsHighResolution)
            {
                throw new Exception("On this system the high-resolution " +
                                    "performance counter is not available");
            }
        }

        public long ElapsedMicroseconds
        {
            get
            {
                return (long)(ElapsedTicks * _microSecPerTick);
            }
        }
    }
}
