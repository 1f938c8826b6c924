using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using SqlSugar;
using TelriDor.Web.CoreModules.Core.Buy.StChangePriceBill.Validation;
using TelriDor.PushMessageSDK;

using TelriDor.Web.CoreModules.Core.Common.Domain;
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Core.Buy.StChangePriceBill.Domain
{
    /// <summary>
    /// Service for the price change document. It is marked ITransientDependency, the interface the
    /// container uses to pick its registration.
    /// </summary>
    public class StChangePriceBillDomainService: IStChangePriceBillDomainService, ITransientDependency
    {
        protected IDbContext IDbContext { get; set; }

        protected StChangePriceBillEntity StChangePriceBillEntity { get; set; }

        /// <summary>
        /// This property is get-only, so only the constructor can set the factory. Every other
        /// dependency is settable.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        protected BaseDomainService BaseUtil { get; set; }

        protected IStChangePriceBillDomainValidator Validator { get; set; }
        /// <summary>
        /// Defaults to the shared IocInstance.Log but stays settable, so it can be replaced after
        /// construction.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;
        /// <summary>
        /// Only the factory is injected. IDbContext, the entity, BaseUtil and Validator stay null
        /// until they are assigned, so code using them must set them first.
        /// </summary>
        public StChangePriceBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// The bill holds no fields yet, so nothing is written: no result comes back, which the
        /// app service answers as a failed save.
        /// </summary>
        public BillHandleResult Save(StChangePriceBillEntity entity)
        {
            this.StChangePriceBillEntity = entity;
            return null;
        }

        /// <summary>
        /// As Save: nothing to post, so no result.
        /// </summary>
        public BillHandleResult Pass(StChangePriceBillEntity entity)
        {
            this.StChangePriceBillEntity = entity;
            return null;
        }
    }
}
