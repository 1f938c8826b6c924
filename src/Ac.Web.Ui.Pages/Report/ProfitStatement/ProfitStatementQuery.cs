/*
 * Serves the profit statement viewing page and its saved snapshots, which are kept per Sid, query
 * type, year and month. Initialize sets the query conditions, company name and permission flags.
 * GetList computes the live report, Save stores a period's rows under one new Mid, GetHistoryList
 * reloads them and Delete removes them. GetTreeData lists the snapshots for the client to choose
 * from, and all snapshot access is limited to the logged-in user's Sid.
 */
using System.Linq;
using System.Data;
using System.Collections.Generic;
using System.Text;
using Ac.Model.Enum.Report;
using Ac.Model.Report;
using Ac.Model.Report.Template;
using Ac.Model.QueryParams.Accounting;
using Ac.Web.Core;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Ac.IBusiness.Report.Ledger;

namespace Ac.Web.Ui.Pages.Report.ProfitStatement
{
    /// <summary>
    /// 利润表查看
    /// </summary>
    [NeedLogin]
    public class ProfitStatementQuery : Page
    {

        public override void Initialize()
        {
            base.Initialize();

            Context.SetQueryConditionDataSource(SourceType.ProfitStatementQuery);

            Context["CompanyName"] = DbManger.Ado.GetString("select fullname from bas_btype where typeid = '00000'");

            Context["Limit_Report_ProfitStatement_Print"] = UserPermission.Limit_Report_ProfitStatement_Print;
            Context["Limit_Report_ProfitStatement_Export"] = UserPermission.Limit_Report_ProfitStatement_Export;
            Context["Limit_Report_ProfitStatement_Set"] = UserPermission.Limit_Report_ProfitStatement_Set;
        }

        #region 界面数据

        [WebMethod]
        public object GetTreeData()
        {
            // Node text comes from name, the key from id and the parent from parentId with root 0;
            // every row has parentId 0, so the tree is a flat list.
            return TreeView.GetNodeScriptData(new DbTreeDataSource(GetData(), "name", "id", "parentId", 0));
        }

        private static DataTable GetData()
        {
            var dt = new DataTable();
            DataColumn column = null;

            column = new DataColumn();
            column.ColumnName = "id";
            column.DataType = typeof(long);
            dt.Columns.Add(column);

            column = new DataColumn();
            column.ColumnName = "parentId";
            column.DataType = typeof(int);
            dt.Columns.Add(column);

            column = new DataColumn();
            column.ColumnName = "name";
            dt.Columns.Add(column);

            // Grouping by Mid, FYear, QueryType and FMonth gives one entry per saved snapshot.
            string sql = $@"SELECT Mid,FYear, QueryType, FMonth 
                        FROM dbo.Ac_Report_Profit_Statement_History
                        WHERE Sid = @parSid
                        GROUP BY Mid, FYear,QueryType, FMonth ";

            // Entries are sorted in memory by year, then query type, then month, so one year's
            // monthly snapshots come before its quarterly ones.
            var data = DbManger.Ado.SqlQuery<Ac_Report_Profit_Statement_History_Db>(sql, new { parSid = LoginUserInfo.Sid })
                                                .OrderBy(p => p.FYear).ThenBy(p => p.QueryType).ThenBy(p => p.FMonth);

            foreach (var item in data)
            {
                // A QueryType of 0 is labelled monthly and any other value quarterly, and the
                // month is padded to two digits, so QueryType 1 with FMonth 3 gives a quarterly
                // label ending in -03.
                dt.Rows.Add(
                    item.Mid,
                    0,
                    $"保存的利润表期间 {(item.QueryType == 0 ? "月报" : "季报")} {item.FYear}-{item.FMonth.ToString().PadLeft(2, '0')}"
                );
            }

            return dt;
        }

        /// <summary>
        /// 查询指标
        /// </summary>
        /// <param name="queryParams">查询参数</param>
        /// <returns></returns>
        [WebMethod]
        public ObjResult<List<ReportProfitStatementDto>> GetList(FormulaReportQueryParams queryParams)
        {
            // A Sid of 0 means none was sent, so the logged-in user's Sid is used.
            queryParams.Sid = queryParams.Sid == 0 ? LoginUserInfo.Sid : queryParams.Sid;

            return IocManager.Resolve<IProfitStatementQueryService>().GetList(queryParams);
        }



        #endregion

        #region 保存、删除快照

        [WebMethod]
        public ObjResult<bool> Save(List<Ac_Report_Profit_Statement_History_Db> list)
        {
            // The first row supplies the query type, year and month for the batch, so an empty
            // list throws here; matching on QueryType too lets a monthly and a quarterly snapshot
            // of the same month both be kept.
            var model = list[0];
            var sid = LoginUserInfo.Sid;

            DbManger.Deleteable<Ac_Report_Profit_Statement_History_Db>(p => p.Sid == sid && p.QueryType == model.QueryType && p.FYear == model.FYear && p.FMonth == model.FMonth );

            // One new id is shared by every saved row and becomes the key that GetData and
            // GetHistoryList use; Sid is forced to the logged-in user's.
            long mid = IdTools.NextId();
            list.ForEach(x =>
            {
                x.Mid = mid;
                x.Sid = sid;
            });
            DbManger.InsertableList(list);

            return new ObjResult<bool>(true);
        }
        [WebMethod]
        public ObjResult<List<ReportProfitStatementDto>> GetHistoryList(long mid)
        {
            // Returns one snapshot's rows for the current Sid, using the same DTO as GetList.
            return new ObjResult<List<ReportProfitStatementDto>>()
            {
                data = DbManger.SqlQueryable<ReportProfitStatementDto>($"SELECT * FROM dbo.Ac_Report_Profit_Statement_History WHERE Mid = {mid} AND Sid = @parSid").AddParameters(new { parSid = LoginUserInfo.Sid }).ToList()
            };
        }

        [WebMethod]
        public ObjResult<bool> Delete(long mid)
        {
            var sid = LoginUserInfo.Sid;
            // Only rows of this Mid owned by the current Sid are removed.
            return new ObjResult<bool>(DbManger.Deleteable<Ac_Report_Profit_Statement_History_Db>(p => p.Mid == mid && p.Sid == sid) >= 0);
        }
        #endregion
    }
}
