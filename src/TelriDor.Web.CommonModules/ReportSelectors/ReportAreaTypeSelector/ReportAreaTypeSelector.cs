/*
 * Backs the area-type selector page. Initialize places the data provider and the pager settings
 * into Context before calling base initialization. The Ajax method GetGridColumnConfig returns the
 * selector's grid column settings as JSON.
 */
using System.Data;
using System.Web;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using Newtonsoft.Json;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportAreaTypeSelector
{
    public class ReportAreaTypeSelector : ParamsPagerController<ReportAreaTypeSelectorPageParam>
    {
        public override void Initialize()
        {
            // Context is filled before base.Initialize, so the base code runs with these entries
            // already set.
            Context["PagerDataSource"] = new ReportAreaTypeSelectorDataProvider(pageParams);
            Context["PagerNumericButtonCount"] = 5;
            Context["ShowHeaderCheckBox"] = pageParams.IfMult;
            base.Initialize();
        }

        [WebMethod]
        public string GetGridColumnConfig()
        {
            DataTable configArr = new DataTable();
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@OperatorID", SessionManager.EID);
                parameters.Add("@IsReport", 1);
                parameters.Add("@BaseInfoType", 6);
                // Web_SearchSelectorConfig gets SessionManager.EID with fixed @IsReport and
                // @BaseInfoType values; Json.NET serializes the resulting DataTable as a JSON
                // array with one object per row.
                configArr = dbContext.QueryDataTable("Web_SearchSelectorConfig", parameters);
            }
            return JsonConvert.SerializeObject(configArr);
        }


    }
}
