/*
 * Validates a StBackBillEntity through the staged sequence shared by the bill validators.
 * ProcessValidation calls CheckBillIndex, CheckBillDetails, CheckBillEnd and
 * BeforeSaveIndexValidate in that order, and PassProcessValidation is a separate entry point for
 * the pass step. The constructor keeps the context and entity and builds a CommonDomainValidator
 * on that same context for the checks to use.
 */
using TelriDor.Web.CoreModules.Core.Buy.StBackBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks.DomainDriven;

namespace TelriDor.Web.CoreModules.Core.Buy.StBackBill.Validation
{
    public class StBackBillDomainValidator : IStBackBillDomainValidator
    {
        protected DbConnection.DbContext DbContext { get; set; }

        protected StBackBillEntity StBackBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        public StBackBillDomainValidator(DbConnection.DbContext dbContext, StBackBillEntity stBackBillEntity)
        {
            this.DbContext = dbContext;
            this.StBackBillEntity = stBackBillEntity;
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// The stage order is fixed here, so a check placed in an earlier stage always runs before
        /// every later stage.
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
