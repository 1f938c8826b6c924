using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.BorrowBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Stocks.BorrowBill.Validation
{
    /// <summary>
    /// 借出借出单 验证器
    /// </summary>
    public class BorrowBillDomainValidator : IBorrowBillDomainValidator
    {
        /// <summary>
        /// 数据库连接
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 借出借出单 实体
        /// </summary>
        protected BorrowBillEntity BorrowBillEntity { get; set; }

        /// <summary>
        /// 公共验证
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// 创建 借出借出单 验证器实例
        /// </summary>
        /// <param name="dbContext">数据库连接</param>
        /// <param name="borrowBillEntity">借出借出单 实体</param>
        public BorrowBillDomainValidator(DbContext dbContext, BorrowBillEntity borrowBillEntity)
        {
            // The validator keeps the same context it was given and passes that context to the
            // shared helper, so the helper's checks and its own run on one connection. Build a new
            // validator for each document; the entity reference is fixed here and never replaced.
            DbContext = dbContext;
            BorrowBillEntity = borrowBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }
    }
}
