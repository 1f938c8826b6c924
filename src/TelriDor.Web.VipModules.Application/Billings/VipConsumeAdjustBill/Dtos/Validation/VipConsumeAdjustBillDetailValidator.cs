using TelriDor.Web.FrameWorks.Runtime.Validation;
using Galbenia.AutoMappers;

namespace TelriDor.Web.VipModules.Application.Billings.VipConsumeAdjustBill.Dtos.Validation
{
    /// <summary>
    /// 会员消耗调整单据明细验证类
    /// </summary>
    public class VipConsumeAdjustBillDetailValidator
    {
    }
}
