using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.BorrowBackBill.Validation;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Core.Stocks.BorrowBackBill.Domain
{
    /// <summary>
    /// 借入借出单 领域服务实现
    /// </summary>
    public class BorrowBackBillDomainService : IBorrowBackBillDomainService, ITransientDependency
    {
        #region 成员

        /// <summary>
        /// 数据库连接实例
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 当前实体
        /// </summary>
        protected BorrowBackBillEntity BorrowBackBillEntity { get; set; }

        /// <summary>
        /// 数据库连接工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 通用领域服务
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 数据验证器
        /// </summary>
        protected IBorrowBackBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 创建 借入借出单 领域服务实例
        /// </summary>
        /// <param name="dbContextFacotry">数据库连接工厂</param>
        public BorrowBackBillDomainService(IDbContextFactory dbContextFacotry)
        {
            // Only the factory is set here. DbContext, BorrowBackBillEntity, BaseUtil and
            // Validator stay null until another member assigns them. Logger falls back to the
            // container's shared log when no other value is injected. One instance is made per
            // resolve.
            this.DbContextFacotry = dbContextFacotry;
        }
        #endregion
    }
}
