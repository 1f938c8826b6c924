/*
 * Declares save and pass for the Wt send bill, each taking a WtSendBillInput and returning a
 * BillResultOutput.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Sale.WtSendBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Sale.WtSendBill
{
        /// <summary>
        /// It extends no other interface, so these two methods are its whole contract.
        /// </summary>
        public interface IWtSendBillAppService
        {
                /// <summary>
                /// 保存微特发货单数据
                /// </summary>
                /// <param name="input"></param>
                /// <returns></returns>
                BillResultOutput Save(WtSendBillInput input);
                /// <summary>
                /// 审核微特发货单数据
                /// </summary>
                /// <param name="input"></param>
                /// <returns></returns>
                BillResultOutput Pass(WtSendBillInput input);
        }
}
