/*
 * Pages through the material rows of one subcontract task bill. Query builds a text SQL batch that
 * copies the bill's rows, with the head and detail user-defined fields, into #result. The batch
 * then returns one page numbered by ROW_NUMBER, and one row of totals and the row count taken over
 * all of #result. Query passes that count to SetItemCount and keeps the totals in sumData.
 * AddSummaryItems later copies them into the grid's summary row, and DoSum returns them with a row
 * count. So the summary methods rely on Query having run first on the same instance.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using TelriDor.Web.Core;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;
using TelriDor.DbConnection;


namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractTask
{
    /// <summary>
    /// 委外加工任务明细表的结果集
    /// </summary>
    [Serializable]
    public class SubcontractTaskDetailMateDataProvider : ReportSpDataSource<SubcontractTaskDetailPageParams>
    {
        //构造方法
        public SubcontractTaskDetailMateDataProvider(SubcontractTaskDetailPageParams argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true) { }

        /// <summary>
        /// Query reads queryParams for the bill ID, the product row, ShowType and OrderBy, so this
        /// must be set before Query runs.
        /// </summary>
        public override void SetQueryParams(SubcontractTaskDetailPageParams arguemnt)
        {
            queryParams = arguemnt;
        }

        /// <summary>
        /// first is the zero-based index of the first wanted row and count is the page size. Both
        /// are turned into a one-based, inclusive range of row numbers.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            var builder = new SqlDbParameters();
            // When count is 0 the page stays 1 and no division by zero happens. The range then
            // works out to 1..0, so the page comes back with no rows.
            decimal pageNumber = 1;
            if (count != 0)
            {
                // For example, first 40 and count 20 give ceiling(41/20) = 3. A first that is not
                // a multiple of count is rounded to the page that holds it: first 25 and count 20
                // give ceiling(26/20) = 2.
                pageNumber = Math.Ceiling((first + 1) / Convert.ToDecimal(count));
            }

            // Page 3 with size 20 gives pagebegin 41 and pageend 60. These are compared with
            // ROW_NUMBER, which starts at 1.
            var pagebegin = (pageNumber - 1) * count + 1;
            var pageend = pageNumber * count;
            // A null or empty OrderBy falls back to BillNumberID in ascending order.
            var orderby = String.IsNullOrEmpty(queryParams.OrderBy)
                ? "BillNumberID asc"
                : queryParams.OrderBy.AsEmptyIfNull();
            // orderby is pasted straight into the SQL text, so it is replaced by the default
            // unless it is a comma-separated list of column names. Each name may contain only
            // letters and digits and may be followed by asc or desc. For example, "qty desc,
            // BillCode" passes, while "bill_code" or "qty;drop" falls back to BillNumberID asc.
            if (orderby.IndexOf('_') > 0
                || !Regex.IsMatch(orderby, @"^\s*[A-Za-z0-9]+(\s+(asc|desc))?(\s*,\s*[A-Za-z0-9]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase))
                orderby = "BillNumberID asc";
            // @relativeproductrowid is bound only when ShowType is 0, which matches the extra
            // WHERE condition placed in {0} in that case. Any other ShowType lists every row of
            // the bill.
            if (queryParams.ShowType == 0)
                builder.Add("@relativeproductrowid", queryParams.RelativeProductRowID);
            // BillNumberID is bound as the string held in the page parameters.
            builder.Add("@billnumberid", queryParams.BillNumberID);
            builder.Add("@pagebegin", pagebegin);
            builder.Add("@pageend", pageend);   
            #region Sql
            // {0} receives the product-row condition and {1} the checked sort. ROW_NUMBER picks
            // the page rows by the requested sort, but the page is then returned sorted by
            // billcode and showOrder. Custom fields 1–15 add to the totals only when they are
            // numeric and no longer than 20 characters; any other value counts as 0. Fields 16–25
            // are summed directly. Fields 26–31 are turned into names by lookup, and field 32
            // becomes yyyy-mm-dd text through CONVERT style 23. Detail fields join only rows with
            // InOrOut=1.
            var sql = String.Format(
                @"SELECT  s.BillNumberID,o.BillCode,s.PID,REPLACE(item.FullName,'я','/') AS itemname,s.GoodsNumber,s.ValidDate,s.ProduceDate, p.fullname as pfullname,p.usercode as pusercode,Qty,(MaterialQty-MaterialBackQty) as MaterialQty
            ,UseQty,(Qty-MaterialQty+MaterialBackQty) as noMaterialQty,(MaterialQty-MaterialBackQty-UseQty) as noUseQty,s.UID,u.FullName AS unit,Remarks,s.showOrder,(select top 1 isstop from Bill_SubcontractTaskBill_Product sp where s.RelativeProductRowID=sp.RelativeProductRowID and s.billnumberid=sp.billnumberid) as isstop,
            head.UD1 AS head_billdiy_ud1,head.UD2 AS head_billdiy_ud2, head.UD3 AS head_billdiy_ud3,head.UD4 AS head_billdiy_ud4,head.UD5 AS head_billdiy_ud5,
            head.UD6 AS head_billdiy_ud6,  head.UD7 AS head_billdiy_ud7,  head.UD8 AS head_billdiy_ud8,  head.UD9 AS head_billdiy_ud9, head.UD10 AS head_billdiy_ud10,
            head.UD11 AS head_billdiy_ud11,head.UD12 AS head_billdiy_ud12,head.UD13 AS head_billdiy_ud13,head.UD14 AS head_billdiy_ud14,head.UD15 AS head_billdiy_ud15,
            head.UD16 AS head_billdiy_ud16,head.UD17 AS head_billdiy_ud17,head.UD18 AS head_billdiy_ud18,head.UD19 AS head_billdiy_ud19,head.UD20 AS head_billdiy_ud20,
            head.UD21 AS head_billdiy_ud21,head.UD22 AS head_billdiy_ud22,head.UD23 AS head_billdiy_ud23,head.UD24 AS head_billdiy_ud24,head.UD25 AS head_billdiy_ud25,
            (SELECT FullName FROM  bas_employee WHERE EID=head.UD26) AS head_billdiy_ud26,(SELECT FullName FROM  bas_ptype WHERE PID=head.UD27) AS head_billdiy_ud27,
            (SELECT FullName FROM  bas_btype WHERE BID=head.UD28) AS head_billdiy_ud28, (SELECT FullName FROM  bas_department WHERE DID=head.UD29) AS head_billdiy_ud29,
            (SELECT FullName FROM  bas_stock WHERE KID=head.UD30) AS head_billdiy_ud30, (SELECT FullName FROM  bas_stype WHERE SID=head.UD31) AS head_billdiy_ud31,CONVERT(VARCHAR(100),head.UD32,23) AS head_billdiy_ud32,   
            detail.UD1 AS detail_billdiy_ud1,    detail.UD2 AS detail_billdiy_ud2,    detail.UD3 AS detail_billdiy_ud3,    detail.UD4 AS detail_billdiy_ud4,    detail.UD5 AS detail_billdiy_ud5,detail.UD6 AS detail_billdiy_ud6,    detail.UD7 AS detail_billdiy_ud7,    detail.UD8 AS detail_billdiy_ud8,    detail.UD9 AS detail_billdiy_ud9,    detail.UD10 AS detail_billdiy_ud10,
            detail.UD11 AS detail_billdiy_ud11,    detail.UD12 AS detail_billdiy_ud12,    detail.UD13 AS detail_billdiy_ud13,    detail.UD14 AS detail_billdiy_ud14,    detail.UD15 AS detail_billdiy_ud15,
            detail.UD16 AS detail_billdiy_ud16,    detail.UD17 AS detail_billdiy_ud17,    detail.UD18 AS detail_billdiy_ud18,    detail.UD19 AS detail_billdiy_ud19,    detail.UD20 AS detail_billdiy_ud20,
            detail.UD21 AS detail_billdiy_ud21,    detail.UD22 AS detail_billdiy_ud22,    detail.UD23 AS detail_billdiy_ud23,    detail.UD24 AS detail_billdiy_ud24,    detail.UD25 AS detail_billdiy_ud25,
            (SELECT FullName FROM  bas_employee WHERE EID=detail.UD26) AS detail_billdiy_ud26,    (SELECT FullName FROM  bas_ptype WHERE PID=detail.UD27) AS detail_billdiy_ud27,
            (SELECT FullName FROM  bas_btype WHERE BID=detail.UD28) AS detail_billdiy_ud28,    (SELECT FullName FROM  bas_department WHERE DID=detail.UD29) AS detail_billdiy_ud29,
            (SELECT FullName FROM  bas_stock WHERE KID=detail.UD30) AS detail_billdiy_ud30,    (SELECT FullName FROM  bas_stype WHERE SID=detail.UD31) AS detail_billdiy_ud31,    CONVERT(VARCHAR(100),detail.UD32,23) AS detail_billdiy_ud32   
             ,s.bomrefqty            
into #result FROM Bill_SubcontractTaskBill s 
inner join bas_ptype p on p.pid=s.pid
left join Bas_PType_Item item on s.itemid=item.itemid
INNER JOIN dbo.Bill_SubcontractOrderIndex o ON o.BillNumberID = s.BillNumberID AND o.BillType = s.BillType
LEFT JOIN V_BillIndexUserDefineTable head ON s.BillNumberId=head.billnumberid AND s.BillType=head.BillType 
LEFT JOIN V_BillDetailUserDefineTable detail ON s.BillNumberId=detail.billnumberid AND s.BillType=detail.BillType AND s.ID=detail.ID and InOrOut=1 
LEFT JOIN dbo.Bas_PType_Unit u ON u.UId = s.UID where s.BillNumberID=@billnumberid {0}
select * from (select ROW_NUMBER() OVER(ORDER BY {1}) AS rownum,* from  #result) a where rownum>=@pagebegin and rownum<=@pageend
ORDER BY a.billcode,a.showOrder

select sum(qty) as qty,sum(MaterialQty) as MaterialQty,sum(bomrefqty) bomrefqty,sum(UseQty) as UseQty,sum(noMaterialQty) as noMaterialQty,sum(noUseQty) as noUseQty,Count(1) as count,
    SUM(case when ISNUMERIC(head_billdiy_ud1) =1 then (case when len(head_billdiy_ud1)>20 then 0 else isnull(try_cast(head_billdiy_ud1 as decimal(28,8)),0) end) else 0 end) as head_billdiy_ud1,	 
	 SUM(case when ISNUMERIC(head_billdiy_ud2) =1 then (case when len(head_billdiy_ud2)>20 then 0 else isnull(try_cast(head_billdiy_ud2 as decimal(28,8)),0) end) else 0 end) as head_billdiy_ud2,	 
	 SUM(case when ISNUMERIC(head_billdiy_ud3) =1 then (case when len(head_billdiy_ud3)>20 then 0 else isnull(try_cast(head_billdiy_ud3 as decimal(28,8)),0) end) else 0 end) as head_billdiy_ud3,	 
	 SUM(case when ISNUMERIC(head_billdiy_ud4) =1 then (case when len(head_billdiy_ud4)>20 then 0 else isnull(try_cast(head_billdiy_ud4 as decimal(28,8)),0) end) else 0 end) as head_billdiy_ud4, 	 
	 SUM(case when ISNUMERIC(head_billdiy_ud5) =1 then (case when len(head_billdiy_ud5)>20 then 0 else isnull(try_cast(head_billdiy_ud5 as decimal(28,8)),0) end) else 0 end) as head_billdiy_ud5,	 
	 SUM(case when ISNUMERIC(head_billdiy_ud6) =1 then (case when len(head_billdiy_ud6)>20 then 0 else isnull(try_cast(head_billdiy_ud6 as decimal(28,8)),0) end) else 0 end) as head_billdiy_ud6,	 
	 SUM(case when ISNUMERIC(head_billdiy_ud7) =1 then (case when len(head_billdiy_ud7)>20 then 0 else isnull(try_cast(head_billdiy_ud7 as decimal(28,8)),0) end) else 0 end) as head_billdiy_ud7,	 
	 SUM(case when ISNUMERIC(head_billdiy_ud8) =1 then (case when len(head_billdiy_ud8)>20 then 0 else isnull(try_cast(head_billdiy_ud8 as decimal(28,8)),0) end) else 0 end) as head_billdiy_ud8,	 
	 SUM(case when ISNUMERIC(head_billdiy_ud9) =1 then (case when len(head_billdiy_ud9)>20 then 0 else isnull(try_cast(head_billdiy_ud9 as decimal(28,8)),0) end) else 0 end) as head_billdiy_ud9,	 
	 SUM(case when ISNUMERIC(head_billdiy_ud10) =1 then (case when len(head_billdiy_ud10)>20 then 0 else isnull(try_cast(head_billdiy_ud10 as decimal(28,8)),0) end) else 0 end) as head_billdiy_ud10,
	 SUM(case when ISNUMERIC(head_billdiy_ud11) =1 then (case when len(head_billdiy_ud11)>20 then 0 else isnull(try_cast(head_billdiy_ud11 as decimal(28,8)),0) end) else 0 end) as head_billdiy_ud11,	 
	 SUM(case when ISNUMERIC(head_billdiy_ud12) =1 then (case when len(head_billdiy_ud12)>20 then 0 else isnull(try_cast(head_billdiy_ud12 as decimal(28,8)),0) end) else 0 end) as head_billdiy_ud12,
	 SUM(case when ISNUMERIC(head_billdiy_ud13) =1 then (case when len(head_billdiy_ud13)>20 then 0 else isnull(try_cast(head_billdiy_ud13 as decimal(28,8)),0) end) else 0 end) as head_billdiy_ud13,	 
	 SUM(case when ISNUMERIC(head_billdiy_ud14) =1 then (case when len(head_billdiy_ud14)>20 then 0 else isnull(try_cast(head_billdiy_ud14 as decimal(28,8)),0) end) else 0 end) as head_billdiy_ud14,	 
	 SUM(case when ISNUMERIC(head_billdiy_ud15) =1 then (case when len(head_billdiy_ud15)>20 then 0 else isnull(try_cast(head_billdiy_ud15 as decimal(28,8)),0) end) else 0 end) as head_billdiy_ud15,
	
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
	SUM(case when ISNUMERIC(detail_billdiy_ud1) =1 then (case when len(detail_billdiy_ud1)>20 then 0 else isnull(try_cast(detail_billdiy_ud1 as decimal(28,8)),0) end) else 0 end) as detail_billdiy_ud1,
	 SUM(case when ISNUMERIC(detail_billdiy_ud2) =1 then (case when len(detail_billdiy_ud2)>20 then 0 else isnull(try_cast(detail_billdiy_ud2 as decimal(28,8)),0) end) else 0 end) as detail_billdiy_ud2,
	 SUM(case when ISNUMERIC(detail_billdiy_ud3) =1 then (case when len(detail_billdiy_ud3)>20 then 0 else isnull(try_cast(detail_billdiy_ud3 as decimal(28,8)),0) end) else 0 end) as detail_billdiy_ud3,
	 SUM(case when ISNUMERIC(detail_billdiy_ud4) =1 then (case when len(detail_billdiy_ud4)>20 then 0 else isnull(try_cast(detail_billdiy_ud4 as decimal(28,8)),0) end) else 0 end) as detail_billdiy_ud4,
	 SUM(case when ISNUMERIC(detail_billdiy_ud5) =1 then (case when len(detail_billdiy_ud5)>20 then 0 else isnull(try_cast(detail_billdiy_ud5 as decimal(28,8)),0) end) else 0 end) as detail_billdiy_ud5,
	 SUM(case when ISNUMERIC(detail_billdiy_ud6) =1 then (case when len(detail_billdiy_ud6)>20 then 0 else isnull(try_cast(detail_billdiy_ud6 as decimal(28,8)),0) end) else 0 end) as detail_billdiy_ud6,
	 SUM(case when ISNUMERIC(detail_billdiy_ud7) =1 then (case when len(detail_billdiy_ud7)>20 then 0 else isnull(try_cast(detail_billdiy_ud7 as decimal(28,8)),0) end) else 0 end) as detail_billdiy_ud7,
	 SUM(case when ISNUMERIC(detail_billdiy_ud8) =1 then (case when len(detail_billdiy_ud8)>20 then 0 else isnull(try_cast(detail_billdiy_ud8 as decimal(28,8)),0) end) else 0 end) as detail_billdiy_ud8,
	 SUM(case when ISNUMERIC(detail_billdiy_ud9) =1 then (case when len(detail_billdiy_ud9)>20 then 0 else isnull(try_cast(detail_billdiy_ud9 as decimal(28,8)),0) end) else 0 end) as detail_billdiy_ud9,	 
	 SUM(case when ISNUMERIC(detail_billdiy_ud10) =1 then (case when len(detail_billdiy_ud10)>20 then 0 else isnull(try_cast(detail_billdiy_ud10 as decimal(28,8)),0) end) else 0 end) as detail_billdiy_ud10,
	 SUM(case when ISNUMERIC(detail_billdiy_ud11) =1 then (case when len(detail_billdiy_ud11)>20 then 0 else isnull(try_cast(detail_billdiy_ud11 as decimal(28,8)),0) end) else 0 end) as detail_billdiy_ud11,
	 SUM(case when ISNUMERIC(detail_billdiy_ud12) =1 then (case when len(detail_billdiy_ud12)>20 then 0 else isnull(try_cast(detail_billdiy_ud12 as decimal(28,8)),0) end) else 0 end) as detail_billdiy_ud12,
	 SUM(case when ISNUMERIC(detail_billdiy_ud13) =1 then (case when len(detail_billdiy_ud13)>20 then 0 else isnull(try_cast(detail_billdiy_ud13 as decimal(28,8)),0) end) else 0 end) as detail_billdiy_ud13,
	 SUM(case when ISNUMERIC(detail_billdiy_ud14) =1 then (case when len(detail_billdiy_ud14)>20 then 0 else isnull(try_cast(detail_billdiy_ud14 as decimal(28,8)),0) end) else 0 end) as detail_billdiy_ud14,
	 SUM(case when ISNUMERIC(detail_billdiy_ud15) =1 then (case when len(detail_billdiy_ud15)>20 then 0 else isnull(try_cast(detail_billdiy_ud15 as decimal(28,8)),0) end) else 0 end) as detail_billdiy_ud15,	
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
", queryParams.ShowType == 0
                    ? "and s.relativeproductrowid = @relativeproductrowid"
                    : "",
                orderby
                );
            #endregion
            // The initial array is replaced by the call's result. The code reads index 0 as the
            // page and index 1 as the totals row, in the order of the two SELECTs in the batch.
            var ds = new DataTable[2];
            using (var context = DbContextFactory.Create())
            {
                ds = context.ExecuteProcedureEx(sql.ToString(), builder, null, null, CommandType.Text, true);
            }

            // The count comes from the totals row, so it covers all of #result rather than just
            // this page. An aggregate SELECT without GROUP BY returns one row even when #result is
            // empty, so Rows[0] exists and the count is then 0.
            SetItemCount(Convert.ToInt32(ds[1].Rows[0]["count"]));
            // sumData is cleared on every query, so totals from an earlier page or bill do not
            // carry over.
            sumData.Clear();
            // This checks the page, not the totals. A request past the last page therefore leaves
            // sumData empty, and the summary row gets no totals.
            if (ds[0].Rows.Count > 0)
            {
                var item = ds[1].Rows[0];
                sumData.Add("qty", item["qty"]);
                sumData.Add("MaterialQty", item["MaterialQty"]);
                sumData.Add("bomrefqty", item["bomrefqty"]);
                sumData.Add("UseQty", item["UseQty"]);
                // noMaterialQty and noUseQty are worked out in SQL. For Qty 100, MaterialQty 70,
                // MaterialBackQty 10 and UseQty 50, the row shows MaterialQty 60 (net of returns),
                // noMaterialQty 100−70+10 = 40 and noUseQty 70−10−50 = 10. The totals add up these
                // derived values.
                sumData.Add("noMaterialQty", item["noMaterialQty"]);
                sumData.Add("noUseQty", item["noUseQty"]);
                // Adds the custom-field totals from the same row, with the same flag arguments as
                // the base AddSummaryItems call below.
                SumDataAdd(sumData, ds[1], true, true, TelriDor.Web.Config.UserConfigSetting.IsUseDefineTextSum);
            }

            return ds[0];
        }

        /// <summary>
        /// Maps the totals kept by Query onto summary columns. The grid keys are lowercase, while
        /// sumData keeps the SQL column names.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // An empty sumData, when no query has run or the page was empty, leaves the summary
            // without these items.
            if (sumData.Count > 0)
            {
                items.Add("qty", sumData["qty"]);
                items.Add("materialqty", sumData["MaterialQty"]);
                items.Add("bomrefqty", sumData["bomrefqty"]);
                items.Add("useqty", sumData["UseQty"]);
                items.Add("nomaterialqty", sumData["noMaterialQty"]);
                items.Add("nouseqty", sumData["noUseQty"]);
                base.AddSummaryItems(items, sumData, true, true, TelriDor.Web.Config.UserConfigSetting.IsUseDefineTextSum);
            }
        }

        /// <summary>
        /// Returns sumData as Query last left it.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            // The row count is read from rowCount under intRowCount with a default of 0. It is not
            // taken from the totals row that Query passes to SetItemCount.
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }

        public override string reportName()  { return "委外加工任务明细表"; }

        /// <summary>
        /// Returns the constant 3 in place of the inherited type lookup.
        /// </summary>
        public override int GetType() { return 3; }
    }
}
