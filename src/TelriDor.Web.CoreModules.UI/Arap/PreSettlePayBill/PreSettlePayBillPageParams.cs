using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
namespace TelriDor.Web.CoreModules.UI.Arap.PreSettlePayBill
{
    /// <summary>
    /// 预付款单请求参数
    /// </summary>
    public class PreSettlePayBillPageParams : BillPageBaseParams
    {
    }
}
