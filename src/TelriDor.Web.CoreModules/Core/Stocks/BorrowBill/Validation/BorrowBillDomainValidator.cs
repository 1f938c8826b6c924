/*
 * Holds the inputs for checking a borrow bill: its database context, the bill, and a common
 * validator made on that context. The constructor fills all three from its two arguments, and
 * nothing else in the class sets them.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.BorrowBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Stocks.BorrowBill.Validation
{
    /// <summary>
    /// 借入单-单据校验类
    /// </summary>
    public class BorrowBillDomainValidator : IBorrowBillDomainValidator
    {
        /// <summary>
        /// 数据连接接口
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// 单据对象
        /// </summary>
        protected BorrowBillEntity BorrowBillEntity { get; set; }
        /// <summary>
        /// 通用校验类
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContext">数据库上下文</param>
        /// <param name="borrowBillEntity">单据对象</param>
        public BorrowBillDomainValidator(IDbContext dbContext, BorrowBillEntity borrowBillEntity)
        {
            // Kept as given; the constructor does not check it for null.
            this.IDbContext = dbContext;
            // The bill is held by reference, so later edits to it are visible here.
            this.BorrowBillEntity = borrowBillEntity;
            // Given the same context, so shared checks and this class use one context object.
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }
    }
}
