using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Assistant.Enums;
using TelriDor.Web.CoreModules.Core.Assistant.Utils;
using TelriDor.Web.CoreModules.Core.Assistant.InformationCenter;
using TelriDor.Web.CoreModules.Core.Assistant.InformationCenter.Models;
using TelriDor.Web.CoreModules.Core.Assistant.InformationCenter.Utils;
using TelriDor.Web.CoreModules.Core.Common.DataModel.Enums;
using TelriDor.Web.CoreModules.Core.Common.DataModel.Objects;
using SqlSugar;
using TelriDor.Web.CoreModules.Core.Buy.StSendBill.Validation;
using TelriDor.PushMessageSDK;
using TelriDor.ToolKit;
using TelriDor.PushMessageSDK.Models;
using TelriDor.Web.CoreModules.Core.Assistant.PushMessage;

using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Response;
using TelriDor.Web.Configuration;
using Galbenia.Dependency;
using TelriDor.Web.CoreModules.Core.Common.Authority;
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
    }
}
