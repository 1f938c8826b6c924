/*
 * Declares two public classes, IPriceTableLineService and PriceTableLineService, each with no
 * members.
 */
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos;
using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.Service
{
    /// <summary>
    /// 价目表单行和资料单行引用类
    /// </summary>
    public class IPriceTableLineService
    {
    }
    public class PriceTableLineService
    { }
}
