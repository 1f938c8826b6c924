/*
 * Validation object for an expense allocation bill, shaped like the cash expense validator. Its
 * constructor binds a context and one entity and builds a CommonDomainValidator on that context.
 * ProcessValidation runs the header, detail, end and pre-save steps in that order, and
 * PassProcessValidation is the entry point for the pass step.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseAllocateBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseAllocateBill.Validation
{
       /// <summary>
       /// Implements both IExpenseAllocateBillDomainValidator and IDomainValidator, so it can be
       /// used through either interface.
       /// </summary>
       public class ExpenseAllocateBillDomainValidator : IExpenseAllocateBillDomainValidator, IDomainValidator
       {
            /// <summary>
            /// 数据库连接
            /// </summary>
            protected DbContext DbContext { get; set; }

            /// <summary>
            /// 实体
            /// </summary>
            protected ExpenseAllocateBillEntity ExpenseAllocateBillEntity { get; set; }

            /// <summary>
            /// 校验工具类
            /// </summary>
            protected CommonDomainValidator ValidatorUtil { get; set; }

            #region 构造函数
            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="dbContext">数据库连接</param>
            /// <param name="expenseAllocateBillEntity">实体</param>
            public ExpenseAllocateBillDomainValidator(DbContext dbContext, ExpenseAllocateBillEntity expenseAllocateBillEntity)
            {
                  // The context and entity are kept for the life of the validator, so one instance
                  // checks one bill.
                  DbContext = dbContext;
                  ExpenseAllocateBillEntity = expenseAllocateBillEntity;
                  // The helper is built on the caller's context so that any lookups it makes share
                  // that connection and transaction.
                  ValidatorUtil = new CommonDomainValidator(dbContext);
            }
            #endregion

            #region 校验方法

            /// <summary>
            /// 处理校验
            /// </summary>
            public void ProcessValidation()
            {
                  // Header, details and totals run before the combined pre-save check, so a step
                  // that throws stops the steps after it.
                  CheckBillIndex();
                  CheckBillDetails();
                  CheckBillEnd();

                  BeforeSaveIndexValidate();
            }
            
            /// <summary>
            /// 校验主单据
            /// </summary>
            public void CheckBillIndex()
            {
            }

            /// <summary>
            /// 校验子单据
            /// </summary>

            public void CheckBillDetails()
            {
            }

            /// <summary>
            /// 校验单据末尾
            /// </summary>

            public void CheckBillEnd()
            {
            }
            
            /// <summary>
            /// 在单据保存前的总校验
            /// </summary>
            public void BeforeSaveIndexValidate()
            {
            }

            /// <summary>
            /// 审批时的校验处理
            /// </summary>
            public void PassProcessValidation()
            {
            }
            #endregion
       }
}
