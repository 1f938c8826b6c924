/*
 * Loads one page of the procedure-flow rows of a single production task bill, together with totals
 * over all of its matching rows, in one SQL batch. SetQueryParams supplies the parameters. Query
 * works out the row bounds of the page, checks the sort text, runs the batch, records the item
 * count and refills the shared sumData. AddSummaryItems and DoSum only read that stored sumData,
 * so their totals reflect the most recent Query call on the same instance.
 */
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;
using System.Text.RegularExpressions;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeTask
{
    #region 数据提供器SelfMadeTaskProcedureDataProvider
    [Serializable]
    public class SelfMadeTaskProcedureDataProvider : ReportSpDataSource<SelfMadeTaskDetailPageParams>
    {

        public SelfMadeTaskProcedureDataProvider(SelfMadeTaskDetailPageParams argument) : base(ConnectionUtils.GetSessionConnectionString, argument, true) { }
        public override void SetQueryParams(SelfMadeTaskDetailPageParams arguemnt)
        {
            this.queryParams = arguemnt;
        }
        /// <summary>
        /// 查询列表数据
        /// </summary>
        /// <param name="first">起始记录数</param>
        /// <param name="count">查询数目</param> 
        /// <returns></returns>
        /// 
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            //当前页码
            decimal pageIndex = 1;
            // Turns the zero-based first row and page size into one-based row bounds. Example:
            // first=20 and count=10 give pageIndex=ceil(21/10)=3, pageMin=21 and pageMax=30. With
            // count 0, pageIndex stays 1, giving pageMin=1 and pageMax=0.
            if (count != 0)
            {
                pageIndex = Math.Ceiling(((decimal)first + 1) / count);
            }
            //当前页最小行数
            decimal pageMin = (pageIndex - 1) * count + 1;

            // OrderBy is spliced into the ROW_NUMBER ORDER BY text, so it is used only if it is
            // non-empty, has no '_' after its first character, and holds only word characters,
            // spaces, commas and dots. Otherwise "BillNumberID asc" is used. Example: "pfullname
            // desc" is kept, but "head_billdiy_ud1" falls back to the default.
            string orderField = string.IsNullOrEmpty(queryParams.OrderBy) || queryParams.OrderBy.IndexOf('_') > 0 || !Regex.IsMatch(queryParams.OrderBy, @"^[\w\s,\.]+$") ? "BillNumberID asc" : queryParams.OrderBy.AsEmptyIfNull();
            //当前页最大行数
            decimal pageMax = pageIndex * count;
            // The SQL adds "and s.relativeproductrowid=@relativeproductrowid" under the same
            // ShowType == 0 test, so this parameter and that filter must change together.
            if (this.queryParams.ShowType == 0)
            {
                parameters.Add("@relativeproductrowid", this.queryParams.RelativeProductRowID);
            }
            parameters.Add("@billnumberid", this.queryParams.BillNumberID);
            parameters.Add("@pagebegin", pageMin);
            parameters.Add("@pageend", pageMax);
            // One batch with three steps. It fills #result with the bill's flow rows and resolves
            // UD26–UD31 to FullName values. It formats UD32 with CONVERT style 23, and joins
            // detail custom fields only where InOrOut=2. It numbers the rows by orderField, keeps
            // those from pagebegin to pageend and sorts that page by BillCode, showOrder. Finally
            // it totals all of #result: UD1–UD15 add a value only if it is numeric, at most 20
            // characters and converts by try_cast to decimal(28,8), else 0, so '12.5' adds 12.5
            // and 'abc' adds 0.
            string query = $@"select o.BillNumberID, o.BillCode,sp.isstop,p.UserCode as pusercode,p.FullName pfullname,pr.UserCode as prusercode,pr.FullName as prfullname,np.UserCode npusercode,np.FullName npfullname,wg.FullName as wgfullname,s.productqty,s.StartDate,s.EndDate,s.DispatchQty,s.HandOverQty,s.GetMaterialQty-s.BackMaterialQty as GetMaterialQty,s.ReportQty,
case s.pricingtype when 0 then '计件' else '计时' end as pricingtype,s.SalaryHor,s.Salary,s.showOrder,w.fullname as wfullname, case when isnull(s.AllowOverMove,0)=0 then '' else '√'end allowovermovestr,e.FullName as efullname,eq.FullName as eqfullname,s.Remarks,s.ProcedureSource,head.UD1 AS head_billdiy_ud1,head.UD2 AS head_billdiy_ud2,head.UD3 AS head_billdiy_ud3,head.UD4 AS head_billdiy_ud4,head.UD5 AS head_billdiy_ud5,
            head.UD6 AS head_billdiy_ud6,head.UD7 AS head_billdiy_ud7,head.UD8 AS head_billdiy_ud8,head.UD9 AS head_billdiy_ud9,head.UD10 AS head_billdiy_ud10,
            head.UD11 AS head_billdiy_ud11,head.UD12 AS head_billdiy_ud12,head.UD13 AS head_billdiy_ud13,head.UD14 AS head_billdiy_ud14,head.UD15 AS head_billdiy_ud15,
            head.UD16 AS head_billdiy_ud16,head.UD17 AS head_billdiy_ud17,head.UD18 AS head_billdiy_ud18,head.UD19 AS head_billdiy_ud19,head.UD20 AS head_billdiy_ud20,
            head.UD21 AS head_billdiy_ud21,head.UD22 AS head_billdiy_ud22,head.UD23 AS head_billdiy_ud23,head.UD24 AS head_billdiy_ud24,head.UD25 AS head_billdiy_ud25,
            (SELECT FullName FROM  bas_employee WHERE EID=head.UD26) AS head_billdiy_ud26,(SELECT FullName FROM  bas_ptype WHERE PID=head.UD27) AS head_billdiy_ud27,
            (SELECT FullName FROM  bas_btype WHERE BID=head.UD28) AS head_billdiy_ud28,(SELECT FullName FROM  bas_department WHERE DID=head.UD29) AS head_billdiy_ud29,
            (SELECT FullName FROM  bas_stock WHERE KID=head.UD30) AS head_billdiy_ud30,(SELECT FullName FROM  bas_stype WHERE SID=head.UD31) AS head_billdiy_ud31,CONVERT(VARCHAR(100),head.UD32,23) AS head_billdiy_ud32,

            detail.UD1 AS foot_billdiy_ud1,    detail.UD2 AS foot_billdiy_ud2,    detail.UD3 AS foot_billdiy_ud3,    detail.UD4 AS foot_billdiy_ud4,    detail.UD5 AS foot_billdiy_ud5,
            detail.UD6 AS foot_billdiy_ud6,    detail.UD7 AS foot_billdiy_ud7,    detail.UD8 AS foot_billdiy_ud8,    detail.UD9 AS foot_billdiy_ud9,    detail.UD10 AS foot_billdiy_ud10,
            detail.UD11 AS foot_billdiy_ud11,    detail.UD12 AS foot_billdiy_ud12,    detail.UD13 AS foot_billdiy_ud13,    detail.UD14 AS foot_billdiy_ud14,    detail.UD15 AS foot_billdiy_ud15,
            detail.UD16 AS foot_billdiy_ud16,    detail.UD17 AS foot_billdiy_ud17,    detail.UD18 AS foot_billdiy_ud18,    detail.UD19 AS foot_billdiy_ud19,    detail.UD20 AS foot_billdiy_ud20,
            detail.UD21 AS foot_billdiy_ud21,    detail.UD22 AS foot_billdiy_ud22,    detail.UD23 AS foot_billdiy_ud23,    detail.UD24 AS foot_billdiy_ud24,    detail.UD25 AS foot_billdiy_ud25,
            (SELECT FullName FROM  bas_employee WHERE EID=detail.UD26) AS foot_billdiy_ud26,    (SELECT FullName FROM  bas_ptype WHERE PID=detail.UD27) AS foot_billdiy_ud27,
            (SELECT FullName FROM  bas_btype WHERE BID=detail.UD28) AS foot_billdiy_ud28,    (SELECT FullName FROM  bas_department WHERE DID=detail.UD29) AS foot_billdiy_ud29,
            (SELECT FullName FROM  bas_stock WHERE KID=detail.UD30) AS foot_billdiy_ud30,    (SELECT FullName FROM  bas_stype WHERE SID=detail.UD31) AS foot_billdiy_ud31,    CONVERT(VARCHAR(100),detail.UD32,23) AS foot_billdiy_ud32    into #result
from Bill_SelfMadeTaskBill_ProcedureFlow s  INNER JOIN dbo.Bill_SelfMadeOrderIndex o ON o.BillNumberID = s.BillNumberID AND o.BillType = s.BillType
left join Bas_PType p on s.PID=p.PID left join Bas_Procedure pr on s.ProcedureID=pr.ProcedureID left join Bas_Procedure np on s.NextProcedureID=np.ProcedureID
left join Bas_WorkGroup wg on s.WorkGroupID=wg.WorkGroupID left join Bas_Equipment eq on s.EquipmentID=eq.EquipmentID left join Bas_Employee e on s.EID=e.EID
left join Bas_Workshop w on s.WID=w.WID left join Bill_SelfMadeTaskBill_Product sp on s.RelativeProductRowID=sp.RelativeProductRowID and s.BillNumberID=sp.BillNumberID
LEFT JOIN Bill_SelfMadeOrderIndex_UserDefine head ON s.BillNumberId=head.billnumberid AND s.BillType=head.BillType 
LEFT JOIN Bill_SelfMadeTaskBill_ProcedureFlow_UserDefine detail ON s.BillNumberId=detail.billnumberid AND s.BillType=detail.BillType AND s.ID=detail.ID and InOrOut=2 
Where s.BillNumberID=@billnumberid {(this.queryParams.ShowType == 0 ? "and s.relativeproductrowid=@relativeproductrowid" : "")}
SELECT * FROM (select  ROW_NUMBER() OVER(ORDER BY {orderField}) AS rownum,* from #result) a  where rownum>=@pagebegin and rownum<=@pageend
ORDER BY a.BillCode, a.showOrder
select sum(productqty) as productqty, sum(dispatchqty) as dispatchqty, sum(getmaterialqty) as getmaterialqty, sum(handoverqty) as handoverqty, sum(reportqty) as reportqty,sum(salaryhor) as salaryhor,sum(salary) as salary, Count(1) as count,
SUM(case when ISNUMERIC(head_billdiy_ud1) = 1 then(case when len(head_billdiy_ud1) > 20 then 0 else isnull(try_cast(head_billdiy_ud1 as decimal(28, 8)),0) end) else 0 end) as head_billdiy_ud1,	 
	 SUM(case when ISNUMERIC(head_billdiy_ud2) = 1 then(case when len(head_billdiy_ud2) > 20 then 0 else isnull(try_cast(head_billdiy_ud2 as decimal(28, 8)),0) end) else 0 end) as head_billdiy_ud2,	 
	 SUM(case when ISNUMERIC(head_billdiy_ud3) = 1 then(case when len(head_billdiy_ud3) > 20 then 0 else isnull(try_cast(head_billdiy_ud3 as decimal(28, 8)),0) end) else 0 end) as head_billdiy_ud3,	 
	 SUM(case when ISNUMERIC(head_billdiy_ud4) = 1 then(case when len(head_billdiy_ud4) > 20 then 0 else isnull(try_cast(head_billdiy_ud4 as decimal(28, 8)),0) end) else 0 end) as head_billdiy_ud4, 	 
	 SUM(case when ISNUMERIC(head_billdiy_ud5) = 1 then(case when len(head_billdiy_ud5) > 20 then 0 else isnull(try_cast(head_billdiy_ud5 as decimal(28, 8)),0) end) else 0 end) as head_billdiy_ud5,	 
	 SUM(case when ISNUMERIC(head_billdiy_ud6) = 1 then(case when len(head_billdiy_ud6) > 20 then 0 else isnull(try_cast(head_billdiy_ud6 as decimal(28, 8)),0) end) else 0 end) as head_billdiy_ud6,	 
	 SUM(case when ISNUMERIC(head_billdiy_ud7) = 1 then(case when len(head_billdiy_ud7) > 20 then 0 else isnull(try_cast(head_billdiy_ud7 as decimal(28, 8)),0) end) else 0 end) as head_billdiy_ud7,	 
	 SUM(case when ISNUMERIC(head_billdiy_ud8) = 1 then(case when len(head_billdiy_ud8) > 20 then 0 else isnull(try_cast(head_billdiy_ud8 as decimal(28, 8)),0) end) else 0 end) as head_billdiy_ud8,	 
	 SUM(case when ISNUMERIC(head_billdiy_ud9) = 1 then(case when len(head_billdiy_ud9) > 20 then 0 else isnull(try_cast(head_billdiy_ud9 as decimal(28, 8)),0) end) else 0 end) as head_billdiy_ud9,	 
	 SUM(case when ISNUMERIC(head_billdiy_ud10) = 1 then(case when len(head_billdiy_ud10) > 20 then 0 else isnull(try_cast(head_billdiy_ud10 as decimal(28, 8)),0) end) else 0 end) as head_billdiy_ud10,
	 SUM(case when ISNUMERIC(head_billdiy_ud11) = 1 then(case when len(head_billdiy_ud11) > 20 then 0 else isnull(try_cast(head_billdiy_ud11 as decimal(28, 8)),0) end) else 0 end) as head_billdiy_ud11,	 
	 SUM(case when ISNUMERIC(head_billdiy_ud12) = 1 then(case when len(head_billdiy_ud12) > 20 then 0 else isnull(try_cast(head_billdiy_ud12 as decimal(28, 8)),0) end) else 0 end) as head_billdiy_ud12,
	 SUM(case when ISNUMERIC(head_billdiy_ud13) = 1 then(case when len(head_billdiy_ud13) > 20 then 0 else isnull(try_cast(head_billdiy_ud13 as decimal(28, 8)),0) end) else 0 end) as head_billdiy_ud13,	 
	 SUM(case when ISNUMERIC(head_billdiy_ud14) = 1 then(case when len(head_billdiy_ud14) > 20 then 0 else isnull(try_cast(head_billdiy_ud14 as decimal(28, 8)),0) end) else 0 end) as head_billdiy_ud14,	 
	 SUM(case when ISNUMERIC(head_billdiy_ud15) = 1 then(case when len(head_billdiy_ud15) > 20 then 0 else isnull(try_cast(head_billdiy_ud15 as decimal(28, 8)),0) end) else 0 end) as head_billdiy_ud15,
	
	 SUM(head_billdiy_ud16) as head_billdiy_ud16,
	 SUM(head_billdiy_ud17) as head_billdiy_ud17,
	 SUM(head_billdiy_ud18) as head_billdiy_ud18,
	 SUM(head_billdiy_ud19) as head_billdiy_ud19,
	 SUM(head_billdiy_ud20) as head_billdiy_ud20,
	 SUM(head_billdiy_ud21) as head_billdiy_ud21,
	 SUM(head_billdiy_ud22) as head_billdiy_ud22,
	 SUM(head_billdiy_ud23) as head_billdiy_ud23,
	 SUM(head_billdiy_ud24) as head_billdiy_ud24,
	 SUM(head_billdiy_ud25) as head_billdiy_ud25,	
 
	 SUM(case when ISNUMERIC(foot_billdiy_ud1) = 1 then(case when len(foot_billdiy_ud1) > 20 then 0 else isnull(try_cast(foot_billdiy_ud1 as decimal(28, 8)),0) end) else 0 end) as foot_billdiy_ud1,
	 SUM(case when ISNUMERIC(foot_billdiy_ud2) = 1 then(case when len(foot_billdiy_ud2) > 20 then 0 else isnull(try_cast(foot_billdiy_ud2 as decimal(28, 8)),0) end) else 0 end) as foot_billdiy_ud2,
	 SUM(case when ISNUMERIC(foot_billdiy_ud3) = 1 then(case when len(foot_billdiy_ud3) > 20 then 0 else isnull(try_cast(foot_billdiy_ud3 as decimal(28, 8)),0) end) else 0 end) as foot_billdiy_ud3,
	 SUM(case when ISNUMERIC(foot_billdiy_ud4) = 1 then(case when len(foot_billdiy_ud4) > 20 then 0 else isnull(try_cast(foot_billdiy_ud4 as decimal(28, 8)),0) end) else 0 end) as foot_billdiy_ud4,
	 SUM(case when ISNUMERIC(foot_billdiy_ud5) = 1 then(case when len(foot_billdiy_ud5) > 20 then 0 else isnull(try_cast(foot_billdiy_ud5 as decimal(28, 8)),0) end) else 0 end) as foot_billdiy_ud5,
	 SUM(case when ISNUMERIC(foot_billdiy_ud6) = 1 then(case when len(foot_billdiy_ud6) > 20 then 0 else isnull(try_cast(foot_billdiy_ud6 as decimal(28, 8)),0) end) else 0 end) as foot_billdiy_ud6,
	 SUM(case when ISNUMERIC(foot_billdiy_ud7) = 1 then(case when len(foot_billdiy_ud7) > 20 then 0 else isnull(try_cast(foot_billdiy_ud7 as decimal(28, 8)),0) end) else 0 end) as foot_billdiy_ud7,
	 SUM(case when ISNUMERIC(foot_billdiy_ud8) = 1 then(case when len(foot_billdiy_ud8) > 20 then 0 else isnull(try_cast(foot_billdiy_ud8 as decimal(28, 8)),0) end) else 0 end) as foot_billdiy_ud8,
	 SUM(case when ISNUMERIC(foot_billdiy_ud9) = 1 then(case when len(foot_billdiy_ud9) > 20 then 0 else isnull(try_cast(foot_billdiy_ud9 as decimal(28, 8)),0) end) else 0 end) as foot_billdiy_ud9,	 
	 SUM(case when ISNUMERIC(foot_billdiy_ud10) = 1 then(case when len(foot_billdiy_ud10) > 20 then 0 else isnull(try_cast(foot_billdiy_ud10 as decimal(28, 8)),0) end) else 0 end) as foot_billdiy_ud10,
	 SUM(case when ISNUMERIC(foot_billdiy_ud11) = 1 then(case when len(foot_billdiy_ud11) > 20 then 0 else isnull(try_cast(foot_billdiy_ud11 as decimal(28, 8)),0) end) else 0 end) as foot_billdiy_ud11,
	 SUM(case when ISNUMERIC(foot_billdiy_ud12) = 1 then(case when len(foot_billdiy_ud12) > 20 then 0 else isnull(try_cast(foot_billdiy_ud12 as decimal(28, 8)),0) end) else 0 end) as foot_billdiy_ud12,
	 SUM(case when ISNUMERIC(foot_billdiy_ud13) = 1 then(case when len(foot_billdiy_ud13) > 20 then 0 else isnull(try_cast(foot_billdiy_ud13 as decimal(28, 8)),0) end) else 0 end) as foot_billdiy_ud13,
	 SUM(case when ISNUMERIC(foot_billdiy_ud14) = 1 then(case when len(foot_billdiy_ud14) > 20 then 0 else isnull(try_cast(foot_billdiy_ud14 as decimal(28, 8)),0) end) else 0 end) as foot_billdiy_ud14,
	 SUM(case when ISNUMERIC(foot_billdiy_ud15) = 1 then(case when len(foot_billdiy_ud15) > 20 then 0 else isnull(try_cast(foot_billdiy_ud15 as decimal(28, 8)),0) end) else 0 end) as foot_billdiy_ud15,
	
	 SUM(foot_billdiy_ud16) as foot_billdiy_ud16,
	 SUM(foot_billdiy_ud17) as foot_billdiy_ud17,
	 SUM(foot_billdiy_ud18) as foot_billdiy_ud18,
	 SUM(foot_billdiy_ud19) as foot_billdiy_ud19,
	 SUM(foot_billdiy_ud20) as foot_billdiy_ud20,
	 SUM(foot_billdiy_ud21) as foot_billdiy_ud21,
	 SUM(foot_billdiy_ud22) as foot_billdiy_ud22,
	 SUM(foot_billdiy_ud23) as foot_billdiy_ud23,
	 SUM(foot_billdiy_ud24) as foot_billdiy_ud24,
	 SUM(foot_billdiy_ud25) as foot_billdiy_ud25
     from #result
";
            DataTable[] dts = new DataTable[2];
            using (IDbContext context = this.DbContextFactory.Create())
            {
                // The batch yields two tables in statement order: dts[0] holds the page rows and
                // dts[1] the single totals row.
                dts = context.ExecuteProcedureEx(query, parameters, null, null, CommandType.Text, true);
            }
            // An aggregate with no GROUP BY always returns one row, so dts[1].Rows[0] exists even
            // when #result is empty. In that case count is 0 and the sums are NULL.
            SetItemCount(Convert.ToInt32(dts[1].Rows[0]["count"]));
            // sumData is cleared on every call, so totals from an earlier query never carry over.
            // It is refilled only when the page has rows, so an empty page leaves it empty and the
            // NULL sums are never stored.
            sumData.Clear();
            if (dts[0].Rows.Count > 0)
            {
                DataRow row = dts[1].Rows[0];
                sumData.Add("productqty", row["productqty"]);
                sumData.Add("dispatchqty", row["dispatchqty"]);
                sumData.Add("getmaterialqty", row["getmaterialqty"]);
                sumData.Add("handoverqty", row["handoverqty"]);
                sumData.Add("reportqty", row["reportqty"]);
                sumData.Add("salaryhor", row["salaryhor"]);
                sumData.Add("salary", row["salary"]);
                // Copies the custom-field totals from the totals row into sumData, using the
                // text-sum setting from user config.
                SumDataAdd(sumData, dts[1], true, true, UserConfigSetting.IsUseDefineTextSum);
            }

            return dts[0];
        }

        /// <summary>
        /// 给查询和总和数据汇总的自定义字段
        /// </summary>
        /// <param name="items"></param>
        /// <param name="sumData"></param>
        public override void AddSummaryItems(Galbenia.Web.Script.SummaryItemCollection items, Galbenia.Web.Script.IHashObject sumData)
        {

            // sumData is empty when the last Query returned no page rows. In that case no summary
            // items are added, and the base method is not called.
            if (sumData.Count > 0)
            {
                items.Add("productqty", sumData["productqty"]);
                items.Add("dispatchqty", sumData["dispatchqty"]);
                items.Add("getmaterialqty", sumData["getmaterialqty"]);
                items.Add("handoverqty", sumData["handoverqty"]);
                items.Add("reportqty", sumData["reportqty"]);
                items.Add("salaryhor", sumData["salaryhor"]);
                items.Add("salary", sumData["salary"]);
                base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            
        }
        /// <summary>
        /// 查询总和数据
        /// </summary>
        /// <returns></returns>
        protected override Galbenia.Web.Script.IHashObject DoSum(out int itemCount)
        {
            // Does no query of its own: it returns the sumData left by the last Query, and reads
            // the item count from rowCount under "intRowCount", using 0 when it is absent.
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }
        public override string reportName()
        {
            return "生产任务明细表";
        }

        /// <summary>
        /// Implements the base report's int-returning GetType, which is not object.GetType; it
        /// always returns 4.
        /// </summary>
        public override int GetType()
        {
            return 4;
        }
    }
    #endregion 数据提供器SelfMadeTaskProcedureDataProvider
}
