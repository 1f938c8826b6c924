/*
 * Builds an auxiliary-accounting balance summary for one account subtree over a date range,
 * returning rows for each auxiliary item. GetPageList stores the query in fields and maps the
 * auxiliary type. It then resolves the account and its leaf accounts, loads the overlapping
 * periods and hands off to DataProcessing. DataProcessing merges opening balances from
 * initialisation records and earlier vouchers with per-period voucher sums. It then walks the
 * sorted rows to keep a running balance and a display direction. All steps share the instance
 * fields, so each call overwrites the previous call's state and the methods must run in this
 * order.
 */
using Ac.Core.Cache;
using Ac.Core;
using Ac.IBusiness.Report.Ledger;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.Business.Core.Extension;
using Models;

namespace Ac.Business.TypeS.Report.Ledger
{
    /// <summary>
    /// 辅助核算余额汇总表业务逻辑
    /// </summary>
    public class SupplementaryAccountingSummaryService : ISupplementaryAccountingSummaryService
    {
        /// <summary>
        /// Query of the current call, read by every SQL builder below; set first in GetPageList.
        /// </summary>
        SupplementaryAccountingSummaryQueryParams par;

        /// <summary>
        /// First matching account in UserCode order, i.e. the prefix account itself when it exists;
        /// its Id and Direction drive every balance sign below.
        /// </summary>
        Ac_Bas_Account_Dto atype; //科目对象
        /// <summary>
        /// Comma-joined Ids of the leaf accounts (SonNum == 0) under the prefix, spliced into the
        /// SQL IN clauses.
        /// </summary>
        string allAtypeId; //科目对象include子级
        /// <summary>
        /// Periods overlapping the query range in year/month order; each yields one detail row per
        /// auxiliary item.
        /// </summary>
        List<Ac_Bas_Period_Dto> periodList; //查询期间集合

        /// <summary>
        /// Read from the cached financial settings in DataProcessing; when false, negative balances
        /// are shown as positive with the direction flipped.
        /// </summary>
        bool isSelect; //科目余额方向显示选项(true:与科目余额方向一致，false:与科目余额方向相反)
        /// <summary>
        /// Passed to SetFullName to pick which kind of base record the Ids refer to.
        /// </summary>
        BasType basType; //区别辅助核算类别

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        public List<SupplementaryAccountingSummaryListDto> GetPageList(SupplementaryAccountingSummaryQueryParams par)
        {
            this.par = par;

            // Types 6 and 7 and unknown values set no case here, so basType keeps its value from
            // an earlier call or its default, while auxiliaryColumn still indexes by the raw type.
            switch (par.AuxiliaryType)
            {
                case 1:basType = BasType.Btype;break;

                case 2:basType = BasType.Dtype;break;

                case 3:basType = BasType.Etype;break;

                case 4:basType = BasType.Ktype;break;

                case 5:basType = BasType.PP;break;

                case 8:basType = BasType.Ptype;break;
            }

            //获取科目信息
            this.GetAccountList();
            //没有找到科目
            if (atype == null) return new List<SupplementaryAccountingSummaryListDto>();
            //获取时间段
            this.GetPeriodList();

            // Reached only when an account was found; otherwise an empty list is returned before
            // any period or voucher query runs.
            return this.DataProcessing();
        }

        /// <summary>
        /// 获取数据集并加工处理
        /// </summary>
        private List<SupplementaryAccountingSummaryListDto> DataProcessing()
        {
            //获取初始数据
            List<SupplementaryAccountingSummaryListDto> initList = this.GetInitData();

            //获取汇总数据
            List<SupplementaryAccountingSummaryListDto> billList = this.GetBillData();
            // Collapses the per-period voucher sums into one Borrow/Loan total per item for the
            // subtotal rows.
            List<SupplementaryAccountingSummaryListDto> billGroupList = billList.GroupBy(p => p.BaseInfoId)
                .Select(p => new SupplementaryAccountingSummaryListDto
                {
                    BaseInfoId = p.Key,
                    BorrowTotal = p.Sum(s => s.BorrowTotal),
                    LoanTotal = p.Sum(s => s.LoanTotal)
                }).ToList();

            //获取将初始数据和汇总数据的基本资料Id集合 并和 查询参数Id集合合并去除重复
            int[] allBaseInfoId = initList.Select(s => s.BaseInfoId).Union(billList.Select(s => s.BaseInfoId)).Distinct().ToArray();

            //初始化每个基本资料会输出的结果（设置排序字段 和 基本资料Id）
            List<SupplementaryAccountingSummaryListDto> result = new List<SupplementaryAccountingSummaryListDto>(allBaseInfoId.Length); //期初
            // Capacity is items × periods, one detail row per item and period.
            List<SupplementaryAccountingSummaryListDto> middle = new List<SupplementaryAccountingSummaryListDto>(allBaseInfoId.Length * periodList.Count); //具体时间段期间
            List<SupplementaryAccountingSummaryListDto> totalResult = new List<SupplementaryAccountingSummaryListDto>(allBaseInfoId.Length); //小计
            foreach (var fid in allBaseInfoId)
            {
                // Opening row keeps the default SortId 0, so it sorts before the period rows
                // (1..n) and the subtotal (10000).
                var itemInit = new SupplementaryAccountingSummaryListDto { BaseInfoId = fid, PeriodStr = "期初" };//期初
                // SortId 10000 marks the subtotal row; SetTotalDirection tests for this exact
                // value, so period counts must stay below it.
                var itemTotal = new SupplementaryAccountingSummaryListDto { BaseInfoId = fid, SortId = 10000, PeriodStr = "小计" };//小计
                result.Add(itemInit);
                totalResult.Add(itemTotal);
                int n = 1;
                foreach (var item in periodList)
                {
                    // FYear and FMonth are set only so the join below can match voucher sums by
                    // item, year and month; the joined output rows do not copy them.
                    var it = new SupplementaryAccountingSummaryListDto
                    {
                        BaseInfoId = fid,
                        SortId = n++,
                        PeriodStr = string.Format("{0}年{1}月", item.FYear, item.FMonth),
                        FYear = (int)item.FYear,
                        FMonth = (int)item.FMonth
                    };
                    middle.Add(it);

                }
            }
            //期初 填充期初余额
            var jiachu1 = result.GroupJoin(initList, main => main.BaseInfoId, a => a.BaseInfoId,
                                           (main, data1) => new { main, data1 })
                                .SelectMany(a => a.data1.DefaultIfEmpty(), (a, item) => new SupplementaryAccountingSummaryListDto
                                {
                                    BaseInfoId = a.main.BaseInfoId,
                                    PeriodStr = a.main.PeriodStr,
                                    Total = item == null ? 0 : item.Total
                                });
            //具体时间段期间 填充数据集
            var jiachuMx = middle.GroupJoin(billList, main => new { main.BaseInfoId, main.FYear, main.FMonth }, a => new { a.BaseInfoId, a.FYear, a.FMonth },
                                            (main, data1) => new { main, data1 })
                                 .SelectMany(a => a.data1.DefaultIfEmpty(), (a, item) => new SupplementaryAccountingSummaryListDto
                                 {
                                     BaseInfoId = a.main.BaseInfoId,
                                     SortId = a.main.SortId,
                                     PeriodStr = a.main.PeriodStr,
                                     BorrowTotal = item == null ? 0 : item.BorrowTotal,
                                     LoanTotal = item == null ? 0 : item.LoanTotal
                                 });

            //小计 填充汇总数据
            var jiachutotal = totalResult.GroupJoin(billGroupList, main => new { main.BaseInfoId }, a => new { a.BaseInfoId },
                                           (main, data1) => new { main, data1 })
                                .SelectMany(a => a.data1.DefaultIfEmpty(), (a, item) => new SupplementaryAccountingSummaryListDto
                                {
                                    BaseInfoId = a.main.BaseInfoId,
                                    SortId = a.main.SortId,
                                    PeriodStr = a.main.PeriodStr,
                                    BorrowTotal = item == null ? 0 : item.BorrowTotal,
                                    LoanTotal = item == null ? 0 : item.LoanTotal
                                });


            //合并数据
            var data = jiachu1.Union(jiachuMx).Union(jiachutotal).ToList();
            // Fills FullName and UserCode per BaseInfoId; the sort after it relies on UserCode
            // being filled here.
            data.SetFullName(s => s.BaseInfoId, s => s.FullName, this.basType, s => s.UserCode);
            // Sorting by UserCode then SortId groups each item's rows as opening, periods in
            // order, then subtotal, provided items' UserCodes differ; the running total below
            // depends on this grouping.
            data = data.OrderBy(s => s.UserCode).ThenBy(s => s.SortId).ToList();

            //判定科目余额方向显示方式
            //判定"科目余额方向显示方式"是否为"与科目余额方向一致"的选项
            isSelect = CacheFinancialParameterSetting.Data.SameDirection;

            // Queries keep only Ids greater than 0, so the starting value 0 never equals a real Id
            // and the first row always starts a new running total.
            int currentId = 0;
            decimal total = 0;

            //处理方向和总计
            data.Fill(x =>
            {
                x.Aid = atype.Id;
                // On a new item the running total restarts from its opening row's Total; e.g.
                // opening 100, then a period with Borrow 30 and Loan 50 under Direction true gives
                // 120 for that period and 120 on the subtotal.
                if (currentId != x.BaseInfoId)
                {
                    //更新
                    currentId = x.BaseInfoId;
                    //总计初始化
                    total = x.Total;
                    SetTotalDirection(x, ref total);
                }
                else
                {
                    SetTotalDirection(x, ref total);
                }
            });

            List<int> showList = new List<int>();

            // When hidden, items with no Borrow/Loan movement in the range are dropped even if
            // they carry an opening balance.
            if (!par.ShowAccountsWithTotalData)
            {
                // 判定存在数据行
                foreach (var g in data.GroupBy(p => p.BaseInfoId))
                {
                    // The subtotal row carries the summed movement, so any active period is enough
                    // to keep the item.
                    if (g.ToList().Where(s => s.BorrowTotal != 0 || s.LoanTotal != 0).Count() > 0)
                    {
                        showList.Add(g.Key);
                    }
                }

                data = data.Where(s => showList.Contains(s.BaseInfoId)).ToList();
            }

            return data;

        }

        /// <summary>
        /// 根据参数设置总计和余额方向(方向与科目余额方向一致还是相反和显示负数)
        /// </summary>
        /// <param name="x">数据</param>
        /// <param name="initTotal">总计初始化值</param>
        private void SetTotalDirection(SupplementaryAccountingSummaryListDto x, ref decimal initTotal)
        {
            // The subtotal takes the running balance before its own summed Borrow/Loan is added,
            // i.e. the closing balance after the last period.
            if (x.SortId == 10000)
            {
                x.Total = initTotal;
            }

            // Direction true grows the balance by LoanTotal − BorrowTotal, false by the reverse;
            // opening rows have zero Borrow/Loan, so they leave the total unchanged.
            initTotal += atype.Direction ? (x.LoanTotal - x.BorrowTotal) : (x.BorrowTotal - x.LoanTotal);

            // Only period rows take the updated balance; the opening row keeps the Total that came
            // from the initial data.
            if (x.SortId > 0 && x.SortId < 10000)
            {
                x.Total = initTotal;
            }

            // 1 follows a true account Direction, −1 a false one.
            x.Direction = atype.Direction ? 1 : -1;

            //不能显示负数
            if (!isSelect && x.Total < 0)
            {
                // Only the displayed Total and Direction change; the running balance in initTotal
                // keeps its sign for later periods.
                x.Direction = x.Direction == 1 ? -1 : 1;

                x.Total = Math.Abs(x.Total);
            }

            // A zero balance always reports direction 0, whatever the account direction or
            // setting.
            x.Direction = x.Total == 0 ? 0 : x.Direction;
        }

        /// <summary>
        /// 获取初始化金额
        /// </summary>
        /// <returns></returns>
        private List<SupplementaryAccountingSummaryListDto> GetFinanceInit()
        {
            // Sums initialisation amounts per account and item; auxiliaryColumn picks the item
            // column by AuxiliaryType, and types above 8 throw IndexOutOfRangeException.
            return DbManger.SqlQueryable<SupplementaryAccountingSummaryListDto>(string.Format(@"
                SELECT  
	                 b.{0} as BaseInfoId,ISNULL(SUM( b.IniTotal),0) AS Total
                FROM dbo.Ac_Bas_Finance_Init a 
                JOIN dbo.Ac_Bas_Finance_Init_Item b ON a.Id = b.Mid
                JOIN dbo.Ac_Bas_Account d ON a.Aid = d.Id
                WHERE a.Sid = 2 AND a.Aid IN ({1}) AND b.{0} >0
                GROUP BY a.Aid,d.Direction ,b.{0}  ", this.auxiliaryColumn[par.AuxiliaryType], allAtypeId)).ToList();

        }

        /// <summary>
        /// 获取期初
        /// </summary>
        /// <returns></returns>
        private List<SupplementaryAccountingSummaryListDto> GetBillInit()
        {
            // Balance of vouchers dated before the start date, signed by the account's Direction
            // (1 → Loan − Borrow, 0 → Borrow − Loan); the state filter follows
            // IncludeUnbookkeptVouchers.
            return DbManger.SqlQueryable<SupplementaryAccountingSummaryListDto>(string.Format(@"
                SELECT 
                    b.{0} as BaseInfoId, CASE WHEN {1} = 0 THEN SUM( b.BorrowTotal - b.LoanTotal) ELSE  SUM( b.LoanTotal - b.BorrowTotal) END AS  Total
                FROM dbo.Ac_Bill_Voucher_Index a 
                JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid 
                WHERE a.BillDate < '{2}'  AND b.Aid IN ({3})  AND b.{0} >0 
                AND {4} 
                GROUP BY b.{0}  ",
                this.auxiliaryColumn[par.AuxiliaryType], atype.Direction ? 1 : 0, par.BillDateStart.Format("yyyy-MM-dd"), allAtypeId,
                par.IncludeUnbookkeptVouchers ? " a.BillState IN (0,3) " : " a.BillState = 3 ")).ToList();

        }

        /// <summary>
        /// 获取初始化数据
        /// </summary>
        /// <returns></returns>
        private List<SupplementaryAccountingSummaryListDto> GetInitData()
        {
            //获取财务初始化
            List<SupplementaryAccountingSummaryListDto> financeInit = this.GetFinanceInit();
            //获取单据期初
            List<SupplementaryAccountingSummaryListDto> billInit = this.GetBillInit();
            // Grouping by BaseInfoId sums rows of both sources, and of several leaf accounts, into
            // one opening Total per item, so each item joins to at most one opening row.
            return financeInit.Union(billInit)  //合并后再次分组是为了确保在合并的时候丢失数据
                   .GroupBy(p => new { p.BaseInfoId })
                   .Select(p => new SupplementaryAccountingSummaryListDto
                   {
                       BaseInfoId = p.Key.BaseInfoId,
                       Total = p.Sum(s => s.Total)
                   }).ToList();
        }

        /// <summary>
        /// 获取明细账数据
        /// </summary>
        /// <returns></returns>
        private List<SupplementaryAccountingSummaryListDto> GetBillData()
        {
            // Each voucher is assigned to the period whose begin/end dates contain its BillDate,
            // within the same Sid; BETWEEN includes both range endpoints, and only rows with
            // RedState 0 are counted.
            return DbManger.SqlQueryable<SupplementaryAccountingSummaryListDto>(string.Format(@"
                SELECT 
	                c.FYear,c.FMonth, b.{0} as BaseInfoId ,
	                SUM(b.BorrowTotal) AS BorrowTotal,
	                SUM(b.LoanTotal) AS LoanTotal 
                FROM dbo.Ac_Bill_Voucher_Index a 
                JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid 
                JOIN dbo.Ac_Bas_Period c ON a.BillDate BETWEEN c.FbeginData AND c.FEndData AND c.Sid = a.Sid
                WHERE a.BillDate BETWEEN '{1}' AND '{2}'  AND b.Aid IN ({3})  AND b.{0} >0 
                AND {4} AND a.RedState = 0
                GROUP BY c.FYear,c.FMonth,b.{0}  ",
                this.auxiliaryColumn[par.AuxiliaryType], par.BillDateStart.Format("yyyy-MM-dd"), par.BillDateEnd.Format("yyyy-MM-dd"), allAtypeId,
                par.IncludeUnbookkeptVouchers ? " a.BillState IN (0,3) " : " a.BillState = 3 ")).ToList();
        }

        /// <summary>
        /// 辅助核算列名字符串数组
        /// </summary>
        string[] auxiliaryColumn = new string[]
        {
            "",
            "Bid"
            ,"Did",
            "Eid",
            "Kid",
            "Brid",
            "PrId",
            "Sid",
            "Pid"
        };

        /// <summary>
        /// 获取科目对象
        /// </summary>
        public void GetAccountList()
        {
            // The UserCode prefix match takes the account and all its descendants; quotes are
            // doubled so the value stays inside the SQL literal, and a null code matches every
            // coded account of the Sid.
            string pid = string.Format(" Sid = {0} AND UserCode !=''  AND UserCode  LIKE '{1}%' ", par.Sid, (par.UserCode ?? string.Empty).Replace("'", "''"));

            var accountList = DbManger.SqlQueryable<Ac_Bas_Account_Dto>(string.Format(@" SELECT id,FullName,TypeId,UserCode,SonNum ,Leveal,Direction  FROM dbo.Ac_Bas_Account  WHERE {0}  ORDER BY UserCode", pid)).ToList();
            // Null when nothing matches, which makes GetPageList return an empty list.
            atype = accountList.FirstOrDefault();
            // Only leaf accounts are listed, so amounts are read from accounts without children
            // and parent accounts are not counted twice.
            allAtypeId = string.Join(",", accountList.Where(s => s.SonNum == 0).Select(s => s.Id).ToArray());
        }

        /// <summary>
        /// 获取期间对象
        /// </summary>
        public List<Ac_Bas_Period_Dto> GetPeriodList()
        {
            // A period is included when it overlaps the range at all, so partial first and last
            // months still get a row.
            string pid = string.Format(@" SELECT FYear ,FMonth FROM dbo.Ac_Bas_Period WHERE
                            FEndData >= '{0}' AND FbeginData <= '{1}'
                            ORDER BY FYear ,FMonth ", par.BillDateStart.Format("yyyy-MM-dd"), par.BillDateEnd.Format("yyyy-MM-dd"));
            periodList = DbManger.SqlQueryable<Ac_Bas_Period_Dto>(pid).ToList();
            return periodList;
        }
    }
}
