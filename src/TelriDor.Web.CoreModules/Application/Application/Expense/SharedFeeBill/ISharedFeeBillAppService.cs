/*
 * Defines the SharedFeeBill service: a load that returns a SharedBill_LoadBillDto and takes the
 * bill type as a plain int, a GetUserDefine call that takes a SharedUserDefineInput and returns
 * void, and its own Auditing over SharedFeeBillInput.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Application.Expense.SharedFeeBill.Dtos;
using TelriDor.Web.CoreModules.Application.Expense.SharedFeeBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;

namespace TelriDor.Web.CoreModules.Application.Application.Expense.SharedFeeBill
{
    /// <summary>
    /// Save and pass come from the Core provider variants over SharedFeeBillInput. The Auditing
    /// declared below carries the new modifier, so it hides a same-signature inherited member, and
    /// a call made through this interface type binds to that declaration.
    /// </summary>
    public interface ISharedFeeBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<SharedFeeBillInput>, ILicenseIdentifier , IPassBillCoreAppProvider<SharedFeeBillInput>
    {
        /// <summary>
        /// 加载单据内码加载
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        SharedBill_LoadBillDto LoadBill(long billnumberId, int billtype);

        /// <summary>
        /// 加载分摊获取部门人员
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        void GetUserDefine(SharedUserDefineInput input);

        /// <summary>
        /// 分摊费用单审核
        /// </summary>
        /// <param name="input">审核输入参数</param>
        /// <returns></returns>
        new BillResultOutput Auditing(SharedFeeBillInput input);
    }
}
