/*
 * Checks a customer unit-price change request against a database context. The constructor stores
 * the context and entity and builds a CommonDomainValidator from the same context.
 * ProcessValidation runs the header, detail and end checks and then the pre-save header check.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Sale.WtChangePriceBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Sale.WtChangePriceBill.Validation
{
    /// <summary>
    /// 客户单价变更申请单
    /// </summary>
    public class WtChangePriceBillDomainValidator : IWtChangePriceBillDomainValidator
    {
        protected DbContext DbContext { get; set; }
        protected WtChangePriceBillEntity WtChangePriceBillEntity { get; set; }
        protected CommonDomainValidator ValidatorUtil { get; set; }

        public WtChangePriceBillDomainValidator(DbContext dbContext, WtChangePriceBillEntity wtChangePriceBillEntity)
        {
            DbContext = dbContext;
            WtChangePriceBillEntity = wtChangePriceBillEntity;

            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// If a step throws, the exception propagates and the later steps do not run, so reordering
        /// these calls changes which checks an invalid bill reaches.
        /// </summary>
        public void ProcessValidation()
        {
            CheckBillIndex();
            CheckBillDetails();
            CheckBillEnd();

            BeforeSaveIndexValidate();
        }

        public void CheckBillIndex()
        {

        }
        public void CheckBillDetails()
        {

        }
        public void CheckBillEnd()
        {

        }


        public void BeforeSaveIndexValidate()
        {

        }
        /// <summary>
        /// Kept apart from ProcessValidation, which never calls it.
        /// </summary>
        public void PassProcessValidation()
        {
        }
    }
}
