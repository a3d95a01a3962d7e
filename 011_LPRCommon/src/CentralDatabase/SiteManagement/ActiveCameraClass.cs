/*
 * Declares ActiveCameraClass for site management; it has no fields or methods of its own.
 */
using LPRCommon.CentralDatabase.Types;
using LPRCommon.Database.RemoteDatabase;

using ObvoBex.WebClient.Messages;
using ObvoBex.WebClient.Wrapper;

using Newtonsoft.Json.Linq;


using static LPRCommon.CentralDatabase.SiteManagement.SiteStatus;

namespace LPRCommon.CentralDatabase.SiteManagement
{
    public class ActiveCameraClass
    {

    }
}
