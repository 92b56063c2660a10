/*
 * Points the inherited API caller at the State module and nothing else.
 */
using AccSer.Helper;
using AccSer.Models;
using System.Net.Http;

namespace AccSer.Api
{
    public class StateService : ApiCallerBase<StateModel>
    {
        public StateService()
        {
            ModuleControlerUrl = "State";
        }
    }
}
