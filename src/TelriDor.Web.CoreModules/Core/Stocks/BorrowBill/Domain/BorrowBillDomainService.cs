using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.BorrowBill.Validation;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Core.Stocks.BorrowBill.Domain
{
    /// <summary>
    /// 借入单-业务操作类
    /// </summary>
    public class BorrowBillDomainService : IBorrowBillDomainService, ITransientDependency
    {
        #region 属性
        /// <summary>
        /// 数据连接接口
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// 单据对象
        /// </summary>
        protected BorrowBillEntity BorrowBillEntity { get; set; }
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
        protected IBorrowBillDomainValidator Validator { get; set; }
        /// <summary>
        /// Initialised from the container's shared logger. Its public setter allows replacement
        /// after construction.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContextFacotry">数据库连接工厂</param>
        public BorrowBillDomainService(
        IDbContextFactory dbContextFacotry
         )
        {
            // Only the factory is set here. IDbContext, BorrowBillEntity, BaseUtil and Validator
            // remain null until an operation creates a context and assigns them.
            this.DbContextFacotry = dbContextFacotry;
        }
        #endregion

        /// <summary>
        /// 保存: the bill's stock index, as the other stock bills save theirs (StockIndexBill)
        /// </summary>
        public BillHandleResult Save(BorrowBillEntity entity) => StockIndexBill.Handle(DbContextFacotry, BorrowBillEntity = entity, false);

        /// <summary>
        /// 过账: saved as Save does, then posted
        /// </summary>
        public BillHandleResult Pass(BorrowBillEntity entity) => StockIndexBill.Handle(DbContextFacotry, BorrowBillEntity = entity, true);
    }
}
