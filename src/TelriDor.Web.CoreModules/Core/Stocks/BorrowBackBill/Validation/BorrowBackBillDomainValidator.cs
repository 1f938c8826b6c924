/*
 * Keeps together what checks on a borrow-back bill work from: the database context, the bill
 * itself, and a common validator built on that same context. All three are set once, in the
 * constructor, from its two arguments.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.BorrowBackBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Stocks.BorrowBackBill.Validation
{
    /// <summary>
    /// 借入还货单-单据校验类
    /// </summary>
    public class BorrowBackBillDomainValidator : IBorrowBackBillDomainValidator
    {
        /// <summary>
        /// 数据连接接口
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// 单据对象
        /// </summary>
        protected BorrowBackBillEntity BorrowBackBillEntity { get; set; }
        /// <summary>
        /// 通用校验类
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContext">数据库上下文</param>
        /// <param name="borrowBackBillEntity">单据对象</param>
        public BorrowBackBillDomainValidator(IDbContext dbContext, BorrowBackBillEntity borrowBackBillEntity)
        {
            // Stored as passed, with no null check here.
            this.IDbContext = dbContext;
            // A class reference, so changes made to the bill after this point are seen by the
            // validator.
            this.BorrowBackBillEntity = borrowBackBillEntity;
            // Built on the same context object, so common checks and this class read through one
            // context.
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }
    }
}
