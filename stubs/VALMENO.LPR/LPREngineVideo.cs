// Stand-in for the VALMENO.LPR video plate engine: the engine does not ship with the repo.
// Compiled into VALMENOLPR (007), whose LicensePlateDetected delegate names it; nothing calls a
// member of it, so it holds none and never reports a plate.
namespace VALMENO.LPR
{
    public class LPREngineVideo
    {
    }
}
