/*
 * Paged, tree-style subcontract material list backed by the stored procedure
 * Web_SearchSubcontractMaterialList. Query turns the grid's row offset into a page number and
 * sends the filters and current sort. It reads back the total row count and four column totals as
 * output parameters. GetResultTable then adds a unit-conversion text column and clears unit fields
 * on parent rows. SetOrders writes the sort into queryParams.OrderBy, which the next Query sends.
 * The totals stored in sumData by Query are what AddSummaryItems and DoSum later report.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractMaterial.Tree
{
    [Serializable]
    public class SubcontractMaterialListDataProvider : SpDataProviderBase<SubcontractMaterialListPageParams>
    {
        public SubcontractMaterialListDataProvider(SubcontractMaterialListPageParams argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {

        }

        public override void SetQueryParams(SubcontractMaterialListPageParams argument)
        {
            this.queryParams = argument;
        }

        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters p = new SqlDbParameters();

            // Converts the offset to a 1-based page: first 40 with count 20 gives ceiling(41/20) =
            // 3. A count of 0 keeps page 1 and avoids dividing by zero.
            decimal page = 1;
            if (count != 0)
            {
                page = Math.Ceiling(((decimal)first + 1) / count);
            }

            p.Add("@OperatorId", SessionManager.EID);
            p.Add("@ParId", queryParams.ParId);

            p.Add("@SIds", queryParams.SId.AsEmptyIfNull());
            p.Add("@PID", queryParams.PID.AsEmptyIfNull());
            p.Add("@DealBIds", queryParams.DealBId.AsEmptyIfNull());
            p.Add("@PCIDs", queryParams.PcId.AsEmptyIfNull());
            p.Add("@BrandIDs", queryParams.BrandId.AsEmptyIfNull());
            p.Add("@StockTypeID", queryParams.StockTypeID.AsEmptyIfNull());
            p.Add("@SearchDate", queryParams.SearchDate.AsEmptyIfNull());

            p.Add("@DisplayStop", queryParams.DisplayStop);

            p.Add("@DisplayZero", queryParams.DisplayZero);
            p.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());

            p.Add("@PageNo", page);
            p.Add("@PageSize", count);

            // Output parameters: ColumnCount carries the total row count for paging, and the sums
            // use precision 28 with scale 8.
            p.Add("@ColumnCount", 0, DbType.Int32, ParameterDirection.Output);
            p.Add("@sum_qty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            p.Add("@sum_kqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            p.Add("@sum_floatqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            p.Add("@sum_total", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            DataTable dt = null;
            using (IDbContext db = this.DbContextFactory.Create())
            {
                dt = GetResultTable(db.QueryDataTable("Web_SearchSubcontractMaterialList", p, null, null, System.Data.CommandType.StoredProcedure, true));
            }
            // Output values are read after the context is disposed; the item count comes from the
            // procedure, not from the rows in this page.
            SetItemCount(p.Get<int>("@ColumnCount"));
            sumData.Clear();
            // Totals are stored only when the page has rows, so an empty result leaves sumData
            // empty and no summary is shown.
            if (dt.Rows.Count > 0)
            {
                sumData.Add("qty", p.Get<decimal>("sum_qty"));
                sumData.Add("kqty", p.Get<decimal>("sum_kqty"));
                sumData.Add("floatqty", p.Get<decimal>("sum_floatqty"));
                sumData.Add("total", p.Get<decimal>("sum_total"));
            }
            return dt;
        }

        /// <summary>
        /// Adds the dwgx column. With kufullname "box", rate 12 and bufullname "pcs" it reads
        /// "1box=12pcs", with the rate formatted by the conversion-rate digit setting. A rate of 0
        /// gives an empty text.
        /// </summary>
        public DataTable GetResultTable(DataTable dt)
        {
            dt.Columns.Add("dwgx", typeof(string));

            bool doubleunit = UserConfigSetting.DoubleUnit;//是否双单位
            foreach (DataRow dr in dt.Rows)
            {
                // In single-unit mode, rows whose sonnum is not the text "0" lose the secondary
                // unit name before the text is built.
                if (!doubleunit && dr["sonnum"].ToString() != "0")
                    dr["bufullname"] = "";

                if (Convert.ToDouble(dr["rate"]) == 0)
                {
                    dr["dwgx"] = "";
                }
                else
                {
                    dr["dwgx"] = "1" + dr["kufullname"] + "=" + DigitConfigSetting.FormaDigit(Convert.ToDecimal(dr["rate"]), DigitType.TranslateRate) + dr["bufullname"];
                }
                // Rows with a non-zero sonnum end with blank unit fields and conversion text,
                // whatever the steps above set.
                if (Convert.ToDecimal(dr["sonnum"]) != 0)
                {
                    dr["dwgx"] = "";
                    dr["bufullname"] = "";
                    dr["kufullname"] = "";
                }
            }
            return dt;
        }

        /// <summary>
        /// Only the first sort entry is used, so orders must hold at least one. The first three
        /// cases hand sorting to the base class as well; the last case only builds the ORDER BY
        /// text for the procedure.
        /// </summary>
        public override void SetOrders(DataOrder[] orders)
        {
            //如果是表格列排序,则传递排序信息
            if (orders[0].DataField.IndexOf("rate") > 0)
            {
                queryParams.OrderBy = "rate";
                base.SetOrders(orders);
                return;
            }
            if (orders[0].DataField.IndexOf("dwgx") >= 0)
            {
                // The conversion text has no stored column, so it is ordered by the primary unit
                // name, with no direction.
                queryParams.OrderBy = "kufullname";
                base.SetOrders(orders);
                return;
            }
            else if (orders[0].BaseInfoExpand || orders[0].ReportFormlula)
            {
                queryParams.OrderBy = "";
                base.SetOrders(orders);
                return;
            }
            string asc = orders[0].Ascending ? "asc" : "desc";
            // Brackets the field and doubles any "]" inside it: field qty, descending, gives "
            // [qty] desc".
            queryParams.OrderBy = " [" + orders[0].DataField.Replace("]", "]]") + "] " + asc;
        }

        /// <summary>
        /// Adds totals only when the last Query stored them, that is, when that page returned rows.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                items.Add("qty", sumData["qty"]);//数量
                items.Add("kqty", sumData["kqty"]);//数量
                items.Add("floatqty", sumData["floatqty"]);//数量
                items.Add("total", sumData["total"]);//金额
            }
        }
        /// <summary>
        /// Returns the totals kept by the last Query without querying again. The count is read from
        /// rowCount's intRowCount entry, and 0 is used when that entry is missing.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = this.rowCount.GetValue<int>("intRowCount", 0);
            return this.sumData;
        }
    }
}
