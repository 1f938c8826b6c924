/*
 * Serves the multi-column ledger page. Initialize registers the query sources and publishes print
 * and export permissions but sets no grid source. Data comes through GetList instead, which sends
 * the request to the parent or the child service according to IsParent.
 * MultiColumnLedgerListDataSource always returns an empty table. TwoRowColumnExpandQueryPager
 * builds a fixed sample table in DoQuery and describes its column groups in ExpandColumn, which
 * reads the stored table, so DoQuery must run first.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System;
using System.Data;
using Ac.IBusiness.Report.Ledger;
using Ac.Model.QueryParams.Accounting;
using Ac.Web.Core;

namespace Ac.Web.Ui.Pages.Report
{
    /// <summary>
    /// 多栏账
    /// </summary>
	[NeedLogin]
    public class MultiColumnLedger : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetQueryConditionDataSource(SourceType.MultiColumnLedger);
            Context.SetGridColumnDataSource(SourceType.MultiColumnLedger);
            Context.SetQuerySchemeDataSource(Model.Enum.Report.QuerySchemeType.MultiColumnLedger);
            Context["Limit_Report_MultiLedger_Print"] = UserPermission.Limit_Report_MultiLedger_Print;
            Context["Limit_Report_MultiLedger_Export"] = UserPermission.Limit_Report_MultiLedger_Export;
        }
        /// <summary>
        /// 查询多栏账
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        [WebMethod]
        public Object GetList(MultiColumnLedgerQueryParams par)
        {
            par.Sid = par.Sid == 0 ? LoginUserInfo.Sid : par.Sid;
            // Both services receive the same parameters, with Sid already defaulted; IsParent
            // alone decides which one answers.
            if (par.IsParent)
            {
                return IocManager.Resolve<IMultiColumnLedgerService>().GetData(par);
            }
            return IocManager.Resolve<IMultiColumnLedgerSonService>().GetData(par);
        }
    }

    /// <summary>
    /// 分页
    /// </summary>
    [Serializable]
    public class MultiColumnLedgerListDataSource : DbPagerDataSource<MultiColumnLedgerQueryParams>
    {
        public MultiColumnLedgerListDataSource(MultiColumnLedgerQueryParams par)
        {
            queryParams = par;
        }
        protected override DataTable DoQuery()
        {
            return new DataTable();
        }
    }

    /// <summary>
    /// 按1行扩展
    /// </summary>
    [Serializable]
    public class TwoRowColumnExpandQueryPager : DbPagerDataSource<MultiColumnLedgerQueryParams>,IPagerDataColumnExpand
    {
        /// <summary>
        /// Holds the table built by the last DoQuery; it stays null until DoQuery has run.
        /// </summary>
        DataTable dt;
        /// <summary>
        /// Number of column groups; group i from 1 to count gets a Customer{i}_Qty and a
        /// Customer{i}_Money column.
        /// </summary>
        const int count = 4;
        public TwoRowColumnExpandQueryPager(MultiColumnLedgerQueryParams par)
        {
            queryParams = par;
        }
        public void ExpandColumn(ColumnExpandInfo info)
        {
            // A table with no rows adds no expanded columns; this is the case when the parameters
            // were null.
            if (dt.Rows.Count == 0) { return; }
            info.Name = "ParentOtherType";
            info.Name = "ParentTotalType";
            // Each group adds one report field, one caption and two data fields (quantity, then
            // money), so with count 4 there are 4 fields, 4 captions and 8 data fields.
            for (int i = 1; i <= count; i++)
            {
                string suffix = i.ToString();
                info.ReportFields.Add("科目" + suffix);
                info.Captions.Add("子类科目" + suffix);
                info.DataFields.Add("Customer" + suffix + "_Qty");
                info.DataFields.Add("Customer" + suffix + "_Money");
            }
        }
        protected override DataTable DoQuery()
        {
            dt = new DataTable();
            // Without parameters the table is returned with neither columns nor rows.
            if (queryParams == null) { return dt; }
            for (int i = 1; i <= count; i++)
            {
                string suffix = i.ToString();
                dt.Columns.Add(new DataColumn("Customer" + suffix + "_Qty"));
                dt.Columns.Add(new DataColumn("Customer" + suffix + "_Money"));
            }
            // Fills ten rows; for row i and group j the quantity is i*(j+1) and the money is that
            // value times 1.1, so row 3, group 2 gives 9 and 9.9.
            for (int i = 0; i < 10; i++)
            {
                DataRow dr = dt.NewRow();
                for (int j = 1; j <= count; j++)
                {
                    string suffix = j.ToString();
                    dr["Customer" + suffix + "_Qty"] = i * (j + 1); ;
                    dr["Customer" + suffix + "_Money"] = i * (j + 1) * 1.1M;
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }
    }

}
