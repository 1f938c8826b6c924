/*
 * Domain service for price response bills. Its constructor takes only a database context factory,
 * which is read-only afterwards. The logger is filled from IocInstance.Log when an instance is
 * created. The data context, bill entity, base domain helper and domain validator are settable
 * properties that other code can fill.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Validation;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain
{
    /// <summary>
    /// 领域服务
    /// </summary>
    public class PriceResponseBillDomainService : IPriceResponseBillDomainService, ITransientDependency
    {
        /// <summary>
        /// DAL层操作对象
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 调价响应单实体
        /// </summary>
        protected PriceResponseBillEntity PriceResponseBillEntity { get; set; }

        /// <summary>
        /// 日志类
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 数据库连接扩展
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 领域层基础操作
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 调价响应单领域验证
        /// </summary>
        protected IPriceResponseBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContextFacotry"></param>
        public PriceResponseBillDomainService(IDbContextFactory dbContextFacotry)
        {
            // The factory property is get-only, so this constructor is the one place it can be
            // set; a null argument is stored as is.
            DbContextFacotry = dbContextFacotry;
        }
    }
}
