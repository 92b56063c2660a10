/*
 * Points the inherited API caller at the City module and nothing else.
 */
using AccSer.Helper;
using AccSer.Models;
using System.Net.Http;

namespace AccSer.Api
{
    public class CityService : ApiCallerBase<CityModel>
    {
        public CityService()
        {
            ModuleControlerUrl = "City";
        }
    }
}
