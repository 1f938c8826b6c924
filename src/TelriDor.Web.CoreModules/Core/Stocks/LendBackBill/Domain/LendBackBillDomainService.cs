using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.LendBackBill.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Validation;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Core.Stocks.LendBackBill.Domain
{
    /// <summary>
    /// 还货单-业务处理类
    /// </summary>
    public class LendBackBillDomainService : ILendBackBillDomainService, ITransientDependency
    {
        #region 属性
        /// <summary>
        /// 数据连接接口
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// 单据对象
        /// </summary>
        protected LendBackBillEntity LendBackBillEntity { get; set; }
        /// <summary>
        /// 连接工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// 通用业务类
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// 单据校验类
        /// </summary>
        protected ILendBackBillDomainValidator Validator { get; set; }
        /// <summary>
        /// Starts as the shared container logger. Its public setter lets the container or a test
        /// supply another one after construction.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContextFacotry">数据库连接工厂</param>
        public LendBackBillDomainService(
        IDbContextFactory dbContextFacotry
         )
        {
            // Keeps only the connection factory. The context, bill, common service and validator
            // are still null after construction and must be set up per operation before they are
            // used.
            this.DbContextFacotry = dbContextFacotry;
        }
        #endregion

        /// <summary>
        /// 保存: the bill's stock index, as the other stock bills save theirs (StockIndexBill)
        /// </summary>
        public BillHandleResult Save(LendBackBillEntity entity) => StockIndexBill.Handle(DbContextFacotry, LendBackBillEntity = entity, false);

        /// <summary>
        /// 过账: saved as Save does, then posted
        /// </summary>
        public BillHandleResult Pass(LendBackBillEntity entity) => StockIndexBill.Handle(DbContextFacotry, LendBackBillEntity = entity, true);
    }
}
