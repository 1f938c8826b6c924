using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    public class Process
    {
        protected IDbContext _dbContext;
        protected ConfigInfo _configInfo;

        /// <summary>
        /// Both arguments are stored as passed without null checks; subclasses use the protected
        /// fields directly.
        /// </summary>
        public Process(IDbContext dbContext, ConfigInfo configInfo)
        {
            _dbContext = dbContext;
            _configInfo = configInfo;
        }
    }
}
