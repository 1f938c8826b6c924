/*
 * Domain validator for a FixedSaleBill, fixed to one context and one entity at construction.
 * ProcessValidation runs header, detail and closing-section checks, then the pre-save check, in
 * that order. PassProcessValidation serves the posting step separately.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Expense.FixedSaleBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Expense.FixedSaleBill.Validation
{
    /// <summary>
    /// 固定费用支出单 领域验证器
    /// </summary>
    public class FixedSaleBillDomainValidator : IFixedSaleBillDomainValidator, IDomainValidator
    {
        protected DbContext DbContext { get; set; }

        protected FixedSaleBillEntity FixedSaleBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        public FixedSaleBillDomainValidator(DbContext dbContext, FixedSaleBillEntity fixedSaleBillEntity)
        {
            // Stores the context and entity exactly as passed, with no null check.
            this.DbContext = dbContext;
            this.FixedSaleBillEntity = fixedSaleBillEntity;
            // The shared CommonDomainValidator runs on this same context.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// 业务流程控制 验证
        /// </summary>
        public void ProcessValidation()
        {
            // The three section checks always run before BeforeSaveIndexValidate.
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
