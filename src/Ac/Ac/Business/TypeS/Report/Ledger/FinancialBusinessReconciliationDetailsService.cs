/*
 * Reconciles one finance account against the business data for the same account and reports a
 * fixed list of checks, each as a row with a 正常 or 差异 style result. GetList stores the query
 * parameters in a field and picks QueryStock, QueryDeal or QueryAccount by ReconciliationType.
 * Each of these runs its checks in turn and appends one row per check to the shared result list.
 * When a row reports a difference, the user can open its detail: QueryStockDetail, QueryDealDetail
 * and QueryAccountDetail serve the first two rows by RowNo, and each numbered detail method
 * returns a DataTable for the row at that position in its list. The detail methods take their own
 * parameters and do not depend on GetList having run.
 */
using Ac.IBusiness.Accounting.FinalProcessing;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using Models;
using System.Data;
using static System.DbManger;

namespace Ac.Business.TypeS.Report.Ledger
{
    /// <summary>
    /// An instance carries state between calls: GetList sets par, and result keeps growing with
    /// every call, so a new instance per reconciliation gives a list holding only that run's rows.
    /// None of the detail methods reads either field, so they work on any instance.
    /// </summary>
    public class FinancialBusinessReconciliationDetailsService : IFinancialBusinessReconciliationDetailsService
    {



        /// <summary>
        /// Holds the parameters of the current GetList call for QueryStock, QueryDeal and
        /// QueryAccount. The detail methods ignore it and use their own par argument.
        /// </summary>
        private FinancialBusinessReconciliationDetailsQueryParams par;
        /// <summary>
        /// 财务业务对账明细
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        public List<FinancialBusinessReconciliationDetailsDto> GetList(FinancialBusinessReconciliationDetailsQueryParams par)
        {
            // The query methods take no arguments and read this field, so it must be set before
            // any of them runs. When ReconciliationType is not 1, 2 or 3, nothing is added and
            // result is returned as it stands.
            this.par = par;
            // Types 1 and 3 identify the account by par.Aid, and type 2 by the four-character code
            // in par.ACode. All three also read BillDateStart, BillDateEnd and the four movement
            // totals supplied by the caller.
            if (par.ReconciliationType == 1)
            {
                // Adds eight rows in this order: opening, movement before the start date, movement
                // in the period, manual vouchers, documents without vouchers, documents without
                // cost carry-over, period mismatch and amount mismatch.
                QueryStock();
            }
            else if (par.ReconciliationType == 2)
            {
                // Adds nine rows: the same first five titles as the stock check, then period
                // mismatch, amount mismatch, business items outside the mapped codes that point at
                // the account, and vouchers of listed document types that use the account.
                QueryDeal();
            }
            else if (par.ReconciliationType == 3)
            {
                // Adds seven rows: the first five titles as in the stock check, then period
                // mismatch and amount mismatch. This list has no carry-over row.
                QueryAccount();
            }
            // result is created once per instance and GetList only appends to it, so rows from an
            // earlier call on the same instance are still in the returned list. Each QueryX method
            // adds its rows in a fixed order, and the RowNo values used by the detail queries line
            // up with that order.
            return result;
        }

        /// <summary>
        /// Created with the instance and never cleared by any method here. In each row ItemName and
        /// Explain are fixed per check, while Result, ResultDescription, JoinQuery and IsNormal are
        /// set from the check's value.
        /// </summary>
        List<FinancialBusinessReconciliationDetailsDto> result = new List<FinancialBusinessReconciliationDetailsDto>();
        /// <summary>
        /// This is the empty text shown in ResultDescription and JoinQuery when a check passes. The
        /// detail link is only offered when the text is not empty.
        /// </summary>
        string t = string.Empty;
        //1仓库科目
        public void QueryStock()
        {
            // Returns finance opening minus business opening for stock under account @Aid. ISNULL
            // turns an empty side into 0, so a missing side shows up as the full amount of the
            // other side. Finance 1200 against business 1000 gives 200, which is reported as
            // "财务端多：200".
            var sql1 = @"declare @total NUMERIC(28,8),@total1 NUMERIC(28,8);
                        select @total = sum(isnull(i.costtotal,0)) from Bas_PType p
                        inner join Bas_ptypestocktype s on p.stocktypeid=s.id
                        inner join Ini_Main_GoodsStocks i on i.PID=p.PID
                        inner join Bas_Stock k on k.KID=i.KID
                        where s.accountitemid=@Aid
                        
                        SELECT @total1 = SUM(IniTotal)  
                        from Ac_Bas_Finance_Init 
                        where Aid = @Aid  AND IniTotal != 0
                        select ISNULL(@total1,0) - ISNULL(@total,0)";
            // A positive value means the finance side is higher and a negative one means it is
            // lower. The sign drives the 多/少 text below.
            decimal initTotal = Ado.GetDecimal(sql1, new { Aid = par.Aid });
            // Every check compares the value with zero only after ToTotal, so the exact-zero tests
            // below work on the converted value.
            initTotal = initTotal.ToTotal();
            // Row 1 of every check list. IsNormal and the 正常/差异 text come from the same zero test,
            // and Math.Abs leaves the direction to 多 or 少, so a value of -150 after ToTotal is
            // shown as 财务端少：150. On a difference JoinQuery offers the detail that QueryStockDetail
            // returns for RowNo 1.
            result.Add(new FinancialBusinessReconciliationDetailsDto()
            {
                ItemName = "检查开账期初是否一致",
                Explain = "检查业务开账期初、财务初始化数据是否一致；注意两边的开账期",
                Result = (initTotal == 0 ? "正常" : "差异"),
                ResultDescription = (initTotal == 0 ? t : $"财务端{(initTotal > 0 ? "多" : "少")}：{Math.Abs(initTotal)}"),
                JoinQuery = (initTotal == 0 ? t : "查询明细"),
                IsNormal = initTotal == 0,
            });

            // Compares business cost against vouchers for the account dated strictly before the
            // start date. Red-word documents and vouchers with RedState other than 0 are excluded,
            // and only voucher states 0 and 3 count. The account's Direction decides whether debit
            // or credit is positive, so the finance figure has the same sign as the business one.
            var sql2 = @"declare @total NUMERIC(28,8),@total1 NUMERIC(28,8);
                            select @total = sum(c.CostTotal) from Bas_PType p
                            inner join Bas_ptypestocktype s on p.stocktypeid=s.id
                            inner join Main_InOutStockTable c on c.PID=p.PID
                            where c.BillDate < @StartDate and c.RedWord=0 and s.accountitemid=@Aid
                         
                            select @total1 = SUM(case when d.Direction = 0 then c.BorrowTotal - c.LoanTotal  else c.LoanTotal - c.BorrowTotal end)
                            from Ac_Bill_Voucher_Index b 
                            join Ac_Bill_Voucher_Item c on b.Id = c.Mid
                            join Ac_Bas_Account d on d.id = c.Aid
                            where b.BillDate < @StartDate and b.BillState  in (0, 3) AND b.RedState = 0 and d.Id = @Aid 
                            select ISNULL(@total1,0) - ISNULL(@total,0)";
            //开账到小于所查期间的业务发生数据是否一致
            decimal faStock = Ado.GetDecimal(sql2, new { Aid = par.Aid, StartDate = par.BillDateStart.Format("yyyy-MM-dd") });
            // A positive value means the vouchers before the start date add up to more than the
            // stock cost of the documents before it. For example, vouchers netting 800 against 750
            // of cost give 50.
            faStock = faStock.ToTotal();
            // Row 2, whose detail is QueryStockDetail with RowNo 2. The 50 from the example is
            // shown as 财务端多：50, and a value of -50 would read 财务端少：50.
            result.Add(new FinancialBusinessReconciliationDetailsDto()
            {
                ItemName = "检查开账后到小于所查期间的业务发生数据是否一致",
                Explain = "检查从开账到小于所查开始期间的财务、业务发生数据是否一致",
                Result = (faStock == 0 ? "正常" : "差异"),
                ResultDescription = (faStock == 0 ? t : $"财务端{(faStock > 0 ? "多" : "少")}：{Math.Abs(faStock)}"),
                JoinQuery = (faStock == 0 ? t : "查询明细"),
                IsNormal = faStock == 0,
            });


            // This is finance net movement minus business net movement, both supplied by the
            // caller. For example, Cw 500−100=400 and Yw 450−80=370 give 30, reported as
            // "财务端多：30".
            decimal totalYw = par.AddTotalCw - par.MinTotalCw - (par.AddTotalYw - par.MinTotalYw); //当前所查期间业务发生额
            // No database read backs this row, so if the caller leaves all four totals at 0 the
            // value is 0 and the row reports 正常 whatever the account holds.
            totalYw = totalYw.ToTotal();
            // Row 3. On a difference, JoinQuery holds a sentence that points the user to the
            // checks below, not the 查询明细 link text the other rows use.
            result.Add(new FinancialBusinessReconciliationDetailsDto()
            {
                ItemName = "检查所查期间的发生额是否一致",
                Explain = $"检查当前所查期间业务、财务发生额是否一致",
                Result = (totalYw == 0 ? "正常" : "差异"),
                ResultDescription = (totalYw == 0 ? t : $"财务端{(totalYw > 0 ? "多" : "少")}：{Math.Abs(totalYw)}"),
                JoinQuery = (totalYw == 0 ? t : "此项存在异常可能是因为手工做过凭证或业务单据未全部生成凭证；或者手工修改过业务端生成的凭证，请按以下几项详细分析检查。"),
                IsNormal = totalYw == 0,
            });

            //手工凭证数
            var sqlVoucher = @"select COUNT(1) from Ac_Bill_Voucher_Index
                            where  BillState in (0,3) and BillDate<= @EndDate 
                            and SourceType not in (1,3,5)
                            and id in (select mid from Ac_Bill_Voucher_Item where aid = @Aid ) ";
            // Counts vouchers up to the end date that touch @Aid and whose SourceType is not 1, 3
            // or 5, so vouchers linked to documents or carry-over are left out. It starts from the
            // first voucher and has no lower date bound.
            int voucherCount = Ado.GetInt(sqlVoucher, new { Aid = par.Aid, EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            // Row 4. A count of 0 is the only normal case. Any positive count is reported with the
            // 张 suffix, so 3 vouchers read as 手工凭证数：3张.
            result.Add(new FinancialBusinessReconciliationDetailsDto()
            {
                ItemName = "检查总账端是否有手工做过会计凭证",
                Explain = "手工在总账里录入了凭证是不会影响到业务数据，所以要排查一下是否存在此情况",
                Result = (voucherCount > 0 ? "有手工凭证" : "正常"),
                ResultDescription = (voucherCount == 0 ? t : $"手工凭证数：{voucherCount}张"),
                JoinQuery = (voucherCount == 0 ? t : "查询明细"),
                IsNormal = voucherCount == 0,
            });

            //业务端单据未生成会计凭证的数量
            var sqlM = @"select COUNT(1) from (select BillNumberId,BillType,BillDate,SUM(CostTotal)CostTotal from Main_InOutStockTable V where RedWord=0 
                             AND V.BillNumberId NOT IN(SELECT BillNumberId FROM Bill_ARAPIndex WHERE BILLTYPE=V.BillType AND BillNumberId=V.BillNumberId AND IsAssetInit=1)
                            group by  BillNumberId,BillType,BillDate) B
                            WHERE b.BillDate<= @EndDate and b.CostTotal<>0
                            and b.BillType  not in (9,16,17,21,23,183,202,703,704,705,711,802,803,305,215,11,45,160) 
                            AND B.BillNumberId NOT IN (SELECT BillNumberId FROM Ac_Bill_Voucher_Relation  WHERE BillType = B.BillType and SourceType = 1) ";
            // This count is taken across every stock document, not only those under par.Aid.
            // Documents flagged IsAssetInit in Bill_ARAPIndex and documents whose cost adds up to
            // 0 are skipped. A document counts when no SourceType 1 relation points to it.
            int mCount = Ado.GetInt(sqlM, new { EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            // Row 5, detailed by QueryStockDetail5. Each document type that sqlM excludes is one
            // that sqlBill checks for a SourceType 3 carry-over instead. Types 6, 161, 804, 805
            // and 809 are not excluded, so they are checked both here for a SourceType 1 voucher
            // and by sqlBill for a carry-over.
            result.Add(new FinancialBusinessReconciliationDetailsDto()
            {
                ItemName = "检查业务端是否有单据未生成会计凭证",
                Explain = "排查是否有业务单据未生成凭证，如果有未生成凭证，也会造成两边数据不一致",
                Result = (mCount > 0 ? "有单据未生成凭证" : "正常"),
                ResultDescription = (mCount == 0 ? t : $"未生成凭证单据张数：{mCount}张"),
                JoinQuery = (mCount == 0 ? t : "查询明细"),
                IsNormal = mCount == 0,
            });


            //查询所查期间业务数据未结转成本的数量
            var sqlBill = @"select COUNT(1) from (select BillNumberId,BillType,BillDate,SUM(CostTotal)CostTotal from Main_InOutStockTable where RedWord=0 
                            and (BillType in (161,11,45,305,215,160,9,17,21,23,202,16,703,704,705,802,803,804,805,809,711,183) 
                            or (BillType =6 and DiscountTotal<>CostTotal ))
                            group by  BillNumberId,BillType,BillDate) B
                            WHERE b.BillDate>= @StartDate AND b.BillDate<= @EndDate and b.CostTotal<>0
                            and b.BillType in (6,161,11,45,305,215,160,9,17,21,23,202,16,703,704,705,802,803,804,805,809,711,183) 
                            AND B.BillNumberId NOT IN (SELECT BillNumberId FROM Ac_Bill_Voucher_Relation  WHERE BillType = B.BillType and SourceType = 3) ";
            // Only documents inside the queried period count here. Type 6 takes part only when its
            // DiscountTotal differs from its CostTotal. A document counts when no SourceType 3
            // relation exists for it.
            int billCount = Ado.GetInt(sqlBill, new { StartDate = par.BillDateStart.Format("yyyy-MM-dd"), EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            //是否做了成本结转
            result.Add(new FinancialBusinessReconciliationDetailsDto()
            {
                ItemName = "检查是否做了业务端的成本结转",
                Explain = "检查是否进行了业务成本结转，为了保证成本数据准确，业务成本结转前请先进行成本重算；<span style='color:red;'>如果要核对各单据类型结转的成本金额与业务是否一致，可以用结转生成的凭证数据与进销存汇总表里的各单据类型逐一核对，如果有差额，可以删除结转的凭证重新结转</span>",
                Result = (billCount > 0 ? "有单据未结转" : "正常"),
                ResultDescription = (billCount == 0 ? t : $"未结转单据张数：{billCount}张"),
                JoinQuery = (billCount > 0 ? "查询明细" : t),
                IsNormal = billCount == 0,
            });


            //所查期间业务的业务月份与会计凭证的会计月份不在同一个月里
            var sqlDif = @"select COUNT(1) from (select BillNumberId,BillType,BillDate,SUM(CostTotal)CostTotal from Main_InOutStockTable where RedWord=0 
                            group by  BillNumberId,BillType,BillDate) B
                            inner join V_BillIndexTable v on v.BillType=b.BillType and v.BillNumberId=b.BillNumberId
                            INNER JOIN Ac_Bill_Voucher_Relation A ON B.BillNumberId=A.BillNumberId AND B.BillType=A.BillType
                            INNER JOIN Ac_Bill_Voucher_Index AC ON AC.Id=A.VoucherId
                            LEFT JOIN Ac_Bas_Period AP ON AP.FMonth=AC.FMonth AND AP.Sid=AC.Sid AND AP.FYear=AC.FYear
                            WHERE   b.CostTotal<>0  AND AC.BillDate BETWEEN AP.FbeginData AND AP.FEndData
                            AND AC.BillDate<=@EndDate
                            AND (V.BillDate>AP.FEndData OR V.BillDate<AP.FbeginData) ";
            // Picks out documents whose voucher date lies in the voucher's own accounting period
            // while the document date lies outside that period. If the period row is missing, the
            // BETWEEN is never true, so such rows are not counted.
            int dif = Ado.GetInt(sqlDif, new { EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            // Row 7, detailed by QueryStockDetail7. Unlike most rows, the count goes into Result
            // and ResultDescription stays empty. COUNT never returns a negative, so the <= 0 test
            // in Result and the == 0 tests elsewhere agree.
            result.Add(new FinancialBusinessReconciliationDetailsDto()
            {
                ItemName = "检查业务单据与对应凭证是否在相同期间里",
                Explain = "检查是否存在业务单据与对应凭证不在相同期间里，如果存在这样的情况，也会造成业务财务数据不一致",
                Result = (dif <= 0 ? "正常" : $"业务单据与凭证不在相同期间：{dif}张"),
                ResultDescription = t,
                JoinQuery = (dif == 0 ? t : "查询明细"),
                IsNormal = dif == 0,
            });


            // These are three unioned comparisons, each kept only where the document total differs
            // from the voucher total. The first is SourceType 1 stock documents against the
            // absolute net debit. The second is credence bills against type 159 vouchers, on both
            // debit and credit. The third is SourceType 3 carry-over against the absolute net
            // credit, with f=1 marking the carry-over rows. The voucher side is LEFT JOINed, so a
            // document with no matching voucher line gives NULL, and "<> NULL" is never true, so
            // that document is not counted. Everything is limited to SID 2 and to accounts listed
            // in Bas_ptypestocktype.
            string sql3 = @"
select COUNT(1) from (
select A.*,N.BillName,B.BillCode,b.BillDate,v.BillDate as CBillDate,v.TypeNo,case when f=0 then '否' else '是' end as 是否结转凭证,ABS(a.JTOTAL-a.DTOTAL) as 业务金额,ABS(a.CJTOTAL-a.CDTOTAL) as 财务金额 from (

select * from (
select i.SID,i.BillType,ac.VoucherId,pt.accountitemid,ABS(SUM(CASE WHEN I.BillType IN (706,807,57,205) THEN I.CostTotal ELSE I.DiscountTotal END)) JTOTAL,0 as DTOTAL,0 as f from Main_InOutStockTable I
inner join Bas_PType P on I.PID=P.PID
inner join Bas_ptypestocktype pt on pt.id=p.stocktypeid
inner join Ac_Bill_Voucher_Relation AC on AC.BillType=i.BillType and ac.BillNumberId=i.BillNumberId
WHERE i.SID=2 and i.RedWord=0 /*and I.BillType in(34,161,14,201)*/ AND I.BillDate BETWEEN @StartDate AND @EndDate and ac.SourceType=1
group by i.SID,ac.VoucherId,pt.accountitemid,i.BillType) CG
LEFT JOIN (
select A.Sid AS CSID,c.BillType AS CBILLTYPE,a.Id ,B.Aid,ABS(SUM(B.BorrowTotal-B.LoanTotal)) CJTOTAL,0 as CDTOTAL  from Ac_Bill_Voucher_Index A
INNER JOIN Ac_Bill_Voucher_Item B ON A.Id=B.Mid
INNER JOIN (select BILLTYPE,VoucherId from Ac_Bill_Voucher_Relation where /*BillType in(34,161,14,201)  and*/ SourceType=1  GROUP BY BILLTYPE,VoucherId ) C ON C.VoucherId=A.Id
WHERE A.BillDate BETWEEN @StartDate AND @EndDate  AND A.Sid=2 and B.Aid in (select accountitemid from Bas_ptypestocktype) 
GROUP BY  A.Sid,B.Aid,c.BillType ,a.Id) CGZ ON CG.VoucherId=CGZ.Id  AND CG.accountitemid=CGZ.Aid AND CG.SID=CGZ.CSid
WHERE CG.JTOTAL<>CGZ.CJTOTAL

union all 

select * from (
select A.SID,a.BillType,ac.VoucherId,P.accountitemid,SUM(J_Total) JTOTAL,SUM(D_Total) DTOTAL,0 as f   from Bill_CredenceIndex A
INNER JOIN Bill_AccountCredence B ON A.BillNumberId=B.BillNumberID AND A.BillType=B.BillType
INNER JOIN bas_itemobject J ON J.aid=B.AID AND J.sid=B.SID
INNER JOIN Bas_ptypestocktype P ON P.accountitemid=J.objectid 
INNER JOIN Ac_Bill_Voucher_Relation AC ON AC.BillNumberId=B.BillNumberID AND AC.BillType=B.BillType
WHERE A.BillDate BETWEEN @StartDate AND @EndDate  AND A.Sid=2
GROUP BY  A.Sid,P.accountitemid,a.BillType ,AC.VoucherId) CG
LEFT JOIN (
select A.Sid AS CSID,c.BillType AS CBILLTYPE,a.Id,B.Aid,SUM(B.BorrowTotal) CJTOTAL,SUM(B.LoanTotal) CDTOTAL   from Ac_Bill_Voucher_Index A
INNER JOIN Ac_Bill_Voucher_Item B ON A.Id=B.Mid
INNER JOIN (select BILLTYPE,VoucherId from Ac_Bill_Voucher_Relation where BillType=159  and SourceType=1 GROUP BY BILLTYPE,VoucherId ) C ON C.VoucherId=A.Id
WHERE A.BillDate BETWEEN @StartDate AND @EndDate  AND A.Sid=2 and B.Aid in (select accountitemid from Bas_ptypestocktype) 
GROUP BY  A.Sid,B.Aid,c.BillType,a.Id) CGZ ON CG.VoucherId=CGZ.id AND CG.accountitemid=CGZ.Aid AND CG.SID=CGZ.CSid
where cg.JTOTAL<>cgz.CJTOTAL or cg.DTOTAL<>cgz.CDTOTAL
 union all 

select * from (
select i.SID,i.BillType,ac.VoucherId,pt.accountitemid,0 AS JTOTAL, case when I.BillType IN(6,161) then ABS(SUM((-I.DiscountTotal)-(-i.CostTotal))) ELSE  ABS(SUM(i.CostTotal)) END DTOTAL,1 as f 
from Main_InOutStockTable I
inner join Bas_PType P on I.PID=P.PID
inner join Bas_ptypestocktype pt on pt.id=p.stocktypeid
inner join Ac_Bill_Voucher_Relation AC on AC.BillType=i.BillType and ac.BillNumberId=i.BillNumberId
WHERE i.SID=2 and i.RedWord=0 and I.BillType in(305,11,160,202,9,703,802,805,183,215,45,704,705,803,804,6,161) AND I.BillDate BETWEEN @StartDate AND @EndDate and ac.SourceType=3
group by i.SID,ac.VoucherId,pt.accountitemid,i.BillType) CG
LEFT JOIN (
select A.Sid AS CSID,c.BillType AS CBILLTYPE,a.Id,B.Aid,0 AS CJTOTAL,ABS(SUM(B.LoanTotal-B.BorrowTotal)) CDTOTAL  from Ac_Bill_Voucher_Index A
INNER JOIN Ac_Bill_Voucher_Item B ON A.Id=B.Mid
INNER JOIN (select BILLTYPE,VoucherId from Ac_Bill_Voucher_Relation where BillType in(305,11,160,202,9,703,802,805,183,215,45,704,705,803,804,6,161) and SourceType=3 GROUP BY BILLTYPE,VoucherId ) C ON C.VoucherId=A.Id
WHERE A.BillDate BETWEEN @StartDate AND @EndDate  AND A.Sid=2 and B.Aid in (select accountitemid from Bas_ptypestocktype) 
GROUP BY  A.Sid,B.Aid,c.BillType ,a.Id) CGZ ON CG.VoucherId=CGZ.Id  AND CG.accountitemid=CGZ.Aid AND CG.SID=CGZ.CSid
WHERE CG.DTOTAL<>CGZ.CDTOTAL

) A
INNER JOIN Ac_Bill_Voucher_Relation AC ON A.VoucherId=AC.VoucherId AND A.BillType=ac.BillType
INNER JOIN V_BillIndexTable B ON b.BillNumberId=ac.BillNumberId and b.BillType=ac.BillType
inner join Sys_BillName n on n.BillType=b.BillType
inner join Ac_Bill_Voucher_Index v on v.Id=ac.VoucherId
) t1 ";

            // This count has to use the same SQL as QueryStockDetail8, so that the number on the
            // summary row equals the number of rows the detail view returns.
            int totalCount = Ado.GetInt(sql3, new { StartDate = par.BillDateStart.Format("yyyy-MM-dd"), EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            // Row 8, detailed by QueryStockDetail8. The outer join to Ac_Bill_Voucher_Relation
            // repeats each mismatch once per related document of that voucher and type, so the
            // count is in document rows. In the carry-over part, types 6 and 161 use cost minus
            // discount: a discount of 100 and a cost of 80 give ABS(80-100) = 20 on the business
            // side.
            result.Add(new FinancialBusinessReconciliationDetailsDto()
            {
                ItemName = "检查业务单据与生成的会计凭证金额是否一致",
                Explain = "检查业务单据金额与对应的会计凭证金额是否一致，这个步骤可以排查是否手工修改过凭证或结转了成本后是否业务又重算成本了",
                Result = (totalCount == 0 ? "正常" : "差异"),
                ResultDescription = (totalCount == 0 ? t : $"差异条数：{totalCount}条"),
                JoinQuery = (totalCount == 0 ? t : "查询明细"),
                IsNormal = totalCount == 0,
            });
        }

        /// <summary>
        /// RowNo 1 and 2 match the first two rows that QueryStock adds. Any other RowNo returns an
        /// empty list.
        /// </summary>
        public List<object> QueryStockDetail(FinancialBusinessReconciliationDetailsQueryParams par)
        {
            // For RowNo 1 and 2 the list holds exactly one anonymous object. The B-prefixed
            // members describe the finance side, the A-prefixed members the business side, and
            // SyTotal the difference between them.
            if (par.RowNo == 1)
            {
                // The first result set holds the configured opening year and month, which become
                // Item1. The second holds business then finance, in that order, which become
                // Item2[0] and Item2[1]. Changing the order of the UNION ALL swaps ATotal and
                // BTotal.
                var sql1 = @"select Value from Sys_SType_UserConfig where SID=2 and ConfigNo in (2,3);   
                        declare @total NUMERIC(28,8),@total1 NUMERIC(28,8);
                        select @total= sum(isnull(i.costtotal,0)) from Bas_PType p
                        inner join Bas_ptypestocktype s on p.stocktypeid=s.id
                        inner join Ini_Main_GoodsStocks i on i.PID=p.PID
                        inner join Bas_Stock k on k.KID=i.KID
                        where s.accountitemid=@Aid
                       
                        SELECT @total1 =  SUM(IniTotal) 
                        from Ac_Bas_Finance_Init 
                        where Aid = @Aid  AND IniTotal != 0
                        select ISNULL(@total,0) 
                        union all 
                        select ISNULL(@total1,0)";
                // Item1[0] must be the year and Item1[1] the month, in the order the config rows
                // come back. APeriod puts the year and the two-digit month side by side, so year Y
                // with month 5 becomes Y followed by "05".
                var model = Ado.SqlQuery<decimal, decimal>(sql1, new { Aid = par.Aid });
                // The finance opening period comes from GetStartUsingPeroidInfo(0). The business
                // opening period comes from the config rows above, and the two can differ.
                Ac_Bas_Period_Dto period = Business.Core.Bill.PeriodService.GetStartUsingPeroidInfo(0);
                // BPeriod pads the month the same way as APeriod, so month 3 reads as 03 on both
                // sides and the two opening periods line up when shown next to each other.
                List<object> list = new List<object>();
                // SyTotal is finance minus business, the same sign as the summary row. Finance
                // 1200 and business 1000 give 200.
                list.Add(new
                {
                    BPeriod = period.FYear + period.FMonth.ToString().PadLeft(2, '0'),
                    BTotal = model.Item2[1].ToTotal(),

                    APeriod = model.Item1[0] + model.Item1[1].ToString().PadLeft(2, '0'),
                    ATotal = model.Item2[0].ToTotal(),
                    SyTotal = model.Item2[1].ToTotal() - model.Item2[0].ToTotal()
                });

                // Returns a single-element list, which keeps the shape the same as the RowNo 2
                // result.
                return list;
            }

            else if (par.RowNo == 2)
            {
                // The UNION ALL puts business first, then finance, so model[0] is the business
                // total and model[1] the finance total.
                var sql2 = @"declare @total NUMERIC(28,8),@total1 NUMERIC(28,8);
                            select @total = sum(c.CostTotal) from Bas_PType p
                            inner join Bas_ptypestocktype s on p.stocktypeid=s.id
                            inner join Main_InOutStockTable c on c.PID=p.PID
                            where c.BillDate < @StartDate and c.RedWord=0 and s.accountitemid=@Aid
                           
                            select @total1= SUM(case when d.Direction = 0 then c.BorrowTotal - c.LoanTotal  else c.LoanTotal - c.BorrowTotal end)
                            from Ac_Bill_Voucher_Index b 
                            join Ac_Bill_Voucher_Item c on b.Id = c.Mid
                            join Ac_Bas_Account d on d.id = c.Aid
                            where b.BillDate < @StartDate and b.BillState  in (0, 3) AND b.RedState = 0 and d.Id = @Aid 
                            select ISNULL(@total,0) 
                            union all 
                            select ISNULL(@total1,0)";

                // Because ISNULL makes both SELECTs of the UNION ALL yield a row even when nothing
                // matches, model always has two entries and the indexes below stay in range.
                var model = Ado.SqlQuery<decimal>(sql2, new { Aid = par.Aid, StartDate = par.BillDateStart.Format("yyyy-MM-dd") });
                // Built the same way as for RowNo 1, so callers can handle both rows with one
                // display.
                List<object> list = new List<object>();
                // Both sides are totals up to the day before the start date, so the two periods
                // are shown as the same day.
                list.Add(new
                {
                    BPeriod = par.BillDateStart.AddDays(-1).Format("yyyy-MM-dd"),
                    BTotal = model[1].ToTotal(),
                    APeriod = par.BillDateStart.AddDays(-1).Format("yyyy-MM-dd"),
                    ATotal = model[0].ToTotal(),
                    SyTotal = model[1].ToTotal() - model[0].ToTotal()
                });
                // With business 750 and finance 800 before the start, SyTotal is 800 - 750 = 50,
                // which matches row 2 of QueryStock.
                return list;
            }

            // Any RowNo other than 1 or 2, including 0 and negatives, gets an empty list rather
            // than an error.
            return new List<object>();
        }

        /// <summary>
        /// This is the detail for the "documents without vouchers" count and must keep the same
        /// filters as sqlM in QueryStock. If the filters drift apart, the count and the list will
        /// disagree.
        /// </summary>
        public DataTable QueryStockDetail5(FinancialBusinessReconciliationDetailsQueryParams par)
        {
            // Uses the same grouping and filters as sqlM, plus inner joins to Sys_BillName and
            // V_BillIndexTable for the name, code and comment. A document with no row in either of
            // those is counted by sqlM but not listed here.
            var sql7 = @"select VB.BillNumberId,S.BillName,VB.BillCode,VB.BillDate, VB.Comment, ABS(b.CostTotal) as Total from (select                               BillNumberId,BillType,BillDate,SUM(CostTotal)CostTotal from Main_InOutStockTable V where RedWord=0 
AND V.BillNumberId NOT IN(SELECT BillNumberId FROM Bill_ARAPIndex WHERE BILLTYPE=V.BillType AND BillNumberId=V.BillNumberId AND IsAssetInit=1)
                group by  BillNumberId,BillType,BillDate) B
                INNER JOIN Sys_BillName S ON S.BillType=B.BillType
                INNER JOIN V_BillIndexTable VB ON VB.BillNumberId=B.BillNumberId AND VB.BillType=B.BillType
                WHERE b.BillDate<= @EndDate  and b.CostTotal<>0 and b.BillType  not in (9,16,17,21,23,183,202,703,704,705,711,802,803,305,215,11,45,160) 
                 AND B.BillNumberId NOT IN (SELECT BillNumberId FROM Ac_Bill_Voucher_Relation  WHERE BillType = B.BillType and SourceType = 1)";
            // Only EndDate is passed because the check has no start bound, so documents from the
            // first one up to the end date are listed.
            DataTable dt = Ado.GetDataTable(sql7, new { EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            return dt;
        }
        /// <summary>
        /// This is the detail for the uncarried-cost count and must keep the same filters as
        /// sqlBill. Total is the absolute value of the summed cost.
        /// </summary>
        public DataTable QueryStockDetail6(FinancialBusinessReconciliationDetailsQueryParams par)
        {
            // Uses the same grouping and filters as sqlBill, with the name and index joins added.
            // The DiscountTotal test for type 6 is applied per line before grouping, so only the
            // differing lines of a type 6 document add to its CostTotal.
            var sql8 = @"select VB.BillNumberId,S.BillName,VB.BillCode,VB.BillDate, VB.Comment, ABS(b.CostTotal) as Total from (select                               
                BillNumberId,BillType,BillDate,SUM(CostTotal)CostTotal from Main_InOutStockTable where RedWord=0 
                and (BillType in (161,11,45,305,215,160,9,17,21,23,202,16,703,704,705,802,803,804,805,809,711,183) 
                or (BillType =6 and DiscountTotal<>CostTotal ))
                group by  BillNumberId,BillType,BillDate) B
                INNER JOIN Sys_BillName S ON S.BillType=B.BillType
                INNER JOIN V_BillIndexTable VB ON VB.BillNumberId=B.BillNumberId AND VB.BillType=B.BillType
                WHERE b.BillDate>= @StartDate AND b.BillDate<= @EndDate  and b.CostTotal<>0
                and b.BillType in (6,161,11,45,305,215,160,9,17,21,23,202,16,703,704,705,802,803,804,805,809,711,183) 
                AND B.BillNumberId NOT IN (SELECT BillNumberId FROM Ac_Bill_Voucher_Relation  WHERE BillType = B.BillType and SourceType = 3)";
            // Both bounds are passed here because this list, unlike the unvouchered one, covers
            // only the queried period.
            DataTable dt = Ado.GetDataTable(sql8, new { StartDate = par.BillDateStart.Format("yyyy-MM-dd"), EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            return dt;
        }

        /// <summary>
        /// This is the detail for the period-mismatch count and must match sqlDif. V_BillIndexTable
        /// is joined twice, as v for the date test and VB for the output columns.
        /// </summary>
        public DataTable QueryStockDetail7(FinancialBusinessReconciliationDetailsQueryParams par)
        {
            // Each row pairs a document with one of its vouchers, so a document tied to two
            // vouchers whose periods both exclude its date appears twice, once with each voucher's
            // date, TypeNo and Comment.
            var sql9 = @"select VB.BillNumberId,S.BillName,VB.BillCode,VB.BillDate,AC.Id,AC.BillDate as VoucherDate,AC.TypeNo,AC.Comment from (select   BillNumberId,BillType,BillDate,SUM(CostTotal)CostTotal from Main_InOutStockTable where RedWord=0 
                group by  BillNumberId,BillType,BillDate) B
                inner join V_BillIndexTable v on v.BillType=b.BillType and v.BillNumberId=b.BillNumberId
                INNER JOIN Ac_Bill_Voucher_Relation A ON B.BillNumberId=A.BillNumberId AND B.BillType=A.BillType
                INNER JOIN Ac_Bill_Voucher_Index AC ON AC.Id=A.VoucherId
                INNER JOIN Sys_BillName S ON S.BillType=B.BillType
                INNER JOIN V_BillIndexTable VB ON VB.BillNumberId=B.BillNumberId AND VB.BillType=B.BillType
                LEFT JOIN Ac_Bas_Period AP ON AP.FMonth=AC.FMonth AND AP.Sid=AC.Sid AND AP.FYear=AC.FYear
                WHERE   b.CostTotal<>0  AND AC.BillDate BETWEEN AP.FbeginData AND AP.FEndData
                AND AC.BillDate<=@EndDate
                AND (V.BillDate>AP.FEndData OR V.BillDate<AP.FbeginData)";
            // EndDate bounds the voucher date, not the document date, which is tested only against
            // the voucher's period.
            DataTable dt = Ado.GetDataTable(sql9, new { EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            return dt;
        }

        /// <summary>
        /// This is the detail for the amount-difference count and must stay identical to the inner
        /// query of sql3 in QueryStock. YwTotal and CwTotal are the absolute net amounts of each
        /// side.
        /// </summary>
        public DataTable QueryStockDetail8(FinancialBusinessReconciliationDetailsQueryParams par)
        {
            // The columns IsConvert, YwTotal and CwTotal replace the Chinese aliases of the count
            // query, and VoucherDate replaces CBillDate. The rows are the same ones the count
            // wraps, so the aliases do not change the count.
            string sql10 = @"
select A.*,N.BillName,B.BillCode,b.BillDate,v.BillDate as VoucherDate,v.TypeNo,case when f=0 then '否' else '是' end as IsConvert,ABS(a.JTOTAL-a.DTOTAL) as YwTotal,ABS(a.CJTOTAL-a.CDTOTAL) as CwTotal from (

select * from (
select i.SID,i.BillType,ac.VoucherId,pt.accountitemid,ABS(SUM(CASE WHEN I.BillType IN (706,807,57,205) THEN I.CostTotal ELSE I.DiscountTotal END)) JTOTAL,0 as DTOTAL,0 as f from Main_InOutStockTable I
inner join Bas_PType P on I.PID=P.PID
inner join Bas_ptypestocktype pt on pt.id=p.stocktypeid
inner join Ac_Bill_Voucher_Relation AC on AC.BillType=i.BillType and ac.BillNumberId=i.BillNumberId
WHERE i.SID=2 and i.RedWord=0 /*and I.BillType in(34,161,14,201)*/ AND I.BillDate BETWEEN @StartDate AND @EndDate and ac.SourceType=1
group by i.SID,ac.VoucherId,pt.accountitemid,i.BillType) CG
LEFT JOIN (
select A.Sid AS CSID,c.BillType AS CBILLTYPE,a.Id ,B.Aid,ABS(SUM(B.BorrowTotal-B.LoanTotal)) CJTOTAL,0 as CDTOTAL  from Ac_Bill_Voucher_Index A
INNER JOIN Ac_Bill_Voucher_Item B ON A.Id=B.Mid
INNER JOIN (select BILLTYPE,VoucherId from Ac_Bill_Voucher_Relation where /*BillType in(34,161,14,201)  and*/ SourceType=1  GROUP BY BILLTYPE,VoucherId ) C ON C.VoucherId=A.Id
WHERE A.BillDate BETWEEN @StartDate AND @EndDate  AND A.Sid=2 and B.Aid in (select accountitemid from Bas_ptypestocktype) 
GROUP BY  A.Sid,B.Aid,c.BillType ,a.Id) CGZ ON CG.VoucherId=CGZ.Id  AND CG.accountitemid=CGZ.Aid AND CG.SID=CGZ.CSid
WHERE CG.JTOTAL<>CGZ.CJTOTAL

union all 

select * from (
select A.SID,a.BillType,ac.VoucherId,P.accountitemid,SUM(J_Total) JTOTAL,SUM(D_Total) DTOTAL,0 as f   from Bill_CredenceIndex A
INNER JOIN Bill_AccountCredence B ON A.BillNumberId=B.BillNumberID AND A.BillType=B.BillType
INNER JOIN bas_itemobject J ON J.aid=B.AID AND J.sid=B.SID
INNER JOIN Bas_ptypestocktype P ON P.accountitemid=J.objectid 
INNER JOIN Ac_Bill_Voucher_Relation AC ON AC.BillNumberId=B.BillNumberID AND AC.BillType=B.BillType
WHERE A.BillDate BETWEEN @StartDate AND @EndDate  AND A.Sid=2
GROUP BY  A.Sid,P.accountitemid,a.BillType ,AC.VoucherId) CG
LEFT JOIN (
select A.Sid AS CSID,c.BillType AS CBILLTYPE,a.Id,B.Aid,SUM(B.BorrowTotal) CJTOTAL,SUM(B.LoanTotal) CDTOTAL   from Ac_Bill_Voucher_Index A
INNER JOIN Ac_Bill_Voucher_Item B ON A.Id=B.Mid
INNER JOIN (select BILLTYPE,VoucherId from Ac_Bill_Voucher_Relation where BillType=159  and SourceType=1 GROUP BY BILLTYPE,VoucherId ) C ON C.VoucherId=A.Id
WHERE A.BillDate BETWEEN @StartDate AND @EndDate  AND A.Sid=2 and B.Aid in (select accountitemid from Bas_ptypestocktype) 
GROUP BY  A.Sid,B.Aid,c.BillType,a.Id) CGZ ON CG.VoucherId=CGZ.id AND CG.accountitemid=CGZ.Aid AND CG.SID=CGZ.CSid
where cg.JTOTAL<>cgz.CJTOTAL or cg.DTOTAL<>cgz.CDTOTAL
 union all 

select * from (
select i.SID,i.BillType,ac.VoucherId,pt.accountitemid,0 AS JTOTAL, case when I.BillType IN(6,161) then ABS(SUM((-I.DiscountTotal)-(-i.CostTotal))) ELSE  ABS(SUM(i.CostTotal)) END DTOTAL,1 as f 
from Main_InOutStockTable I
inner join Bas_PType P on I.PID=P.PID
inner join Bas_ptypestocktype pt on pt.id=p.stocktypeid
inner join Ac_Bill_Voucher_Relation AC on AC.BillType=i.BillType and ac.BillNumberId=i.BillNumberId
WHERE i.SID=2 and i.RedWord=0 and I.BillType in(305,11,160,202,9,703,802,805,183,215,45,704,705,803,804,6,161) AND I.BillDate BETWEEN @StartDate AND @EndDate and ac.SourceType=3
group by i.SID,ac.VoucherId,pt.accountitemid,i.BillType) CG
LEFT JOIN (
select A.Sid AS CSID,c.BillType AS CBILLTYPE,a.Id,B.Aid,0 AS CJTOTAL,ABS(SUM(B.LoanTotal-B.BorrowTotal)) CDTOTAL  from Ac_Bill_Voucher_Index A
INNER JOIN Ac_Bill_Voucher_Item B ON A.Id=B.Mid
INNER JOIN (select BILLTYPE,VoucherId from Ac_Bill_Voucher_Relation where BillType in(305,11,160,202,9,703,802,805,183,215,45,704,705,803,804,6,161) and SourceType=3 GROUP BY BILLTYPE,VoucherId ) C ON C.VoucherId=A.Id
WHERE A.BillDate BETWEEN @StartDate AND @EndDate  AND A.Sid=2 and B.Aid in (select accountitemid from Bas_ptypestocktype) 
GROUP BY  A.Sid,B.Aid,c.BillType ,a.Id) CGZ ON CG.VoucherId=CGZ.Id  AND CG.accountitemid=CGZ.Aid AND CG.SID=CGZ.CSid
WHERE CG.DTOTAL<>CGZ.CDTOTAL

) A
INNER JOIN Ac_Bill_Voucher_Relation AC ON A.VoucherId=AC.VoucherId AND A.BillType=ac.BillType
INNER JOIN V_BillIndexTable B ON b.BillNumberId=ac.BillNumberId and b.BillType=ac.BillType
inner join Sys_BillName n on n.BillType=b.BillType
inner join Ac_Bill_Voucher_Index v on v.Id=ac.VoucherId";
            // Rows come back in the order SQL Server returns them, because the query has no ORDER
            // BY.
            DataTable dt = Ado.GetDataTable(sql10, new { StartDate = par.BillDateStart.Format("yyyy-MM-dd"), EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            return dt;
        }

        /// <summary>
        /// 往来科目
        /// </summary>
        public void QueryDeal()
        {
            // Business item codes are mapped by the CASE to the four-digit ledger codes compared
            // with @UserCode. Unmapped codes give 0 and never match. par.ACode must be the
            // four-character prefix, because the finance side compares LEFT(UserCode,4).
            var sql = @" declare @total NUMERIC(28,8),@total1 NUMERIC(28,8);
                    select @total = SUM(Total00) from (
                    select CASE WHEN A.UserCode='1151' THEN 1123 WHEN A.UserCode='987' THEN 1122 WHEN A.UserCode='2131' THEN 2203 
                                WHEN A.UserCode IN('212101','212102','212103','2121')  THEN 2202 ELSE 0  END AS AID,
                                SUM(M.Total00) Total00 from Main_AType_Total m
                    inner join Ac_Items a on m.AID=a.AId
                    where A.UserCode in ('987','2131','1151','212101','212102','212103','2121')  GROUP BY A.UserCode) a
                    where aid = @UserCode
                  
                    SELECT @total1 = SUM(IniTotal) 
                    from Ac_Bas_Finance_Init a
                    inner join Ac_Bas_Account b on a.Aid=b.Id and a.Sid=b.Sid
                    where b.sid=2 AND IniTotal != 0 and LEFT(b.UserCode,4)  =  @UserCode 

                    select ISNULL(@total1,0) - ISNULL(@total,0) ";

            // The result is finance minus business, so a positive value is reported as the finance
            // side being higher.
            decimal initTotal = Ado.GetDecimal(sql, new { UserCode = par.ACode });
            // For example, with par.ACode 1122 the business side sums Main_AType_Total for item
            // code 987 only, and the finance side sums the openings of every account whose code
            // starts with 1122.
            initTotal = initTotal.ToTotal();
            // Row 1 of the deal list, detailed by QueryDealDetail with RowNo 1.
            result.Add(new FinancialBusinessReconciliationDetailsDto()
            {
                ItemName = "检查开账期初是否一致",
                Explain = "检查业务开账期初、财务初始化数据是否一致；注意两边的开账期",
                Result = (initTotal == 0 ? "正常" : "差异"),
                ResultDescription = (initTotal == 0 ? t : $"财务端{(initTotal > 0 ? "多" : "少")}：{Math.Abs(initTotal)}"),
                JoinQuery = (initTotal == 0 ? t : "查询明细"),
                IsNormal = initTotal == 0,
            });


            // For the first two item codes the business side takes debit minus credit, and for the
            // rest credit minus debit. The voucher side uses each account's Direction, so both
            // sides carry the same sign. Only documents and vouchers dated before the start date
            // count.
            var sql2 = @"declare @total NUMERIC(28,8),@total1 NUMERIC(28,8);
                            select @total = sum(total) from (
                            select  CASE WHEN A.UserCode='1151' THEN 1123 WHEN A.UserCode='987' THEN 1122 WHEN A.UserCode='2131' THEN 2203 
                                        WHEN A.UserCode IN('212101','212102','212103','2121')  THEN 2202 ELSE 0  END AS AID,
                                        SUM(case when A.UserCode IN('1151','987') then J_Total-D_Total else D_Total-J_Total end) AS total  from Main_ListTable m
		                               inner join Ac_Items a on m.AID=a.AId
                            where A.UserCode in ('987','2131','1151','212101','212102','212103','2121') AND RedWord=0 and BillDate< @StartDate
                            group by A.UserCode)a where aid = @UserCode 
                          
                            select @total1 = SUM(case when d.Direction = 0 then c.BorrowTotal - c.LoanTotal  else c.LoanTotal - c.BorrowTotal end)
                            from Ac_Bill_Voucher_Index b 
                            inner join Ac_Bill_Voucher_Item c on b.Id = c.Mid
                            inner join Ac_Bas_Account d on d.id = c.Aid and d.Sid=b.Sid
                            where b.BillDate < @StartDate and b.BillState  in (0, 3)
                             AND b.RedState = 0 and LEFT(d.UserCode,4) = @UserCode 
                            select ISNULL(@total1,0) - ISNULL(@total,0) ";
            //开账到小于所查期间的业务发生数据是否一致
            decimal faStock = Ado.GetDecimal(sql2, new { UserCode = par.ACode, StartDate = par.BillDateStart.Format("yyyy-MM-dd") });
            // With finance 300 and business 500 before the start date, the value is -200, shown as
            // 财务端少：200.
            faStock = faStock.ToTotal();
            // Row 2, detailed by QueryDealDetail with RowNo 2.
            result.Add(new FinancialBusinessReconciliationDetailsDto()
            {
                ItemName = "检查开账后到小于所查期间的业务发生数据是否一致",
                Explain = "检查从开账到小于所查开始期间的财务、业务发生数据是否一致",
                Result = (faStock == 0 ? "正常" : "差异"),
                ResultDescription = (faStock == 0 ? t : $"财务端{(faStock > 0 ? "多" : "少")}：{Math.Abs(faStock)}"),
                JoinQuery = (faStock == 0 ? t : "查询明细"),
                IsNormal = faStock == 0,
            });

            // Uses the same caller-supplied formula as QueryStock, so this row depends only on par
            // and not on the account code.
            decimal totalYw = par.AddTotalCw - par.MinTotalCw - (par.AddTotalYw - par.MinTotalYw); //当前所查期间业务发生额
            // Converted before the zero test, as the other amounts are.
            totalYw = totalYw.ToTotal();
            // Row 3. On a difference, its JoinQuery carries the same guidance text as the stock
            // list.
            result.Add(new FinancialBusinessReconciliationDetailsDto()
            {
                ItemName = "检查所查期间的发生额是否一致",
                Explain = $"检查当前所查期间业务、财务发生额是否一致",
                Result = (totalYw == 0 ? "正常" : "差异"),
                ResultDescription = (totalYw == 0 ? t : $"财务端{(totalYw > 0 ? "多" : "少")}：{Math.Abs(totalYw)}"),
                JoinQuery = (totalYw == 0 ? t : "此项存在异常可能是因为手工做过凭证或业务单据未全部生成凭证；或者手工修改过业务端生成的凭证，请按以下几项详细分析检查。"),
                IsNormal = totalYw == 0,
            });

            //手工凭证数
            var sqlVoucher = @"select COUNT(*) from Ac_Bill_Voucher_Index
                             where  BillState in (0,3) and BillDate<= @EndDate
                             and SourceType not in (1,3,5)
                              and id in (select mid from Ac_Bill_Voucher_Item  b
                                             inner join Ac_Bas_Account d on d.id = b.Aid 
                                             where LEFT(d.UserCode,4)= @UserCode)   ";
            // Manual vouchers are matched by the account's four-character code prefix, so vouchers
            // on any sub-account under that prefix are counted.
            int voucherCount = Ado.GetInt(sqlVoucher, new { UserCode = par.ACode, EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            // Row 4. Because the filter is a code prefix, a voucher with lines on several
            // sub-accounts under it still counts once, since the outer query counts voucher index
            // rows.
            result.Add(new FinancialBusinessReconciliationDetailsDto()
            {
                ItemName = "检查总账端是否有手工做过会计凭证",
                Explain = "手工在总账里录入了凭证是不会影响到业务数据，所以要排查一下是否存在此情况",
                Result = (voucherCount > 0 ? "有手工凭证" : "正常"),
                ResultDescription = (voucherCount == 0 ? t : $"手工凭证数：{voucherCount}张"),
                JoinQuery = (voucherCount == 0 ? t : "查询明细"),
                IsNormal = voucherCount == 0,
            });

            //业务端单据未生成会计凭证的数量
            var sqlM = @" select COUNT(1) from (select l.BillNumberId,l.BillType,l.BillDate,v.BillCode,v.Comment,SUM(case when A.UserCode IN('1151','987') then J_Total else D_Total end) AS ZJtotal ,SUM(case when A.UserCode IN ('1151','987') then D_Total  else J_Total end) AS JStotal,
  CASE WHEN A.UserCode='1151' THEN 1123 WHEN A.UserCode='987' THEN 1122 WHEN A.UserCode='2131' THEN 2203 
						 WHEN A.UserCode IN('212101','212102','212103','2121')  THEN 2202 ELSE 0  END AS AID
from Main_ListTable L
INNER JOIN Ac_Items A ON L.AID=A.AId
inner join V_BillIndexTable v on l.BillType=v.BillType and l.BillNumberId=v.BillNumberId
 where L.RedWord=0 AND A.UserCode IN('987','2131','1151','212101','212102','212103','2121')
  AND V.BillNumberId NOT IN(SELECT BillNumberId FROM Bill_ARAPIndex WHERE BILLTYPE=V.BillType AND BillNumberId=V.BillNumberId AND IsAssetInit=1)
group by  l.BillNumberId,l.BillType,l.BillDate,v.BillCode,v.Comment,A.UserCode) B
WHERE b.BillDate>= @StartDate AND b.BillDate<=  @EndDate AND b.AID =  @UserCode
 AND B.BillNumberId NOT IN (SELECT BillNumberId FROM Ac_Bill_Voucher_Relation WHERE BillType = B.BillType and SourceType = 1) ";
            // Unlike the stock check, this one is limited to the queried period and to the mapped
            // code equal to @UserCode. It also skips IsAssetInit documents.
            int mCount = Ado.GetInt(sqlM, new { UserCode = par.ACode, StartDate = par.BillDateStart.Format("yyyy-MM-dd"), EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });

            // Row 5, detailed by QueryDealDetail5. Grouping is per document and item code, so a
            // document with lines on two item codes that both map to @UserCode, such as 212101 and
            // 212102 for 2202, is counted twice.
            result.Add(new FinancialBusinessReconciliationDetailsDto()
            {
                ItemName = "检查业务端是否有单据未生成会计凭证",
                Explain = "排查是否有业务单据未生成凭证，如果有未生成凭证，也会造成两边数据不一致",
                Result = (mCount > 0 ? "有单据未生成凭证" : "正常"),
                ResultDescription = (mCount == 0 ? t : $"未生成凭证单据张数：{mCount}张"),
                JoinQuery = (mCount == 0 ? t : "查询明细"),
                IsNormal = mCount == 0,
            });


            //所查期间业务的业务月份与会计凭证的会计月份不在同一个月里
            var sqlDif = @"select COUNT(*) from (select BillNumberId,BillType,BillDate,SUM(case when A.UserCode IN('1151','987') then J_Total else D_Total end) AS ZJtotal ,
                       SUM(case when A.UserCode IN ('1151','987') then D_Total  else J_Total end) AS jstota,
                       CASE WHEN A.UserCode='1151' THEN 1123 WHEN A.UserCode='987' THEN 1122 WHEN A.UserCode='2131' THEN 2203 
						 WHEN A.UserCode IN('212101','212102','212103','2121')  THEN 2202 ELSE 0  END AS AID
                        from Main_ListTable L
                        INNER JOIN Ac_Items A ON L.AID=A.AId
                         where L.RedWord=0 AND A.UserCode IN('987','2131','1151','212101','212102','212103','2121')
                        group by  BillNumberId,BillType,BillDate ,a.UserCode) B
                        INNER JOIN Ac_Bill_Voucher_Relation A ON B.BillNumberId=A.BillNumberId AND B.BillType=A.BillType
                        INNER JOIN Ac_Bill_Voucher_Index AC ON AC.Id=A.VoucherId
                        LEFT JOIN Ac_Bas_Period AP ON AP.FMonth=AC.FMonth AND AP.Sid=AC.Sid AND AP.FYear=AC.FYear
                        WHERE b.AID = @UserCode AND a.SourceType=1 AND AC.BillDate BETWEEN AP.FbeginData AND AP.FEndData
                        AND AC.BillDate<=@EndDate
                        AND (B.BillDate>AP.FEndData OR B.BillDate<AP.FbeginData) ";
            // Only SourceType 1 relations are tested, and documents are grouped per item code
            // before the mapped code is matched.
            int dif = Ado.GetInt(sqlDif, new { UserCode = par.ACode, EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            // Row 6, detailed by QueryDealDetail6. As in the stock list, the count goes into
            // Result and ResultDescription stays empty.
            result.Add(new FinancialBusinessReconciliationDetailsDto()
            {
                ItemName = "检查业务单据与对应凭证是否在相同期间里",
                Explain = "检查是否存在业务单据与对应凭证不在相同期间里，如果存在这样的情况，也会造成业务财务数据不一致",
                Result = (dif <= 0 ? "正常" : $"业务单据与凭证不在相同期间：{dif}张"),
                ResultDescription = t,
                JoinQuery = (dif == 0 ? t : "查询明细"),
                IsNormal = dif == 0,
            });


            //检查业务单据和生成的凭证是否金额一致
            string sql3 = @"SELECT count(1) FROM (
                            select s.BillName,B.BillNumberId,B.BillType,v.BillDate,v.BillCode,SUM(B.ZJtotal-B.jstotal) AS YwTotal,AC.TypeNo,AC.Id,ac.billdate as VoucherDate,
                            SUM(CASE WHEN LEFT(CT.UserCode,4) IN('1123','1122') THEN AB.BorrowTotal-AB.LoanTotal ELSE AB.LoanTotal-AB.BorrowTotal END) AS CwTotal,LEFT(CT.UserCode,4) acode
                               from (select BillNumberId,BillType,SUM(case when A.UserCode IN('1151','987') then J_Total else D_Total end) AS ZJtotal ,
                                                   SUM(case when A.UserCode IN ('1151','987') then D_Total  else J_Total end) AS jstotal,
                                                   CASE WHEN A.UserCode='1151' THEN 1123 WHEN A.UserCode='987' THEN 1122 WHEN A.UserCode='2131' THEN 2203 
                                                   WHEN A.UserCode IN('212101','212102','212103','2121')  THEN 2202 ELSE 0  END AS AID
                            from Main_ListTable L
                            INNER JOIN Ac_Items A ON L.AID=A.AId
                             where L.RedWord=0 AND A.UserCode IN('987','2131','1151','212101','212102','212103','2121')
                             AND L.BillDate <= @EndDate
                            group by  BillNumberId,BillType,A.UserCode) B
                            inner join Sys_BillName s on b.BillType=s.BillType
                            inner join V_BillIndexTable v on v.BillNumberId=b.BillNumberId and v.BillType=b.BillType
                            INNER JOIN Ac_Bill_Voucher_Relation A ON B.BillNumberId=A.BillNumberId AND B.BillType=A.BillType
                            INNER JOIN Ac_Bill_Voucher_Index AC ON AC.Id=A.VoucherId
                            INNER JOIN (select Mid,Aid,SUM(BorrowTotal) BorrowTotal,SUM(LoanTotal)LoanTotal from Ac_Bill_Voucher_Item group by Mid,Aid) AB ON AB.Mid=AC.Id
                            INNER JOIN Ac_Bas_Account CT ON CT.Id=AB.Aid AND CT.Sid=AC.Sid and LEFT(CT.UserCode,4)=b.AID
                            WHERE a.SourceType=1 and LEFT(CT.UserCode,4) = @UserCode
                            GROUP BY s.BillName,B.BillNumberId,B.BillType,AC.TypeNo,AC.Id,v.BillDate,v.BillCode,ac.billdate,LEFT(CT.UserCode,4)) A WHERE YwTotal<>CwTotal";
            // YwTotal is ZJtotal minus jstotal: debit minus credit for items 1151 and 987, and
            // credit minus debit for the others. CwTotal uses the same sides, with debit minus
            // credit for codes starting 1123 or 1122. A document with 1000 debit on item 987 and a
            // voucher debit of 1000 on a 1122 account differ by 0; if the voucher line is changed
            // to 900, the pair is counted. Document lines up to the end date count, with no start
            // bound.
            int totalCount = Ado.GetInt(sql3, new { UserCode = par.ACode, EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            // Row 7, detailed by QueryDealDetail7.
            result.Add(new FinancialBusinessReconciliationDetailsDto()
            {
                ItemName = "检查业务单据与生成的会计凭证金额是否一致",
                Explain = "检查业务单据金额与对应的会计凭证金额是否一致，这个步骤可以排查是否手工修改过凭证或结转了成本后是否业务又重算成本了",
                Result = (totalCount == 0 ? "正常" : "差异"),
                ResultDescription = (totalCount == 0 ? t : $"差异条数：{totalCount}条"),
                JoinQuery = (totalCount == 0 ? t : "查询明细"),
                IsNormal = totalCount == 0,
            });

            // Counts documents whose business item is outside the listed codes but is linked
            // through bas_itemobject to a finance account under @UserCode. This counts grouped
            // document rows, not vouchers.
            var sql6 = @"select count(1) from (
                            select L.BillNumberId,l.BillType,a.UserCode,a.FullName,n.BillName,v.BillCode,l.BillDate,ABS(SUM(l.j_total-l.d_total))total,ac.UserCode as kmcode,ac.FullName as kmname,v.Comment from Main_ListTable l
                            inner join Ac_Items a on l.AID=a.AId
                            inner join bas_itemobject b on b.aid=a.AId
                            inner join Ac_Bas_Account ac on ac.Id=b.objectid
                            inner join Sys_BillName n on n.BillType=l.BillType
                            inner join V_BillIndexTable v on v.BillType=l.BillType and v.BillNumberId=l.BillNumberId
                            where a.UserCode not IN('987','2131','1151','212101','212102','212103','2121') AND l.BillDate <= @EndDate
                            and LEFT(ac.UserCode,4) = @UserCode 
                            group by  L.BillNumberId,l.BillType,a.UserCode,a.FullName,n.BillName,v.BillCode,l.BillDate,ac.UserCode,ac.FullName,v.Comment
                            )t ";
            // The listed codes are the ones the CASE mapping uses, so this count covers only items
            // outside that mapping whose bas_itemobject link reaches an account under @UserCode.
            // sql6 has no RedWord filter, so documents up to the end date count whatever their
            // RedWord value.
            var count6 = Ado.GetInt(sql6, new { UserCode = par.ACode, EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            // Row 8, detailed by QueryDealDetail8.
            result.Add(new FinancialBusinessReconciliationDetailsDto()
            {
                ItemName = "查业务项目非往来科目但是对应了总账的往来科目的数据",
                Explain = "检查业务端项目资料里非往来科目的项目，对应了财务端的往来科目，有这样的情况就会造成业务端数据对不上财务端数据，请核查",
                Result = (count6 == 0 ? "正常" : "差异"),
                ResultDescription = (count6 == 0 ? t : $"差异条数：{count6}条"),
                JoinQuery = (count6 == 0 ? t : "查询明细"),
                IsNormal = count6 == 0,
            });

            // Counts voucher groups whose related document type is in the fixed list and whose
            // lines use an account under @UserCode. The outer COUNT counts the groups, not the
            // voucher lines.
            var sql7 = @"select count(1) from (select count(1) as 'count' from Ac_Bill_Voucher_Index A
                            INNER JOIN Ac_Bill_Voucher_Item  B ON A.Id=B.Mid
                            INNER JOIN Ac_Bas_Account AB ON AB.Id=B.Aid AND AB.Sid=A.Sid
                            INNER JOIN Ac_Bill_Voucher_Relation AC ON AC.VoucherId=A.Id
                            INNER JOIN V_BillIndexTable V ON V.BillType=AC.BillType AND V.BillNumberId=AC.BillNumberId
                            INNER JOIN Sys_BillName N ON N.BillType=V.BillType
                            WHERE AC.BillType in (201,202,703,704,705,802,803,9,14,711,712)
                            and V.BillDate <= @EndDate AND LEFT(AB.UserCode,4) = @UserCode 
                            group by A.BillDate,V.BillCode,N.BillName,v.Comment,A.TypeNo,ab.UserCode,ab.FullName) t";
            // There is no SourceType filter and no start bound, so a voucher of any origin related
            // to a listed document type counts. Grouping also includes the account code, so a
            // voucher using two accounts under the prefix adds two.
            var count7 = Ado.GetInt(sql7, new { UserCode = par.ACode, EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            // Row 9, detailed by QueryDealDetail9.
            result.Add(new FinancialBusinessReconciliationDetailsDto()
            {
                ItemName = "业务端不挂往来的单据，但是生成的凭证用了往来科目的单据",
                Explain = "检查业务端不用挂往来的单据，但是生成的凭证使用了往来科目，有这样的情况就会造成业务端数据对不上财务端数据，请核查",
                Result = (count7 == 0 ? "正常" : "差异"),
                ResultDescription = (count7 == 0 ? t : $"差异条数：{count7}条"),
                JoinQuery = (count7 == 0 ? t : "查询明细"),
                IsNormal = count7 == 0,
            });
        }
        /// <summary>
        /// This follows the same RowNo layout and result order as QueryStockDetail, with par.ACode
        /// in place of par.Aid.
        /// </summary>
        public List<object> QueryDealDetail(FinancialBusinessReconciliationDetailsQueryParams par)
        {
            // Follows the same three-part pattern as the stock version: config year and month
            // first, then the business and finance openings, here keyed by the four-character
            // code.
            if (par.RowNo == 1)
            {
                // The UNION ALL must keep business first and finance second to match the indexes
                // used below.
                var sql1 = @"select Value from Sys_SType_UserConfig where SID=2 and ConfigNo in (2,3);   
                    declare @total NUMERIC(28,8),@total1 NUMERIC(28,8);
                    select @total = SUM(Total00) from (
                    select CASE WHEN A.UserCode='1151' THEN 1123 WHEN A.UserCode='987' THEN 1122 WHEN A.UserCode='2131' THEN 2203 
                                WHEN A.UserCode IN('212101','212102','212103','2121')  THEN 2202 ELSE 0  END AS AID,
                                SUM(M.Total00) Total00 from Main_AType_Total m
                    inner join Ac_Items a on m.AID=a.AId
                    where A.UserCode in ('987','2131','1151','212101','212102','212103','2121')  GROUP BY A.UserCode) a
                    where aid = @UserCode
                    
                    SELECT @total1 =  SUM(IniTotal) 
                    from Ac_Bas_Finance_Init a
                    inner join Ac_Bas_Account b on a.Aid=b.Id and a.Sid=b.Sid
                    where b.sid=2 AND IniTotal != 0 and LEFT(b.UserCode,4)  =  @UserCode 
                    select ISNULL(@total,0) 
                    union all 
                    select ISNULL(@total1,0)";
                // Item1 holds the config year and month, and Item2 holds the two totals.
                var model = Ado.SqlQuery<decimal, decimal>(sql1, new { UserCode = par.ACode });

                // The finance opening period is read the same way in all three detail methods,
                // whatever code is queried.
                Ac_Bas_Period_Dto period = Business.Core.Bill.PeriodService.GetStartUsingPeroidInfo(0);
                List<object> list = new List<object>();
                // BTotal, ATotal and SyTotal are all built from converted values, so SyTotal
                // equals the displayed BTotal minus the displayed ATotal: 1200 and 1000 give a
                // SyTotal of 200.
                list.Add(new
                {
                    BPeriod = period.FYear + period.FMonth.ToString().PadLeft(2, '0'),
                    BTotal = model.Item2[1].ToTotal(),

                    APeriod = model.Item1[0] + model.Item1[1].ToString().PadLeft(2, '0'),
                    ATotal = model.Item2[0].ToTotal(),
                    SyTotal = model.Item2[1].ToTotal() - model.Item2[0].ToTotal()
                });

                // Returns one element, as the stock version does.
                return list;
            }

            else if (par.RowNo == 2)
            {
                // model[0] is business and model[1] is finance, both up to the day before the
                // start date.
                var sql2 = @"declare @total NUMERIC(28,8),@total1 NUMERIC(28,8);
                            select @total = sum(total) from (
                            select  CASE WHEN A.UserCode='1151' THEN 1123 WHEN A.UserCode='987' THEN 1122 WHEN A.UserCode='2131' THEN 2203 
                                        WHEN A.UserCode IN('212101','212102','212103','2121')  THEN 2202 ELSE 0  END AS AID,
                                        SUM(case when A.UserCode IN('1151','987') then J_Total-D_Total else D_Total-J_Total end) AS total  from Main_ListTable m
		                               inner join Ac_Items a on m.AID=a.AId
                            where A.UserCode in ('987','2131','1151','212101','212102','212103','2121') AND RedWord=0 and BillDate< @StartDate
                            group by A.UserCode)a where aid = @UserCode 
                           
                            select @total1= SUM(case when d.Direction = 0 then c.BorrowTotal - c.LoanTotal  else c.LoanTotal - c.BorrowTotal end)
                            from Ac_Bill_Voucher_Index b 
                            inner join Ac_Bill_Voucher_Item c on b.Id = c.Mid
                            inner join Ac_Bas_Account d on d.id = c.Aid and d.Sid=b.Sid
                            where b.BillDate < @StartDate and b.BillState  in (0, 3)
                             AND b.RedState = 0 and LEFT(d.UserCode,4) = @UserCode 
                            select ISNULL(@total,0) 
                            union all 
                            select ISNULL(@total1,0)";
                // Two entries always come back, because each SELECT wraps its total in ISNULL.
                var model = Ado.SqlQuery<decimal>(sql2, new { UserCode = par.ACode, StartDate = par.BillDateStart.Format("yyyy-MM-dd") });
                List<object> list = new List<object>();
                // Both period labels are the day before BillDateStart, which matches the <
                // @StartDate bound of both totals.
                list.Add(new
                {
                    BPeriod = par.BillDateStart.AddDays(-1).Format("yyyy-MM-dd"),
                    BTotal = model[1].ToTotal(),
                    APeriod = par.BillDateStart.AddDays(-1).Format("yyyy-MM-dd"),
                    ATotal = model[0].ToTotal(),
                    SyTotal = model[1].ToTotal() - model[0].ToTotal()
                });
                // Returns the single comparison row.
                return list;
            }

            // Any other RowNo gives an empty list.
            return new List<object>();
        }

        /// <summary>
        /// This must keep the same filters as sqlM in QueryDeal, so the listed documents match the
        /// reported count.
        /// </summary>
        public DataTable QueryDealDetail5(FinancialBusinessReconciliationDetailsQueryParams par)
        {
            // SELECT * returns every grouped column, including ZJtotal, JStotal and the mapped
            // AID. A document with lines on two item codes mapped to the same code shows up as two
            // rows, just as sqlM counts it twice.
            var sql5 = @" select * from (select l.BillNumberId,l.BillType,l.BillDate,v.BillCode,v.Comment,s.BillName,SUM(case when A.UserCode IN('1151','987') then J_Total else D_Total end) AS ZJtotal ,SUM(case when A.UserCode IN ('1151','987') then D_Total  else J_Total end) AS JStotal,
  CASE WHEN A.UserCode='1151' THEN 1123 WHEN A.UserCode='987' THEN 1122 WHEN A.UserCode='2131' THEN 2203 
						 WHEN A.UserCode IN('212101','212102','212103','2121')  THEN 2202 ELSE 0  END AS AID
from Main_ListTable L
INNER JOIN Ac_Items A ON L.AID=A.AId
inner join V_BillIndexTable v on l.BillType=v.BillType and l.BillNumberId=v.BillNumberId
inner join Sys_BillName s on s.BillType=l.BillType
 where L.RedWord=0 AND A.UserCode IN('987','2131','1151','212101','212102','212103','2121')
  AND V.BillNumberId NOT IN(SELECT BillNumberId FROM Bill_ARAPIndex WHERE BILLTYPE=V.BillType AND BillNumberId=V.BillNumberId AND IsAssetInit=1)
group by  l.BillNumberId,l.BillType,l.BillDate,v.BillCode,v.Comment,A.UserCode,s.BillName) B
WHERE b.BillDate>= @StartDate AND b.BillDate<=  @EndDate AND b.AID =  @UserCode
 AND B.BillNumberId NOT IN (SELECT BillNumberId FROM Ac_Bill_Voucher_Relation WHERE BillType = B.BillType and SourceType = 1)";
            // Both date bounds and the code are passed, as in sqlM.
            DataTable dt = Ado.GetDataTable(sql5, new { UserCode = par.ACode, StartDate = par.BillDateStart.Format("yyyy-MM-dd"), EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            return dt;
        }

        /// <summary>
        /// This must keep the same filters as sqlDif in QueryDeal. Unlike the count query, it also
        /// joins V_BillIndexTable for BillCode, and a document without an index row is dropped from
        /// the list.
        /// </summary>
        public DataTable QueryDealDetail6(FinancialBusinessReconciliationDetailsQueryParams par)
        {
            var sql6 = @" select sb.BillName,b.BillNumberId,b.BillDate, b.BillCode, ac.BillDate as VoucherDate ,ac.TypeNo,ac.Comment from (
       select l.BillNumberId,l.BillType,l.BillDate,v.BillCode,SUM(case when A.UserCode IN('1151','987') then J_Total else D_Total end) AS ZJtotal ,
                       SUM(case when A.UserCode IN ('1151','987') then D_Total  else J_Total end) AS jstota,
                       CASE WHEN A.UserCode='1151' THEN 1123 WHEN A.UserCode='987' THEN 1122 WHEN A.UserCode='2131' THEN 2203 
						 WHEN A.UserCode IN('212101','212102','212103','2121')  THEN 2202 ELSE 0  END AS AID
                        from Main_ListTable L
                        INNER JOIN Ac_Items A ON L.AID=A.AId
						inner join V_BillIndexTable v on l.BillType=v.BillType and l.BillNumberId=v.BillNumberId
                         where L.RedWord=0 AND A.UserCode IN('987','2131','1151','212101','212102','212103','2121')
                        group by  l.BillNumberId,l.BillType,l.BillDate ,a.UserCode,v.BillCode) B
                        INNER JOIN Ac_Bill_Voucher_Relation A ON B.BillNumberId=A.BillNumberId AND B.BillType=A.BillType
                        INNER JOIN Ac_Bill_Voucher_Index AC ON AC.Id=A.VoucherId
                         join Sys_BillName sb on b.BillType = sb.BillType
                        LEFT JOIN Ac_Bas_Period AP ON AP.FMonth=AC.FMonth AND AP.Sid=AC.Sid AND AP.FYear=AC.FYear
                        WHERE b.AID = @UserCode AND a.SourceType=1 AND AC.BillDate BETWEEN AP.FbeginData AND AP.FEndData
                        AND AC.BillDate<=@EndDate
                        AND (B.BillDate>AP.FEndData OR B.BillDate<AP.FbeginData)";
            // EndDate limits the voucher date only. The document date is tested against the
            // voucher's own period.
            DataTable dt = Ado.GetDataTable(sql6, new { UserCode = par.ACode, EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            return dt;
        }

        /// <summary>
        /// This must stay identical to the inner query of sql3 in QueryDeal. Rows appear only where
        /// YwTotal differs from CwTotal.
        /// </summary>
        public DataTable QueryDealDetail7(FinancialBusinessReconciliationDetailsQueryParams par)
        {
            // SELECT * returns BillName, the document id, type, date and code, YwTotal, TypeNo,
            // the voucher Id, VoucherDate, CwTotal and acode for each document-voucher pair whose
            // totals differ.
            var sql8 = @"  SELECT * FROM (
                            select s.BillName,B.BillNumberId,B.BillType,v.BillDate,v.BillCode,SUM(B.ZJtotal-B.jstotal) AS YwTotal,AC.TypeNo,AC.Id,ac.billdate as VoucherDate,
                            SUM(CASE WHEN LEFT(CT.UserCode,4) IN('1123','1122') THEN AB.BorrowTotal-AB.LoanTotal ELSE AB.LoanTotal-AB.BorrowTotal END) AS CwTotal,LEFT(CT.UserCode,4) acode
                               from (select BillNumberId,BillType,SUM(case when A.UserCode IN('1151','987') then J_Total else D_Total end) AS ZJtotal ,
                                                   SUM(case when A.UserCode IN ('1151','987') then D_Total  else J_Total end) AS jstotal,
                                                   CASE WHEN A.UserCode='1151' THEN 1123 WHEN A.UserCode='987' THEN 1122 WHEN A.UserCode='2131' THEN 2203 
                                                   WHEN A.UserCode IN('212101','212102','212103','2121')  THEN 2202 ELSE 0  END AS AID
                            from Main_ListTable L
                            INNER JOIN Ac_Items A ON L.AID=A.AId
                             where L.RedWord=0 AND A.UserCode IN('987','2131','1151','212101','212102','212103','2121')
                             AND L.BillDate <= @EndDate
                            group by  BillNumberId,BillType,A.UserCode) B
                            inner join Sys_BillName s on b.BillType=s.BillType
                            inner join V_BillIndexTable v on v.BillNumberId=b.BillNumberId and v.BillType=b.BillType
                            INNER JOIN Ac_Bill_Voucher_Relation A ON B.BillNumberId=A.BillNumberId AND B.BillType=A.BillType
                            INNER JOIN Ac_Bill_Voucher_Index AC ON AC.Id=A.VoucherId
                            INNER JOIN (select Mid,Aid,SUM(BorrowTotal) BorrowTotal,SUM(LoanTotal)LoanTotal from Ac_Bill_Voucher_Item group by Mid,Aid) AB ON AB.Mid=AC.Id
                            INNER JOIN Ac_Bas_Account CT ON CT.Id=AB.Aid AND CT.Sid=AC.Sid and LEFT(CT.UserCode,4)=b.AID
                            WHERE a.SourceType=1 and LEFT(CT.UserCode,4) = @UserCode
                            GROUP BY s.BillName,B.BillNumberId,B.BillType,AC.TypeNo,AC.Id,v.BillDate,v.BillCode,ac.billdate,LEFT(CT.UserCode,4)) A WHERE YwTotal<>CwTotal";
            // Only EndDate and the code are passed, since the query has no start bound.
            DataTable dt = Ado.GetDataTable(sql8, new { UserCode = par.ACode, EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            return dt;
        }

        /// <summary>
        /// This must keep the same filters as sql6 in QueryDeal. Total is the absolute net debit.
        /// </summary>
        public DataTable QueryDealDetail8(FinancialBusinessReconciliationDetailsQueryParams par)
        {
            // Without the outer count, each group of sql6 becomes one row here. Total is the
            // absolute value of debit minus credit, so 300 debit and 500 credit on the item show
            // 200. YwCode and CwCode show the item and the linked account.
            var sql9 = @"select L.BillNumberId,l.BillType,a.UserCode as YwCode,a.FullName as YwName,n.BillName,v.BillCode,l.BillDate,
                            ABS(SUM(l.j_total-l.d_total))As Total,ac.UserCode as CwCode,ac.FullName as CwName,v.Comment from Main_ListTable l
                            inner join Ac_Items a on l.AID=a.AId
                            inner join bas_itemobject b on b.aid=a.AId
                            inner join Ac_Bas_Account ac on ac.Id=b.objectid
                            inner join Sys_BillName n on n.BillType=l.BillType
                            inner join V_BillIndexTable v on v.BillType=l.BillType and v.BillNumberId=l.BillNumberId
                            where a.UserCode not IN('987','2131','1151','212101','212102','212103','2121') AND l.BillDate <= @EndDate
                            and LEFT(ac.UserCode,4) = @UserCode 
                            group by  L.BillNumberId,l.BillType,a.UserCode,a.FullName,n.BillName,v.BillCode,l.BillDate,ac.UserCode,ac.FullName,v.Comment";
            // EndDate is the only bound applied.
            DataTable dt = Ado.GetDataTable(sql9, new { UserCode = par.ACode, EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            return dt;
        }

        /// <summary>
        /// This must keep the same filters and grouping as sql7 in QueryDeal, so each returned row
        /// matches one counted group.
        /// </summary>
        public DataTable QueryDealDetail9(FinancialBusinessReconciliationDetailsQueryParams par)
        {
            // Returns only the grouped columns, so each row stands for one counted group, not for
            // one voucher line.
            var sql10 = @"select A.BillDate,V.BillCode,N.BillName,v.Comment,A.TypeNo,ab.UserCode as CwCode,ab.FullName as CwName from Ac_Bill_Voucher_Index A
                        INNER JOIN Ac_Bill_Voucher_Item  B ON A.Id=B.Mid
                        INNER JOIN Ac_Bas_Account AB ON AB.Id=B.Aid AND AB.Sid=A.Sid
                        INNER JOIN Ac_Bill_Voucher_Relation AC ON AC.VoucherId=A.Id
                        INNER JOIN V_BillIndexTable V ON V.BillType=AC.BillType AND V.BillNumberId=AC.BillNumberId
                        INNER JOIN Sys_BillName N ON N.BillType=V.BillType
                        WHERE AC.BillType in (201,202,703,704,705,802,803,9,14,711,712)
                        and V.BillDate <= @EndDate AND LEFT(AB.UserCode,4) = @UserCode  
                        group by A.BillDate,V.BillCode,N.BillName,v.Comment,A.TypeNo,ab.UserCode,ab.FullName ";
            // EndDate limits the document date in V_BillIndexTable, not the voucher date.
            DataTable dt = Ado.GetDataTable(sql10, new { UserCode = par.ACode, EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            return dt;
        }




        /// <summary>
        /// This covers cash and bank, meaning business items of TypeName 'B' linked to the finance
        /// account par.Aid through bas_itemobject. Some checks use par.Aid and the manual-voucher
        /// check uses par.ACode, so both must identify the same account.
        /// </summary>
        public void QueryAccount()
        {
            // Business openings come from Main_AType_Total for 'B' items mapped to @Aid. Finance
            // openings are counted only when the account is also linked to a 'B' item. The result
            // is finance minus business.
            var sql = @"declare @total NUMERIC(28,8),@total1 NUMERIC(28,8);
                            select @total = SUM(T.Total00) from Ac_Items A
                            LEFT JOIN (select AID,SUM(Total00) Total00 from Main_AType_Total GROUP BY AID) T ON T.AID=a.AID 
                            LEFT JOIN bas_itemobject B ON B.aid=A.AId
                            where A.TypeName='B' and objectid = @Aid
                            GROUP BY B.objectid

                            SELECT @total1 = SUM(IniTotal) 
                            from Ac_Bas_Finance_Init a
                            inner join Ac_Bas_Account b on a.Aid=b.Id and a.Sid=b.Sid
                            INNER JOIN bas_itemobject C ON C.objectid=B.Id AND B.Sid=C.sid
                            INNER JOIN Ac_Items I ON I.AId=C.aid
                            where b.sid=2 AND b.Id = @Aid AND IniTotal != 0 AND I.TypeName='B'
                            select ISNULL(@total1,0) - ISNULL(@total,0) ";
            // The business query groups by objectid, which is fixed to @Aid, so at most one group
            // is assigned. When no 'B' item is linked, @total stays NULL and counts as 0, so
            // finance openings of 5000 with no linked item give 5000.
            decimal initTotal = Ado.GetDecimal(sql, new { Aid = par.Aid });
            // Converted before the zero tests below.
            initTotal = initTotal.ToTotal();
            // Row 1, detailed by QueryAccountDetail with RowNo 1.
            result.Add(new FinancialBusinessReconciliationDetailsDto()
            {
                ItemName = "检查开账期初是否一致",
                Explain = "检查业务开账期初、财务初始化数据是否一致；注意两边的开账期",
                Result = (initTotal == 0 ? "正常" : "差异"),
                ResultDescription = (initTotal == 0 ? t : $"财务端{(initTotal > 0 ? "多" : "少")}：{Math.Abs(initTotal)}"),
                JoinQuery = (initTotal == 0 ? t : "查询明细"),
                IsNormal = initTotal == 0,
            });


            // The WHERE tests M columns, so the LEFT JOIN to Main_ListTable behaves as an inner
            // join, and items with no earlier rows add nothing. The voucher side counts only leaf
            // accounts (SonNum=0) whose TypeId starts with the TypeId of one of the listed account
            // codes.
            var sql2 = @"declare @total NUMERIC(28,8),@total1 NUMERIC(28,8);
                            select @total = ISNULL(SUM(M.J_Total-M.D_Total),0) from Ac_Items A
                            LEFT JOIN Main_ListTable M ON A.AId=M.AID AND M.RedWord=0 
                            LEFT JOIN bas_itemobject B ON B.aid=A.AId
                            where A.TypeName='B' AND B.objectid = @Aid AND M.RedWord=0 AND M.BillDate < @StartDate
                           
                            select @total1 = SUM(case when d.Direction = 0 then c.BorrowTotal - c.LoanTotal  else c.LoanTotal - c.BorrowTotal end)
                            from Ac_Bill_Voucher_Index b 
                            inner join Ac_Bill_Voucher_Item c on b.Id = c.Mid
                            inner join Ac_Bas_Account d on d.id = c.Aid and d.Sid=b.Sid
                            inner JOIN (SELECT a.TypeId FROM  Ac_Bas_Account a WHERE a.Sid = 2 AND UserCode IN ('1001','1002','1012')
                            )E ON D.Sid = 2 AND D.TypeId LIKE E.TypeId+'%' AND D.SonNum = 0
                            where b.BillDate < @StartDate and b.BillState  in (0, 3)
                             AND b.RedState = 0 and d.Id = @Aid 
                            select ISNULL(@total1,0) - ISNULL(@total,0)";
            //开账到小于所查期间的业务发生数据是否一致
            decimal faStock = Ado.GetDecimal(sql2, new { Aid = par.Aid, StartDate = par.BillDateStart.Format("yyyy-MM-dd") });
            // The business side is always debit minus credit of the 'B' items, while the finance
            // side follows the account's Direction. An account with Direction 0 and a net debit of
            // 900, against 1000 of business movement, gives -100.
            faStock = faStock.ToTotal();
            // Row 2, detailed by QueryAccountDetail with RowNo 2. The -100 from the example is
            // shown as 财务端少：100.
            result.Add(new FinancialBusinessReconciliationDetailsDto()
            {
                ItemName = "检查开账后到小于所查期间的业务发生数据是否一致",
                Explain = "检查从开账到小于所查开始期间的财务、业务发生数据是否一致",
                Result = (faStock == 0 ? "正常" : "差异"),
                ResultDescription = (faStock == 0 ? t : $"财务端{(faStock > 0 ? "多" : "少")}：{Math.Abs(faStock)}"),
                JoinQuery = (faStock == 0 ? t : "查询明细"),
                IsNormal = faStock == 0,
            });


            // Uses the same formula as the other two lists, taken only from par.
            decimal totalYw = par.AddTotalCw - par.MinTotalCw - (par.AddTotalYw - par.MinTotalYw); //当前所查期间业务发生额
            // Converted before the zero tests.
            totalYw = totalYw.ToTotal();
            // Row 3, with the same guidance text in JoinQuery on a difference.
            result.Add(new FinancialBusinessReconciliationDetailsDto()
            {
                ItemName = "检查所查期间的发生额是否一致",
                Explain = $"检查当前所查期间业务、财务发生额是否一致",
                Result = (totalYw == 0 ? "正常" : "差异"),
                ResultDescription = (totalYw == 0 ? t : $"财务端{(totalYw > 0 ? "多" : "少")}：{Math.Abs(totalYw)}"),
                JoinQuery = (totalYw == 0 ? t : "此项存在异常可能是因为手工做过凭证或业务单据未全部生成凭证；或者手工修改过业务端生成的凭证，请按以下几项详细分析检查。"),
                IsNormal = totalYw == 0,
            });

            //手工凭证数
            var sqlVoucher = @"select COUNT(1) from Ac_Bill_Voucher_Index
                            where  BillState in (0,3) and BillDate<= @EndDate
                            and SourceType not in (1,3,5)
                            and id in (select mid from Ac_Bill_Voucher_Item  b
                            inner join Ac_Bas_Account d on d.id = b.Aid 
                            inner JOIN (SELECT a.TypeId FROM  Ac_Bas_Account a WHERE a.Sid = 2 AND UserCode IN ('1001','1002','1012')
                             )E ON D.Sid = 2 AND D.TypeId LIKE E.TypeId+'%' AND D.SonNum = 0
                             where d.UserCode= @UserCode)";
            // This matches d.UserCode exactly to par.ACode, unlike the deal check, which uses the
            // four-character prefix.
            int voucherCount = Ado.GetInt(sqlVoucher, new { UserCode = par.ACode, EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            // Row 4. A voucher counts only when a line on par.ACode is a leaf under one of the
            // three listed codes, so a par.ACode outside that tree always yields 0.
            result.Add(new FinancialBusinessReconciliationDetailsDto()
            {
                ItemName = "检查总账端是否有手工做过会计凭证",
                Explain = "手工在总账里录入了凭证是不会影响到业务数据，所以要排查一下是否存在此情况",
                Result = (voucherCount > 0 ? "有手工凭证" : "正常"),
                ResultDescription = (voucherCount == 0 ? t : $"手工凭证数：{voucherCount}张"),
                JoinQuery = (voucherCount == 0 ? t : "查询明细"),
                IsNormal = voucherCount == 0,
            });


            //业务端单据未生成会计凭证的数量
            var sqlM = @"select COUNT(1) from (select BillNumberId,BillDate,J.objectid,BillType
                            from Main_ListTable L
                            INNER JOIN Ac_Items A ON L.AID=A.AId
                            inner join bas_itemobject J ON j.aid=A.AId AND J.objectid = @Aid
                             where L.RedWord=0 AND A.TypeName='B'
                AND L.BillNumberId NOT IN(SELECT BillNumberId FROM Bill_ARAPIndex WHERE BILLTYPE=L.BillType AND BillNumberId=L.BillNumberId AND IsAssetInit=1)
                            group by  BillNumberId,BillType,BillDate,J.objectid) B
                            WHERE b.BillDate>= @StartDate AND b.BillDate<= @EndDate
                             AND B.BillNumberId NOT IN (SELECT BillNumberId FROM Ac_Bill_Voucher_Relation  WHERE BillType = B.BillType and SourceType = 1)";
            // This is limited to the queried period and to 'B' items linked to @Aid. IsAssetInit
            // documents are skipped.
            int mCount = Ado.GetInt(sqlM, new { Aid = par.Aid, StartDate = par.BillDateStart.Format("yyyy-MM-dd"), EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            // Row 5, detailed by QueryAccountDetail5. Unlike the stock check there is no
            // document-type exclusion list, so any document with lines on a linked 'B' item counts
            // when it has no SourceType 1 relation.
            result.Add(new FinancialBusinessReconciliationDetailsDto()
            {
                ItemName = "检查业务端是否有单据未生成会计凭证",
                Explain = "排查是否有业务单据未生成凭证，如果有未生成凭证，也会造成两边数据不一致",
                Result = (mCount > 0 ? "有单据未生成凭证" : "正常"),
                ResultDescription = (mCount == 0 ? t : $"未生成凭证单据张数：{mCount}张"),
                JoinQuery = (mCount == 0 ? t : "查询明细"),
                IsNormal = mCount == 0,
            });
            //所查期间业务的业务月份与会计凭证的会计月份不在同一个月里
            var sqlDif = @"select COUNT(1)
                from (select BillNumberId,BillType,BillDate,SUM(J_Total) AS ZJtotal ,
                       SUM(D_Total) AS jstotal,L.AID
                from Main_ListTable L
                INNER JOIN Ac_Items A ON L.AID=A.AId
                 where L.RedWord=0  AND A.TypeName='B'
                group by  BillNumberId,BillType,BillDate,L.AID) B
                inner join V_BillIndexTable v on v.BillNumberId=b.BillNumberId and v.BillType=b.BillType
                INNER JOIN Ac_Bill_Voucher_Relation A ON B.BillNumberId=A.BillNumberId AND B.BillType=A.BillType
                INNER JOIN Ac_Bill_Voucher_Index AC ON AC.Id=A.VoucherId
                INNER JOIN bas_itemobject zj on zj.aid= b.Aid and zj.objectid = @Aid 
                inner join Sys_BillName s on b.BillType=s.BillType
                LEFT JOIN Ac_Bas_Period AP ON AP.FMonth=AC.FMonth AND AP.Sid=AC.Sid AND AP.FYear=AC.FYear
                WHERE   a.SourceType=1 AND AC.BillDate BETWEEN AP.FbeginData AND AP.FEndData
                AND AC.BillDate<=@EndDate
                AND (B.BillDate>AP.FEndData OR B.BillDate<AP.FbeginData) ";
            // Documents are grouped per item, so a document touching two 'B' items linked to @Aid
            // can be counted twice.
            int dif = Ado.GetInt(sqlDif, new { Aid = par.Aid, EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            // Row 6, detailed by QueryAccountDetail6. As in the other lists, the count goes into
            // Result.
            result.Add(new FinancialBusinessReconciliationDetailsDto()
            {
                ItemName = "检查业务单据与对应凭证是否在相同期间里",
                Explain = "检查是否存在业务单据与对应凭证不在相同期间里，如果存在这样的情况，也会造成业务财务数据不一致",
                Result = (dif <= 0 ? "正常" : $"业务单据与凭证不在相同期间：{dif}张"),
                ResultDescription = t,
                JoinQuery = (dif == 0 ? t : "查询明细"),
                IsNormal = dif == 0,
            });


            //检查业务单据和生成的凭证是否金额一致
            string sql3 = @"  SELECT count(1) FROM (
                            select B.BillNumberId,B.BillType,v.BillDate,v.BillCode,SUM(B.ZJtotal-B.jstotal) AS YWTOTAL,AC.TypeNo,AC.Id,ac.billdate as cwbilldate,
                            SUM(AB.BorrowTotal-AB.LoanTotal ) AS CWTOTAL
                               from (select BillNumberId,BillType,l.aid,SUM(J_Total ) AS ZJtotal , SUM(D_Total) AS jstotal
                            from Main_ListTable L
                            INNER JOIN Ac_Items A ON L.AID=A.AId
                             where L.RedWord=0 AND A.TypeName='B'
                             AND L.BillDate<= @EndDate
                            group by  BillNumberId,BillType,l.aid) B
                            inner join Sys_BillName s on b.BillType=s.BillType
                            inner join V_BillIndexTable v on v.BillNumberId=b.BillNumberId and v.BillType=b.BillType
                            INNER JOIN Ac_Bill_Voucher_Relation A ON B.BillNumberId=A.BillNumberId AND B.BillType=A.BillType
                            INNER JOIN Ac_Bill_Voucher_Index AC ON AC.Id=A.VoucherId
                            INNER JOIN (select Mid,Aid,SUM(BorrowTotal) BorrowTotal,SUM(LoanTotal)LoanTotal from Ac_Bill_Voucher_Item group by Mid,Aid) AB ON AB.Mid=AC.Id
                            INNER JOIN Ac_Bas_Account CT ON CT.Id=AB.Aid AND CT.Sid=AC.Sid
                            INNER JOIN  bas_itemobject zj on zj.objectid=CT.Id and zj.aid=b.AID
                            INNER JOIN Ac_Items Ai ON Ai.AID=zj.aid
                            WHERE a.SourceType=1 and  Ai.TypeName='B' AND CT.Id = @Aid
                            GROUP BY B.BillNumberId,B.BillType,AC.TypeNo,AC.Id,v.BillDate,v.BillCode,ac.billdate) A WHERE YWTOTAL<>CWTOTAL";
            // The count is taken up to the end date and has no start bound. It must match the rows
            // of QueryAccountDetail7.
            int totalCount = Ado.GetInt(sql3, new { Aid = par.Aid, EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            // Row 7, detailed by QueryAccountDetail7. CwTotal is debit minus credit on @Aid and
            // YwTotal is debit minus credit of the linked items. A receipt of 500 with a 500
            // voucher debit matches, and a voucher debit changed to 450 is counted.
            result.Add(new FinancialBusinessReconciliationDetailsDto()
            {
                ItemName = "检查业务单据与生成的会计凭证金额是否一致",
                Explain = "检查业务单据金额与对应的会计凭证金额是否一致，这个步骤可以排查是否手工修改过凭证",
                Result = (totalCount == 0 ? "正常" : "差异"),
                ResultDescription = (totalCount == 0 ? t : $"差异条数：{totalCount}条"),
                JoinQuery = (totalCount == 0 ? t : "查询明细"),
                IsNormal = totalCount == 0,
            });
        }

        /// <summary>
        /// This follows the same RowNo layout and result order as QueryStockDetail.
        /// </summary>
        public List<object> QueryAccountDetail(FinancialBusinessReconciliationDetailsQueryParams par)
        {

            // Same layout as the stock and deal versions, with the openings read through the 'B'
            // items linked to @Aid.
            if (par.RowNo == 1)
            {
                // The UNION ALL must keep business first and finance second to match Item2[0] and
                // Item2[1].
                var sql1 = @"select Value from Sys_SType_UserConfig where SID=2 and ConfigNo in (2,3);   
                            declare @total NUMERIC(28,8),@total1 NUMERIC(28,8);
                            select @total = SUM(T.Total00) from Ac_Items A
                            LEFT JOIN (select AID,SUM(Total00) Total00 from Main_AType_Total GROUP BY AID) T ON T.AID=a.AID 
                            LEFT JOIN bas_itemobject B ON B.aid=A.AId
                            where A.TypeName='B' and objectid = @Aid
                            GROUP BY B.objectid
                            
                            SELECT @total1 = SUM(IniTotal)  
                            from Ac_Bas_Finance_Init a
                            inner join Ac_Bas_Account b on a.Aid=b.Id and a.Sid=b.Sid
                            INNER JOIN bas_itemobject C ON C.objectid=B.Id AND B.Sid=C.sid
                            INNER JOIN Ac_Items I ON I.AId=C.aid
                            where b.sid=2 AND b.Id = @Aid AND IniTotal != 0 AND I.TypeName='B'

                            select ISNULL(@total,0) 
                            union all 
                            select ISNULL(@total1,0) ";
                // Item1 holds the config year and month, and Item2 holds the business and finance
                // openings in that order.
                var model = Ado.SqlQuery<decimal, decimal>(sql1, new { Aid = par.Aid });
                // Uses the same finance opening period as the other detail methods.
                Ac_Bas_Period_Dto period = Business.Core.Bill.PeriodService.GetStartUsingPeroidInfo(0);
                // Holds the single comparison row returned for RowNo 1.
                List<object> list = new List<object>();
                // SyTotal is finance minus business, both converted first, so finance 5200 and
                // business 5000 give 200.
                list.Add(new
                {
                    BPeriod = period.FYear + period.FMonth.ToString().PadLeft(2, '0'),
                    BTotal = model.Item2[1].ToTotal(),

                    APeriod = model.Item1[0] + model.Item1[1].ToString().PadLeft(2, '0'),
                    ATotal = model.Item2[0].ToTotal(),
                    SyTotal = model.Item2[1].ToTotal() - model.Item2[0].ToTotal()
                });

                // Returns a single-element list.
                return list;
            }

            else if (par.RowNo == 2)
            {
                // model[0] is business and model[1] is finance. The same leaf-account filter
                // applies as in QueryAccount.
                var sql2 = @"declare @total NUMERIC(28,8),@total1 NUMERIC(28,8);
                            select @total = ISNULL(SUM(M.J_Total-M.D_Total),0) from Ac_Items A
                            LEFT JOIN Main_ListTable M ON A.AId=M.AID AND M.RedWord=0 
                            LEFT JOIN bas_itemobject B ON B.aid=A.AId
                            where A.TypeName='B' AND B.objectid = @Aid AND M.RedWord=0 AND M.BillDate < @StartDate
                           
                            select @total1 = SUM(case when d.Direction = 0 then c.BorrowTotal - c.LoanTotal  else c.LoanTotal - c.BorrowTotal end)
                            from Ac_Bill_Voucher_Index b 
                            inner join Ac_Bill_Voucher_Item c on b.Id = c.Mid
                            inner join Ac_Bas_Account d on d.id = c.Aid and d.Sid=b.Sid
                            inner JOIN (SELECT a.TypeId FROM  Ac_Bas_Account a WHERE a.Sid = 2 AND UserCode IN ('1001','1002','1012')
                            )E ON D.Sid = 2 AND D.TypeId LIKE E.TypeId+'%' AND D.SonNum = 0
                            where b.BillDate < @StartDate and b.BillState  in (0, 3)
                             AND b.RedState = 0 and d.Id = @Aid 
                            select ISNULL(@total,0) 
                            union all 
                            select ISNULL(@total1,0) ";
                // Always two entries, because each SELECT of the UNION ALL wraps its total in
                // ISNULL.
                var model = Ado.SqlQuery<decimal>(sql2, new { Aid = par.Aid, StartDate = par.BillDateStart.Format("yyyy-MM-dd") });
                List<object> list = new List<object>();
                // Labels both sides with the day before BillDateStart, the last day the <
                // @StartDate totals include.
                list.Add(new
                {
                    BPeriod = par.BillDateStart.AddDays(-1).Format("yyyy-MM-dd"),
                    BTotal = model[1].ToTotal(),
                    APeriod = par.BillDateStart.AddDays(-1).Format("yyyy-MM-dd"),
                    ATotal = model[0].ToTotal(),
                    SyTotal = model[1].ToTotal() - model[0].ToTotal()
                });
                // Returns the one comparison row.
                return list;
            }

            // Any RowNo other than 1 or 2 gives an empty list.
            return new List<object>();
        }

        /// <summary>
        /// This uses the same filters as sqlM in QueryAccount. Total here is J plus D, not a net
        /// amount.
        /// </summary>
        public DataTable QueryAccountDetail5(FinancialBusinessReconciliationDetailsQueryParams par)
        {
            // Only 'B' items linked to @Aid are read, and objectid is fixed to @Aid, so one row
            // comes back per document. A document with 200 debit and 50 credit on such items shows
            // a Total of 250.
            var sql5 = @"select VB.BillNumberId,S.BillName,VB.BillCode,VB.BillDate, VB.Comment,b.CostTotal  as Total ,B.objectid
                         from (select BillNumberId,BillType,BillDate,J.objectid,sum(J_Total+D_Total) AS CostTotal
                        from Main_ListTable L
                        INNER JOIN Ac_Items A ON L.AID=A.AId
                        join bas_itemobject J ON J.aid=A.AId AND J.objectid = @Aid
                         where L.RedWord=0 AND A.TypeName='B'
                         AND L.BillNumberId NOT IN(SELECT BillNumberId FROM Bill_ARAPIndex WHERE BILLTYPE=L.BillType AND BillNumberId=L.BillNumberId AND IsAssetInit=1)
                        group by  BillNumberId,BillType,BillDate,J.objectid) B
                         INNER JOIN Sys_BillName S ON S.BillType=B.BillType
                         INNER JOIN V_BillIndexTable VB ON VB.BillNumberId=B.BillNumberId AND VB.BillType=B.BillType
                WHERE b.BillDate>= @StartDate AND b.BillDate<= @EndDate 
                 AND B.BillNumberId NOT IN (SELECT BillNumberId FROM Ac_Bill_Voucher_Relation  WHERE BillType = B.BillType and SourceType = 1)";
            // Both bounds apply to the document date, as in sqlM.
            DataTable dt = Ado.GetDataTable(sql5, new { Aid = par.Aid, StartDate = par.BillDateStart.Format("yyyy-MM-dd"), EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            return dt;
        }

        /// <summary>
        /// This must keep the same filters as sqlDif in QueryAccount.
        /// </summary>
        public DataTable QueryAccountDetail6(FinancialBusinessReconciliationDetailsQueryParams par)
        {
            // Adds the voucher Id, date, TypeNo and Comment to each row. A document with lines on
            // two linked items appears once per item, just as it is counted.
            var sql6 = @" 	select b.BillNumberId,  S.BillName,v.BillCode,v.BillDate,AC.Id,AC.BillDate as VoucherDate,AC.TypeNo,AC.Comment
                from (select BillNumberId,BillType,BillDate,SUM(J_Total) AS ZJtotal ,
                       SUM(D_Total) AS jstotal,L.AID
                from Main_ListTable L
                INNER JOIN Ac_Items A ON L.AID=A.AId
                 where L.RedWord=0  AND A.TypeName='B'
                group by  BillNumberId,BillType,BillDate,L.AID) B
                inner join V_BillIndexTable v on v.BillNumberId=b.BillNumberId and v.BillType=b.BillType
                INNER JOIN Ac_Bill_Voucher_Relation A ON B.BillNumberId=A.BillNumberId AND B.BillType=A.BillType
                INNER JOIN Ac_Bill_Voucher_Index AC ON AC.Id=A.VoucherId
                INNER JOIN bas_itemobject zj on zj.aid= b.Aid and zj.objectid = @Aid  
                inner join Sys_BillName s on b.BillType=s.BillType
                LEFT JOIN Ac_Bas_Period AP ON AP.FMonth=AC.FMonth AND AP.Sid=AC.Sid AND AP.FYear=AC.FYear
                WHERE   a.SourceType=1  AND AC.BillDate BETWEEN AP.FbeginData AND AP.FEndData
                AND AC.BillDate<=@EndDate
                AND (B.BillDate>AP.FEndData OR B.BillDate<AP.FbeginData)";
            // EndDate bounds the voucher date only.
            DataTable dt = Ado.GetDataTable(sql6, new { Aid = par.Aid, EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            return dt;
        }

        /// <summary>
        /// This must keep the same filters as sql3 in QueryAccount. StartDate is passed but the SQL
        /// does not reference it.
        /// </summary>
        public DataTable QueryAccountDetail7(FinancialBusinessReconciliationDetailsQueryParams par)
        {
            // BillName comes from the join on n, while s is also joined on the same BillType. Each
            // row is a document-voucher pair whose business and voucher net amounts differ.
            var sql9 = @"   SELECT * FROM (
                            select B.BillNumberId,B.BillType,n.BillName,v.BillDate,v.BillCode,SUM(B.ZJtotal-B.jstotal) AS YwTotal,AC.TypeNo,AC.Id,ac.billdate as VoucherDate,
                            SUM(AB.BorrowTotal-AB.LoanTotal ) AS CwTotal
                               from (select BillNumberId,BillType,l.aid,SUM(J_Total ) AS ZJtotal , SUM(D_Total) AS jstotal
                            from Main_ListTable L
                            INNER JOIN Ac_Items A ON L.AID=A.AId
                             where L.RedWord=0 AND A.TypeName='B'
                             AND L.BillDate<= @EndDate --查询期间结束期间的结束日期
                            group by  BillNumberId,BillType,l.aid) B
                            inner join Sys_BillName s on b.BillType=s.BillType
                            inner join V_BillIndexTable v on v.BillNumberId=b.BillNumberId and v.BillType=b.BillType
                            INNER JOIN Ac_Bill_Voucher_Relation A ON B.BillNumberId=A.BillNumberId AND B.BillType=A.BillType
                            INNER JOIN Ac_Bill_Voucher_Index AC ON AC.Id=A.VoucherId
                            INNER JOIN (select Mid,Aid,SUM(BorrowTotal) BorrowTotal,SUM(LoanTotal)LoanTotal from Ac_Bill_Voucher_Item group by Mid,Aid) AB ON AB.Mid=AC.Id
                            INNER JOIN Ac_Bas_Account CT ON CT.Id=AB.Aid AND CT.Sid=AC.Sid
                            INNER JOIN  bas_itemobject zj on zj.objectid=CT.Id and zj.aid=b.AID
                            INNER JOIN Ac_Items Ai ON Ai.AID=zj.aid
                            inner join Sys_BillName n on n.BillType=b.BillType
                            WHERE a.SourceType=1 and  Ai.TypeName='B'  AND CT.Id = @Aid
                            GROUP BY B.BillNumberId,B.BillType,n.BillName ,AC.TypeNo,AC.Id,v.BillDate,v.BillCode,ac.billdate) A WHERE YwTotal<>CwTotal";
            // Rows come back in no set order, because the query has no ORDER BY.
            DataTable dt = Ado.GetDataTable(sql9, new { Aid = par.Aid, StartDate = par.BillDateStart.Format("yyyy-MM-dd"), EndDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            return dt;
        }
    }
}
