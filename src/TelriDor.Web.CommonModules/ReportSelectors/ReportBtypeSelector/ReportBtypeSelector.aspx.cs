/*
 * Sets up a paged selector page and serves its grid column settings. Initialize reads the page
 * parameters, passes the parent id, the multi-select flag and the picture flag to the client, and
 * hands the parameters to a data provider that feeds the pager. GetGridColumnConfig runs a stored
 * procedure for the current operator and returns the resulting table as a JSON string.
 */
using System.Web;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Ajax;
using Newtonsoft.Json;

/// <summary>
/// 客户选择类
/// </summary>
namespace TelriDor.Web.CommonModules.ReportSelectors.ReportBtypeSelector
{
	/// <summary>
	/// BusinItemSelect
	/// </summary>
	public class ReportBtypeSelector : ParamsPagerController<ReportBtypeSelectorPageParam>
    {
		#region 初始化

		/// <summary>
		/// ispic tells the client whether pictures are shown.
		/// </summary>
		public override void Initialize()
        {
			base.Initialize();

			this.AddClientContext("parid", pageParams.ParId, true);
			Context["PagerNumericButtonCount"] = 5;
            // The provider is built from this same pageParams object, so the pager queries with
            // the values the page received.
            Context["PagerDataSource"] = new ReportBtypeSelectorDataProvider(pageParams);
            Context["ShowHeaderCheckBox"] = pageParams.IfMult;
            Context["ispic"] = pageParams.IsPic;
        }

        /// <summary>
        /// Always returns "LIMIT_BTYPE_REPORT_SELECTOR_0", whatever the entity holds.
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string tempid = "LIMIT_BTYPE_REPORT_SELECTOR";
           return string.Format("{0}_{1}", tempid, 0);
        }

        /// <summary>
        /// BaseInfoType 2 selects the business partner column settings.
        /// </summary>
        [WebMethod]
        public string GetGridColumnConfig()
        {
            DataTable dt = new DataTable();
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@OperatorID", SessionManager.EID);
                param.Add("@IsReport", 1);
                param.Add("@BaseInfoType", 2);
                dt = db.QueryDataTable("Web_SearchSelectorConfig", param, null, null); ;
            }
            // Json.NET writes a DataTable as a JSON array with one object per row, keyed by column
            // name.
            return JsonConvert.SerializeObject(dt);
        }
        #endregion
        
	}
}
