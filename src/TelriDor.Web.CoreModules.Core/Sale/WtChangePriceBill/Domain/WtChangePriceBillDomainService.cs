/*
 * Gathers the parts that domain logic for customer unit-price change requests (客户单价变更申请单) works
 * with. Only the context factory comes in through the constructor. The context, entity, base
 * helper and validator are protected settable slots that this class never fills.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Sale.WtChangePriceBill.Validation;
using TelriDor.Web.FrameWorks;
using System.Data.SqlClient;

namespace TelriDor.Web.CoreModules.Core.Sale.WtChangePriceBill.Domain
{
    /// <summary>
    /// 客户单价变更申请单
    /// </summary>
    public class WtChangePriceBillDomainService : IWtChangePriceBillDomainService, ITransientDependency
    {
        protected DbContext DbContext { get; set; }
        protected WtChangePriceBillEntity WtChangePriceBillEntity { get; set; }

        protected IDbContextFactory DbContextFacotry { get; }
        protected BaseDomainService BaseUtil { get; set; }
        protected IWtChangePriceBillDomainValidator Validator { get; set; }
        /// <summary>
        /// Defaults to IocInstance.Log but has a public setter, so another logger can be assigned
        /// after construction.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        public WtChangePriceBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

    }
}
