/*
 * Lists the products that appear on none of one subcontract partner's stock check bills within a
 * date range, along with their current stock at that partner in the stock unit. Query builds one
 * SQL text and runs it twice: once for the page of rows, and once for the row count and the kqty
 * total. It stores the total in sumData, and AddSummaryItems and DoSum later hand it back to the
 * report.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubStockCheck
{
    [System.Serializable]
    public class SubStockNoCheckDataProvider :
        ReportSpDataSource<SubStockNoCheckParam>
    {
        public SubStockNoCheckDataProvider(SubStockNoCheckParam param)
            : base(ConnectionUtils.GetSessionConnectionString, param)
        {

        }

        public override string reportName()
        {
            return "未盘点物料查询";
        }
        public override void SetQueryParams(SubStockNoCheckParam argument)
        {
            this.queryParams = argument;
        }

        protected override DataTable Query(int first, int count)
        {
            // #orderstr is a placeholder that is replaced after the filters are added; kqty
            // divides the partner's stock by the assist-unit rate and rounds it, and a missing
            // stock row counts as 0.
            StringBuilder sql = new StringBuilder("select *,ROW_NUMBER() over(order by #orderstr)r from (select p.pid, p.UserCode,p.FullName,pu.FullName as ufullname,p.deleted,dbo.f_roundqty(ISNULL(mw.Qty,0)/pua.UnitRate) as kqty from Bas_PType p inner join F_GetManDetailPType(@eid) fp on p.PID=fp.PID\r\nleft join Main_GoodsStocks_Subcontract mw on p.PID=mw.PID and mw.DealBID=@bid\r\nleft join Bas_PType_Unit pu on p.StockUnitId=pu.UId\r\nleft join Bas_PType_Unit_Assist pua on pu.UId=pua.UId and pua.pid=p.PID ");
            SqlDbParameters parameters = new SqlDbParameters();
            // Service products are skipped, and a product drops out once any check bill for this
            // partner dated within startdate..enddate lists it.
            sql.Append(" where p.IsService=0 and p.pid not in(select pid from Bill_SubcontractStockCheckBill bsb inner join Bill_SubcontractStockCheckIndex bi on bsb.BillNumberId=bi.BillNumberId where bi.BillDate>=@startdate and bi.BillDate<=@enddate and bi.dealbid=@bid) ");

            if (!this.queryParams.Deletetype)
            {
                sql.Append(" and p.deleted=0 ");
            }
            // Pall 1 keeps only products with positive qty or floatqty at the partner; because
            // this tests the left-joined stock row, products with no stock row drop out too.
            if (this.queryParams.Pall == 1)
            {
                sql.Append(" and (mw.qty>0 or mw.floatqty>0) ");
            }


            if (!string.IsNullOrEmpty(queryParams.Pid))
            {
                // Keeps products above or below each chosen product in the typeId tree, matching
                // prefixes in either direction.
                sql.Append(" and P.PID IN (select a.PID from Bas_PType a inner join( select p.typeId from Bas_PType p inner join dbo.f_split(@pids, ',') b on p.PID = b.a)c on a.typeId like c.typeId + '%' or c.typeId like a.typeId + '%') ");
                parameters.Add("@pids", this.queryParams.Pid);
            }

            sql.Append(") tb ");

            // OrderBy goes into the SQL text only when IsSafeOrderBy accepts it; otherwise rows
            // sort by UserCode.
            if (!string.IsNullOrEmpty(queryParams.OrderBy) && IsSafeOrderBy(queryParams.OrderBy))
            {
                sql = sql.Replace("#orderstr", queryParams.OrderBy);
            }
            else
            {
                sql = sql.Replace("#orderstr", "UserCode ");
            }
            parameters.Add("@bid", queryParams.Bid);
            parameters.Add("@eid", SessionManager.EID);
            parameters.Add("@startdate", queryParams.startdate);
            parameters.Add("@enddate", queryParams.enddate);
            using (IDbContext i = this.DbContextFactory.Create())
            {
                parameters.Add("@first", first);
                parameters.Add("@count", count);
                // Rows are cut by r, so first=0 and count=50 return rows 1 through 50.
                DataTable table = i.QueryDataTable("select * from (" + sql.ToString() + ")t where r between @first+1 and @first+@count", parameters, null, 3600);


                // The count and the sum run over the whole filtered set rather than the page, so
                // the kqty total covers every matching product.
                IHashObject row = i.SelectFirstRow("select count(*) as num,sum(kqty) kqty from (" + sql.ToString() + ")t", parameters, null, 3600, CommandType.Text, true);

                this.SetItemCount(row.GetValue<int>("num", 0));
                //求和数据
                this.sumData.Clear();
                // After each Query, sumData holds only the kqty total, which AddSummaryItems later
                // reads.
                this.sumData.Add("kqty", row.GetValue<double>("kqty", 0));
                return table;
            }

        }

        private static bool IsSafeOrderBy(string orderBy)
        {
            // Accepts a comma list of word or dotted names, each optionally followed by asc or
            // desc, ignoring case; e.g. "UserCode desc, kqty" passes, while text with brackets,
            // quotes or semicolons does not.
            return Regex.IsMatch(orderBy, @"^\s*[\w\.]+(\s+(asc|desc))?(\s*,\s*[\w\.]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase);
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)  
        {
            // sumData is empty until Query has filled it, so no summary item is added before then.
            if (sumData.Count > 0)
            {
                items.Add("kqty", sumData["kqty"]);
            }
        }


        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return this.sumData;
        }

    }
}
