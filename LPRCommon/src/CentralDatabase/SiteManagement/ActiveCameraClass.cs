/*
 * Declares ActiveCameraClass for site management; it has no fields or methods of its own.
 */
using LPRCommon.CentralDatabase.Types;


using Newtonsoft.Json.Linq;


using static LPRCommon.CentralDatabase.Types.SiteStatus;

namespace LPRCommon.CentralDatabase.SiteManagement
{
    public class ActiveCameraClass
    {

    }
}
