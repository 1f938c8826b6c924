/*
 * Serves the process page of a handover bill with a SQL batch built in code rather than with a
 * stored procedure. The batch collects the bill's handover rows, joined with product, item,
 * procedure, work group and employee names, into the temp table #result for one BillNumberID. It
 * then returns one page numbered by ROW_NUMBER and one totals row with the count. Query checks the
 * sort text, works out the row window, stores the count and copies six totals into sumData, which
 * DoSum and AddSummaryItems read back.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;
using Math = System.Math;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeHandle
{
    /// <summary>
    /// 自制工序交接材料数据源
    /// </summary>
    [Serializable]
    public class SelfMadeHandleMateDataProvider : ReportSpDataSource<SelfMadeHandleDetaiParam>
    {
        /// <summary>
        /// 构造 
        /// </summary>
        /// <param name="argument"></param>
        public SelfMadeHandleMateDataProvider(SelfMadeHandleDetaiParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
        }

        /// <summary>
        /// 报表名
        /// </summary>
        /// <returns></returns>
        public override string reportName()
        {
            return "派工单明细-工序";
        }

        /// <summary>
        /// 赋值查询参数
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(SelfMadeHandleDetaiParam argument)
        {
            queryParams = argument;
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        /// <param name="first"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        protected override DataTable Query(int first, int count)
        {
            var sqlDbParameters = new SqlDbParameters();
            
            decimal pageNo = 1;
            if (count != 0)
            {
                pageNo = Math.Ceiling((first + 1) / (decimal)count);
            }
            // The page becomes an inclusive ROW_NUMBER window: page 3 of size 10 gives pagebegin
            // 21 and pageend 30, using the same page arithmetic as the detail report.
            decimal pagebegin = (pageNo - 1) * count + 1;
            // The sort falls back to BillNumberID asc when the sort text is empty or has an
            // underscore after its first character.
            string orderby = string.IsNullOrEmpty(queryParams.OrderBy) || queryParams.OrderBy.IndexOf('_') > 0 ? "BillNumberID asc" : queryParams.OrderBy.AsEmptyIfNull();
            // The sort text is placed directly into the SQL, so it must be a comma-separated list
            // of column names, each optionally followed by asc or desc, such as "BillCode desc,
            // HandOverQty". Anything else reverts to the default.
            if (!Regex.IsMatch(orderby, @"^\s*\w+(\s+(asc|desc))?(\s*,\s*\w+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase))
            {
                orderby = "BillNumberID asc";
            }
            decimal pageend = pageNo * count;
            // @billid is added under the same ShowType 0 condition that appends "and
            // hb.id=@billid" to the where clause. Both checks must change together.
            if(queryParams.ShowType == 0)
            {
                sqlDbParameters.Add("@billid", queryParams.Id);
            }
            sqlDbParameters.Add("@billnumberid", queryParams.BillNumberID);
            sqlDbParameters.Add("@pagebegin", pagebegin);
            sqlDbParameters.Add("@pageend", pageend);
            // The batch fills #result, selects the requested rownum window in rownum order, and
            // then totals six quantities plus Count(1) over all of #result. The totals and the
            // count therefore cover every matching row, not only the page.
            var sql = string.Format($@"select bht.BillNumberID, bht.BillCode,bht.BillDate,mh.qualifiedqty,mh.concessionqty,mh.materialscrapqty,mh.selfmadescrapqty,mh.reportqty,mh.HandOverQty,p.FullName as pfullname,p.UserCode as pusercode,REPLACE(item.FullName,'я','/')  as itemname,pr.UserCode as pdusercode,
pr.FullName as pdfullname,nextpr.UserCode as nextpdusercode,convert(varchar,mh.HandOverTime,120) HandOverTime,nextpr.FullName as nextpdfullname,wg.FullName as wgfullname,e.FullName as efullname,receive.fullname refullname,mh.remarks  into #result  from Bill_SelfMadeHandOverBill hb inner join Bill_SelfMadeHandOverBill_MultiHandOver mh on hb.BillNumberId=hb.BillNumberId and hb.ID=mh.billid
inner join Bas_PType p on hb.PID=p.PID left join Bas_PType_Item item on hb.ItemID=item.ItemID left join Bas_Procedure pr on hb.ProcedureID=pr.ProcedureID left join Bas_Procedure nextpr on hb.NextProcedureID=nextpr.ProcedureID left join Bas_WorkGroup wg on hb.WorkGroupID=wg.WorkGroupID
inner join Bill_SelfMadeHandOverIndex bht on hb.BillNumberId=bht.BillNumberId left join Bas_Employee e on mh.HandOverEID=e.EID left join Bas_Employee receive on mh.ReceiveEID=receive.eid
 where bht.BillNumberID=@billnumberid {(queryParams.ShowType == 0 ? "and hb.id=@billid" : "")} 
SELECT * FROM (select  ROW_NUMBER() OVER(ORDER BY {orderby}) AS rownum,* from #result) a  where rownum>=@pagebegin and rownum<=@pageend
ORDER BY a.rownum
select  sum(handoverqty) as handoverqty, sum(qualifiedqty) as qualifiedqty,sum(concessionqty) as concessionqty, sum(ReportQty) as ReportQty, sum(materialscrapqty) as materialscrapqty, sum(selfmadescrapqty) as selfmadescrapqty, Count(1) as count
	 from #result
", "", "");
            var toreturn = new DataTable[2];
            using (var db = DbContextFactory.Create())
            {
                toreturn = db.ExecuteProcedureEx(sql, param: sqlDbParameters, commandType: CommandType.Text);
            }

            // Row 0 of the totals set always exists because an aggregate without GROUP BY returns
            // one row. Its sums are null when #result is empty.
            SetItemCount(Convert.ToInt32(toreturn[1].Rows[0]["count"]));
            sumData.Clear();
            // Totals are kept only when the page has rows, so an empty page leaves sumData empty.
            if (toreturn[0].Rows.Count > 0)
            {
                var idata = toreturn[1].Rows[0];
                sumData.Add("selfmadescrapqty", idata["selfmadescrapqty"]);
                sumData.Add("handoverqty", idata["handoverqty"]);
                sumData.Add("reportqty", idata["reportqty"]);
                sumData.Add("qualifiedqty", idata["qualifiedqty"]);
                sumData.Add("concessionqty", idata["concessionqty"]);
                sumData.Add("materialscrapqty", idata["materialscrapqty"]);
            }
            return toreturn[0];
        }
        /// <summary>
        /// 汇总字段
        /// </summary>
        /// <param name="items"></param>
        /// <param name="sumData"></param>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // Only the six quantities totalled by the batch are shown. Unlike the detail report,
            // there is no receive or retain total and no call to the base summary method.
            if (sumData.Count > 0)
            {
                items.Add("selfmadescrapqty", sumData["selfmadescrapqty"]);
                items.Add("handoverqty", sumData["handoverqty"]);
                items.Add("reportqty", sumData["reportqty"]);
                items.Add("qualifiedqty", sumData["qualifiedqty"]);
                items.Add("concessionqty", sumData["concessionqty"]);
                items.Add("materialscrapqty", sumData["materialscrapqty"]);
            }
        }
        /// <summary>
        /// 汇总纪录数据 
        /// </summary>
        /// <param name="itemCount">记录数量</param>
        protected override IHashObject DoSum(out int itemCount)
        {
            // Returns the totals stored by the last Query. The count is the base rowCount entry
            // "intRowCount", or 0 when it is missing.
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }
    }
}
