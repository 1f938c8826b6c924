/*
 * Declares the domain service for this bill type and its entity. The constructor keeps just the
 * IDbContextFactory, while DbContext, the entity, BaseUtil and Validator are settable properties
 * with no value assigned here. Logger is initialized from IocInstance.Log. StGatherBillEntity
 * defines nothing beyond a parameterless constructor.
 */
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.FrameWorks.DomainDriven;
using TelriDor.Web.CoreModules.Core.Buy.StGatherBill.Validation;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Initialize.Util;
using s = TelriDor.Initialize.Util.StringUtil;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Core.Buy.StGatherBill.Domain
{
    public class StGatherBillDomainService : IStGatherBillDomainService
    {
        protected DbConnection.DbContext DbContext { get; set; }

        protected StGatherBillEntity StGatherBillEntity { get; set; }

        /// <summary>
        /// Read-only after construction, so the factory is fixed for the service's lifetime.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        protected TelriDor.Web.CoreModules.Core.Common.Domain.BaseDomainService BaseUtil { get; set; }

        protected IStGatherBillDomainValidator Validator { get; set; }

        public ILogger Logger { get; set; } = IocInstance.Log;

        public StGatherBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }
    }

    public class StGatherBillEntity
    { 
        public StGatherBillEntity() {

        }

    }
}
