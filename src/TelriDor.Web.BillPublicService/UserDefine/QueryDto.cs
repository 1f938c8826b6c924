/*
 * Query holding a config module ID and a DetailPart integer.
 */
using TelriDor;

namespace TelriDor.Web.BillPublicService.UserDefine
{
   public  class QueryDto :IDto, IModel
    {
        public string ConfigModuleID { get; set; }


        public int DetailPart { get; set; }
    }
}
