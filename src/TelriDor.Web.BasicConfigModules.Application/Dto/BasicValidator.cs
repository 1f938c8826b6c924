/*
 * Base for the branch validators here: it keeps the injected context factory so each subclass can
 * open its own database context inside Validate.
 */
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.Application.Dto
{
    public class BasicValidator : ValidatorBase
    {
        /// <summary>
        /// 数据库连接上下文
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        public BasicValidator(IDbContextFactory dbConnectionFactory) : base()
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
    }
}
