/*
 * Builds a per-account reconciliation that sets Cw totals, taken from finance opening balances and
 * voucher lines, against Yw totals taken from business tables, for the account set chosen by
 * ReconciliationType 1, 2 or 3. GetPageList stores the parameters, then GetAccountInfo fills
 * dicAllAtype and the comma list sonAid. Every later query reads that state, so it must run first.
 * DataProcessing then runs the opening and period queries, merges the two opening Cw lists,
 * outer-joins all lists on Aid and derives the Ce differences and closing totals. Rows whose Aid
 * is not among the loaded accounts are dropped before sorting.
 */
using System.Data;
using Models;
using Ac.IBusiness.Accounting;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using Ac.Model.Report.FormulaReport;
using static System.DbManger;
using Ac.Model.System;

namespace Tallenex.Business.TypeS.Report.Ledger
{
    public class FinancialBusinessReconciliationService : IFinancialBusinessReconciliationService
    {
        /// <summary>
        /// Loaded accounts keyed by Id. DataProcessing uses it to fill UserCode and FullName and to
        /// drop unknown Aids. The type 2 business queries rebuild it keyed by UserCode to turn
        /// codes back into Ids.
        /// </summary>
        private Dictionary<int, AccountInfo> dicAllAtype;
        /// <summary>
        /// Parameters of the current GetPageList call; every query reads ReconciliationType, the
        /// date range and IncludeUnbookkeptVouchers from here.
        /// </summary>
        private FinancialBusinessReconciliationQueryParams par;
        /// <summary>
        /// Comma-separated Ids of loaded accounts whose SonNum is 0, spliced into the IN lists of
        /// the type 1 and 3 voucher and opening Cw queries; for leaf Ids 12 and 15 it holds
        /// "12,15".
        /// </summary>
        private string sonAid = string.Empty;
        /// <summary>
        /// Order matters here: par must be set and the account dictionary loaded before
        /// DataProcessing, whose queries and lookups read both.
        /// </summary>
        public List<FinancialBusinessReconciliationDto> GetPageList(FinancialBusinessReconciliationQueryParams par)
        {
            this.par = par;
            GetAccountInfo();
            return DataProcessing();
        }

        /// <summary>
        /// Relies on par, dicAllAtype and sonAid already set by GetPageList; calling it on a fresh
        /// instance finds them unset.
        /// </summary>
        public List<FinancialBusinessReconciliationDto> DataProcessing()
        {
            var dbIniYw = QueryYwIni();
            var dbIni = new List<FinancialBusinessReconciliationDto>();
            var dbIniCw = QueryCwIni();
            var dbIniVoucher = QueryVoucherIni();
            // The opening Cw figure is the finance-init balance plus voucher movement before the
            // start date, so both lists are concatenated and summed per Aid; an init row of 500
            // and a voucher row of -80 for one Aid give 420.
            dbIni = dbIniCw.Concat(dbIniVoucher).GroupBy(p => p.Aid).Select(p => new FinancialBusinessReconciliationDto()
            {
                Aid = p.Key,
                IniTotalCw = p.Sum(s => s.IniTotalCw)
            }).ToList();

            var dbBqYw = QueryYwBqData();
            var dbBqVoucher = QueryVoucherBq();
            // The union of every Aid seen in any list drives the joins, so an account present in
            // just one list still gets a row; Union also removes repeats, and Aid 0, which the
            // type 3 business queries return for items with no linked object, is filtered out.
            var acountId = dbIniYw.Select(p => p.Aid).Union(dbIni.Select(p => p.Aid)).Union(dbBqYw.Select(p => p.Aid)).Union(dbBqVoucher.Select(p => p.Aid)).Where(p => p > 0).ToList();

            // Shared fallback for the outer joins below: an account missing from a list takes this
            // fresh DTO's default totals.
            var defeultAccountIni = new FinancialBusinessReconciliationDto();
            // Four GroupJoin and DefaultIfEmpty pairs left-join the Aid list onto the opening Yw,
            // opening Cw, period Yw and period voucher lists; the nested a.a chains reach back
            // into earlier join results. A repeated Aid inside one list would yield one output row
            // per combination. Worked: opening Cw 500, opening Yw 320, AddTotalCw 200 and
            // MinTotalCw 50 give IniTotalCe 180 and EndTotalCw 650.
            var all = acountId.GroupJoin(dbIniYw, aid => aid, a => a.Aid, (aid, table1) => new { aid, table1 })
                .SelectMany(a => a.table1.DefaultIfEmpty(defeultAccountIni), (a, iniYw) => new { a, iniYw })
                .GroupJoin(dbIni, a => a.a.aid, b => b.Aid, (a, table2) => new { a, table2 })
                .SelectMany(a => a.table2.DefaultIfEmpty(defeultAccountIni), (a, iniCw) => new { a, iniCw })
                .GroupJoin(dbBqYw, a => a.a.a.a.aid, c => c.Aid, (a, table3) => new { a, table3 })
                .SelectMany(a => a.table3.DefaultIfEmpty(defeultAccountIni), (a, bqYw) => new { a, bqYw })
                .GroupJoin(dbBqVoucher, a => a.a.a.a.a.a.aid, d => d.Aid, (a, table4) => new { a, table4 })
                .SelectMany(a => a.table4.DefaultIfEmpty(defeultAccountIni), (a, bqCw) => new FinancialBusinessReconciliationDto()
                {
                    Aid = a.a.a.a.a.a.a.aid,
                    IniTotalCw = a.a.a.a.iniCw.IniTotalCw,
                    IniTotalYw = a.a.a.a.a.a.iniYw.IniTotalYw,
                    IniTotalCe = a.a.a.a.iniCw.IniTotalCw - a.a.a.a.a.a.iniYw.IniTotalYw,
                    AddTotalCw = bqCw.AddTotalCw,
                    AddTotalYw = a.a.bqYw.AddTotalYw,
                    AddTotalCe = bqCw.AddTotalCw - a.a.bqYw.AddTotalYw,
                    MinTotalCw = bqCw.MinTotalCw,
                    MinTotalYw = a.a.bqYw.MinTotalYw,
                    MinTotalCe = bqCw.MinTotalCw - a.a.bqYw.MinTotalYw,
                    EndTotalCw = a.a.a.a.iniCw.IniTotalCw + bqCw.AddTotalCw - bqCw.MinTotalCw,
                    EndTotalYw = a.a.a.a.a.a.iniYw.IniTotalYw + a.a.bqYw.AddTotalYw - a.a.bqYw.MinTotalYw
                })
                .ToList();
            // EndTotalCe is set here, not in the projection, and only for accounts found in
            // dicAllAtype; EndTotalCw 650 and EndTotalYw 600 give 50. Aids not found are flagged
            // IsDelete and filtered out on return.
            all.ForEach(p =>
            {
                if (dicAllAtype.ContainsKey(p.Aid))
                {
                    p.UserCode = dicAllAtype[p.Aid].UserCode;
                    p.FullName = dicAllAtype[p.Aid].FullName;
                    p.EndTotalCe = p.EndTotalCw - p.EndTotalYw;
                }
                else
                {
                    p.IsDelete = true;
                }
            });

            // Type 2 uses a fixed display order by code: 1122 first, then 2203, 2202 and 1123; a
            // row with any other code keeps its default Sort.
            if (par.ReconciliationType == 2)
            {
                all.ForEach(p =>
                {
                    if (p.UserCode == "1122")
                    {
                        p.Sort = 1;
                    }
                    else if (p.UserCode == "1123")
                    {
                        p.Sort = 4;
                    }
                    else if (p.UserCode == "2202")
                    {
                        p.Sort = 3;
                    }
                    else if (p.UserCode == "2203")
                    {
                        p.Sort = 2;
                    }
                });
                return all.Where(p => !p.IsDelete).OrderBy(p => p.Sort).ToList();
            }

            // Types 1 and 3 are ordered by UserCode.
            return all.Where(p => !p.IsDelete).OrderBy(p => p.UserCode).ToList();
        }

        /// <summary>
        /// Period voucher movement per account, with BillDate between the start and end dates
        /// inclusive and only RedState 0 rows. Add and Min follow the account Direction:
        /// BorrowTotal 100 and LoanTotal 30 give Add 100 and Min 30 on Direction 0, Add 30 and Min
        /// 100 on Direction 1.
        /// </summary>
        private List<FinancialBusinessReconciliationDto> QueryVoucherBq()
        {
            string sql = string.Empty;
            // Types 1 and 3 restrict to the leaf Ids in sonAid. The BillState filter accepts 0 and
            // 3 when IncludeUnbookkeptVouchers is set, otherwise only 3.
            if (par.ReconciliationType == 1 || par.ReconciliationType == 3)
            {
                sql = string.Format(@"select c.Aid, d.UserCode, d.Direction, 
                                        SUM (case when d.Direction = 0 then c.BorrowTotal when d.Direction = 1 then c.LoanTotal else 0 end ) as AddTotalCw,
                                        SUM (case when d.Direction = 0 then c.LoanTotal when d.Direction = 1 then c.BorrowTotal else 0 end ) as MinTotalCw
                                        from Ac_Bill_Voucher_Index b join Ac_Bill_Voucher_Item c on b.Id = c.Mid
                                        join Ac_Bas_Account d on d.id = c.Aid
                                        where b.BillDate between @startDate and @endDate and b.BillState {0} AND b.RedState = 0 and d.Id in ({1})
                                        group by c.Aid,d.UserCode,d.Direction ", par.IncludeUnbookkeptVouchers ? " in (0, 3)" : " = 3 ", sonAid);

            }
            else if (par.ReconciliationType == 2)
            {
                // Type 2 first gathers the four listed code accounts, plus every leaf whose TypeId
                // starts with the TypeId of one that has children, into #tempAtype. Leaf movement
                // is summed by the first four characters of its UserCode, so 112201 rolls into
                // 1122. It is then joined to the level 1 account, whose Direction decides Add and
                // Min. The temp table is dropped at the end of the batch.
                sql = string.Format(@"WITH tempAtype AS(
                                SELECT a.Id,a.Direction, a.UserCode,a.FullName, a.TypeId,a.SonNum ,Leveal
                                FROM   Ac_Bas_Account a WHERE a.Sid = 2 AND UserCode IN ('1122','1123','2203','2202')
                            )
                            SELECT * INTO #tempAtype FROM (
                            SELECT c.Id,c.Direction, c.UserCode,c.FullName, c.TypeId,c.SonNum ,c.Leveal
                            FROM dbo.Ac_Bas_Account c JOIN tempAtype d 
                            ON c.Sid = 2 AND c.TypeId LIKE d.TypeId + '%' AND c.SonNum = 0 AND d.SonNum > 0
                            UNION 
                            SELECT c.Id,c.Direction, c.UserCode,c.FullName, c.TypeId,c.SonNum, c.Leveal  FROM tempAtype c ) T
                            ORDER BY T.UserCode; 

                            SELECT t.Id as Aid, t.UserCode, 
                            SUM (case when t.Direction = 0 then t1.BorrowTotal when t.Direction = 1 then t1.LoanTotal else 0 end ) as AddTotalCw,
                            SUM (case when t.Direction = 0 then t1.LoanTotal when t.Direction = 1 then t1.BorrowTotal else 0 end ) as MinTotalCw
                            from (
	                            SELECT * from #tempAtype where Leveal = 1
                            )t join
                            (
	                            select LEFT(d.UserCode,4) UserCode, SUM(c.BorrowTotal)BorrowTotal,SUM(c.LoanTotal)LoanTotal 
	                            from Ac_Bill_Voucher_Index b join Ac_Bill_Voucher_Item c on b.Id = c.Mid
	                            join #tempAtype d on d.id = c.Aid
	                            where b.BillDate between @startDate and @endDate and b.BillState {0} AND b.RedState = 0 
	                            group by d.UserCode
                            )t1 on t.UserCode = t1.UserCode
                            group by t.Id , t.UserCode
                            DROP TABLE #tempAtype", par.IncludeUnbookkeptVouchers ? " in (0, 3)" : " = 3 ");
            }
            // Both dates are passed as yyyy-MM-dd strings, so any time of day on the parameters
            // does not reach the query.
            return Ado.SqlQuery<FinancialBusinessReconciliationDto>(sql, new { startDate = par.BillDateStart.Format("yyyy-MM-dd"), endDate = par.BillDateEnd.Format("yyyy-MM-dd") });
        }

        /// <summary>
        /// Opening balances from Ac_Bas_Finance_Init; types 1 and 3 sum them per leaf Id in sonAid
        /// and skip rows whose IniTotal is zero.
        /// </summary>
        private List<FinancialBusinessReconciliationDto> QueryCwIni()
        {
            string sql = string.Empty;
            if (par.ReconciliationType == 1 || par.ReconciliationType == 3)
            {
                sql = "SELECT Aid , SUM(IniTotal) IniTotalCw from Ac_Bas_Finance_Init where Aid IN (" + sonAid + ") AND IniTotal != 0 GROUP BY Aid";
            }
            else if (par.ReconciliationType == 2)
            {
                // Type 2 rolls leaf init balances up to the level 1 account by the four-character
                // code prefix. It flips the sign when the leaf Direction differs from the
                // parent's, so IniTotal 40 on a Direction 1 leaf under a Direction 0 parent counts
                // as -40.
                sql = @"WITH tempAtype AS(
                            SELECT a.Id,a.Direction, a.UserCode,a.FullName, a.TypeId,a.SonNum ,Leveal
                            FROM   Ac_Bas_Account a WHERE a.Sid = 2 AND UserCode IN ('1122','1123','2203','2202')
                        )
                        SELECT * INTO #tempAtype FROM (
                        SELECT c.Id,c.Direction, c.UserCode,c.FullName, c.TypeId,c.SonNum ,c.Leveal
                        FROM dbo.Ac_Bas_Account c JOIN tempAtype d 
                        ON c.Sid = 2 AND c.TypeId LIKE d.TypeId + '%' AND c.SonNum = 0 AND d.SonNum > 0
                        UNION 
                        SELECT c.Id,c.Direction, c.UserCode,c.FullName, c.TypeId,c.SonNum, c.Leveal  FROM tempAtype c ) T
                        ORDER BY T.UserCode; 

                        SELECT t.Id as Aid, SUM(case when t.Direction = t1.Direction then t1.IniTotal else -t1.IniTotal end) as IniTotalCw from (
	                        SELECT * from #tempAtype where Leveal = 1
                        )t join
                        (
	                        SELECT b.aid, LEFT(a.UserCode,4) UserCode, a.Direction,b.IniTotal from #tempAtype a join Ac_Bas_Finance_Init b on a.Id = b.Aid
                        )t1 on t.UserCode = t1.UserCode
                        GROUP BY t.Id
                        DROP TABLE #tempAtype";
            }
            return Ado.SqlQuery<FinancialBusinessReconciliationDto>(sql, new { queryDate = par.BillDateStart.Format("yyyy-MM-dd") });
        }

        /// <summary>
        /// Voucher movement dated strictly before the start date, so vouchers on the start day
        /// count as period movement instead. The net is signed by Direction: BorrowTotal 100 and
        /// LoanTotal 30 give 70 on a Direction 0 account and -70 on Direction 1.
        /// </summary>
        private List<FinancialBusinessReconciliationDto> QueryVoucherIni()
        {
            string sql = string.Empty;
            if (par.ReconciliationType == 1 || par.ReconciliationType == 3)
            {
                sql = string.Format(@"select c.Aid, d.Direction, 
                                        SUM(case when d.Direction = 0 then c.BorrowTotal - c.LoanTotal  else c.LoanTotal - c.BorrowTotal end) as IniTotalCw
                                        from Ac_Bill_Voucher_Index b join Ac_Bill_Voucher_Item c on b.Id = c.Mid
                                        join Ac_Bas_Account d on d.id = c.Aid
                                        where b.BillDate < @queryDate and b.BillState {0} AND b.RedState = 0 and d.Id in ({1})
                                        group by c.Aid,d.Direction", par.IncludeUnbookkeptVouchers ? " in (0, 3)" : " = 3 ", sonAid);
            }
            else if (par.ReconciliationType == 2)
            {
                // Type 2 builds the same #tempAtype and nets each leaf by its own Direction. It
                // then re-signs each leaf against the level 1 parent's Direction, as the type 2
                // opening Cw query does, before summing per parent.
                sql = string.Format(@"WITH tempAtype AS(
                            SELECT a.Id,a.Direction, a.UserCode,a.FullName, a.TypeId,a.SonNum ,Leveal
                            FROM   Ac_Bas_Account a WHERE a.Sid = 2 AND UserCode IN ('1122','1123','2203','2202')
                        )
                        SELECT * INTO #tempAtype FROM (
                        SELECT c.Id,c.Direction, c.UserCode,c.FullName, c.TypeId,c.SonNum ,c.Leveal
                        FROM dbo.Ac_Bas_Account c JOIN tempAtype d 
                        ON c.Sid = 2 AND c.TypeId LIKE d.TypeId + '%' AND c.SonNum = 0 AND d.SonNum > 0
                        UNION 
                        SELECT c.Id,c.Direction, c.UserCode,c.FullName, c.TypeId,c.SonNum, c.Leveal  FROM tempAtype c ) T
                        ORDER BY T.UserCode; 

                        SELECT t.Id as Aid, t.UserCode,SUM(case when t.Direction = t1.Direction then t1.IniTotal else -t1.IniTotal end) as IniTotalCw from (
	                        SELECT * from #tempAtype where Leveal = 1
                        )t join
                        (
	                        select c.Aid, LEFT(d.UserCode,4) UserCode, d.Direction, 
	                        SUM (case when d.Direction = 0 then c.BorrowTotal - c.LoanTotal  else c.LoanTotal - c.BorrowTotal end ) as IniTotal
	                        from Ac_Bill_Voucher_Index b join Ac_Bill_Voucher_Item c on b.Id = c.Mid
	                        join #tempAtype d on d.id = c.Aid
	                        where b.BillDate < @queryDate and b.BillState {0} AND b.RedState = 0 
	                        group by c.Aid,d.UserCode,d.Direction 
                        )t1 on t.UserCode = t1.UserCode
                        GROUP BY t.Id,t.UserCode
                        DROP TABLE #tempAtype", par.IncludeUnbookkeptVouchers ? " in (0, 3)" : " = 3 ");
            }
            return Ado.SqlQuery<FinancialBusinessReconciliationDto>(sql, new { queryDate = par.BillDateStart.Format("yyyy-MM-dd") });
        }

        /// <summary>
        /// Business-side opening totals as of the start date; each reconciliation type reads
        /// different tables, and type 2 returns codes that are mapped to Ids below.
        /// </summary>
        private List<FinancialBusinessReconciliationDto> QueryYwIni()
        {
            string sql = string.Empty;
            if (par.ReconciliationType == 1)
            {
                // The inventory opening value is the initial stock cost plus all stock movements
                // dated before the start, grouped by the linked account item. Each part is summed
                // per SID and the outer query totals them per account, so each Aid comes back once.
                sql = @"select accountitemid as Aid,SUM(costtotal) as IniTotalYw from (
                        select k.SID,s.accountitemid,sum(isnull(i.costtotal,0)) costtotal from Bas_PType p
                        inner join Bas_ptypestocktype s on p.stocktypeid=s.id
                        inner join Ini_Main_GoodsStocks i on i.PID=p.PID
                        inner join Bas_Stock k on k.KID=i.KID
                        group by s.accountitemid,k.SID
                        union all
                        select c.SID,s.accountitemid as Aid,sum(c.CostTotal) IniTotalYw from Bas_PType p
                        inner join Bas_ptypestocktype s on p.stocktypeid=s.id
                        inner join Main_InOutStockTable c on c.PID=p.PID
                        where c.BillDate < @queryDate and c.RedWord=0
                        group by s.accountitemid,c.SID) a 
                        group by accountitemid";
            }
            else if (par.ReconciliationType == 2)
            {
                // Type 2 yields UserCode rather than Aid: item ids 27, 33 and 39 map to codes
                // 1123, 1122 and 2203, and items 35, 85, 86 and 87 are summed together under 2202.
                // Each adds its Main_AType_Total figure to its movement before the start date.
                // That movement is J_Total minus D_Total for items 33 and 27 and D_Total minus
                // J_Total for the rest.
                sql = @"select CASE WHEN A.AId=27 THEN 1123 WHEN A.AId=33 THEN 1122 WHEN A.AId=39 THEN 2203 ELSE 0 END AS UserCode,isnull(b.total,0)+ISNULL(m.Total00,0) AS IniTotalYw from Ac_Items A
                    LEFT JOIN (select AID,SUM(case when AID IN(33,27) then J_Total-D_Total else D_Total-J_Total end) AS total  from Main_ListTable 
                    where AId in (27,33,39) AND RedWord=0 and BillDate < @queryDate
                    group by AID) B ON A.AId=B.AID
                    LEFT JOIN (select AID,SUM(Total00) Total00 from Main_AType_Total where AId in (27,33,39) GROUP BY AID) M ON M.AID=a.aid
                    where A.AId in (27,33,39)
                    union all
                    select AID AS UserCode,SUM(qctotal) IniTotalYw from (
                    select 2202 AS AID,isnull(b.total,0)+ISNULL(m.Total00,0)  AS qctotal  from Ac_Items A
                    LEFT JOIN (select AID,SUM(D_Total-J_Total ) AS total  from Main_ListTable 
                    where AId in (35,85,86,87) AND RedWord=0 and BillDate < @queryDate
                    group by AID) B ON A.AId=B.AID
                    LEFT JOIN (select AID,SUM(Total00) Total00 from Main_AType_Total where AId in (35,85,86,87) GROUP BY AID) M ON M.AID=a.aid
                    where A.AId in (35,85,86,87)) a group by aid";
            }
            else if (par.ReconciliationType == 3)
            {
                // Type 3 groups items whose TypeName is 'B' by their linked objectid, adding
                // Main_AType_Total to J_Total minus D_Total before the start date. Items without a
                // link fall to Aid 0, which DataProcessing drops.
                sql = @"select Aid,SUM(QCTOTAL) as IniTotalYw from (
                        select isnull(B.objectid,0) Aid,ISNULL(SUM(T.Total00),0) AS QCTOTAL from Ac_Items A
                        LEFT JOIN (select AID,SUM(Total00) Total00 from Main_AType_Total GROUP BY AID) T ON T.AID=a.AID 
                        LEFT JOIN bas_itemobject B ON B.aid=A.AId
                        where A.TypeName='B'
                        GROUP BY B.objectid
                        union all
                        select isnull(B.objectid,0) Aid,ISNULL(SUM(M.J_Total-M.D_Total),0) AS IniTotalYw from Ac_Items A
                        LEFT JOIN Main_ListTable M ON A.AId=M.AID AND M.RedWord=0 
                        LEFT JOIN bas_itemobject B ON B.aid=A.AId
                        where A.TypeName='B' AND M.RedWord=0 AND M.BillDate< @queryDate
                        GROUP BY B.objectid) a
                        group by Aid";
            }

            var r = Ado.SqlQuery<FinancialBusinessReconciliationDto>(sql, new { queryDate = par.BillDateStart.Format("yyyy-MM-dd") });
            // For type 2 each returned code is resolved to its account Id through a UserCode-keyed
            // copy of dicAllAtype, so these rows join on the same Aid as the Cw rows.
            if (par.ReconciliationType == 2)
            {
                var dic = dicAllAtype.Values.ToDictionary(p => p.UserCode, p => p);
                r.ForEach(p =>
                {
                    p.Aid = dic[p.UserCode].Id;
                });
            }

            return r;
        }
        /// <summary>
        /// Business-side period totals, with BillDate between the start and end dates inclusive,
        /// split into Add and Min per account.
        /// </summary>
        private List<FinancialBusinessReconciliationDto> QueryYwBqData()
        {
            string sql = string.Empty;
            if (par.ReconciliationType == 1)
            {
                // Type 1 counts a stock row as Add when Qty is not negative and BillType is not
                // 160, or when BillType is 57 or 161. Every other row has its CostTotal negated
                // into Min, so a CostTotal of -40 counts as 40. When the
                // usegoodsallotintranandcheck setting is 0, BillType 17 rows are excluded;
                // otherwise the excluded type is 8888.
                sql = @"select s.accountitemid as Aid,  sum(case when(c.Qty>=0 and c.BillType<>160) OR c.BillType in (57,161) then isnull(c.CostTotal,0) else 0 end) as AddTotalYw,
                        sum(case when (c.Qty<0 or c.BillType=160) and c.BillType not in (57,161) then -isnull(c.CostTotal,0) else 0 end) as MinTotalYw from Bas_PType p
                        inner join Bas_ptypestocktype s on p.stocktypeid=s.id
                        inner join Main_InOutStockTable c on c.PID=p.PID
                        where c.BillDate between @startDate and @endDate and c.RedWord=0
                        and c.billtype<>case when 0=(select Value from Sys_Userconfig where configname='usegoodsallotintranandcheck' ) then 17 else 8888 end
                        group by s.accountitemid";
            }
            else if (par.ReconciliationType == 2)
            {
                // Type 2 follows the type 2 opening query: for items 33 and 27 J_Total is Add and
                // D_Total is Min, and for 39 and the 2202 group it is the reverse. Codes are
                // mapped back to Ids below.
                sql = @"select CASE WHEN A.AId=27 THEN 1123 WHEN A.AId=33 THEN 1122 WHEN A.AId=39 THEN 2203 ELSE 0 END AS UserCode,isnull(b.zjtotal,0) AS AddTotalYw,isnull(b.jstotal,0) AS MinTotalYw 
                        from Ac_Items A LEFT JOIN (select AID,SUM(case when AID IN(33,27) then J_Total else D_Total end) AS ZJtotal ,
                        SUM(case when AID IN(33,27) then D_Total  else J_Total end) AS jstotal
                         from Main_ListTable 
                        where AId in (27,33,39)  AND RedWord=0 and BillDate between @startDate and @endDate  
                        group by AID) B ON A.AId=B.AID
                        where A.AId in (27,33,39)
                        union all
                        select AID as UserCode,SUM(BQzjtotal) as AddTotalYw,SUM(bqjstotal) as MinTotalYw from (
                        select 2202 AS AID,isnull(b.zjtotal,0)  AS BQzjtotal ,isnull(b.jstotal,0) as bqjstotal from Ac_Items A
                        LEFT JOIN (select AID,SUM(D_Total ) AS zjtotal,SUM(J_Total)  AS jstotal  from Main_ListTable 
                        where AId in (35,85,86,87)  AND RedWord=0  and BillDate between @startDate and @endDate   
                        group by AID) B ON A.AId=B.AID
                        where A.AId in (35,85,86,87) )a group by AID";
            }
            else if (par.ReconciliationType == 3)
            {
                // Type 3 takes J_Total as Add and D_Total as Min, summed per linked objectid.
                sql = @"select isnull(B.objectid,0) Aid, SUM(M.J_Total) AS AddTotalYw, SUM(M.D_Total) AS MinTotalYw from Ac_Items A
                        LEFT JOIN Main_ListTable M ON A.AId=M.AID AND M.RedWord=0 
                        LEFT JOIN bas_itemobject B ON B.aid=A.AId
                        where A.TypeName='B' AND M.RedWord=0 AND M.BillDate between @startDate and @endDate  
                        GROUP BY B.objectid";
            }
            var r = Ado.SqlQuery<FinancialBusinessReconciliationDto>(sql, new { startDate = par.BillDateStart.Format("yyyy-MM-dd"), endDate = par.BillDateEnd.Format("yyyy-MM-dd") });
            if (par.ReconciliationType == 2)
            {
                var dic = dicAllAtype.Values.ToDictionary(p => p.UserCode, p => p);
                r.ForEach(p =>
                {
                    p.Aid = dic[p.UserCode].Id;
                });
            }

            return r;
        }

        /// <summary>
        /// Chooses the account set: type 1 the Sid 2 accounts linked from Bas_ptypestocktype, type
        /// 2 the four listed codes, and type 3 the leaf accounts whose TypeId starts with that of
        /// code 1001, 1002 or 1012.
        /// </summary>
        private void GetAccountInfo()
        {
            List<AccountInfo> allAtype = null;
            if (par.ReconciliationType == 1)
            {
                allAtype = Ado.SqlQuery<AccountInfo>(@"select Id, Direction,UserCode,FullName from Ac_Bas_Account where sid = 2 AND id in (
	                    select distinct accountitemid from Bas_ptypestocktype where accountitemid > 0   ) ", null);
            }
            else if (par.ReconciliationType == 2)
            {
                allAtype = Ado.SqlQuery<AccountInfo>(@"SELECT a.Id,a.Direction, a.UserCode,a.FullName, a.TypeId,a.SonNum 
	                    FROM   Ac_Bas_Account a WHERE a.Sid = 2 AND UserCode IN ('1122','1123','2203','2202')", null);
            }
            else if (par.ReconciliationType == 3)
            {
                allAtype = Ado.SqlQuery<AccountInfo>(@"SELECT c.Id,c.Direction, c.UserCode,c.FullName
                    FROM dbo.Ac_Bas_Account c JOIN (
	                    SELECT a.TypeId FROM  Ac_Bas_Account a WHERE a.Sid = 2 AND UserCode IN ('1001','1002','1012')
                    )d ON c.Sid = 2 AND c.TypeId LIKE d.TypeId+'%' AND c.SonNum = 0", null);
            }

            // ToDictionary throws on a repeated Id. sonAid then keeps only rows whose SonNum is 0.
            dicAllAtype = allAtype.ToDictionary(p => p.Id, p => p);
            sonAid = string.Join(",", allAtype.Where(p => p.SonNum == 0).Select(p => p.Id));
        }

        /// <summary>
        /// Returns the Sid 2 periods lying wholly inside the query range: each begins on or after
        /// the start date and ends on or before the end date.
        /// </summary>
        private List<Ac_Bas_Period_Dto> GetPeriodInfo()
        {
            return Queryable<Ac_Bas_Period_Db>().Where(p => p.Sid == 2 && p.FbeginData >= par.BillDateStart && p.FEndData <= par.BillDateEnd)
                .Select(p => new Ac_Bas_Period_Dto()
                {
                    FYear = p.FYear,
                    FMonth = p.FMonth,
                    FbeginData = p.FbeginData,
                    FEndData = p.FEndData
                }).ToList();
        }
    }
}
