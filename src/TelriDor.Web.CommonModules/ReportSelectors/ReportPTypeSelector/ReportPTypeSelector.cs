/*
 * Serves a product-type picker for reports. Initialize fills the page Context with grid settings
 * taken from the page parameters, a data provider built on those same parameters, and the
 * operator's stored query type read through GetQueryType. Web methods let the client page through
 * tree rows from the Web_SearchPType procedure, save and read the query type kept in bas_querytype
 * under base type 1, and fetch the grid column configuration as JSON. Each database call opens its
 * own context from the IoC-resolved factory and disposes of it before returning.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script.UI;
using Newtonsoft.Json;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportPTypeSelector
{
    public class ReportPTypeSelector : ReportBaseController<ReportPTypeSelectorPageParam>
    {
        private IDictionary<string, string> dic = new Dictionary<string, string>();
        public override void Initialize()
        {
            base.Initialize();
            Context["PagerNumericButtonCount"] = 10;
            // The header checkbox for selecting all rows appears only when the picker allows
            // multiple selection.
            Context["ShowHeaderCheckBox"] = pageParams.IfMult;
            Context["ifmult"] = pageParams.IfMult;
            Context["isbase"] = pageParams.IsBase;
            Context["ispic"] = pageParams.IsPic;
            Context["DataSource"] = new ReportPTypeSelectorDataProvider(pageParams);
            // The context menu is turned off when the picker is opened in data-view mode.
            Context["allowContextMenu"] = !pageParams.IsDataView;
            // This runs a database query during initialization; the client receives the result as
            // Source.reportquerytype.
            int reportquerytype = GetQueryType();
            HashObject Source = new HashObject();
            Source["reportquerytype"] = reportquerytype;
            Context["Source"] = Source;
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo();
        }
        [WebMethod]
        public object GetPtypeTree(int EID, int pageNo, int pageSize, string parId, string filter, int IsStop, string IsShowService)
        {
            // Calls Web_SearchPType with bill type 0, SID 0 and IsReport 1, and takes the operator
            // from the session. It returns the result rows together with the total row count
            // reported by the procedure.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@OperatorID", SessionManager.EID);
                pars.Add("@BillType",0 );
                pars.Add("@SID", 0);
                // An empty parent id is replaced with "00000", the root node, which is the same
                // default the data provider uses.
                pars.Add("@Parid", parId.IsNullOrEmpty() ? "00000" : parId);
                pars.Add("@Filter", filter.AsEmptyIfNull());
                pars.Add("@intPageNo", pageNo);
                pars.Add("@intPageSize", pageSize);
                pars.Add("@isShowService", IsShowService);
                pars.Add("@isCombination", "");
                // This follows the same rule as ReportPTypeSelectorPageParam.Mode: name-or-code
                // matching applies only when a filter is given.
                pars.Add("@mode", (string.IsNullOrEmpty(filter)?"":"FullNameOrUserCode"));
                pars.Add("@IsStop", IsStop);
                pars.Add("@IsReport", 1);
                pars.Add("@billquerytype", 0);
                pars.Add("@intRowCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                var dt = dbContext.ExecuteProcedureEx("Web_SearchPType", pars);
                // The output parameter can be read only after the procedure has run on this
                // parameter set.
                int total = pars.Get<int>("@intRowCount");
                return new { dt = dt, total = total };
            }
        }
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string config = "LIMIT_PTYPE_REPORT_SELECTOR";
            // This yields "LIMIT_PTYPE_REPORT_SELECTOR_0".
            return string.Format("{0}_0", config);
        }
        [WebMethod]
        public void SaveQueryType(int QueryType)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@QueryType", QueryType);
                pars.Add("@EID", SessionManager.EID);
                // The delete runs before the insert, so after this call the operator has exactly
                // one base-type-1 row. Both the bill and report query types in that row hold the
                // same value.
                dbContext.Execute(@"
                    DELETE FROM BAS_QUERYTYPE WHERE EID = @EID AND BASETYPE = 1
                    INSERT INTO bas_querytype(EID,BILLQUERYTYPE,REPORTQUERYTYPE,BASETYPE) SELECT @EID,@QueryType,@QueryType,1", pars);
            }
        }
        [WebMethod]
        public int GetQueryType()
        {
            // This reads billquerytype, which SaveQueryType always writes equal to
            // reportquerytype.
            string sql = @"select billquerytype from bas_querytype where eid = @eid and basetype = @basetype";
            SqlDbParameters pars = new SqlDbParameters();
            pars.Add("@eid", SessionManager.EID);
            pars.Add("@basetype", 1);
            int queryType = 0;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                queryType = dbContext.ExecuteScalar<int>(sql, pars);
            }
            return queryType;
        }
        [WebMethod]
        public string GetGridColumnConfig()
        {
            DataTable dt = new DataTable();

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@OperatorID", SessionManager.EID);
                pars.Add("@IsReport", 1);
                pars.Add("@BaseInfoType", 1);
                pars.Add("@BillType", 0);
                pars.Add("@isgetcolunm", 1);
                // Asks the selector-config procedure for column definitions (isgetcolunm 1) for
                // base info type 1 in report mode.
                dt = dbContext.QueryDataTable("Web_SearchSelectorConfig", pars, null, null, CommandType.StoredProcedure);
            }
            // Json.NET writes a DataTable as an array of objects, one per row, keyed by column
            // name.
            return JsonConvert.SerializeObject(dt);
        }
    }
}
