using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.BorrowBackBill.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Validation;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Core.Stocks.BorrowBackBill.Domain
{
    /// <summary>
    /// 借入还货单-业务处理类
    /// </summary>
    public class BorrowBackBillDomainService : IBorrowBackBillDomainService, ITransientDependency
    {
        #region 属性
        /// <summary>
        /// 数据连接接口
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// 单据对象
        /// </summary>
        protected BorrowBackBillEntity BorrowBackBillEntity { get; set; }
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
        protected IBorrowBackBillDomainValidator Validator { get; set; }
        /// <summary>
        /// Defaults to the shared logger from the container. Because the setter is public, it may
        /// be swapped after construction.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContextFacotry">数据库连接工厂</param>
        public BorrowBackBillDomainService(
        IDbContextFactory dbContextFacotry
         )
        {
            // Only the connection factory is stored. The context, bill, common service and
            // validator are still null here and must be created or assigned per operation before
            // any use.
            this.DbContextFacotry = dbContextFacotry;
        }
        #endregion

        /// <summary>
        /// 保存: the bill's stock index, as the other stock bills save theirs (StockIndexBill)
        /// </summary>
        public BillHandleResult Save(BorrowBackBillEntity entity) => StockIndexBill.Handle(DbContextFacotry, BorrowBackBillEntity = entity, false);

        /// <summary>
        /// 过账: saved as Save does, then posted
        /// </summary>
        public BillHandleResult Pass(BorrowBackBillEntity entity) => StockIndexBill.Handle(DbContextFacotry, BorrowBackBillEntity = entity, true);
    }
}
