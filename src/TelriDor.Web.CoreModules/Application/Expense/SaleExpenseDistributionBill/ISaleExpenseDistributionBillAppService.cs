/*
 * Declares what a sale expense distribution bill service offers: Save and Pass each take a
 * SaleExpenseDistributionBillInput and return a BillResultOutput, and LoadBill reads one stored
 * bill back by its long id.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.SaleExpenseDistributionBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Expense.SaleExpenseDistributionBill
{
        /// <summary>
        /// It extends no other interface, so these three methods are its whole contract.
        /// </summary>
        public interface ISaleExpenseDistributionBillAppService
        {
                /// <summary>
                /// 保存单据
                /// </summary>
                /// <param name="input"></param>
                /// <returns></returns>
                BillResultOutput Save(SaleExpenseDistributionBillInput input);

                /// <summary>
                /// 审核
                /// </summary>
                /// <param name="input"></param>
                /// <returns></returns>
                BillResultOutput Pass(SaleExpenseDistributionBillInput input);

                /// <summary>
                /// 获取单据信息
                /// </summary>
                /// <param name="billnumberId"></param>
                /// <returns></returns>
                SaleExpenseDistributionBillOutput LoadBill(long billnumberId);
        }
}
