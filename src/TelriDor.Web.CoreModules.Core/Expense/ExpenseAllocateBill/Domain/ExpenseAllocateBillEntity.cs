/*
 * Holds the data of an expense allocation bill; the service reads its BillNumberId into the result
 * it returns after saving or passing.
 */
using TelriDor.Web.Models.Core;

namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseAllocateBill.Domain
{
    public class ExpenseAllocateBillEntity    {

        /// <summary>
        /// 单据ID
        /// </summary>
        public long BillNumberId { get; set; }

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public ExpenseAllocateBillEntity()
        {
        }
        #endregion
    }
}
