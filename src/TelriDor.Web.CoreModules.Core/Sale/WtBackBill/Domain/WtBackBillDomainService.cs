/*
 * Holds what domain work on customer return bills (客户退货单) needs. The constructor stores only the
 * context factory. The context, bill entity, base helper and validator are protected settable
 * properties for other code to assign.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Sale.WtBackBill.Validation;
using TelriDor.Web.FrameWorks;
using System.Data.SqlClient;

namespace TelriDor.Web.CoreModules.Core.Sale.WtBackBill.Domain
{
    /// <summary>
    /// 客户退货单
    /// </summary>
    public class WtBackBillDomainService : IWtBackBillDomainService, ITransientDependency
    {
        protected DbContext DbContext { get; set; }
        protected WtBackBillEntity WtBackBillEntity { get; set; }

        protected IDbContextFactory DbContextFacotry { get; }
        protected BaseDomainService BaseUtil { get; set; }
        protected IWtBackBillDomainValidator Validator { get; set; }
        /// <summary>
        /// Starts as IocInstance.Log on construction, but the public setter lets callers replace
        /// the logger.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        public WtBackBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

    }
}
