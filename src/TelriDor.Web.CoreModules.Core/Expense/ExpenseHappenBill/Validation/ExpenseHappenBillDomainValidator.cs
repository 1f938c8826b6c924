/*
 * Domain validator for an expense-happen bill, built around one context and one bill entity that
 * are handed in at construction. ProcessValidation runs the header, detail and closing-section
 * checks in that order and then the pre-save check. PassProcessValidation is separate, covering
 * the posting step.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseHappenBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseHappenBill.Validation
{
    /// <summary>
    /// 费用发生单 领域验证器
    /// </summary>
    public class ExpenseHappenBillDomainValidator : IExpenseHappenBillDomainValidator, IDomainValidator
    {
        protected DbContext DbContext { get; set; }

        protected ExpenseHappenBillEntity ExpenseHappenBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        public ExpenseHappenBillDomainValidator(DbContext dbContext, ExpenseHappenBillEntity expenseHappenBillEntity)
        {
            // Both constructor arguments are stored exactly as given.
            this.DbContext = dbContext;
            this.ExpenseHappenBillEntity = expenseHappenBillEntity;
            // The shared CommonDomainValidator wraps the same context, so checks made through
            // ValidatorUtil see the same database work as this validator.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// 业务流程控制 验证
        /// </summary>
        public void ProcessValidation()
        {
            // Header, details and closing section are checked before BeforeSaveIndexValidate;
            // PassProcessValidation is not part of this sequence.
            this.CheckBillIndex();
            this.CheckBillDetails();
            this.CheckBillEnd();
            this.BeforeSaveIndexValidate();
        }
        #region 校验单据
        /// <summary>
        /// 校验单据表头
        /// </summary>
        public void CheckBillIndex()
        {
        }
        /// <summary>
        /// 校验单据明细
        /// </summary>
        public void CheckBillDetails()
        {
        }
        /// <summary>
        /// 校验单据结尾
        /// </summary>
        public void CheckBillEnd()
        {
        }
        #endregion
        /// <summary>
        /// 保存单据前验证
        /// </summary>
        public void BeforeSaveIndexValidate()
        { 
        }
        /// <summary>
        /// 过账通过前验证
        /// </summary>
        public void PassProcessValidation()
        { }

    }
}
