/*
 * Empty class with only a parameterless constructor; it holds no state or behavior.
 */
using TelriDor.Web.OpManage.SystemRelated.AutoBackUp.Dto;

namespace TelriDor.Web.OpManage.SystemRelated.AutoBackUp
{
    public class AutoBackUpDataProvider
    {   
        public AutoBackUpDataProvider()
        {
        }      
    }
}
