/*
 * Applies the staged validation to a StGatherBillEntity. ProcessValidation runs CheckBillIndex,
 * CheckBillDetails, CheckBillEnd and BeforeSaveIndexValidate in sequence, and
 * PassProcessValidation is a separate call made for the pass step. The constructor stores the
 * context and entity and wraps the same context in a CommonDomainValidator that the checks can
 * use.
 */
using TelriDor.Web.CoreModules.Core.Buy.StGatherBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks.DomainDriven;

namespace TelriDor.Web.CoreModules.Core.Buy.StGatherBill.Validation
{
    public class StGatherBillDomainValidator : IStGatherBillDomainValidator
    {
        protected DbConnection.DbContext DbContext { get; set; }

        protected StGatherBillEntity StGatherBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        public StGatherBillDomainValidator(DbConnection.DbContext dbContext, StGatherBillEntity stGatherBillEntity)
        {
            this.DbContext = dbContext;
            this.StGatherBillEntity = stGatherBillEntity;
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// Stage order here defines which rules are evaluated first when a bill is saved.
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
