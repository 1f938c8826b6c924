/*
 * Holds the inputs for checking a lend bill: the database context, the bill and a common validator
 * made on that context. The constructor fills all three from its two arguments, and nothing else
 * in the class reassigns them.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.LendBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Stocks.LendBill.Validation
{
    /// <summary>
    /// 借货单-单据校验
    /// </summary>
    public class LendBillDomainValidator : ILendBillDomainValidator
    {
        /// <summary>
        /// 数据连接接口
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// 单据对象
        /// </summary>
        protected LendBillEntity LendBillEntity { get; set; }
        /// <summary>
        /// 通用校验类
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContext">数据库上下文</param>
        /// <param name="lendBillEntity">单据对象</param>
        public LendBillDomainValidator(IDbContext dbContext, LendBillEntity lendBillEntity)
        {
            // Stored as given; no null check is made here.
            this.IDbContext = dbContext;
            // A reference to the caller's bill, so later edits to it show up here.
            this.LendBillEntity = lendBillEntity;
            // Uses the same context, so shared checks and this class work through one context
            // object.
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }
    }
}
