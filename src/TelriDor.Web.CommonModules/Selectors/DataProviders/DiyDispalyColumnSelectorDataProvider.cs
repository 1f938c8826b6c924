/*
 * Loads display-column settings through Gp_GetDiyDisplayInfo. The @type value comes either from
 * the Type string or from the name of a TextSelectorGroup value.
 */
using System;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class DiyDispalyColumnSelectorDataProvider : MemoryDataProviderBase<DiyDispalyColumnSelectorPageParams>
    {
        public DiyDispalyColumnSelectorDataProvider(DiyDispalyColumnSelectorPageParams argument) : base(ConnectionUtils.GetSessionConnectionString, argument, false) { }

        protected override System.Data.DataTable Query()
        {
            var type = this.queryParams.Type;
            // A positive SelectorGroup replaces Type with the name of that enum member.
            // Enum.GetName returns null when the number is not a defined member.
            if (this.queryParams.SelectorGroup > 0)
            {
                type = Enum.GetName(typeof(TextSelectorGroup), this.queryParams.SelectorGroup);
            }
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@type", type);
            // The user's IfSType setting is sent as 1 or 0.
            dbParams.Add("@ifstype", TelriDor.Web.Config.UserConfigSetting.IfSType ? 1 : 0);
            using (var dbContext = DbContextFactory.Create())
            {
                return dbContext.QueryDataTable("Gp_GetDiyDisplayInfo", dbParams, null, null, System.Data.CommandType.StoredProcedure, true);
            }
        }

        public override void SetQueryParams(DiyDispalyColumnSelectorPageParams argumnet)
        {
            // Only Type is refreshed here. A SelectorGroup given to the constructor therefore
            // still overrides it.
            this.queryParams.Type = argumnet.Type;
        }
    }
}
