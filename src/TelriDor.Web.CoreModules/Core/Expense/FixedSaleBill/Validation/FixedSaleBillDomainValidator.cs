/*
 * Validates a purchase-and-sale fixed expense bill entity over one database context.
 * ProcessValidation calls the header, detail, end and special-rule checks in sequence.
 * PassProcessValidation is the separate posting entry point.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Expense.FixedSaleBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Expense.FixedSaleBill.Validation
{
    /// <summary>
    /// 购销固定费用单的领域验证器
    /// </summary>
    public class FixedSaleBillDomainValidator : IFixedSaleBillDomainValidator, IDomainValidator
    {
        protected IDbContext IDbContext { get; set; }

        protected FixedSaleBillEntity FixedSaleBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// Saves the context and entity, and builds a CommonDomainValidator sharing that context.
        /// </summary>
        public FixedSaleBillDomainValidator(IDbContext dbContext, FixedSaleBillEntity fixedSaleBillEntity)
        {
            this.IDbContext = dbContext;
            this.FixedSaleBillEntity = fixedSaleBillEntity;
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// The detail check always receives false for its pre-save flag and the end check true for
        /// both flags, so IsPreSaveCheck has no effect on these calls.
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            this.CheckBillIndex(IsCruxDataModify);

            this.CheckBillDetails(IsCruxDataModify, false);

            this.CheckBillEnd(true, true);

            //校验一些特殊的规则
            this.BeforeSaveIndexValidate();
        }

        public void CheckBillIndex(bool IsCruxDataModify)
        {

        }

        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {

        }

        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {

        }

        /// <summary>
        /// 保存前整单校验，主要用于校验一些特殊的特殊规则
        /// </summary>
        public void BeforeSaveIndexValidate()
        {

        }

        public void PassProcessValidation()
        {

        }
    }
}
