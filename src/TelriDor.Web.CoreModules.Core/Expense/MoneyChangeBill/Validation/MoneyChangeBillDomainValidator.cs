/*
 * Validates a money-change bill entity before it is saved. The constructor keeps the database
 * context and the entity, and builds a CommonDomainValidator over the same context.
 * ProcessValidation runs the header, detail, end and pre-index checks in a fixed order.
 */
#region
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Expense.MoneyChangeBill.Domain;

#endregion

namespace TelriDor.Web.CoreModules.Core.Expense.MoneyChangeBill.Validation
{
   public class MoneyChangeBillDomainValidator : IMoneyChangeBillDomainValidator, IDomainValidator
    {
        protected DbContext DbContext { get; set; }

        protected MoneyChangeBillEntity MoneyChangeBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        public MoneyChangeBillDomainValidator(DbContext dbContext, MoneyChangeBillEntity moneyChangeBillEntity)
        {
            this.DbContext = dbContext;
            this.MoneyChangeBillEntity = moneyChangeBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// Runs the four checks in the order header, details, end, then pre-index.
        /// PassProcessValidation is separate and is not called from here.
        /// </summary>
        public void ProcessValidation()
        {
           CheckBillIndex();
           CheckBillDetails();
           CheckBillEnd();
           BeforeSaveIndexValidate();
        }

        #region 保存单据头验证
        public void CheckBillIndex()
        {
        }
        #endregion

        #region 保存单据明细验证
        public void CheckBillDetails()
        {
          
        }
        #endregion

        #region 保存单据结尾验证
        public void CheckBillEnd()
        {
        }
        #endregion

        #region 保存单据索引前验证
        public void BeforeSaveIndexValidate()
        {
        }
        #endregion

        public void PassProcessValidation()
        {
        }
    }
}
