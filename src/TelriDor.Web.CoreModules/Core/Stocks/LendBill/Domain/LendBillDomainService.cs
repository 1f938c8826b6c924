using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.LendBill.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Validation;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Core.Stocks.LendBill.Domain
{
    /// <summary>
    /// 借货单-业务操作类
    /// </summary>
    public class LendBillDomainService : ILendBillDomainService, ITransientDependency
    {
        #region 属性
        /// <summary>
        /// 数据连接接口
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// 单据对象
        /// </summary>
        protected LendBillEntity LendBillEntity { get; set; }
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
        protected ILendBillDomainValidator Validator { get; set; }
        /// <summary>
        /// Defaults to the container's shared logger at construction. Because the setter is public,
        /// property injection or a test can replace it.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContextFacotry">连接工厂</param>
        public LendBillDomainService(
        IDbContextFactory dbContextFacotry
         )
        {
            // Only the factory is injected. IDbContext, the bill, BaseUtil and Validator stay null
            // until an operation sets them, so any member that uses them must first create a
            // context from this factory.
            this.DbContextFacotry = dbContextFacotry;
        }
        #endregion

        /// <summary>
        /// 保存: the bill's stock index, as the other stock bills save theirs (StockIndexBill)
        /// </summary>
        public BillHandleResult Save(LendBillEntity entity) => StockIndexBill.Handle(DbContextFacotry, LendBillEntity = entity, false);

        /// <summary>
        /// 过账: saved as Save does, then posted
        /// </summary>
        public BillHandleResult Pass(LendBillEntity entity) => StockIndexBill.Handle(DbContextFacotry, LendBillEntity = entity, true);
    }
}
