using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractTask
{
    /// <summary>
    /// 委外工序任务单参数
    /// </summary>
    public class SubcontractTaskBillPageParams : BillPageBaseParams
    {

    }
}
