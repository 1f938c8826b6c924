using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using SqlSugar;
using TelriDor.Web.CoreModules.Core.Buy.StSendBill.Validation;
using TelriDor.PushMessageSDK;

using TelriDor.Web.CoreModules.Core.Common.Domain;
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Core.Buy.StSendBill.Domain
{
    /// <summary>
    /// Service for the store delivery document. It is marked ITransientDependency, the interface
    /// the container uses to pick its registration.
    /// </summary>
    public class StSendBillDomainService: IStSendBillDomainService, ITransientDependency
    {
        protected IDbContext IDbContext { get; set; }

        protected StSendBillEntity StSendBillEntity { get; set; }

        /// <summary>
        /// This property is get-only, so only the constructor can set the factory. Every other
        /// dependency is settable.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        protected BaseDomainService BaseUtil { get; set; }

        protected IStSendBillDomainValidator Validator { get; set; }
        /// <summary>
        /// Defaults to the shared IocInstance.Log but stays settable, so it can be replaced after
        /// construction.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;
        /// <summary>
        /// Only the factory is injected. IDbContext, the entity, BaseUtil and Validator stay null
        /// until they are assigned, so code using them must set them first.
        /// </summary>
        public StSendBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// The bill holds no fields yet, so nothing is written: no result comes back, which the
        /// app service answers as a failed save.
        /// </summary>
        public BillHandleResult Save(StSendBillEntity entity)
        {
            this.StSendBillEntity = entity;
            return null;
        }

        /// <summary>
        /// As Save: nothing to post, so no result.
        /// </summary>
        public BillHandleResult Pass(StSendBillEntity entity)
        {
            this.StSendBillEntity = entity;
            return null;
        }
    }
}
