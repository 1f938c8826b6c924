/*
 * Returns the ecology product menu rows for the current enterprise from a stored procedure, but
 * only when both a user setting and a limit setting allow it.
 */
using Galbenia.Dependency;
using Galbenia.Web.Options;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Application;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.Menus
{
    public class EcoProductMenu
    {
        private IIocManager iocManager;
        public EcoProductMenu(IIocManager ioc)
        {
            iocManager = ioc;
        }

        public DataTable GetData(DataTable dt, int rootID, IDictionary<string, object> settings)
        {
            if (!UserConfigSetting.ShowEcoProduct || !LimitSetting.LIMIT_ECOLOGY_PRODUCT_SEARCH)
            {
                // When either flag is off, an empty table with no columns is returned rather than
                // null, so callers can still read Rows.
                return new DataTable();
            }
            using (IDbContext context = iocManager.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@EID", SessionManager.EID);
                // The stored procedure gets the session's EID as its only parameter, and the
                // context is disposed after the table is returned.
                return context.QueryDataTable("Web_QueryEcoProductMenu", parameters, commandType: CommandType.StoredProcedure);
            }
        }
    }
}
