using System;

namespace VALMENO.LPR
{
    /// <summary>
    /// Event handler for LicensePlateDetected event
    /// <see cref="LPREngineVideo"/>
    /// </summary>
    /// <param name="engine">LPREngineVideo instance </param>
    /// <param name="plate">Object representing the detected license plate</param>
    /// <param name="frameId">The id of the frame 0,1,2 ...n</param>
    public delegate void LicensePlateDetected(LPREngineVideo engine , LicensePlate plate, long frameId);
}
