/*
 * Base for import steps; it holds a DbContext and ConfigInfo supplied by the caller as protected
 * fields for subclasses to share.
 */
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    public class Process
    {
        protected DbContext _dbContext;
        protected ConfigInfo _configInfo;

        public Process(DbContext dbContext, ConfigInfo configInfo)
        {
            _dbContext = dbContext;
            _configInfo = configInfo;
        }
    }
}
