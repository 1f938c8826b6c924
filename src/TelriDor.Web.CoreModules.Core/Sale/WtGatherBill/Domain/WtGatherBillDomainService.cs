/*
 * Bundles the dependencies for domain work on customer collection bills (客户集款单). The constructor
 * assigns only the context factory. The context, bill entity, base helper and validator stay as
 * protected settable properties for other code.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Sale.WtGatherBill.Validation;
using TelriDor.Web.FrameWorks;
using System.Data.SqlClient;

namespace TelriDor.Web.CoreModules.Core.Sale.WtGatherBill.Domain
{
    /// <summary>
    /// 客户集款单
    /// </summary>
    public class WtGatherBillDomainService : IWtGatherBillDomainService, ITransientDependency
    {
        protected DbContext DbContext { get; set; }
        protected WtGatherBillEntity WtGatherBillEntity { get; set; }

        protected IDbContextFactory DbContextFacotry { get; }
        protected BaseDomainService BaseUtil { get; set; }
        protected IWtGatherBillDomainValidator Validator { get; set; }
        /// <summary>
        /// Initialised from IocInstance.Log, with a public setter so the logger can be changed
        /// later.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        public WtGatherBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

    }
}
