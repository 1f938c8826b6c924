using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.StockImportBill.Validation;
using System.Data.Common;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Config;
using System.Linq.Expressions;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockImportBill.Domain
{
    /// <summary>
    /// "进货单据"领域服务   
    /// </summary>
    public class StockImportBillDomainService : IStockImportBillDomainService , ITransientDependency
    {


        #region 字段属性


        /// <summary>
        /// Filled from the global container at construction, so it is set even before the factory
        /// is used.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;
        /// <summary>
        /// 数据上下文连接对象
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// 状态机对象
        /// </summary>
        protected StockImportBillEntity StockImportBillEntity { get; set; }

        /// <summary>
        /// 数据访问服务
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 单据基础服务
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 业务验证器
        /// </summary>
        protected IStockImportBillDomainValidator Validator { get; set; }

        #endregion


        #region 构造函数

        /// <summary>
        /// Only the factory comes in through injection. IDbContext, BaseUtil and Validator stay
        /// null until a save or post sets them up inside a transaction.
        /// </summary>
        public StockImportBillDomainService(
            IDbContextFactory dbContextFacotry
           )
        {
            // Each call is expected to open its own context from this factory, so no connection is
            // held between calls.
            DbContextFacotry = dbContextFacotry;
        }

        #endregion

        /// <summary>
        /// 保存: the bill's stock index, as the other stock bills save theirs (StockIndexBill)
        /// </summary>
        public BillHandleResult Save(StockImportBillEntity entity) => StockIndexBill.Handle(DbContextFacotry, StockImportBillEntity = entity, false);

        /// <summary>
        /// 过账: saved as Save does, then posted
        /// </summary>
        public BillHandleResult Pass(StockImportBillEntity entity) => StockIndexBill.Handle(DbContextFacotry, StockImportBillEntity = entity, true);
    }
}
