using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.BorrowBill.Validation;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Core.Stocks.BorrowBill.Domain
{
    /// <summary>
    /// 借出借出单 领域服务实现
    /// </summary>
    public class BorrowBillDomainService : IBorrowBillDomainService, ITransientDependency
    {
        #region 成员

        /// <summary>
        /// 数据库连接实例
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 当前实体
        /// </summary>
        protected BorrowBillEntity BorrowBillEntity { get; set; }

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
        protected IBorrowBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 创建 借出借出单 领域服务实例
        /// </summary>
        /// <param name="dbContextFacotry">数据库连接工厂</param>
        public BorrowBillDomainService(IDbContextFactory dbContextFacotry)
        {
            // Only the factory is set here. DbContext, BorrowBillEntity, BaseUtil and Validator
            // stay null until another member assigns them. Logger falls back to the container's
            // shared log when no other value is injected. One instance is made per resolve.
            this.DbContextFacotry = dbContextFacotry;
        }
        #endregion
    }
}
