using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.BorrowBackBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Stocks.BorrowBackBill.Validation
{
    /// <summary>
    /// 借入借出单 验证器
    /// </summary>
    public class BorrowBackBillDomainValidator : IBorrowBackBillDomainValidator
    {
        /// <summary>
        /// 数据库连接
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 借入借出单 实体
        /// </summary>
        protected BorrowBackBillEntity BorrowBackBillEntity { get; set; }

        /// <summary>
        /// 公共验证
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// 创建 借入借出单 验证器实例
        /// </summary>
        /// <param name="dbContext">数据库连接</param>
        /// <param name="borrowBackBillEntity">借入借出单 实体</param>
        public BorrowBackBillDomainValidator(DbContext dbContext, BorrowBackBillEntity borrowBackBillEntity)
        {
            // The validator keeps the same context it was given and passes that context to the
            // shared helper, so the helper's checks and its own run on one connection. Build a new
            // validator for each document; the entity reference is fixed here and never replaced.
            DbContext = dbContext;
            BorrowBackBillEntity = borrowBackBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }
    }
}
