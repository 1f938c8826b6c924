using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractShareFee
{
    /// <summary>
    /// 委外费用分摊单参数
    /// </summary>
    public class SubcontractShareFeeBillPageParams : BillPageBaseParams
    {

    }
}
