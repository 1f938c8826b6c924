/*
 * Validates a StSendBillEntity in fixed stages. ProcessValidation calls the header, detail, end
 * and pre-save checks in that order, and PassProcessValidation is a separate entry point for the
 * pass step. The constructor stores the context and entity and builds a CommonDomainValidator over
 * the same context for use by the checks.
 */
using TelriDor.Web.CoreModules.Core.Buy.StSendBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks.DomainDriven;

namespace TelriDor.Web.CoreModules.Core.Buy.StSendBill.Validation
{
    public class StSendBillDomainValidator : IStSendBillDomainValidator
    {
        protected DbConnection.DbContext DbContext { get; set; }

        protected StSendBillEntity StSendBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        public StSendBillDomainValidator(DbConnection.DbContext dbContext, StSendBillEntity stSendBillEntity)
        {
            this.DbContext = dbContext;
            this.StSendBillEntity = stSendBillEntity;
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// Because the stages run in this order, header rules are checked before any detail or
        /// end-of-bill rule.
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
