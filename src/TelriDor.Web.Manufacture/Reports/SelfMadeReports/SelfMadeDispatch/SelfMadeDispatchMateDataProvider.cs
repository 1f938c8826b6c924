/*
 * Lists the process-flow rows of one dispatch bill one page at a time, using a single ad hoc SQL
 * batch. Query turns the grid's row offset into a ROW_NUMBER window and picks a sort. It adds each
 * optional filter to the SQL and to the parameters in step, runs the batch, and reads back two
 * tables: the page rows and one totals row. That totals row sets the item count and fills the
 * inherited sumData. AddSummaryItems copies sumData into the footer by the same keys, and DoSum
 * returns it, so footer totals appear only after Query has run.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using System.Text.RegularExpressions;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeDispatch
{
    /// <summary>
    /// Lists the process-flow rows of one dispatch bill, with user-defined columns and totals,
    /// built as ad hoc SQL.
    /// </summary>
    [Serializable]
    public class SelfMadeDispatchMateDataProvider : ReportSpDataSource<SelfMadeDispatchDetailPageParam>
    {
        /// <summary>
        /// Only forwards the session connection string getter, the page parameters and a flag to
        /// the base report source; this class keeps no state of its own.
        /// </summary>
        public SelfMadeDispatchMateDataProvider(SelfMadeDispatchDetailPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
        }

        /// <summary>
        /// Fixed report title; it does not change with the filters or the show type.
        /// </summary>
        public override string reportName()
        {
            return "派工单明细-工序";
        }

        /// <summary>
        /// Replaces the parameters the next Query reads, so paging, sort and filters take the new
        /// values only on the following call.
        /// </summary>
        public override void SetQueryParams(SelfMadeDispatchDetailPageParam argument)
        {
            queryParams = argument;
        }

        /// <summary>
        /// With count 0 the window is rows 1 to 0, so the page table is empty, while the totals
        /// table still counts and sums every matching row.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters param = new SqlDbParameters();
            // Starting at page 1 keeps a zero count from reaching the division below.
            decimal pageNo = decimal.One;
            if (count != 0)
            {
                // Same page arithmetic as the detail report; with count 20 and first 40, page 3
                // covers rows 41 to 60.
                pageNo = Math.Ceiling((first + decimal.One) / count);
            }
            // First rownum of the window, one-based like ROW_NUMBER. An offset inside a page is
            // rounded down to that page's start: first 45 with count 20 gives ceiling(46 / 20) =
            // 3, so the start is 41.
            decimal limitStart = (pageNo - decimal.One) * count + decimal.One;
            // Any requested order containing an underscore after its first character is replaced
            // by the default sort.
            string orderBy = string.IsNullOrEmpty(queryParams.OrderBy) || queryParams.OrderBy.IndexOf('_') > 0 ? "BillNumberID asc" : queryParams.OrderBy.AsEmptyIfNull();
            // The sort text is placed directly into the SQL, so only letters, digits, underscore,
            // dot, space and comma are allowed through.
            if (!Regex.IsMatch(orderBy, @"^[A-Za-z0-9_\. ,]+$"))
            {
                // The same default as an empty or underscored request, so the text placed in
                // ROW_NUMBER's ORDER BY is always one of the allowed shapes.
                orderBy = "BillNumberID asc";
            }
            // Inclusive last rownum, matching rownum<=@pageend; page 3 with count 20 ends at 60,
            // and a short last page simply returns fewer rows.
            decimal limitEnd = (pageNo) * count;

            // The row filter for RelativeProductRowID is added to the SQL only when ShowType is 0,
            // so the parameter is added under the same condition.
            if (queryParams.ShowType == 0)
            {
                param.Add("@relativeproductrowid", queryParams.RelativeProductRowID);
            }
            // Always added, because the base WHERE clause always filters on the bill id.
            param.Add("@billnumberid", queryParams.BillNumberID);
            // @pagebegin and @pageend bound only the second SELECT; the totals SELECT reads all of
            // #result and ignores them.
            param.Add("@pagebegin", limitStart);
            param.Add("@pageend", limitEnd);


            // Three result sets: the rows go into #result, then one page is read out by
            // ROW_NUMBER, then the totals and count across every matching row.
            string strSql = string.Format(@"SELECT o.billnumberid,ds.IsStop,o.billtype,s.showOrder,o.BillCode,o.BillDate,p.UserCode as pusercode,p.FullName as pfullname,pd.UserCode as pdusercode,pd.FullName as pdfullname,nextpd.UserCode as nextpdusercode,nextpd.FullName as nextpdfullname,wg.FullName as wgfullname,eq.FullName as eqfullname,w.FullName as wfullname,e.FullName as efullname,s.Qty,s.StartDate,s.EndDate,s.SelfMadeScrapQty+s.materialscrapqty as scrapqty,s.HandOverQty,s.ReportQty,case s.pricingtype when 0 then '计件' else '计时' end pricingtype,s.Salary,s.SalaryHor,s.Remarks,
            detail.UD1 AS detail_billdiy_ud1,    detail.UD2 AS detail_billdiy_ud2,    detail.UD3 AS detail_billdiy_ud3,    detail.UD4 AS detail_billdiy_ud4,    detail.UD5 AS detail_billdiy_ud5,
            detail.UD6 AS detail_billdiy_ud6,    detail.UD7 AS detail_billdiy_ud7,    detail.UD8 AS detail_billdiy_ud8,    detail.UD9 AS detail_billdiy_ud9,    detail.UD10 AS detail_billdiy_ud10,
            detail.UD11 AS detail_billdiy_ud11,    detail.UD12 AS detail_billdiy_ud12,    detail.UD13 AS detail_billdiy_ud13,    detail.UD14 AS detail_billdiy_ud14,    detail.UD15 AS detail_billdiy_ud15,
            detail.UD16 AS detail_billdiy_ud16,    detail.UD17 AS detail_billdiy_ud17,    detail.UD18 AS detail_billdiy_ud18,    detail.UD19 AS detail_billdiy_ud19,    detail.UD20 AS detail_billdiy_ud20,
            detail.UD21 AS detail_billdiy_ud21,    detail.UD22 AS detail_billdiy_ud22,    detail.UD23 AS detail_billdiy_ud23,    detail.UD24 AS detail_billdiy_ud24,    detail.UD25 AS detail_billdiy_ud25,
            (SELECT FullName FROM  bas_employee WHERE EID=detail.UD26) AS detail_billdiy_ud26,    (SELECT FullName FROM  bas_ptype WHERE PID=detail.UD27) AS detail_billdiy_ud27,
            (SELECT FullName FROM  bas_btype WHERE BID=detail.UD28) AS detail_billdiy_ud28,    (SELECT FullName FROM  bas_department WHERE DID=detail.UD29) AS detail_billdiy_ud29,
            (SELECT FullName FROM  bas_stock WHERE KID=detail.UD30) AS detail_billdiy_ud30,    (SELECT FullName FROM  bas_stype WHERE SID=detail.UD31) AS detail_billdiy_ud31,    CONVERT(VARCHAR(100),detail.UD32,23) AS detail_billdiy_ud32   
             
into #result FROM Bill_SelfMadeDispatchBill_ProcedureFlow s 
INNER JOIN dbo.Bill_SelfMadeDispatchIndex o ON o.BillNumberID = s.BillNumberID AND o.BillType = s.BillType
 left join Bill_SelfMadeDispatchBill ds on s.BillNumberId=ds.BillNumberId and s.RelativeProductRowID=ds.RelativeProductRowID
left join Bas_PType p on s.PID=p.PID
left join Bas_Procedure pd on s.ProcedureID=pd.ProcedureID
left join Bas_Procedure nextpd on s.NextProcedureID=nextpd.ProcedureID
left join Bas_WorkGroup wg on s.WorkGroupID=wg.WorkGroupID
left join Bas_Equipment eq on s.EquipmentID=eq.EquipmentID
left join Bas_Workshop w on s.WID=w.WID
left join Bas_Employee e on s.EID=e.EID
LEFT JOIN V_BillIndexUserDefineTable head ON s.BillNumberId=head.billnumberid AND s.BillType=head.BillType 
LEFT JOIN V_BillDetailUserDefineTable detail ON s.BillNumberId=detail.billnumberid AND s.BillType=detail.BillType AND s.ID=detail.ID and InOrOut=1 
#leftjoin
 where s.BillNumberID=@billnumberid {0} #where
SELECT * FROM (select  ROW_NUMBER() OVER(ORDER BY {1}) AS rownum,* from #result) a  where rownum>=@pagebegin and rownum<=@pageend
ORDER BY a.rownum
select  sum(qty) as qty, sum(HandOverQty) as HandOverQty,sum(scrapqty) as scrapqty, sum(ReportQty) as ReportQty, sum(Salary) as Salary, sum(SalaryHor) as SalaryHor, Count(1) as count,
	 SUM(case when ISNUMERIC(detail_billdiy_ud1) = 1 and detail_billdiy_ud1 like '%[0-9]%' and detail_billdiy_ud1 not like '%[^0-9. +-]%' then(case when len(detail_billdiy_ud1) > 20 then 0 else cast(detail_billdiy_ud1 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud1,
	 SUM(case when ISNUMERIC(detail_billdiy_ud2) = 1 and detail_billdiy_ud2 like '%[0-9]%' and detail_billdiy_ud2 not like '%[^0-9. +-]%' then(case when len(detail_billdiy_ud2) > 20 then 0 else cast(detail_billdiy_ud2 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud2,
	 SUM(case when ISNUMERIC(detail_billdiy_ud3) = 1 and detail_billdiy_ud3 like '%[0-9]%' and detail_billdiy_ud3 not like '%[^0-9. +-]%' then(case when len(detail_billdiy_ud3) > 20 then 0 else cast(detail_billdiy_ud3 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud3,
	 SUM(case when ISNUMERIC(detail_billdiy_ud4) = 1 and detail_billdiy_ud4 like '%[0-9]%' and detail_billdiy_ud4 not like '%[^0-9. +-]%' then(case when len(detail_billdiy_ud4) > 20 then 0 else cast(detail_billdiy_ud4 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud4,
	 SUM(case when ISNUMERIC(detail_billdiy_ud5) = 1 and detail_billdiy_ud5 like '%[0-9]%' and detail_billdiy_ud5 not like '%[^0-9. +-]%' then(case when len(detail_billdiy_ud5) > 20 then 0 else cast(detail_billdiy_ud5 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud5,
	 SUM(case when ISNUMERIC(detail_billdiy_ud6) = 1 and detail_billdiy_ud6 like '%[0-9]%' and detail_billdiy_ud6 not like '%[^0-9. +-]%' then(case when len(detail_billdiy_ud6) > 20 then 0 else cast(detail_billdiy_ud6 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud6,
	 SUM(case when ISNUMERIC(detail_billdiy_ud7) = 1 and detail_billdiy_ud7 like '%[0-9]%' and detail_billdiy_ud7 not like '%[^0-9. +-]%' then(case when len(detail_billdiy_ud7) > 20 then 0 else cast(detail_billdiy_ud7 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud7,
	 SUM(case when ISNUMERIC(detail_billdiy_ud8) = 1 and detail_billdiy_ud8 like '%[0-9]%' and detail_billdiy_ud8 not like '%[^0-9. +-]%' then(case when len(detail_billdiy_ud8) > 20 then 0 else cast(detail_billdiy_ud8 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud8,
	 SUM(case when ISNUMERIC(detail_billdiy_ud9) = 1 and detail_billdiy_ud9 like '%[0-9]%' and detail_billdiy_ud9 not like '%[^0-9. +-]%' then(case when len(detail_billdiy_ud9) > 20 then 0 else cast(detail_billdiy_ud9 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud9,	 
	 SUM(case when ISNUMERIC(detail_billdiy_ud10) = 1 and detail_billdiy_ud10 like '%[0-9]%' and detail_billdiy_ud10 not like '%[^0-9. +-]%' then(case when len(detail_billdiy_ud10) > 20 then 0 else cast(detail_billdiy_ud10 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud10,
	 SUM(case when ISNUMERIC(detail_billdiy_ud11) = 1 and detail_billdiy_ud11 like '%[0-9]%' and detail_billdiy_ud11 not like '%[^0-9. +-]%' then(case when len(detail_billdiy_ud11) > 20 then 0 else cast(detail_billdiy_ud11 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud11,
	 SUM(case when ISNUMERIC(detail_billdiy_ud12) = 1 and detail_billdiy_ud12 like '%[0-9]%' and detail_billdiy_ud12 not like '%[^0-9. +-]%' then(case when len(detail_billdiy_ud12) > 20 then 0 else cast(detail_billdiy_ud12 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud12,
	 SUM(case when ISNUMERIC(detail_billdiy_ud13) = 1 and detail_billdiy_ud13 like '%[0-9]%' and detail_billdiy_ud13 not like '%[^0-9. +-]%' then(case when len(detail_billdiy_ud13) > 20 then 0 else cast(detail_billdiy_ud13 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud13,
	 SUM(case when ISNUMERIC(detail_billdiy_ud14) = 1 and detail_billdiy_ud14 like '%[0-9]%' and detail_billdiy_ud14 not like '%[^0-9. +-]%' then(case when len(detail_billdiy_ud14) > 20 then 0 else cast(detail_billdiy_ud14 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud14,
	 SUM(case when ISNUMERIC(detail_billdiy_ud15) = 1 and detail_billdiy_ud15 like '%[0-9]%' and detail_billdiy_ud15 not like '%[^0-9. +-]%' then(case when len(detail_billdiy_ud15) > 20 then 0 else cast(detail_billdiy_ud15 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud15,
	
	 SUM(detail_billdiy_ud16) as detail_billdiy_ud16,
	 SUM(detail_billdiy_ud17) as detail_billdiy_ud17,
	 SUM(detail_billdiy_ud18) as detail_billdiy_ud18,
	 SUM(detail_billdiy_ud19) as detail_billdiy_ud19,
	 SUM(detail_billdiy_ud20) as detail_billdiy_ud20,
	 SUM(detail_billdiy_ud21) as detail_billdiy_ud21,
	 SUM(detail_billdiy_ud22) as detail_billdiy_ud22,
	 SUM(detail_billdiy_ud23) as detail_billdiy_ud23,
	 SUM(detail_billdiy_ud24) as detail_billdiy_ud24,
	 SUM(detail_billdiy_ud25) as detail_billdiy_ud25 from #result
", queryParams.ShowType == 0 ? "and s.relativeproductrowid=@relativeproductrowid" : "", orderBy);

            // Plan dates are compared for equality with the flow row's start and end dates, not
            // used as a range.
            string where = "";
            // A null or empty plan end date adds neither the parameter nor the condition, so the
            // row's end date is not filtered.
            if (!string.IsNullOrEmpty(queryParams.PlanEndDate))
            {
                // The parameter and its condition are added together, so the SQL never refers to
                // an unbound name.
                param.Add("@enddate", queryParams.PlanEndDate);
                where += " and s.enddate=@enddate";
            }

            // Same rule for the start date; with both dates given, a row must match each one
            // exactly.
            if (!string.IsNullOrEmpty(queryParams.PlanStartDate))
            {
                // The date text is passed as a parameter, so its conversion to a date happens in
                // SQL Server.
                param.Add("@startdate", queryParams.PlanStartDate );
                where += " and s.startdate=@startdate";
            }

            // No extra joins are built here, so #leftjoin is always replaced by empty text.
            string leftjoin = "";
            // Each procedure id is expanded to every procedure whose typeid begins with that id's
            // typeid, so choosing a parent category also matches its children.
            if (!string.IsNullOrEmpty(queryParams.ProcedureId))
            {
                // The whole comma-separated id list goes in as one parameter and is split by
                // f_split in SQL. The match is on pd, the row's own procedure, not nextpd.
                param.Add("@procedureids", queryParams.ProcedureId);
                where += " and exists(select 1 from bas_procedure pall inner join f_split(@procedureids,',')fp on pall.procedureid=fp.a where pd.typeid like pall.typeid+'%')";
            }

            // Both placeholders must always be replaced, even with empty text, or the SQL will not
            // parse.
            strSql = strSql.Replace("#where", where ).Replace("#leftjoin", leftjoin);

            // This array is replaced by the call's result; the two-element size only reflects the
            // two tables read below.
            DataTable[] dt = new DataTable[2];
            using (var db = DbContextFactory.Create())
            {
                // Runs as a text batch with named parameters. #result exists only for this batch's
                // connection, so the INTO and both reads must run in the same call.
                dt = db.ExecuteProcedureEx(strSql, param, commandType: CommandType.Text);
            }

            // The count comes from the totals set, which holds every matching row, not just the
            // current page.
            this.SetItemCount(Convert.ToInt32(dt[1].Rows[0]["count"]));
            // Cleared on every call, so totals from an earlier page or filter cannot remain when
            // the new page is empty.
            sumData.Clear();
            // An empty page leaves sumData empty, which makes AddSummaryItems add nothing even
            // though the item count was already set.
            if (dt[0].Rows.Count > 0)
            {
                // The keys are lower case while the SQL aliases are mixed case, e.g. HandOverQty;
                // DataRow lookup by column name ignores case, so both match.
                DataRow sumRow = dt[1].Rows[0];
                sumData.Add("qty", sumRow["qty"]);
                sumData.Add("handoverqty", sumRow["handoverqty"]);
                sumData.Add("reportqty", sumRow["reportqty"]);
                // Salary and SalaryHor are summed in SQL from the flow rows, so they cover every
                // matching row, not just this page.
                sumData.Add("salary", sumRow["salary"]);
                sumData.Add("salaryhor", sumRow["salaryhor"]);
                // Each row's scrapqty is already SelfMadeScrapQty plus materialscrapqty from the
                // first SELECT, so this total includes both kinds of scrap.
                sumData.Add("scrapqty", sumRow["scrapqty"]);
                // The totals set exposes user-defined columns 1 to 15 as numeric sums: text that
                // is not numeric, or longer than 20 characters, counts as 0.
                this.SumDataAdd(sumData, dt[1], true, true, Config.UserConfigSetting.IsUseDefineTextSum);
            }

            return dt[0];
        }

        /// <summary>
        /// Adds the same six keys Query stored; if a key is added to Query it must be added here
        /// too, or its total will not reach the footer.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                items.Add("qty", sumData["qty"]);
                items.Add("handoverqty", sumData["handoverqty"]);
                items.Add("reportqty", sumData["reportqty"]);
                items.Add("salary", sumData["salary"]);
                items.Add("salaryhor", sumData["salaryhor"]);
                items.Add("scrapqty", sumData["scrapqty"]);
                // Uses the same three flags as SumDataAdd in Query, so the user-defined totals
                // read here match the ones written there.
                this.AddSummaryItems(items, sumData, true, true, Config.UserConfigSetting.IsUseDefineTextSum);
            }
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // The count comes from the rowCount object under intRowCount, with 0 when that key is
            // absent, not from the value passed to SetItemCount.
            itemCount = this.rowCount.GetValue<int>("intRowCount", 0);
            // The same object Query filled; before any Query it is whatever the base class started
            // with.
            return sumData;
        }
        /// <summary>
        /// This int overload takes no arguments and always returns the constant 3, whatever the
        /// parameters are.
        /// </summary>
        public override int GetType()
        {
            return 3;
        }
    }
}
