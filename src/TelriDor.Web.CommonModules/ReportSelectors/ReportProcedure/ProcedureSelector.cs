/*
 * Runs the procedure pick-list page. Initialize wraps the page parameters in a
 * ProcedureDataProvider and puts it, with display switches, into Context for the pager. The ajax
 * methods do not use that provider. Each resolves its own database context factory from
 * IocInstance, queries Bas_Procedure or the Web_SearchWork procedure directly and disposes the
 * context before returning. GetPRtypeTree makes the same stored procedure call as the provider's
 * paged query, but the caller supplies the page number and size and gets rows and total back
 * together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using System.Data;
using DbType = System.Data.DbType;
using Newtonsoft.Json;
using TelriDor.Web.CommonModules;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportProcedure
{
    /// <summary>
    /// Page controller for the procedure pick-list. It also answers ajax calls for the next code,
    /// for leaf procedures and for a paged list.
    /// </summary>
    public class ProcedureSelector : Core.Pages.ParamsPagerController<ProcedurePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["PagerDataSource"] = new ProcedureDataProvider(pageParams);
            Context["PagerNumericButtonCount"] = 5;
            // The header check box follows IfMult, and IsShowAll is handed to the page unchanged.
            Context["ShowHeaderCheckBox"] = pageParams.IfMult;
            Context["IsShowAll"] = pageParams.IsShowAll;
            // The add button appears only when both the page parameter and the global limit
            // setting allow it.
            Context["IsShowAdd"] = pageParams.IsShowAdd && Config.LimitSetting.LIMIT_PROCEDURE_BASE_ADD;
        }
        [Galbenia.Web.Ajax.WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // UserCode is ordered as text, so "9" sorts above "10". Returns an empty string when
            // the parent has no procedures.
            string sql = "select top 1 UserCode from Bas_Procedure where ParId=@partypeId order by UserCode desc";
            var p = new DbConnection.SqlDbParameters();
            // The parent id is bound as a parameter rather than spliced into the SQL text.
            p.Add("@partypeId", partypeId);
            string result = "";
            using (var db = FrameWorks.IocInstance.Resolve<DbConnection.IDbContextFactory>().Create())
            {
                result = db.ExecuteScalar<string>(sql, p);
            }
            // The ?? maps a null scalar to the empty string.
            return result ?? "";
        }
        /// <summary>
        /// Returns, as JSON, the leaf procedures (sonnum=0) under the given typeid. For typeid
        /// "0102" the pattern is "0102%". It matches "0102" itself and every longer typeid that
        /// starts with it, such as "010203". A null typeid becomes "%" in C#, so it matches every
        /// leaf.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public string GetChildProcedure(string typeid, bool ifstop)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // The trailing % turns the equality into a prefix match.
                parameters.Add("@typeid", typeid + "%");
                string sql = "select typeid,FullName,UserCode,ProcedureID,Remarks,sonnum,Deleted,parid,Salary,salaryhor,PricingType from Bas_Procedure where sonnum=0 and typeid like @typeid";
                // When ifstop is true, deleted procedures stay in the result. When it is false,
                // Deleted=0 is appended, with a leading space so the clause joins the WHERE.
                if (!ifstop)
                {
                    sql += " and Deleted=0 ";
                }
                var result = db.QueryDataTable(sql, parameters);
                // Json.NET writes the DataTable as an array of row objects keyed by column name.
                return JsonConvert.SerializeObject(result);
            }
        }
        [Galbenia.Web.Ajax.WebMethod]
        public object GetPRtypeTree(int EID, int pageNo, int pageSize, string parId, string filter, string options, int IsStop)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@ParId", parId.AsEmptyIfNull());
                parameters.Add("@Filter", filter.AsEmptyIfNull());
                parameters.Add("@flag", 3);
                parameters.Add("@intPageNo", pageNo);
                parameters.Add("@intPageSize", pageSize);
                parameters.Add("@IsStop", IsStop);
                parameters.Add("@iniids", options.AsEmptyIfNull());
                parameters.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
                var results = db.QueryDataTable("Web_SearchWork", parameters, null, null, CommandType.StoredProcedure);
                // The output row count is read after the query, inside the using block. It is
                // returned as Total beside the rows in List.
                var result = parameters.Get<Int32>("@intRowCount");
                return new
                {
                    List = results,
                    Total = result
                };
            }
        }
    }
}
