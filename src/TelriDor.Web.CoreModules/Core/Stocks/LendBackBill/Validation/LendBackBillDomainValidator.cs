/*
 * Gathers what checks on a lend-back bill draw on: the database context, the bill and a common
 * validator created over that context. The constructor sets all three from its two arguments, and
 * nothing else in the class changes them.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.LendBackBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Stocks.LendBackBill.Validation
{
    /// <summary>
    /// 还货单-单据校验类
    /// </summary>
    public class LendBackBillDomainValidator : ILendBackBillDomainValidator
    {
        /// <summary>
        /// 数据连接接口
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// 单据对象
        /// </summary>
        protected LendBackBillEntity LendBackBillEntity { get; set; }
        /// <summary>
        /// 通用校验类
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContext">数据库上下文</param>
        /// <param name="lendBackBillEntity">单据对象</param>
        public LendBackBillDomainValidator(IDbContext dbContext, LendBackBillEntity lendBackBillEntity)
        {
            // Taken as passed, with no null check in this constructor.
            this.IDbContext = dbContext;
            // Held by reference, so changes to the bill after construction are seen here.
            this.LendBackBillEntity = lendBackBillEntity;
            // Built over the same context, so common checks and this class share one context
            // object.
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }
    }
}
