/*
 * Serves one page of task lines for a self-made task bill, plus totals, to a paged report. Query
 * sends a single SQL batch that gathers the bill's lines into a temp table, returns one page of it
 * and one totals row over the whole table. It then stores the total count and the sums in sumData.
 * AddSummaryItems and DoSum later read sumData without querying again, so they only show data
 * after Query has run. queryParams must be set through the constructor or SetQueryParams first,
 * because every filter and the sort order come from it.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;
using System;
using System.Data;
using System.IO;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using System.Text.RegularExpressions;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeTask
{
    /// <summary>
    /// Report data source for one bill's task lines. The detail report's parameters drive it, and
    /// it keeps the last page's totals in the inherited sumData.
    /// </summary>
    [Serializable]
    public class SelfMadeTaskDetailMateDataProvider : ReportSpDataSource<SelfMadeTaskDetailPageParams>
    {
        /// <summary>
        /// The base receives a delegate that gets the session connection string, but Query opens
        /// its own context through DbContextFactory.Create().
        /// </summary>
        public SelfMadeTaskDetailMateDataProvider(SelfMadeTaskDetailPageParams argument) : base(ConnectionUtils.GetSessionConnectionString, argument, true) { }

        /// <summary>
        /// Swaps the whole parameter object that the next Query reads. Nothing is validated here;
        /// Query checks OrderBy itself.
        /// </summary>
        public override void SetQueryParams(SelfMadeTaskDetailPageParams arguemnt)
        {
            this.queryParams = arguemnt;
        }

        /// <summary>
        /// Returns the rows for the zero-based offset first with page size count, and refreshes the
        /// item count and the totals as a side effect.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters paras = new SqlDbParameters();

            // The arithmetic is in decimal, so the division is not truncated. For example,
            // first=45 and count=20 give ceil(46/20)=3, which snaps to the page holding row 46:
            // rows 41 to 60.
            decimal pindex = decimal.One;
            // If count is 0, pindex stays 1, so pagebegin is 1 and pageend is 0. That range
            // selects no rows, but the totals statement still runs.
            if(count!=0) {
                pindex = Math.Ceiling((first + decimal.One) / count);
            }
            decimal pagebegin = ((pindex - decimal.One) * count) + decimal.One;
            // The sort text is pasted into the ROW_NUMBER clause instead of being passed as a
            // parameter. It falls back to "BillNumberID asc" when it is empty, has an underscore
            // after its first character, or holds anything besides letters, digits, whitespace,
            // commas and dots. For example, "head_billdiy_ud1 desc" falls back.
            string orderby = string.IsNullOrEmpty(this.queryParams.OrderBy) || this.queryParams.OrderBy.IndexOf('_') > 0 || !Regex.IsMatch(this.queryParams.OrderBy, @"^[A-Za-z0-9\s,\.]+$") ? "BillNumberID asc" : this.queryParams.OrderBy.AsEmptyIfNull();
            decimal pageend = pindex * (decimal)count;

            // The product-row parameter is added only in ShowType 0, the same case in which the
            // WHERE clause below refers to @relativeproductrowid. Other ShowType values return
            // every line of the bill.
            if(this.queryParams.ShowType == 0) {
                paras.Add("@relativeproductrowid", this.queryParams.RelativeProductRowID);
            }
            paras.Add("@billnumberid", queryParams.BillNumberID);
            // pagebegin and pageend are inclusive bounds on the 1-based ROW_NUMBER.
            paras.Add("@pagebegin", pagebegin);
            paras.Add("@pageend", pageend);
            // The batch has three statements. The first fills #result; MaterialQty there is net of
            // MaterialBackQty. With Qty 100, MaterialQty 80, back 5 and UseQty 60, the row gives
            // MaterialQty 75, noMaterialQty 25 and noUseQty 15. User fields 26 to 31 become
            // looked-up names, and field 32 becomes a yyyy-mm-dd string (style 23). Only detail
            // rows with InOrOut=1 join. The second statement picks the page by ROW_NUMBER over
            // orderby, then returns that page sorted by BillCode and showOrder. The third
            // statement sums over all of #result, not just the page.
            string strSql = $@"SELECT s.BillNumberID,o.BillCode,o.Maker,k.fullname kfullname,w.fullname wfullname,pd.fullname as pdfullname,s.PID,REPLACE(item.FullName,'я','/') AS itemname,s.GoodsNumber,s.ValidDate,s.ProduceDate, p.fullname as pfullname,p.usercode as pusercode,Qty,(MaterialQty-MaterialBackQty) as MaterialQty
            ,UseQty,(Qty-MaterialQty+MaterialBackQty) as noMaterialQty,(MaterialQty-MaterialBackQty-UseQty) as noUseQty,s.UID,u.FullName AS unit,s.Remarks,s.showOrder,(select top 1 isstop from Bill_SelfMadeTaskBill_Product where RelativeProductRowID=s.RelativeProductRowID and BillNumberID=s.BillNumberID) as isstop,
            head.UD1 AS head_billdiy_ud1,head.UD2 AS head_billdiy_ud2,head.UD3 AS head_billdiy_ud3,head.UD4 AS head_billdiy_ud4,head.UD5 AS head_billdiy_ud5,
            head.UD6 AS head_billdiy_ud6,head.UD7 AS head_billdiy_ud7,head.UD8 AS head_billdiy_ud8,head.UD9 AS head_billdiy_ud9,head.UD10 AS head_billdiy_ud10,
            head.UD11 AS head_billdiy_ud11,head.UD12 AS head_billdiy_ud12,head.UD13 AS head_billdiy_ud13,head.UD14 AS head_billdiy_ud14,head.UD15 AS head_billdiy_ud15,
            head.UD16 AS head_billdiy_ud16,head.UD17 AS head_billdiy_ud17,head.UD18 AS head_billdiy_ud18,head.UD19 AS head_billdiy_ud19,head.UD20 AS head_billdiy_ud20,
            head.UD21 AS head_billdiy_ud21,head.UD22 AS head_billdiy_ud22,head.UD23 AS head_billdiy_ud23,head.UD24 AS head_billdiy_ud24,head.UD25 AS head_billdiy_ud25,
            (SELECT FullName FROM  bas_employee WHERE EID=head.UD26) AS head_billdiy_ud26,(SELECT FullName FROM  bas_ptype WHERE PID=head.UD27) AS head_billdiy_ud27,
            (SELECT FullName FROM  bas_btype WHERE BID=head.UD28) AS head_billdiy_ud28,(SELECT FullName FROM  bas_department WHERE DID=head.UD29) AS head_billdiy_ud29,
            (SELECT FullName FROM  bas_stock WHERE KID=head.UD30) AS head_billdiy_ud30,(SELECT FullName FROM  bas_stype WHERE SID=head.UD31) AS head_billdiy_ud31,CONVERT(VARCHAR(100),head.UD32,23) AS head_billdiy_ud32,

            detail.UD1 AS detail_billdiy_ud1,    detail.UD2 AS detail_billdiy_ud2,    detail.UD3 AS detail_billdiy_ud3,    detail.UD4 AS detail_billdiy_ud4,    detail.UD5 AS detail_billdiy_ud5,
            detail.UD6 AS detail_billdiy_ud6,    detail.UD7 AS detail_billdiy_ud7,    detail.UD8 AS detail_billdiy_ud8,    detail.UD9 AS detail_billdiy_ud9,    detail.UD10 AS detail_billdiy_ud10,
            detail.UD11 AS detail_billdiy_ud11,    detail.UD12 AS detail_billdiy_ud12,    detail.UD13 AS detail_billdiy_ud13,    detail.UD14 AS detail_billdiy_ud14,    detail.UD15 AS detail_billdiy_ud15,
            detail.UD16 AS detail_billdiy_ud16,    detail.UD17 AS detail_billdiy_ud17,    detail.UD18 AS detail_billdiy_ud18,    detail.UD19 AS detail_billdiy_ud19,    detail.UD20 AS detail_billdiy_ud20,
            detail.UD21 AS detail_billdiy_ud21,    detail.UD22 AS detail_billdiy_ud22,    detail.UD23 AS detail_billdiy_ud23,    detail.UD24 AS detail_billdiy_ud24,    detail.UD25 AS detail_billdiy_ud25,
            (SELECT FullName FROM  bas_employee WHERE EID=detail.UD26) AS detail_billdiy_ud26,    (SELECT FullName FROM  bas_ptype WHERE PID=detail.UD27) AS detail_billdiy_ud27,
            (SELECT FullName FROM  bas_btype WHERE BID=detail.UD28) AS detail_billdiy_ud28,    (SELECT FullName FROM  bas_department WHERE DID=detail.UD29) AS detail_billdiy_ud29,
            (SELECT FullName FROM  bas_stock WHERE KID=detail.UD30) AS detail_billdiy_ud30,    (SELECT FullName FROM  bas_stype WHERE SID=detail.UD31) AS detail_billdiy_ud31,    CONVERT(VARCHAR(100),detail.UD32,23) AS detail_billdiy_ud32   
             ,s.bomrefqty
into #result FROM Bill_SelfMadeTaskBill s 
inner join bas_ptype p on p.pid=s.pid
INNER JOIN dbo.Bill_SelfMadeOrderIndex o ON o.BillNumberID = s.BillNumberID AND o.BillType = s.BillType
left join Bas_PType_Item item on s.itemid=item.itemid
LEFT JOIN Bill_SelfMadeOrderIndex_UserDefine head ON s.BillNumberId=head.billnumberid AND s.BillType=head.BillType 
LEFT JOIN Bill_SelfMadeTaskBill_UserDefine detail ON s.BillNumberId=detail.billnumberid AND s.BillType=detail.BillType AND s.ID=detail.ID and InOrOut=1 
LEFT JOIN dbo.Bas_PType_Unit u ON u.UId = s.UID left join bas_stock k on s.kid=k.kid left join bas_workshop w on s.wid=w.wid left join bas_procedure pd on s.procedureid=pd.procedureid
where s.BillNumberID=@billnumberid {(this.queryParams.ShowType == 0 ? "and s.relativeproductrowid=@relativeproductrowid" : "")}
SELECT * FROM (select  ROW_NUMBER() OVER(ORDER BY {orderby}) AS rownum,* from #result) a  where rownum>=@pagebegin and rownum<=@pageend
ORDER BY a.BillCode, a.showOrder
select sum(qty) as qty, sum(MaterialQty) as MaterialQty,sum(bomrefqty) bomrefqty, sum(UseQty) as UseQty, sum(noMaterialQty) as noMaterialQty, sum(noUseQty) as noUseQty, Count(1) as count,

    SUM(case when dbo.F_IsNumber(head_billdiy_ud1) = 1 then(case when len(head_billdiy_ud1) > 20 then 0 else cast(head_billdiy_ud1 as decimal(28, 8)) end) else 0 end) as head_billdiy_ud1,	 
	 SUM(case when dbo.F_IsNumber(head_billdiy_ud2) = 1 then(case when len(head_billdiy_ud2) > 20 then 0 else cast(head_billdiy_ud2 as decimal(28, 8)) end) else 0 end) as head_billdiy_ud2,	 
	 SUM(case when dbo.F_IsNumber(head_billdiy_ud3) = 1 then(case when len(head_billdiy_ud3) > 20 then 0 else cast(head_billdiy_ud3 as decimal(28, 8)) end) else 0 end) as head_billdiy_ud3,	 
	 SUM(case when dbo.F_IsNumber(head_billdiy_ud4) = 1 then(case when len(head_billdiy_ud4) > 20 then 0 else cast(head_billdiy_ud4 as decimal(28, 8)) end) else 0 end) as head_billdiy_ud4, 	 
	 SUM(case when dbo.F_IsNumber(head_billdiy_ud5) = 1 then(case when len(head_billdiy_ud5) > 20 then 0 else cast(head_billdiy_ud5 as decimal(28, 8)) end) else 0 end) as head_billdiy_ud5,	 
	 SUM(case when dbo.F_IsNumber(head_billdiy_ud6) = 1 then(case when len(head_billdiy_ud6) > 20 then 0 else cast(head_billdiy_ud6 as decimal(28, 8)) end) else 0 end) as head_billdiy_ud6,	 
	 SUM(case when dbo.F_IsNumber(head_billdiy_ud7) = 1 then(case when len(head_billdiy_ud7) > 20 then 0 else cast(head_billdiy_ud7 as decimal(28, 8)) end) else 0 end) as head_billdiy_ud7,	 
	 SUM(case when dbo.F_IsNumber(head_billdiy_ud8) = 1 then(case when len(head_billdiy_ud8) > 20 then 0 else cast(head_billdiy_ud8 as decimal(28, 8)) end) else 0 end) as head_billdiy_ud8,	 
	 SUM(case when dbo.F_IsNumber(head_billdiy_ud9) = 1 then(case when len(head_billdiy_ud9) > 20 then 0 else cast(head_billdiy_ud9 as decimal(28, 8)) end) else 0 end) as head_billdiy_ud9,	 
	 SUM(case when dbo.F_IsNumber(head_billdiy_ud10) = 1 then(case when len(head_billdiy_ud10) > 20 then 0 else cast(head_billdiy_ud10 as decimal(28, 8)) end) else 0 end) as head_billdiy_ud10,
	 SUM(case when dbo.F_IsNumber(head_billdiy_ud11) = 1 then(case when len(head_billdiy_ud11) > 20 then 0 else cast(head_billdiy_ud11 as decimal(28, 8)) end) else 0 end) as head_billdiy_ud11,	 
	 SUM(case when dbo.F_IsNumber(head_billdiy_ud12) = 1 then(case when len(head_billdiy_ud12) > 20 then 0 else cast(head_billdiy_ud12 as decimal(28, 8)) end) else 0 end) as head_billdiy_ud12,
	 SUM(case when dbo.F_IsNumber(head_billdiy_ud13) = 1 then(case when len(head_billdiy_ud13) > 20 then 0 else cast(head_billdiy_ud13 as decimal(28, 8)) end) else 0 end) as head_billdiy_ud13,	 
	 SUM(case when dbo.F_IsNumber(head_billdiy_ud14) = 1 then(case when len(head_billdiy_ud14) > 20 then 0 else cast(head_billdiy_ud14 as decimal(28, 8)) end) else 0 end) as head_billdiy_ud14,	 
	 SUM(case when dbo.F_IsNumber(head_billdiy_ud15) = 1 then(case when len(head_billdiy_ud15) > 20 then 0 else cast(head_billdiy_ud15 as decimal(28, 8)) end) else 0 end) as head_billdiy_ud15,
	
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
 
	 SUM(case when dbo.F_IsNumber(detail_billdiy_ud1) = 1 then(case when len(detail_billdiy_ud1) > 20 then 0 else cast(detail_billdiy_ud1 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud1,
	 SUM(case when dbo.F_IsNumber(detail_billdiy_ud2) = 1 then(case when len(detail_billdiy_ud2) > 20 then 0 else cast(detail_billdiy_ud2 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud2,
	 SUM(case when dbo.F_IsNumber(detail_billdiy_ud3) = 1 then(case when len(detail_billdiy_ud3) > 20 then 0 else cast(detail_billdiy_ud3 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud3,
	 SUM(case when dbo.F_IsNumber(detail_billdiy_ud4) = 1 then(case when len(detail_billdiy_ud4) > 20 then 0 else cast(detail_billdiy_ud4 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud4,
	 SUM(case when dbo.F_IsNumber(detail_billdiy_ud5) = 1 then(case when len(detail_billdiy_ud5) > 20 then 0 else cast(detail_billdiy_ud5 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud5,
	 SUM(case when dbo.F_IsNumber(detail_billdiy_ud6) = 1 then(case when len(detail_billdiy_ud6) > 20 then 0 else cast(detail_billdiy_ud6 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud6,
	 SUM(case when dbo.F_IsNumber(detail_billdiy_ud7) = 1 then(case when len(detail_billdiy_ud7) > 20 then 0 else cast(detail_billdiy_ud7 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud7,
	 SUM(case when dbo.F_IsNumber(detail_billdiy_ud8) = 1 then(case when len(detail_billdiy_ud8) > 20 then 0 else cast(detail_billdiy_ud8 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud8,
	 SUM(case when dbo.F_IsNumber(detail_billdiy_ud9) = 1 then(case when len(detail_billdiy_ud9) > 20 then 0 else cast(detail_billdiy_ud9 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud9,	 
	 SUM(case when dbo.F_IsNumber(detail_billdiy_ud10) = 1 then(case when len(detail_billdiy_ud10) > 20 then 0 else cast(detail_billdiy_ud10 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud10,
	 SUM(case when dbo.F_IsNumber(detail_billdiy_ud11) = 1 then(case when len(detail_billdiy_ud11) > 20 then 0 else cast(detail_billdiy_ud11 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud11,
	 SUM(case when dbo.F_IsNumber(detail_billdiy_ud12) = 1 then(case when len(detail_billdiy_ud12) > 20 then 0 else cast(detail_billdiy_ud12 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud12,
	 SUM(case when dbo.F_IsNumber(detail_billdiy_ud13) = 1 then(case when len(detail_billdiy_ud13) > 20 then 0 else cast(detail_billdiy_ud13 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud13,
	 SUM(case when dbo.F_IsNumber(detail_billdiy_ud14) = 1 then(case when len(detail_billdiy_ud14) > 20 then 0 else cast(detail_billdiy_ud14 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud14,
	 SUM(case when dbo.F_IsNumber(detail_billdiy_ud15) = 1 then(case when len(detail_billdiy_ud15) > 20 then 0 else cast(detail_billdiy_ud15 as decimal(28, 8)) end) else 0 end) as detail_billdiy_ud15,
	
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
";
            // This array is replaced by the call below. ExecuteProcedureEx is expected to return
            // the page as result[0] and the totals row as result[1], following the order of the
            // SELECT statements.
            DataTable[] result = new DataTable[2];
            using(IDbContext dbContext = DbContextFactory.Create())
            {
                // CommandType.Text is needed because strSql is a multi-statement batch, not a
                // procedure name.
                result=dbContext.ExecuteProcedureEx(strSql, paras,commandType:CommandType.Text);


            }
            // The totals SELECT is an aggregate with no GROUP BY, so it yields one row even when
            // nothing matches; count is then 0. The item count is the total across all pages, not
            // the page size.
            this.SetItemCount(Convert.ToInt32(result[1].Rows[0]["count"]));
            // Cleared before refilling so the sums from a previous call never stay on.
            this.sumData.Clear();
            // The sums are kept only when the current page has rows. For a page past the end, or
            // count 0, sumData stays empty and AddSummaryItems adds nothing.
            if (result[0].Rows.Count > 0)
            {
                DataRow dr = result[1].Rows[0];

                // These six keys are the ones AddSummaryItems reads. Renaming any of them here
                // means changing it there too.
                sumData.Add("qty", dr["qty"]);
                sumData.Add("bomrefqty", dr["bomrefqty"]);
                sumData.Add("MaterialQty", dr["MaterialQty"]);
                sumData.Add("UseQty", dr["UseQty"]);
                sumData.Add("noMaterialQty", dr["noMaterialQty"]);
                sumData.Add("noUseQty", dr["noUseQty"]);

                // The user-defined sums come from the same totals row. The last flag follows the
                // user setting IsUseDefineTextSum.
                this.SumDataAdd(sumData, result[1], true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            return result[0];
        }

        /// <summary>
        /// Copies the sums that Query stored into the report's summary row, using lower-case item
        /// names. The Count guard keeps the key lookups from running when Query left sumData empty.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                items.Add("qty", sumData["qty"]);
                items.Add("bomrefqty", sumData["bomrefqty"]);
                items.Add("materialqty", sumData["MaterialQty"]);
                items.Add("useqty", sumData["UseQty"]);
                items.Add("nomaterialqty", sumData["noMaterialQty"]);
                items.Add("nouseqty", sumData["noUseQty"]);

                base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum); //合计添加自定义字段行
            }
        }

        /// <summary>
        /// Does not query; it returns whatever the last Query stored. itemCount comes from the
        /// inherited rowCount entry "intRowCount", with 0 when that entry is absent, not from the
        /// value passed to SetItemCount.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }

        /// <summary>
        /// The fixed display title of this report.
        /// </summary>
        public override string reportName()
        {
            return "生产任务明细表";
        }

        /// <summary>
        /// This overrides the base class's int-returning GetType, so on this type it stands in
        /// place of object.GetType(). The fixed value 3 is returned unchanged.
        /// </summary>
        public override int GetType()
        {
            return 3;
        }

    }
}
