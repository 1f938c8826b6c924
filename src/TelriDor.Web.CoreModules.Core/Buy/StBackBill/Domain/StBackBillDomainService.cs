/*
 * Declares the domain service for this bill type and its entity. The constructor stores only the
 * IDbContextFactory. DbContext, the entity, BaseUtil and Validator are settable properties that
 * nothing here assigns, and Logger starts as IocInstance.Log. StBackBillEntity declares no members
 * beyond a parameterless constructor.
 */
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.FrameWorks.DomainDriven;
using TelriDor.Web.CoreModules.Core.Buy.StBackBill.Validation;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Initialize.Util;
using s = TelriDor.Initialize.Util.StringUtil;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Core.Buy.StBackBill.Domain
{
    public class StBackBillDomainService : IStBackBillDomainService
    {
        protected DbConnection.DbContext DbContext { get; set; }

        protected StBackBillEntity StBackBillEntity { get; set; }

        /// <summary>
        /// Get-only, so the factory passed to the constructor cannot be replaced afterwards.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        protected TelriDor.Web.CoreModules.Core.Common.Domain.BaseDomainService BaseUtil { get; set; }

        protected IStBackBillDomainValidator Validator { get; set; }

        public ILogger Logger { get; set; } = IocInstance.Log;

        public StBackBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }
    }

    public class StBackBillEntity
    { 
        public StBackBillEntity() {

        }

    }
}
