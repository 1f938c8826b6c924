/*
 * Runs the staged validation for a StChangePriceBillEntity. ProcessValidation calls the header,
 * detail, end and pre-save stages in that order, and PassProcessValidation is called on its own
 * for the pass step. The context and entity are fixed at construction, and a CommonDomainValidator
 * is created on the same context for shared lookups.
 */
using TelriDor.Web.CoreModules.Core.Buy.StChangePriceBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks.DomainDriven;

namespace TelriDor.Web.CoreModules.Core.Buy.StChangePriceBill.Validation
{
    public class StChangePriceBillDomainValidator : IStChangePriceBillDomainValidator
    {
        protected DbConnection.DbContext DbContext { get; set; }

        protected StChangePriceBillEntity StChangePriceBillEntity { get; set; }

        /// <summary>
        /// Created from the constructor's dbContext, so any lookup it makes uses the connection
        /// given to this validator.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        public StChangePriceBillDomainValidator(DbConnection.DbContext dbContext, StChangePriceBillEntity stChangePriceBillEntity)
        {
            this.DbContext = dbContext;
            this.StChangePriceBillEntity = stChangePriceBillEntity;
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// A check added to any stage runs only after the stages called before it here.
        /// </summary>
        public void ProcessValidation()
        {
            this.CheckBillIndex();
            this.CheckBillDetails();
            this.CheckBillEnd();
            this.BeforeSaveIndexValidate();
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

        public void PassProcessValidation()
        {

        }
    }
}
