/*
 * Factory contract: CreateProvider hands back an ILoadOrderBillProvider and leaves the choice of
 * concrete provider to the implementation.
 */
using TelriDor.Web.CommonModules.PageParam.Selectors;


namespace TelriDor.Web.CommonModules.LoadOrderBill
{

    // <summary>
    /// 载入工厂
    /// </summary>
    public interface ILoadOrderBillManager
    {
        ILoadOrderBillProvider CreateProvider();
    }

}
