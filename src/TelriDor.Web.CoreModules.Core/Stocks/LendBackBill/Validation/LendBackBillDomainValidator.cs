using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.LendBackBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Stocks.LendBackBill.Validation
{
    /// <summary>
    /// 借出借入单 验证器
    /// </summary>
    public class LendBackBillDomainValidator : ILendBackBillDomainValidator
    {
        /// <summary>
        /// 数据库连接
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 借出借入单 实体
        /// </summary>
        protected LendBackBillEntity LendBackBillEntity { get; set; }

        /// <summary>
        /// 公共验证
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// 创建 借出借入单 验证器实例
        /// </summary>
        /// <param name="dbContext">数据库连接</param>
        /// <param name="lendBackBillEntity">借出借入单 实体</param>
        public LendBackBillDomainValidator(DbContext dbContext, LendBackBillEntity lendBackBillEntity)
        {
            // The validator keeps the same context it was given and passes that context to the
            // shared helper, so the helper's checks and its own run on one connection. Build a new
            // validator for each document; the entity reference is fixed here and never replaced.
            DbContext = dbContext;
            LendBackBillEntity = lendBackBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }
    }
}
