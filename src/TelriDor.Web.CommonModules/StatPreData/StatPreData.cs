/*
 * Fills the Report_Stat_Pre_* tables with precomputed figures per EID: whole-sale totals, client
 * sales, receivables, stock value and cash/bank totals. Each area has a public *DataPre entry
 * point. When eid is 0 it loops over every eid from GetAllEIDs; otherwise it handles that one eid
 * through the matching *DataInsert method. Each *DataInsert opens its own context, deletes that
 * eid's old rows (or one series of them), and then runs one INSERT ... SELECT or one INSERT per
 * time bucket. Rows are limited to what the eid may see by joining against the
 * F_GetManDetailAll*Type function results. The cash/bank area first refills Report_Stat_Pre_Limit
 * and then reads it back, so that refill must come before its loops.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.DbConnection;
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.StatPreData
{
    /// <summary>
    /// The only instance state is the connection string. Every public call opens and disposes its
    /// own IDbContext, so the areas can be run in any order on one instance. Every method with an
    /// eid argument treats 0 as "each eid returned by GetAllEIDs".
    /// </summary>
    public class StatPreData
    {
        /// <summary>
        /// Resolved from the container on every access, not cached, so each CreateDbContext call
        /// uses whichever factory is registered at that moment.
        /// </summary>
        protected IDbContextFactory DbContextFactory { get { return IocInstance.Resolve<IDbContextFactory>(); } }
        /// <summary>
        /// Resolved once when the instance is built and replaceable by callers. Every catch block
        /// below logs through it and swallows the exception, so callers see no failure from a
        /// logged series.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>();

        private string dbConnectionString = "";
        public StatPreData(string dbConnectionString)
        {
            // Stored unchanged and passed to every CreateDbContext call, so all areas of one
            // instance read and write the same database.
            this.dbConnectionString = dbConnectionString;
        }

        /// <summary>
        /// 获取所有启用预处理功能的EID
        /// </summary>
        /// <returns></returns>
        public List<int> GetAllEIDs()
        {
            // The context is disposed on leaving the block, after ToList has already materialised
            // the ids.
            using (IDbContext dbContext = DbContextFactory.CreateDbContext(this.dbConnectionString))
            {
                string sql = @"select eid from sys_loginuser ";
                // Every row of sys_loginuser is returned with no filter. This list drives the eid
                // = 0 loop in all five *DataPre methods, so a duplicated eid would be processed
                // twice.
                return dbContext.Query<int>(sql).ToList();
            }
        }

        #region 整体销售状况
        /// <summary>
        /// 插入整体销售数据
        /// </summary>
        /// <param name="eid"></param>
        private void InsetWholeSaleData(string dat, string series, IDbContext dbContext, int eid, string comment = "")
        {
            // Writes one Report_Stat_Pre_WholeSale row for the single day in dat, using the
            // caller's open context so all buckets of a run share one connection.
            var param = new SqlDbParameters();
            // Visibility filter: the inner joins drop every view row whose PID, DealBID, BID, KID,
            // DID or EID is missing from the matching F_GetManDetailAll*Type set for @operateid.
            // Both DealBID and BID must appear in the BType set.
            string right = $@" inner join (select b.PID from F_GetManDetailAllPType(@operateid) a INNER JOIN BAS_Ptype b on b.typeId = a.TypeId) pt on t.PID = pt.PID
                                 inner join (select b.BID from F_GetManDetailAllBType(@operateid) a INNER JOIN BAS_BTYPE b on b.typeId = a.TypeId) dbt on t.DealBID = dbt.BID
                                 inner join (select b.BID from F_GetManDetailAllBType(@operateid) a INNER JOIN BAS_BTYPE b on b.typeId = a.TypeId) bt on t.BID = bt.BID
                                 inner join (select b.KID from F_GetManDetailAllKType(@operateid) a INNER JOIN BAS_STOCK b on b.typeId = a.TypeId) kt on t.KID = kt.KID
                                 inner join (SELECT DID FROM F_GetManDetailAllDType(@operateid)) dt on t.DID = dt.DID
                                 inner join (SELECT EID FROM F_GetManDetailAllEType(@operateid)) et on t.EID = et.EID ";
            // Totals, discount, tax and quantity are summed negated. isnull turns an empty day
            // into 0, so each day still gets a row. Clients counts distinct DealBID only for bill
            // types 11 and 305. Bills counts each distinct BillNumberId/BillType pair once: +1 for
            // types 11 and 305, -1 for 45 and 215, 0 otherwise. For example, three type-11 bills
            // and one type-45 bill give 2. Profits is sum(-DiscountTotal) + sum(CostTotal) -
            // sum(ShareFee). NTotal, NDiscountTotal, NTaxTotal and MQty are always 0.
            string sql = @"Insert into Report_Stat_Pre_WholeSale 
                                (	
                                    Xaxis,	        
                                    Series,				    
                                    Total,
                                    NTotal,
                                    DiscountTotal,
                                    NDiscountTotal,
                                    TaxTotal,
                                    NTaxTotal,
                                    Qty,
                                    MQty,
                                    Clients, --销售客户数
                                    Bills, --销售单数		
                                    Profits,
                                    EID                   
                                ) 
                                SELECT @Xaxis,@Series,isnull(SUM(-Total),0) AS Total,0 AS NTotal,isnull(SUM(-DiscountTotal),0) AS DiscountTotal,0 AS NDiscountTotal
                                ,isnull(SUM(-TaxTotal),0) AS TaxTotal,0 AS NTaxTotal,isnull(SUM(-Qty),0),0 AS MQty,count(distinct case when BillType = 11 OR BillType = 305 then DealBID else null end) as clients,(select ISNULL(SUM(ISNULL((CASE WHEN BillType = 305 OR BillType = 11 THEN 1 WHEN BillType = 45 or BillType = 215 Then -1 ELSE 0 END),0)),0) as bills  FROM (SELECT DISTINCT BillNumberId,BillType From V_SaleInoutStockDraft t " + right + @" WHERE redword = 0 and draft = 0 and billdate = @Xaxis ) t ),
                                ISNULL(SUM(-DiscountTotal),0)-ISNULL(SUM(-CostTotal),0)-ISNULL(SUM(ShareFee),0) AS Profits,@operateid FROM V_SaleInoutStockDraft t " + right + @" WHERE redword = 0 and draft = 0 and billdate = @Xaxis ";

            // @Xaxis is both the stored Xaxis and the billdate that rows must equal, as a
            // yyyy-MM-dd string. @operateid feeds both the filter functions and the EID column.
            param.Add("@Xaxis", dat);
            param.Add("@Series", series);
            param.Add("@Comment", comment);
            param.Add("@operateid", eid);

            // No try here, so an exception reaches the caller's per-series try in
            // WholeSaleDataInsert and ends that series.
            dbContext.Execute(sql, param);
        }

        /// <summary>
        /// 整体销售数据预处理
        /// </summary>
        /// <param name="y"></param>
        /// <param name="eid"></param>
        public void WholeSaleDataPre(string y, int eid = 0)
        {
            // 0 means all users, processed one after another. An exception escaping
            // WholeSaleDataInsert, such as one from its delete, which is outside any try, ends the
            // loop for the remaining eids.
            if (eid == 0)
            {
                foreach (int m_eid in GetAllEIDs())
                {
                    WholeSaleDataInsert(m_eid, y);
                }
            }
            else
            {
                // A nonzero eid is used as given; it is not checked against sys_loginuser.
                WholeSaleDataInsert(eid, y);
            }
        }

        /// <summary>
        /// y picks one series: day, week, month, season, yearmonth or yearseason. Null or empty
        /// rebuilds all six. Any other value deletes that series' rows and inserts nothing. Each
        /// series runs inside its own try, so a failing series keeps the rows it already wrote and
        /// the later series still run.
        /// </summary>
        public void WholeSaleDataInsert(int eid, string y)
        {
            using (IDbContext dbContext = DbContextFactory.CreateDbContext(this.dbConnectionString))
            {
                var param = new SqlDbParameters();
                param.Add("@operateid", eid);
                param.Add("@series", y);

                string sql = @"delete from Report_Stat_Pre_WholeSale where eid = @operateid ";
                // With y empty, the delete removes every series for this eid, matching the full
                // rebuild below. With y set, only that series is replaced.
                if (!string.IsNullOrEmpty(y))
                {
                    sql += @" and series =@series ";
                }
                // Runs before any insert, so re-running for the same eid and series replaces rows
                // instead of adding a second copy.
                dbContext.Execute(sql, param);
                // Empties Report_Stat_Pre_Limit and refills it with this eid's allowed B, P, K, D
                // and E ids, each tagged in Type. Because the whole table is emptied, it only ever
                // holds the eid processed most recently.
                dbContext.Execute(@"DELETE FROM Report_Stat_Pre_Limit;
                                    INSERT INTO Report_Stat_Pre_Limit(EID,ID,Type) 
                                    select @operateid,b.BID,'B' from F_GetManDetailAllBType(@operateid) a INNER JOIN BAS_BTYPE b on b.typeId = a.TypeId;

                                    INSERT INTO Report_Stat_Pre_Limit(EID,ID,Type) 
                                    select @operateid,b.PID,'P' from F_GetManDetailAllPType(@operateid) a INNER JOIN BAS_PTYPE b on b.typeId = a.TypeId;

                                    INSERT INTO Report_Stat_Pre_Limit(EID,ID,Type) 
                                    select @operateid,b.KID,'K' from F_GetManDetailAllKType(@operateid) a INNER JOIN BAS_STOCK b on b.typeId = a.TypeId;

                                    INSERT INTO Report_Stat_Pre_Limit(EID,ID,Type) 
                                    SELECT @operateid,DID,'D' FROM F_GetManDetailAllDType(@operateid);

                                    INSERT INTO Report_Stat_Pre_Limit(EID,ID,Type) 
                                    SELECT @operateid,EID,'E' FROM F_GetManDetailAllEType(@operateid)", param);
                // Seven buckets of series 'day': i = 0 is today and i = 6 is six days back. Each
                // bucket is stored with its own date as Xaxis.
                if (string.IsNullOrEmpty(y) || y == "day")
                {
                    try{
                        for (int i = 0; i < 7; i++)
                        {
                            SqlDbParameters paramBit = new SqlDbParameters();
                            DateTime time = DateTime.Now;
                            time = time.AddDays(-1 * i);
                            // Only the date part is kept, so the time of day in DateTime.Now does
                            // not affect which bills match.
                            string date = time.ToString("yyyy-MM-dd");
                            InsetWholeSaleData(date, "day", dbContext, eid);
                        }
                    }catch(Exception ex)
                    { this.Logger.Error("整体销售状况分析-最近7日 插入异常", ex); }
                }

                //本周
                if (string.IsNullOrEmpty(y) || y == "week")
                {
                    try { 
                        // Seven buckets from Monday to Sunday of the current week, so days later
                        // than today are included too.
                        for (var i = 0; i < 7; i++)
                        {
                            SqlDbParameters paramBit = new SqlDbParameters();
                            DateTime time = DateTime.Now;
                            // DayOfWeek is 0 for Sunday through 6 for Saturday, so (dow + 6) % 7
                            // is the days since Monday and adding i minus it walks from Monday.
                            // For example, on a Wednesday (dow 3), i = 0 gives -2 days, which is
                            // Monday, and i = 6 gives the following Sunday.
                            time = time.AddDays(i - (Convert.ToInt16(DateTime.Now.DayOfWeek) + 6) % 7);
                            string date = time.ToString("yyyy-MM-dd");

                            InsetWholeSaleData(date, "week", dbContext, eid, "星期" + (i + 1).ToString());
                        }
                    }catch (Exception ex)
                    { this.Logger.Error("整体销售状况分析-本周 插入异常", ex); }
                }
                //本月
                if (string.IsNullOrEmpty(y) || y == "month")
                {
                    try { 
                        DateTime nowDate = DateTime.Now;
                        // Subtracting (Day - 1) days gives the 1st; on the 17th it steps back 16
                        // days. monthEnd is one month later, and the < test stops before it,
                        // giving one bucket per calendar day: 28 to 31 buckets in all.
                        DateTime monthStart = nowDate.AddDays(-1 * nowDate.Day + 1), monthEnd = monthStart.AddMonths(1);
                        for (DateTime time = monthStart; time < monthEnd; time = time.AddDays(1))
                        {
                                SqlDbParameters paramBit = new SqlDbParameters();
                                string date = time.ToString("yyyy-MM-dd");

                                // Each day of the month is a separate one-day row, using the same
                                // per-day query as the day and week series.
                                InsetWholeSaleData(date, "month", dbContext, eid);
                        }
                    }catch (Exception ex)
                    { this.Logger.Error("整体销售状况分析-本月 插入异常", ex); }
                }

                // Same visibility joins as InsetWholeSaleData. The query below differs only in
                // filtering billdate from @MonthStart to @MonthEnd, both inclusive, so one row can
                // cover a month or a quarter.
                string right = $@" inner join (select b.PID from F_GetManDetailAllPType(@operateid) a INNER JOIN BAS_Ptype b on b.typeId = a.TypeId) pt on t.PID = pt.PID
                                 inner join (select b.BID from F_GetManDetailAllBType(@operateid) a INNER JOIN BAS_BTYPE b on b.typeId = a.TypeId) dbt on t.DealBID = dbt.BID
                                 inner join (select b.BID from F_GetManDetailAllBType(@operateid) a INNER JOIN BAS_BTYPE b on b.typeId = a.TypeId) bt on t.BID = bt.BID
                                 inner join (select b.KID from F_GetManDetailAllKType(@operateid) a INNER JOIN BAS_STOCK b on b.typeId = a.TypeId) kt on t.KID = kt.KID
                                 inner join (SELECT DID FROM F_GetManDetailAllDType(@operateid)) dt on t.DID = dt.DID
                                 inner join (SELECT EID FROM F_GetManDetailAllEType(@operateid)) et on t.EID = et.EID ";
                // Built once and reused by the season, yearmonth and yearseason series. Each
                // supplies its own @Xaxis label and its own range.
                string monthSql = @"Insert into Report_Stat_Pre_WholeSale 
                                (	
                                    Xaxis,	        
                                    Series,				    
                                    Total,
                                    NTotal,
                                    DiscountTotal,
                                    NDiscountTotal,
                                    TaxTotal,
                                    NTaxTotal,
                                    Qty,
                                    MQty,
                                    Clients, --销售客户数
                                    Bills, --销售单数		
                                    Profits,
                                    EID                   
                                ) 
                                SELECT @Xaxis,@Series,isnull(SUM(-Total),0) AS Total,0 AS NTotal,isnull(SUM(-DiscountTotal),0) AS DiscountTotal,0 AS NDiscountTotal
                                ,isnull(SUM(-TaxTotal),0) AS TaxTotal,0 AS NTaxTotal,isnull(SUM(-Qty),0),0 AS Mqty,count(distinct case when BillType = 11 OR BillType = 305 then DealBID else null end) as clients,(select ISNULL(SUM(ISNULL((CASE WHEN BillType = 305 OR BillType = 11 THEN 1 WHEN BillType = 45 or BillType = 215 Then -1 ELSE 0 END),0)),0) as bills  FROM (SELECT DISTINCT BillNumberId,BillType From V_SaleInoutStockDraft t " + right + @" WHERE redword = 0 and draft = 0 and billdate <= @MonthEnd and billdate >= @MonthStart ) t ),
                                ISNULL(SUM(-DiscountTotal),0)-ISNULL(SUM(-CostTotal),0)-ISNULL(SUM(ShareFee),0) AS Profits,@operateid FROM V_SaleInoutStockDraft t " + right + @" WHERE redword = 0 and draft = 0 and billdate <= @MonthEnd and billdate >= @MonthStart ";
                //季度
                if (string.IsNullOrEmpty(y) || y == "season")
                {
                    try { 
                        DateTime nowDate = DateTime.Now;
                        // (Month - 1) % 3 is how many months into the quarter today falls. For
                        // month 5 it is 1, so seasonStart lands in month 4 and monthStart becomes
                        // that month's 1st. AddMonths clamps the day for short months, and the
                        // following step resets the day to 1 anyway.
                        DateTime seasonStart = nowDate.AddMonths(0 - (nowDate.Month - 1) % 3), monthStart = seasonStart.AddDays(1 - seasonStart.Day);
                        // monthEnd is the 1st of the next quarter and seasonEnd the last day of
                        // this quarter. Stepping month starts while they stay below seasonEnd
                        // therefore runs three times.
                        DateTime monthEnd = monthStart.AddMonths(3), seasonEnd = monthEnd.AddDays(-1);

                        for (var date = monthStart; date < seasonEnd; date = date.AddMonths(1))
                        {
                                SqlDbParameters paramBit = new SqlDbParameters();
                                // Xaxis is the month as yyyy-MM; the bills counted are that
                                // month's first through last day.
                                string xaxis = date.ToString("yyyy-MM");
                                var start = date.AddDays(-date.Day + 1).ToString("yyyy-MM-dd");
                                // Last day of date's month: add a month, go back to that month's
                                // 1st, then one day back. For month 4 this gives the 30th.
                                var end = date.AddMonths(1).AddDays(-date.AddMonths(1).Day + 1).AddDays(-1).ToString("yyyy-MM-dd");
                                paramBit.Add("@Xaxis", xaxis);
                                paramBit.Add("@Series", "season");
                                paramBit.Add("@MonthStart", start);
                                paramBit.Add("@MonthEnd", end);
                                paramBit.Add("@operateid", eid);
                                // One row per month of the quarter, all with Series 'season' and
                                // the eid in EID.
                                dbContext.Execute(monthSql, paramBit);
                        }
                    }
                    catch (Exception ex)
                    { this.Logger.Error("整体销售状况分析-本季度 插入异常", ex); }
                }

                //年 按月
                if (string.IsNullOrEmpty(y) || y == "yearmonth")
                {
                    try { 
                        DateTime d = DateTime.Now;
                        // d minus (DayOfYear - 1) days is the 1st of the current year. Twelve
                        // yyyy-MM buckets follow, including months not yet reached.
                        DateTime start = d.AddDays(-1 * d.DayOfYear + 1);
                        for (int i = 0; i < 12; i++)
                        {
                            SqlDbParameters paramBit = new SqlDbParameters();

                            string xaxis = start.ToString("yyyy-MM");
                            string startdate = start.ToString("yyyy-MM-dd");
                            // Same last-day arithmetic as the season loop: month 2 ends on its
                            // 28th or 29th, whichever the calendar gives.
                            var end = start.AddMonths(1).AddDays(-start.AddMonths(1).Day + 1).AddDays(-1).ToString("yyyy-MM-dd");
                            paramBit.Add("@Xaxis", xaxis);
                            paramBit.Add("@MonthStart", startdate);
                            paramBit.Add("@MonthEnd", end);
                            paramBit.Add("@Series", "yearmonth");
                            paramBit.Add("@operateid", eid);
                            dbContext.Execute(monthSql, paramBit);
                            // start begins on the 1st and moves by whole months, so AddMonths
                            // never has to clamp the day.
                            start = start.AddMonths(1);
                        }
                    }
                    catch (Exception ex)
                    { this.Logger.Error("整体销售状况分析-本年-按月份 插入异常", ex); }
                }
                //年 按季度 
                if (string.IsNullOrEmpty(y) || y == "yearseason")
                {
                    try { 
                        DateTime d = DateTime.Now;
                        // Four quarters from the 1st of the year. m numbers them 1 to 4 for the
                        // label yyyy年m季度.
                        DateTime start = d.AddDays(-1 * d.DayOfYear + 1);
                        int m = 1;
                        for (int i = 0; i < 4; i++)
                        {
                            SqlDbParameters paramBit = new SqlDbParameters();
                            paramBit.Add("@Xaxis", start.ToString("yyyy年") + m.ToString() + "季度");
                            paramBit.Add("@MonthStart", start.ToString("yyyy-MM-dd"));
                            // Quarter end is three months ahead, back to that month's 1st, minus
                            // one day. The first quarter therefore ends on the last day of month
                            // 3.
                            var end = start.AddMonths(3).AddDays(-start.AddMonths(3).Day + 1).AddDays(-1).ToString("yyyy-MM-dd");
                            paramBit.Add("@MonthEnd", end);
                            paramBit.Add("@Series", "yearseason");
                            paramBit.Add("@operateid", eid);
                            dbContext.Execute(monthSql, paramBit);
                            // Advancing by three months from the 1st keeps each quarter start on a
                            // month's 1st.
                            start = start.AddMonths(3);
                            m++;
                        }
                    }
                    catch (Exception ex)
                    { this.Logger.Error("整体销售状况分析-本年-按季度 插入异常", ex); }
                }
            }
        }
        #endregion

        #region 客户销售分析
        /// <summary>
        /// 生成指定指标和时间段的客户销售插入语句
        /// </summary>
        /// <param name="x"></param>
        /// <param name="series"></param>
        /// <param name="eid"></param>
        private string ResetDateSql(string x, string series, int eid)
        {
            // Closes the grouped subquery and joins Bas_BType to add the client's FullName. A
            // DealBid with no Bas_BType row is dropped by this inner join.
            string m_end = @") t INNER JOIN Bas_BType b on t.dealbid = b.bid ";
            // x is spliced in twice: as the literal Yaxis and as SUM(x). It must therefore be one
            // of the aliases the inner select exposes: qty, Total, Discounttotal, TaxTotal or
            // Profits. series is spliced in as the Series literal. Per bill row, the measures are
            // negated except Profits, which is CostTotal - discounttotal + ShareFee. The sums are
            // grouped by DealBid over billdate from @startdate to @enddate, both inclusive.
            return @"Insert into Report_Stat_Pre_ClientSale 
                                (	
                                    DealBid,
                                    BFullName,
                                    Yaxis,	        
                                    Series,				    
                                    Value,
                                    EID
                                ) 
                                SELECT t.DealBid, b.FullName as BFullName, '" + x + @"' AS Yaxis,'"
                                                                                    + series + @"' as Series,t.Value,@operateid
                                FROM 
                                (SELECT DealBid,SUM(" + x + @") AS Value
                                FROM (SELECT DealBid,redword,draft,billdate,-qty as qty,-Total AS Total,-Discounttotal AS Discounttotal,-TaxTotal AS TaxTotal,CostTotal-discounttotal+ShareFee AS Profits from V_SaleInoutStockDraft t
                                 inner join (select b.PID from F_GetManDetailAllPType(@operateid) a INNER JOIN BAS_Ptype b on b.typeId = a.TypeId) pt on t.PID = pt.PID
                                 inner join (select b.BID from F_GetManDetailAllBType(@operateid) a INNER JOIN BAS_BTYPE b on b.typeId = a.TypeId) dbt on t.DealBID = dbt.BID
                                 inner join (select b.BID from F_GetManDetailAllBType(@operateid) a INNER JOIN BAS_BTYPE b on b.typeId = a.TypeId) bt on t.BID = bt.BID
                                 inner join (select b.KID from F_GetManDetailAllKType(@operateid) a INNER JOIN BAS_STOCK b on b.typeId = a.TypeId) kt on t.KID = kt.KID
                                 inner join (SELECT DID FROM F_GetManDetailAllDType(@operateid)) dt on t.DID = dt.DID
                                 inner join (SELECT EID FROM F_GetManDetailAllEType(@operateid)) et on t.EID = et.EID) a
                                WHERE redword = 0 and draft = 0 and billdate >= @startdate and billdate <= @enddate group by dealbid
                                " + m_end;
        }

        /// <summary>
        /// Same dispatch as WholeSaleDataPre: 0 walks every eid from GetAllEIDs, otherwise only the
        /// given eid.
        /// </summary>
        public void ClientSaleDataPre(string y, int eid = 0)
        {
            if (eid == 0)
            {
                foreach (int m_eid in GetAllEIDs())
                {
                    ClientSaleDataInsert(m_eid, y);
                }
            }
            else
            {
                ClientSaleDataInsert(eid, y);
            }
        }

        /// <summary>
        /// Series handled here are uptoday, today, week, month, season and year. Each chosen series
        /// inserts one row per client per measure, so a client with sales gets five rows per
        /// series.
        /// </summary>
        public void ClientSaleDataInsert(int eid, string y)
        {
            using (IDbContext dbContext = DbContextFactory.CreateDbContext(this.dbConnectionString))
            {
                #region 删除历史数据
                var param = new SqlDbParameters();
                param.Add("@operateid", eid);
                param.Add("@series", y);
                // The delete runs outside any try, so its failure reaches ClientSaleDataPre and
                // stops later eids.
                string sql = "delete from Report_Stat_Pre_ClientSale where eid = @operateid ";
                if (!string.IsNullOrEmpty(y))
                {
                    sql += @" and series =@series ";
                }
                dbContext.Execute(sql, param);
                #endregion
                //处理x轴数据 预处理不计算可以自行选择的信息
                List<string> y2 = new List<string> { "qty", "total", "discounttotal", "taxtotal", "profits" };
                // Visibility joins spliced into the uptoday and today queries. The other series
                // get the same joins through ResetDateSql.
                string right = $@" inner join (select b.PID from F_GetManDetailAllPType(@operateid) a INNER JOIN BAS_Ptype b on b.typeId = a.TypeId) pt on t.PID = pt.PID
                                 inner join (select b.BID from F_GetManDetailAllBType(@operateid) a INNER JOIN BAS_BTYPE b on b.typeId = a.TypeId) dbt on t.DealBID = dbt.BID
                                 inner join (select b.BID from F_GetManDetailAllBType(@operateid) a INNER JOIN BAS_BTYPE b on b.typeId = a.TypeId) bt on t.BID = bt.BID
                                 inner join (select b.KID from F_GetManDetailAllKType(@operateid) a INNER JOIN BAS_STOCK b on b.typeId = a.TypeId) kt on t.KID = kt.KID
                                 inner join (SELECT DID FROM F_GetManDetailAllDType(@operateid)) dt on t.DID = dt.DID
                                 inner join (SELECT EID FROM F_GetManDetailAllEType(@operateid)) et on t.EID = et.EID ";
                //截至当日
                if (string.IsNullOrEmpty(y) || y == "uptoday")
                {
                    try { 
                        // One insert per measure. Yaxis carries the measure name, so a series'
                        // rows are told apart by Yaxis.
                        foreach (string x in y2)
                        {
                            // No lower bound: every bill with redword = 0 and draft = 0 dated up
                            // to getdate() counts.
                            string sqlcontent = @"Insert into Report_Stat_Pre_ClientSale 
                                (	
                                    DealBid,
                                    BFullName,
                                    Yaxis,	        
                                    Series,				    
                                    Value,
                                    EID
                                ) 
                                SELECT t.DealBid, b.FullName as BFullName, '" + x + @"' AS Yaxis,'uptoday' as Series,t.Value,@operateid
                                FROM 
                                (SELECT DealBid,SUM(" + x + @") AS Value
                                FROM (SELECT DealBid,redword,draft,billdate,-qty as qty,-Total AS Total,-Discounttotal AS Discounttotal,-TaxTotal AS TaxTotal,CostTotal-discounttotal+ShareFee AS Profits from V_SaleInoutStockDraft t " + right + @") a
                                WHERE redword = 0 and draft = 0 and billdate <= getdate() group by dealbid
                                ) t INNER JOIN Bas_BType b on t.dealbid = b.bid ";
                            SqlDbParameters paramBit = new SqlDbParameters();
                            paramBit.Add("@operateid", eid);
                            dbContext.Execute(sqlcontent, paramBit);
                        }
                    }
                    catch (Exception ex)
                    { this.Logger.Error("客户销售分析-截至当日 插入异常", ex); }
                }
                //当日
                if (string.IsNullOrEmpty(y) || y == "today")
                {
                    try
                    {
                        foreach (string x in y2)
                        {
                            // Matches billdate to getdate() by year, month and day separately, so
                            // the time part of billdate does not matter.
                            string sqlcontent = @"Insert into Report_Stat_Pre_ClientSale 
                                (	
                                    DealBid,
                                    BFullName,
                                    Yaxis,	        
                                    Series,				    
                                    Value,
                                    EID
                                ) 
                                SELECT t.DealBid, b.FullName as BFullName, '" + x + @"' AS Yaxis,'today' as Series,t.Value,@operateid
                                FROM 
                                (SELECT DealBid,SUM(" + x + @") AS Value
                                FROM (SELECT DealBid,redword,draft,billdate,-qty as qty,-Total AS Total,-Discounttotal AS Discounttotal,-TaxTotal AS TaxTotal,CostTotal-discounttotal+ShareFee AS Profits from V_SaleInoutStockDraft t " + right + @") a
                                WHERE redword = 0 and draft = 0 and year(billdate) = year(getdate()) and month(billdate) = month(getdate()) and day(billdate) = day(getdate()) group by dealbid
                                ) t INNER JOIN Bas_BType b on t.dealbid = b.bid ";
                            SqlDbParameters paramBit = new SqlDbParameters();
                            paramBit.Add("@operateid", eid);
                            dbContext.Execute(sqlcontent, paramBit);
                        }
                    }
                    catch (Exception ex)
                    { this.Logger.Error("客户销售分析-当日 插入异常", ex); }
                }
                //本周
                if (string.IsNullOrEmpty(y) || y == "week")
                {
                    try
                    {
                        DateTime time = DateTime.Now;
                        // Monday of this week: (DayOfWeek + 6) % 7 is 0 on Monday and 6 on Sunday,
                        // so on a Sunday this steps back six days. weekEnd below adds six more
                        // days to reach that week's Sunday.
                        time = time.AddDays(0 - (Convert.ToInt16(DateTime.Now.DayOfWeek) + 6) % 7);
                        string weekStart = time.ToString("yyyy-MM-dd");
                        time = DateTime.Now;
                        time = time.AddDays(6 - (Convert.ToInt16(DateTime.Now.DayOfWeek) + 6) % 7);
                        string weekEnd = time.ToString("yyyy-MM-dd");
                        foreach (string x in y2)
                        {
                            // Only the measure and series are spliced in; the week range travels
                            // as parameters.
                            string sqlcontent = ResetDateSql(x, "week", eid);
                            SqlDbParameters paramBit = new SqlDbParameters();
                            paramBit.Add("@startdate", weekStart);
                            paramBit.Add("@enddate", weekEnd);
                            paramBit.Add("@operateid", eid);
                            dbContext.Execute(sqlcontent, paramBit);
                        }
                    }
                    catch (Exception ex)
                    { this.Logger.Error("客户销售分析-本周 插入异常", ex); }
                }
                //本月
                if (string.IsNullOrEmpty(y) || y == "month")
                {
                    try {
                        DateTime nowDate = DateTime.Now;
                        // monthStart is the 1st of this month. monthEnd is the 1st of the
                        // following month, and both ends are compared inclusively in ResetDateSql.
                        string monthStart = nowDate.AddDays(-1 * nowDate.Day + 1).ToString("yyyy-MM-dd");
                        string monthEnd = nowDate.AddDays(-1 * nowDate.Day + 1).AddMonths(1).ToString("yyyy-MM-dd");
                        foreach (string x in y2)
                        {
                            string sqlcontent = ResetDateSql(x, "month", eid);
                            SqlDbParameters paramBit = new SqlDbParameters();
                            paramBit.Add("@startdate", monthStart);
                            paramBit.Add("@enddate", monthEnd);
                            paramBit.Add("@operateid", eid);
                            dbContext.Execute(sqlcontent, paramBit);
                        }
                    }
                    catch (Exception ex)
                    { this.Logger.Error("客户销售分析-本月 插入异常", ex); }
                }
                //季度
                if (string.IsNullOrEmpty(y) || y == "season")
                {
                    try
                    {
                        DateTime nowDate = DateTime.Now;
                        // Goes to this month's 1st, then back (Month - 1) % 3 months. For month 8
                        // that is the 1st of month 7. seasonEnd adds three months and steps back a
                        // day, giving the last day of month 9.
                        string seasonStart = nowDate.AddDays(1 - nowDate.Day).AddMonths(0 - (nowDate.Month - 1) % 3).ToString("yyyy-MM-dd");
                        string seasonEnd = nowDate.AddDays(1 - nowDate.Day).AddMonths(0 - (nowDate.Month - 1) % 3).AddMonths(3).AddDays(-1).ToString("yyyy-MM-dd");
                        foreach (string x in y2)
                        {
                            string sqlcontent = ResetDateSql(x, "season", eid);
                            SqlDbParameters paramBit = new SqlDbParameters();
                            paramBit.Add("@startdate", seasonStart);
                            paramBit.Add("@enddate", seasonEnd);
                            paramBit.Add("@operateid", eid);
                            dbContext.Execute(sqlcontent, paramBit);
                        }
                    }
                    catch (Exception ex)
                    { this.Logger.Error("客户销售分析-本季度 插入异常", ex); }
                }
                //年
                if (string.IsNullOrEmpty(y) || y == "year")
                {
                    try
                    { 
                        DateTime nowDate = DateTime.Now;
                        // yearStart is the 1st of the current year. yearEnd adds a year and steps
                        // back a day, giving the last day of this year.
                        string yearStart = nowDate.AddDays(-1 * nowDate.DayOfYear + 1).ToString("yyyy-MM-dd");
                        string yearEnd = nowDate.AddDays(-1 * nowDate.DayOfYear + 1).AddYears(1).AddDays(-1).ToString("yyyy-MM-dd");
                        foreach (string x in y2)
                        {
                            string sqlcontent = ResetDateSql(x, "year", eid);
                            SqlDbParameters paramBit = new SqlDbParameters();
                            paramBit.Add("@startdate", yearStart);
                            paramBit.Add("@enddate", yearEnd);
                            paramBit.Add("@operateid", eid);
                            dbContext.Execute(sqlcontent, paramBit);
                        }
                    }
                    catch (Exception ex)
                    { this.Logger.Error("客户销售分析-本年 插入异常", ex); }
                }
            }
        }
        #endregion

        #region 客户销售分析查询任意时间段
        /// <summary>
        /// 查询任意时间段的客户销售排行（前15）
        /// </summary>
        /// <param name="Yaxis"></param>
        /// <param name="startdate"></param>
        /// <param name="enddate"></param>
        public IHashObjectList GetClientSaleAnyTime(string Yaxis, string startdate, string enddate)
        {
            // Yaxis is checked case-insensitively against the five measures before it is spliced
            // into SUM(...). A null or any other value throws ArgumentException before a context
            // is opened.
            List<string> allowedYaxis = new List<string> { "qty", "total", "discounttotal", "taxtotal", "profits" };
            if (Yaxis == null || !allowedYaxis.Contains(Yaxis.ToLowerInvariant()))
            {
                // The exception message is just the text "Yaxis".
                throw new ArgumentException("Yaxis");
            }
            using (IDbContext dbContext = DbContextFactory.CreateDbContext(dbConnectionString))
            {
                // Ranks clients by the chosen measure over the visible bills with redword = 0 and
                // draft = 0. It returns at most 15 rows, highest Value first.
                string sql = @"SELECT TOP 15 t.DealBid,b.FullName as bfullname,t.Value
                        FROM 
                        (SELECT DealBid,SUM(" + Yaxis + @") AS Value
                        FROM (SELECT DealBid,redword,draft,billdate,-qty as qty,-Total AS Total,-Discounttotal AS Discounttotal,-TaxTotal AS TaxTotal,CostTotal-discounttotal+ShareFee AS Profits from V_SaleInoutStockDraft t
                                 inner join (select b.PID from F_GetManDetailAllPType(@operateid) a INNER JOIN BAS_Ptype b on b.typeId = a.TypeId) pt on t.PID = pt.PID
                                 inner join (select b.BID from F_GetManDetailAllBType(@operateid) a INNER JOIN BAS_BTYPE b on b.typeId = a.TypeId) dbt on t.DealBID = dbt.BID
                                 inner join (select b.BID from F_GetManDetailAllBType(@operateid) a INNER JOIN BAS_BTYPE b on b.typeId = a.TypeId) bt on t.BID = bt.BID
                                 inner join (select b.KID from F_GetManDetailAllKType(@operateid) a INNER JOIN BAS_STOCK b on b.typeId = a.TypeId) kt on t.KID = kt.KID
                                 inner join (SELECT DID FROM F_GetManDetailAllDType(@operateid)) dt on t.DID = dt.DID
                                 inner join (SELECT EID FROM F_GetManDetailAllEType(@operateid)) et on t.EID = et.EID) a
                        WHERE redword = 0 and draft = 0";
                // Each bound is added only when given. Empty strings leave that side open, so with
                // both empty the whole history is ranked.
                if (!string.IsNullOrEmpty(enddate))
                {
                    sql += " and billdate <= @enddate ";
                }
                if (!string.IsNullOrEmpty(startdate))
                {
                    sql += " and billdate >= @startdate ";
                }
                sql += @"group by dealbid
                        ) t INNER JOIN Bas_BType b on t.dealbid = b.bid order by t.value desc ";

                // Both date parameters are always bound, even when their filter was skipped.
                var param = new SqlDbParameters();
                param.Add("@startdate", startdate);
                param.Add("@enddate", enddate);
                // The eid comes from SessionManager.EID, not from an argument, so results follow
                // the calling session.
                param.Add("@operateid", SessionManager.EID);
                return dbContext.Select(sql, param);
            }
        }
        #endregion

        #region 应收账款分析
        /// <summary>
        /// 插入应收账款数据，只查询营业账款N款，应收账款中的非营业账款
        /// </summary>
        /// <param name="eid"></param>
        public void ARDataPre(int eid = 0)
        {
            // Same dispatch as the other areas: 0 processes every eid from GetAllEIDs.
            if (eid == 0)
            {
                foreach (int m_eid in GetAllEIDs())
                {
                    ARDataInsert(m_eid);
                }
            }
            else
            {
                ARDataInsert(eid);
            }
        }

        /// <summary>
        /// Rebuilds this eid's receivable rows. It makes sure the EID column exists, deletes the
        /// old rows, then inserts one row per allowed business unit.
        /// </summary>
        public void ARDataInsert(int eid)
        {
            using (IDbContext dbContext = DbContextFactory.CreateDbContext(this.dbConnectionString))
            {
                #region 如果预处理表没eid，增加
                // Adds Report_Stat_Pre_AR.EID as INT NOT NULL DEFAULT 0 only when SysColumns lists
                // no such column for the table. Later runs skip the ALTER.
                string sqlBit = @"IF NOT EXISTS(SELECT TOP 1 1 FROM SysColumns WHERE ID=OBJECT_ID(N'dbo.Report_Stat_Pre_AR',N'U') AND Name='EID')
                            BEGIN
	                            ALTER TABLE dbo.Report_Stat_Pre_AR 
	                            ADD EID INT NOT NULL DEFAULT (0) 	
                            END";
                // Runs on every call and before the delete, because the delete and insert both
                // filter or fill EID.
                dbContext.ExecuteScalar<int>(sqlBit);
                #endregion
                var param = new SqlDbParameters();
                param.Add("@operateid", eid);
                string sql = "";
                // The delete is outside the try, so a failure here propagates to ARDataPre and
                // stops the remaining eids. Only an insert failure is logged.
                sql = "delete from Report_Stat_Pre_AR where eid=@operateid ";
                dbContext.Execute(sql, param);
                try
                {
                    // Sums ARTotal and NARTotal per BID over all of Main_BType_ARAPTotal with no
                    // date range. It then keeps only BIDs in the eid's BType set and takes their
                    // fullname.
                    sql = @"Insert into Report_Stat_Pre_AR 
                                (	
                                    Bid,
                                    BFullName,
                                    Total,
                                    NTotal,
                                    EID
                                ) 
                                SELECT t.Bid, b.FullName as BFullName, Total, NTotal, @operateid
                                from (SELECT BID,ISNULL(SUM(ARTotal),0) AS Total, ISNULL(SUM(NARTotal),0) AS NTotal FROM Main_BType_ARAPTotal GROUP BY BID) t 
                                INNER JOIN (select b.BID,b.fullname from F_GetManDetailAllBType(@operateid) a INNER JOIN BAS_BTYPE b on b.typeId = a.TypeId) b on t.bid = b.bid  ";

                    // Reuses the delete's parameters, so @operateid feeds both the BType function
                    // and the EID column.
                    dbContext.Execute(sql, param);
                }catch(Exception ex)
                {
                    this.Logger.Error("应收账款分析-截至当日 插入异常", ex);
                }
            }
        }
        #endregion

        #region 库存资金占用分析
        /// <summary>
        /// 插入库存资金占用分析数据：商品，仓库维度（参数Yaxis无法确认维度）
        /// </summary>
        /// <param name="eid"></param>
        public void StockGOZDataPre(int eid = 0)
        {
            // Same dispatch as the other areas: 0 processes every eid from GetAllEIDs.
            if (eid == 0)
            {
                foreach (int m_eid in GetAllEIDs())
                {
                    StockGOZDataInsert(m_eid);
                }
            }
            else
            {
                StockGOZDataInsert(eid);
            }
        }

        /// <summary>
        /// Builds two series for one eid. Series 'p' has one row per product, with PID and the
        /// product name in Xaxis. Series 'k' has one row per stock, with KID and the stock name in
        /// Xaxis.
        /// </summary>
        public void StockGOZDataInsert(int eid)
        {
            using (IDbContext dbContext = DbContextFactory.CreateDbContext(this.dbConnectionString))
            {
                var param = new SqlDbParameters();
                param.Add("@operateid", eid);
                string sql = "";
                sql = "delete from Report_Stat_Pre_StockGOZ where eid=@operateid ";
                // There is no series argument, so both series for this eid are removed together
                // before either is rebuilt.
                dbContext.Execute(sql, param);
                #region 插入商品库存账龄分析数据
                try
                { 
                    // Main_GoodsStocks rows are first limited to the eid's allowed stocks and
                    // summed per PID. The result is joined to allowed products whose IsService is
                    // not 1. A NULL IsService also drops out, because <> 1 is not true for NULL.
                    sql = @"Insert into Report_Stat_Pre_StockGOZ 
                                (	
                                    PID,
                                    Xaxis,
                                    Series,
                                    Total,
                                    Qty,
                                    EID
                                ) 
                                SELECT t.pid, p.FullName as Xaxis, 'p', t.Total, t.qty, @operateid
                                from (SELECT PID,ISNULL(SUM(CostTotal),0) AS Total, ISNULL(SUM(qty),0) AS qty FROM 
                                (SELECT PID,KID,CostTotal,QTY FROM Main_GoodsStocks) T inner join (select b.KID from F_GetManDetailAllKType(@operateid) a INNER JOIN BAS_STOCK b on b.typeId = a.TypeId) k on t.KID = k.KID GROUP BY PID) t 
                                INNER JOIN (select b.PID,b.fullname,b.IsService from F_GetManDetailAllPType(@operateid) a INNER JOIN BAS_Ptype b on b.typeId = a.TypeId) p on p.pid = t.pid where p.IsService <> 1 ";

                    // Has its own try, so a failure here is logged and the per-stock series below
                    // still runs.
                    dbContext.Execute(sql, param);
                }
                catch (Exception ex) { this.Logger.Error("库存资金占用分析-按商品 插入异常", ex); }
                #endregion
                #region 插入库存账龄分析数据
                try { 
                    // Reverses the order: rows are first limited to allowed non-service products
                    // and grouped by KID, then joined to allowed stocks for the name. Both series
                    // therefore exclude the same service items.
                    sql = @"Insert into Report_Stat_Pre_StockGOZ 
                                (	
                                    KID,
                                    Xaxis,
                                    Series,
                                    Total,
                                    Qty,
                                    EID
                                ) 
                                SELECT t.kid, p.FullName as Xaxis, 'k', t.Total, t.qty, @operateid
                                from (SELECT KID,ISNULL(SUM(CostTotal),0) AS Total, ISNULL(SUM(qty),0) AS qty FROM
                                (SELECT G.* FROM (SELECT PID,KID,CostTotal,QTY FROM Main_GoodsStocks) G INNER JOIN (select b.PID,b.IsService from F_GetManDetailAllPType(@operateid) a INNER JOIN BAS_Ptype b on b.typeId = a.TypeId) P ON G.PID = P.PID WHERE P.IsService <> 1) T GROUP BY KID) t 
                                INNER JOIN (select b.KID,b.fullname from F_GetManDetailAllKType(@operateid) a INNER JOIN BAS_STOCK b on b.typeId = a.TypeId) p on p.kid = t.kid ";

                    dbContext.Execute(sql, param);
                }
                catch (Exception ex) { this.Logger.Error("库存资金占用分析-按仓库 插入异常", ex); }
                #endregion
            }
        }
        #endregion

        #region 现金银行收支分析预处理
        /// <summary>
        /// 现金银行收支分析预处理
        /// </summary>
        /// <param name="dat"></param>
        /// <param name="series"></param>
        /// <param name="TotalInMoney_Ap"></param>
        /// <param name="TotalInMoney_Ar"></param>
        /// <param name="dbContext"></param>
        /// <param name="eid"></param>
        /// <param name="comment"></param>
        private void InsetCashBankData(string dat, string series, decimal TotalInMoney_Ap, decimal TotalInMoney_Ar, IDbContext dbContext, int eid, string comment = "")
        {
            // Inserts one literal row from totals the caller has already computed. The caller must
            // run GetCashBankData first and pass its two sums.
            var param = new SqlDbParameters();
            string sql = @" Insert into Report_Stat_Pre_CashBank 
                                (	
                                    Xaxis,	        
                                    Series,				    
                                    TotalInMoney_Ap,
                                    TotalInMoney_Ar,
                                    Comment,
                                    EID
                                ) 
                                VALUES (@Xaxis,
                                       @Series,
                                    @TotalInMoney_Ap,
                                    @TotalInMoney_Ar,
                                    @Comment,
                                    @EID  
                               ) ";
            param.Add("@Xaxis", dat);
            param.Add("@Series", series);
            param.Add("@TotalInMoney_Ap", TotalInMoney_Ap);
            param.Add("@TotalInMoney_Ar", TotalInMoney_Ar);
            param.Add("@Comment", comment);
            param.Add("@EID", eid);
            dbContext.Execute(sql, param);
        }

        /// <summary>
        /// 获取应收应付
        /// </summary>
        /// <param name="startdate"></param>
        /// <param name="enddate"></param>
        /// <param name="dbContext"></param>
        /// <param name="eid"></param>
        private CashBank GetCashBankData(string startdate, string enddate, IDbContext dbContext, int eid)
        {
            // Returns the summed received (Ar) and paid (Ap) amounts for this eid over bills dated
            // startdate to enddate, both inclusive.
            var param = new SqlDbParameters();
            // bi lists the qualifying bills. t sums each bill's main_ListTable lines whose account
            // is in the eid's AType set and whose DID and EID, and BID unless a login-user field
            // equals the fixed code, appear in Report_Stat_Pre_Limit. Type-77 lines with a
            // negative total add 0. The left join keeps bills with no matching lines, and the
            // outer ISNULL counts them as 0. Ar takes t.Total for its type list and, for type 159,
            // the positive line totals. Ap takes -t.Total for its list, t.Total for type 77, and
            // for 159 the negated negative line totals.
            string sql = @" SELECT SUM(ISNULL(t.TotalInMoney_Ap,0)) AS TotalInMoney_Ap,SUM(ISNULL(t.TotalInMoney_Ar,0)) AS TotalInMoney_Ar from
                             (SELECT
                             bi.BillNumberId,
                             bi.BillType,
                             bi.BillDate,
                             (CASE
						                            WHEN (Bi.BillType=4 OR 
							                              Bi.BillType=11 OR	  
							                              Bi.BillType=12   OR
							                              Bi.BillType=6 OR
							                              Bi.BillType=85 OR 
							                              Bi.BillType=213 OR
							                              Bi.BillType=93 OR 
							                              Bi.BillType=141 OR 
							                              Bi.BillType=150 OR 
							                              Bi.BillType=151 OR 
							                              Bi.BillType=160 OR   
							                              Bi.BillType=167 OR 
							                              Bi.BillType=168 OR 
							                              Bi.BillType=172 OR 
							                              Bi.BillType=181 OR
							                              Bi.BillType=312 OR  
							                              Bi.BillType=189 OR
							                              Bi.BillType=305 OR
							                              Bi.BillType=77 OR
							                              Bi.BillType = 424
							                              OR Bi.BillType=805
							                              )
							                             THEN t.Total
							                             WHEN (bi.BillType=159) THEN (SELECT SUM(LT.TOTAL) FROM main_ListTable LT INNER  JOIN Ac_Items a ON LT.aid=a.aid WHERE LT.billnumberId=t.billnumberId AND LT.billtype = t.billtype AND LT.TOTAL>0  AND (LT.AID IN (SELECT AID FROM F_GetManDetailAllAType(@operateid))  or isnull(LT.AID,0)=0 or LT.AID=-9999 or LT.aid=0))	
						                            ELSE 0
					                            END
					                             ) AS TotalInMoney_Ar, 
                                                (CASE
						                            WHEN (Bi.BillType=5 OR 
								                              Bi.BillType=45 OR Bi.BillType=215 OR	Bi.BillType=46 OR
								                              Bi.BillType=34 OR 
								                               Bi.BillType=36 OR
								                              Bi.BillType=66 OR 
								                              Bi.BillType=84 OR Bi.BillType=212 OR
								                              Bi.BillType=145 OR 
								                              Bi.BillType=148 OR 
								                              Bi.BillType=149 OR 
								                              Bi.BillType=158 OR 
								                              Bi.BillType=161 OR
								                              Bi.BillType=170 OR
								                              Bi.BillType=190 OR
								                              Bi.BillType=414  OR
								                              Bi.BillType = 423 OR Bi.BillType = 426
								                              OR Bi.BillType IN (804,806)
								                              ) 
							                                 THEN -t.Total	 
							                             WHEN Bi.BillType=77 
								                            THEN t.total
								                            WHEN BI.BILLTYPE=159 THEN (SELECT SUM(-LT.TOTAL) FROM main_ListTable LT INNER  JOIN Ac_Items a ON LT.aid=a.aid WHERE LT.billnumberId=t.billnumberId AND LT.billtype = t.billtype AND LT.TOTAL<0 AND (LT.AID IN (SELECT AID FROM F_GetManDetailAllAType(@operateid))  or isnull(LT.AID,0)=0 or LT.AID=-9999 or LT.aid=0))	
							                            ELSE 0
						                            END
						                            ) AS TotalInMoney_Ap						
						                            FROM (SELECT * FROM V_BillIndexTable WHERE billtype in (305,34,11,6,45,215,161,160,66,4,36,93,158,159,181,189,190,312,804,805,806)
						                            AND IfYearBill=0 and RedWord = 0
						                            AND Draft=0
						                            AND (AID IN (SELECT AID FROM F_GetManDetailAllAType(@operateid))  or isnull(AID,0)=0 or AID=-9999 or aid=0 )
						                            AND BillDate>=@startdate
						                            AND BillDate<=@enddate
                                                    AND BID = 0 OR BID in (select ID from Report_Stat_Pre_Limit where type = 'B' and EID = @operateid)) bi left join (                         
		                            SELECT b.BillNumberID,SUM(CASE WHEN l.billtype=77 AND l.total<0 THEN 0 else l.Total end) AS total,b.billtype
		                            FROM (SELECT * FROM V_BillIndexTable WHERE billtype in (305,34,11,6,45,215,161,160,66,4,36,93,158,159,181,189,190,312,804,805,806)
						                            AND IfYearBill=0 and RedWord = 0
						                            AND Draft=0
						                            AND (AID IN (SELECT AID FROM F_GetManDetailAllAType(@operateid)) or isnull(AID,0)=0 or AID=-9999 or aid=0 )
						                            AND BillDate>=@startdate
						                            AND BillDate<=@enddate
                                                     ) b
		                            INNER join main_ListTable l on b.billnumberid = l.billnumberid AND B.BILLTYPE = L.BILLTYPE 
		                            INNER JOIN (SELECT AID FROM F_GetManDetailAllAType(@operateid)) a ON l.aid=a.aid 
                                    where (l.BID in (select ID from Report_Stat_Pre_Limit where type = 'B' and EID = @operateid) OR (SELECT MangerClientBID FROM Sys_LoginUser WHERE EID=@operateid)='00001' OR (SELECT MangerProviderBID FROM Sys_LoginUser WHERE EID=@operateid)='00002')
                                    and l.DID in (select ID from Report_Stat_Pre_Limit where type = 'D' and EID = @operateid)
                                    and l.EID in (select ID from Report_Stat_Pre_Limit where type = 'E' and EID = @operateid)
		                                GROUP BY b.BillNumberId ,b.billtype
		                            ) t ON bi.billnumberId=t.billnumberId AND bi.billtype = t.billtype ) t ";
            // Daily buckets pass the same date twice; monthly and quarterly buckets pass a first
            // and a last day. Both values bound the BillDate filters in bi and in t.
            param.Add("@startdate", startdate);
            param.Add("@enddate", enddate);
            param.Add("@operateid", eid);
            // The fallback yields a CashBank with both properties at 0 when the query returns no
            // object.
            return dbContext.QueryFirstOrDefault<CashBank>(sql, param) ?? new CashBank();
        }

        /// <summary>
        /// 现金银行收支分析预处理
        /// </summary>
        /// <param name="eid"></param>
        public void CashBankDataPre(int eid = 0)
        {
            // Same dispatch as the other areas: 0 processes every eid from GetAllEIDs.
            if (eid == 0)
            {
                foreach (int m_eid in GetAllEIDs())
                {
                    CashBankDataInsert(m_eid);
                }
            }
            else
            {
                CashBankDataInsert(eid);
            }
        }

        /// <summary>
        /// Rebuilds six cash/bank series for one eid: day (the last 7 days), week (Monday to
        /// Sunday), month (each day), season (each month of the quarter), yearmonth (12 months) and
        /// yearseason (4 quarters). There is no series argument, so all of the eid's rows are
        /// deleted first.
        /// </summary>
        public void CashBankDataInsert(int eid)
        {
            using (IDbContext dbContext = DbContextFactory.CreateDbContext(this.dbConnectionString))
            {
                #region 插入现金银行收支分析
                var param = new SqlDbParameters();
                param.Add("@eid", eid);
                string sql = "";
                // Outside any try. If it throws, nothing is rebuilt and CashBankDataPre stops at
                // this eid.
                sql = "delete from Report_Stat_Pre_CashBank where eid=@eid ";
                dbContext.Execute(sql, param);
                #endregion

                var limitParam = new SqlDbParameters();
                limitParam.Add("@operateid", eid);
                // Must run before the loops, because GetCashBankData filters lines by the B, D and
                // E ids stored here under @operateid. The table is emptied first, so only the
                // current eid's ids remain during the queries.
                dbContext.Execute(@"DELETE FROM Report_Stat_Pre_Limit;
                                    INSERT INTO Report_Stat_Pre_Limit(EID,ID,Type) 
                                    select @operateid,b.BID,'B' from F_GetManDetailAllBType(@operateid) a INNER JOIN BAS_BTYPE b on b.typeId = a.TypeId;

                                    INSERT INTO Report_Stat_Pre_Limit(EID,ID,Type) 
                                    SELECT @operateid,DID,'D' FROM F_GetManDetailAllDType(@operateid);

                                    INSERT INTO Report_Stat_Pre_Limit(EID,ID,Type) 
                                    SELECT @operateid,EID,'E' FROM F_GetManDetailAllEType(@operateid)", limitParam);
                #region 插入最近7日数据
                try
                { 
                    // i = 0 is today and i = 6 is six days back. Each date is fetched as its own
                    // one-day range.
                    for (int i = 0; i < 7; i++)
                    {
                        DateTime time = DateTime.Now;
                        time = time.AddDays(-1 * i);
                        string date = time.ToString("yyyy-MM-dd");
                        // Passing the same date as start and end makes a one-day range, because
                        // both BillDate bounds are inclusive.
                        CashBank result = GetCashBankData(date, date, dbContext, eid);

                        InsetCashBankData(date, "day",
                            result.TotalInMoney_Ap, result.TotalInMoney_Ar,
                            dbContext, eid);
                    }
                }catch (Exception ex)
                {
                    this.Logger.Error("现金银行收支分析-最近7日 插入异常", ex);
                }
                #endregion
                #region 插入本周数据
                try
                { 
                    for (var i = 0; i < 7; i++)
                    {
                        DateTime time = DateTime.Now;
                        // Same Monday-based offset as the whole-sale week. The insert below stores
                        // 星期1 through 星期7 in the Comment column.
                        time = time.AddDays(i - (Convert.ToInt16(DateTime.Now.DayOfWeek) + 6) % 7);
                        string date = time.ToString("yyyy-MM-dd");

                        CashBank result = GetCashBankData(date, date, dbContext, eid);
                        InsetCashBankData(date, "week",
                            result.TotalInMoney_Ap, result.TotalInMoney_Ar,
                            dbContext, eid, "星期" + (i + 1).ToString());
                    }
                }catch (Exception ex)
                {
                    this.Logger.Error("现金银行收支分析-本周 插入异常", ex);
                }
                #endregion
                #region 插入本月数据
                try
                { 
                    DateTime nowDate = DateTime.Now;
                    // One bucket per calendar day: from the 1st of this month up to, but
                    // excluding, the 1st of next month.
                    DateTime monthStart = nowDate.AddDays(-1 * nowDate.Day + 1), monthEnd = monthStart.AddMonths(1);
                    for (DateTime time = monthStart; time < monthEnd; time = time.AddDays(1))
                    {
                        string date = time.ToString("yyyy-MM-dd");

                        CashBank result = GetCashBankData(date, date, dbContext, eid);
                        InsetCashBankData(date, "month",
                            result.TotalInMoney_Ap, result.TotalInMoney_Ar,
                            dbContext, eid);
                    }
                } catch(Exception ex)
                {
                    this.Logger.Error("现金银行收支分析-本月 插入异常", ex);
                }
                #endregion
                #region 插入本季数据
                try
                { 
                    //季度
                    DateTime nowDate = DateTime.Now;
                    // Quarter arithmetic as in the whole-sale season series. It yields three month
                    // starts, for example months 4, 5 and 6 when run in month 5.
                    DateTime seasonStart = nowDate.AddMonths(0 - (nowDate.Month - 1) % 3), monthStart = seasonStart.AddDays(1 - seasonStart.Day);
                    DateTime monthEnd = monthStart.AddMonths(3), seasonEnd = monthEnd.AddDays(-1);
                    for (var date = monthStart; date < seasonEnd; date = date.AddMonths(1))
                    {
                        string xaxis = date.ToString("yyyy-MM");
                        string start = date.AddDays(-date.Day + 1).ToString("yyyy-MM-dd");
                        // Last day of date's month, reached through the 1st of the next month.
                        string end = date.AddMonths(1).AddDays(-date.AddMonths(1).Day + 1).AddDays(-1).ToString("yyyy-MM-dd");

                        // Totals cover the whole month, while the stored Xaxis is only the yyyy-MM
                        // label.
                        CashBank result = GetCashBankData(start, end, dbContext, eid);
                        InsetCashBankData(xaxis, "season",
                            result.TotalInMoney_Ap, result.TotalInMoney_Ar,
                            dbContext, eid);
                    }
                } catch(Exception ex)
                {
                    this.Logger.Error("现金银行收支分析-本季度 插入异常", ex);
                }
                #endregion
                #region 插入按月统计数据
                try
                { 
                    DateTime d = DateTime.Now;
                    // The 1st of the current year. Twelve monthly buckets follow, including months
                    // not yet reached.
                    DateTime start = d.AddDays(-1 * d.DayOfYear + 1);

                    for (int i = 0; i < 12; i++)
                    {
                        string xaxis = start.ToString("yyyy-MM");
                        string xstartdate = start.ToString("yyyy-MM-dd");
                        string xenddate = start.AddMonths(1).AddDays(-start.AddMonths(1).Day + 1).AddDays(-1).ToString("yyyy-MM-dd");
                        CashBank result = GetCashBankData(xstartdate, xenddate, dbContext, eid);
                        InsetCashBankData(xaxis, "yearmonth",
                            result.TotalInMoney_Ap, result.TotalInMoney_Ar,
                            dbContext, eid);
                        // Moving from the 1st by whole months keeps every start on the 1st, so the
                        // end arithmetic always gives that month's last day.
                        start = start.AddMonths(1);
                    }
                }catch (Exception ex)
                {
                    this.Logger.Error("整体销售状况分析-本年-按月份 插入异常", ex);
                }
                #endregion
                #region 插入按季统计数据
                try
                { 
                    DateTime d = DateTime.Now;
                    DateTime start = d.AddDays(-1 * d.DayOfYear + 1);
                    int m = 1;
                    for (int i = 0; i < 4; i++)
                    {
                        // Label yyyy年 plus the quarter number 1 to 4 plus 季度. The range runs from
                        // start to the day before start plus three months.
                        string xaxis = start.ToString("yyyy年") + m.ToString() + "季度";
                        string xstartdate = start.ToString("yyyy-MM-dd");
                        string xenddate = start.AddMonths(3).AddDays(-start.AddMonths(3).Day + 1).AddDays(-1).ToString("yyyy-MM-dd");
                        CashBank result = GetCashBankData(xstartdate, xenddate, dbContext, eid);
                        InsetCashBankData(xaxis, "yearseason",
                            result.TotalInMoney_Ap, result.TotalInMoney_Ar,
                            dbContext, eid);
                        // Three-month steps from the 1st of the year give the quarter starts in
                        // months 1, 4, 7 and 10.
                        start = start.AddMonths(3);
                        m++;
                    }
                }catch (Exception ex)
                {
                    this.Logger.Error("现金银行收支分析-本年-按季度 插入异常", ex);
                }
                #endregion
            }
        }
        #endregion

        /// <summary>
        /// Row shape for GetCashBankData's aggregate query. Its property names match the SQL
        /// aliases TotalInMoney_Ap and TotalInMoney_Ar, and a new instance holds 0 in both.
        /// </summary>
        private class CashBank
        {
            /// <summary>
            /// 应付
            /// </summary>
            public decimal TotalInMoney_Ap { get; set; }
            /// <summary>
            /// 应收
            /// </summary>
            public decimal TotalInMoney_Ar { get; set; }
        }
    }
}
