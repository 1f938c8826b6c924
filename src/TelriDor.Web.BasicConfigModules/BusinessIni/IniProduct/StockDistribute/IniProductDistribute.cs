/*
 * Feeds an opening-stock distribution report for one product. IniProductDistribute puts an
 * IniProductDestributeProvider into Context, and the provider calls the stored procedure
 * GP_Ini_Product_Distribute with the current operator, PID, end date and SID. The controller also
 * decides whether cost prices are shown or masked.
 */
using Galbenia;
using TelriDor;
using System;
using TelriDor.DbConnection;
using JalviTec.ORM;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;
using TelriDor.Web.Config;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniProduct.StockDistribute
{
    [Serializable]
    public class IniProductDestributeProvider : TelriDor.Web.Core.DataProviderQuery.MemoryDataProviderBase<IniProductDestributePageParam>
    {
        public IniProductDestributeProvider(IniProductDestributePageParam pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
            this.IsFirstSkipQuery = false;
        }

        /// <summary>
        /// Only PID, EndDatePoint and SID are copied, and these are the values Query binds.
        /// </summary>
        public override void SetQueryParams(IniProductDestributePageParam argument)
        {
            queryParams.PID = argument.PID;
            queryParams.EndDatePoint = argument.EndDatePoint;
            queryParams.SID = argument.SID;
        }

        /// <summary>
        /// The operator id comes from SessionManager.EID when the query runs, not from the page
        /// parameters; the string values pass through AsEmptyIfNull.
        /// </summary>
        protected override DataTable Query()
        {
            var param = new SqlDbParameters();
            param.Add("@OperatorID", SessionManager.EID);
            param.Add("@PID", queryParams.PID);
            param.Add("@EndDatePoint", queryParams.EndDatePoint.AsEmptyIfNull());
            param.Add("@SID", queryParams.SID.AsEmptyIfNull());
            DataTable dt = null;
            using (var context = this.DbContextFactory.Create())
            {
                dt = context.QueryDataTable("GP_Ini_Product_Distribute", param, null, null, CommandType.StoredProcedure);
            }
            return dt;
        }
    }

    public class IniProductDistribute : ParamsPagerController<IniProductDestributePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["IniProductDistributeDataSource"] = new IniProductDestributeProvider(pageParams);
            // When LIMIT_CHECKCOSTPRICE is false, the setting holds "****" as masking text;
            // otherwise it holds an empty string.
            this.Context["ReportSettings_CostPrice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
        }
    }
}
