// Stand-in for the VALMENO.LPR video plate engine: the engine does not ship with the repo.
// Compiled into VALMENOLPR (007), whose LicensePlateDetected delegate names it. It is unlicensed
// and reads nothing itself, so it never reports a plate.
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
    }
}
