/*
 * The sending half of the ITS list: Execute runs a request against BaseAddress, the address Start
 * builds from the database's ITS settings.
 */
using RestSharp;

namespace LPRCommon.CentralDatabase.VOIManagement.ITS
{
    public partial class VOIListITSServerClass
    {
        protected IRestResponse Execute(RestRequest request)
        {
            RestClient client = new RestClient(BaseAddress);
            return client.Execute(request);
        }
    }
}
