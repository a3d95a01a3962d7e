// Stand-in for the VALMENO.LPR plate engine's confidence enum: the engine does not ship with the
// repo. Compiled into VALMENOLPR (007). Names are the ones PlateResult (011) switches on.
namespace VALMENO.LPR
{
    public enum ConfidenceLevelEnum
    {
        CL_Unknown,
        CL_Poor,
        CL_Fair,
        CL_Moderate,
        CL_Good,
        CL_Excellent
    }
}
