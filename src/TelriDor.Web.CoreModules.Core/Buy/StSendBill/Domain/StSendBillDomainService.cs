/*
 * Declares the domain service for this bill type and its entity. Only the IDbContextFactory is
 * stored, by the constructor. DbContext, the entity, BaseUtil and Validator are settable
 * properties not assigned here, and Logger starts as IocInstance.Log. StSendBillEntity has only a
 * parameterless constructor.
 */
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.FrameWorks.DomainDriven;
using TelriDor.Web.CoreModules.Core.Buy.StSendBill.Validation;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Initialize.Util;
using s = TelriDor.Initialize.Util.StringUtil;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Core.Buy.StSendBill.Domain
{
    public class StSendBillDomainService : IStSendBillDomainService
    {
        protected DbConnection.DbContext DbContext { get; set; }

        protected StSendBillEntity StSendBillEntity { get; set; }

        /// <summary>
        /// Get-only, so the factory can only be supplied through the constructor.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        protected TelriDor.Web.CoreModules.Core.Common.Domain.BaseDomainService BaseUtil { get; set; }

        protected IStSendBillDomainValidator Validator { get; set; }

        public ILogger Logger { get; set; } = IocInstance.Log;

        public StSendBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }
    }

    public class StSendBillEntity
    { 
        public StSendBillEntity() {

        }

    }
}
