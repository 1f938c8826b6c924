using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Arap.GatheringBill
{
    /// <summary>
    /// 收款单页面参数
    /// </summary>
    public class GatheringBillPageParams : BillPageBaseParams
    {

    }
}
