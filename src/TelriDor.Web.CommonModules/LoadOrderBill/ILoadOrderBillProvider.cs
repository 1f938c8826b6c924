/*
 * Provider contract with a settable LoadOrderBillPageParam and a void BindContext, so its work
 * shows only through the state it changes.
 */
using TelriDor.Web.CommonModules.PageParam.Selectors;

namespace TelriDor.Web.CommonModules.LoadOrderBill
{
    /// <summary>
    /// 载入单据表头
    /// </summary>
    public interface ILoadOrderBillProvider
    {
        void BindContext();

        LoadOrderBillPageParam PageParams { get; set; }
    }
}
