using TelriDor.Web.VipModules.Core.Billings.VipConsumeAdjustBill.Domain;
using Galbenia.AutoMappers;
namespace TelriDor.Web.VipModules.Application.Billings.VipConsumeAdjustBill.Dtos
{
    /// <summary>
    /// 会员消耗调整单据输出结果
    /// </summary>
    public class VipConsumeAdjustBillOutput
    {
    }
}
