using TelriDor.Web.CoreModules.Application.Expense.InComeBill.Dtos;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Application.Expense.InComeBill
{
    /// <summary>
    /// 收入单接口
    /// </summary>
    public interface IInComeBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<InComeBillInput>, IPassBillCoreAppProvider<InComeBillInput>, IBillAuditingAppService<InComeBillInput>
    {
        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <returns></returns>
        InComeBillOutput LoadBill(long billnumberid);

        /// <summary>
        /// 冲红操作
        /// </summary>
        /// <param name="redWordParamsInput"></param>
        /// <returns></returns>
        BillResultOutput RedWord(CommonModules.PageParam.Selectors.BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false);

    }
}
