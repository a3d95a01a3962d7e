// Stand-in for the VALMENO.LPR video plate engine: the engine does not ship with the repo.
// Compiled into VALMENOLPR (007), whose LicensePlateDetected delegate names it. It is unlicensed
// and reads nothing itself: a plate is only reported when a caller hands one in for a frame.
namespace VALMENO.LPR
{
    public class LPREngineVideo
    {
        public event LicensePlateDetected OnLicensePlateDetected;

        /// <summary>No licence is ever present in the stand-in.</summary>
        public bool IsLicensed
        {
            get { return false; }
        }

        /// <summary>Reports a plate the caller already holds for the given frame.</summary>
        public void SupplyResult(LicensePlate plate, long frameId)
        {
            if (plate != null && OnLicensePlateDetected != null)
                OnLicensePlateDetected(this, plate, frameId);
        }
    }
}
