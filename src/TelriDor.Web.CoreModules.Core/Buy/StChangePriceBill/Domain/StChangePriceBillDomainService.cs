/*
 * Declares the domain service for this bill type together with its entity. Only the
 * IDbContextFactory is set, by the constructor. DbContext, the entity, BaseUtil and Validator are
 * settable properties left unassigned here, and Logger defaults to IocInstance.Log.
 * StChangePriceBillEntity has no members apart from its parameterless constructor.
 */
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.FrameWorks.DomainDriven;
using TelriDor.Web.CoreModules.Core.Buy.StChangePriceBill.Validation;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Initialize.Util;
using s = TelriDor.Initialize.Util.StringUtil;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Core.Buy.StChangePriceBill.Domain
{
    public class StChangePriceBillDomainService : IStChangePriceBillDomainService
    {
        protected DbConnection.DbContext DbContext { get; set; }

        protected StChangePriceBillEntity StChangePriceBillEntity { get; set; }

        /// <summary>
        /// Has no setter, so the constructor is the only place the factory is supplied.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        protected TelriDor.Web.CoreModules.Core.Common.Domain.BaseDomainService BaseUtil { get; set; }

        protected IStChangePriceBillDomainValidator Validator { get; set; }

        public ILogger Logger { get; set; } = IocInstance.Log;

        public StChangePriceBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }
    }

    public class StChangePriceBillEntity
    { 
        public StChangePriceBillEntity() {

        }

    }
}
