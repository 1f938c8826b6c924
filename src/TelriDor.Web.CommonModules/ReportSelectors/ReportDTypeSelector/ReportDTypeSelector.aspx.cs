/*
 * Sets up the DType report selector page and gives the client its grid column setup. Initialize
 * passes ParId to the client as parid, sets the header checkbox from IfMult, turns off adding
 * DTypes and attaches the data provider; GetGridColumnConfig reads the operator's selector
 * configuration and returns it as JSON.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using System.Web;
using System.Data;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script.UI;
using Newtonsoft.Json;
using TelriDor.Web.Core;

/// <summary>
/// 类型选择类
/// </summary>
namespace TelriDor.Web.CommonModules.ReportSelectors.ReportDTypeSelector
{
	/// <summary>
	/// DataStatisticsDtypeSelect
	/// </summary>
	public class ReportDTypeSelector : ParamsPagerController<ReportDTypeSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.AddClientContext("parid", pageParams.ParId, true);
            Context["ShowHeaderCheckBox"] = pageParams.IfMult;
            Context["PagerDataSource"] = new ReportDTypeSelectorDataProvider(pageParams); ;
            Context["PagerNumericButtonCount"] = 5;
            Context["CanAddDType"] = false;
        }


        [WebMethod]
        public string GetGridColumnConfig()
       {
            DataTable dt = new DataTable();
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@OperatorID", SessionManager.EID);
                // IsReport 1 and BaseInfoType 3 are fixed for this page; only OperatorID varies,
                // taken from the session.
                param.Add("@IsReport", 1);
                param.Add("@BaseInfoType", 3);
                dt = db.QueryDataTable("Web_SearchSelectorConfig", param, null, null); ;
            }
            // Json.NET writes the DataTable as an array of row objects keyed by column name.
            return JsonConvert.SerializeObject(dt);
        }
    }
}
