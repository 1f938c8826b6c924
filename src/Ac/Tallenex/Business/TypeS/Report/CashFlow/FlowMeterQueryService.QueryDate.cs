using System;
using System.Linq;
using Ac.Business.Core.Bill;
using Models;

namespace Tallenex.Business.TypeS.Report.CashFlow
{
    public partial class FlowMeterQueryService
    {
        /// <summary>
        /// 查询日期处理: the current range is the queried month or quarter, the last range the
        /// same number of periods just before it (DateTime.MinValue where there are not enough),
        /// and the year range starts at the first period of the queried year.
        /// </summary>
        void QueryDateProcessing()
        {
            currentPeriod = DbManger.Queryable<Ac_Bas_Period_Db>().Where(p => p.Sid == par.Sid && p.FbeginData == par.DateStart).First();
            if (currentPeriod == null)
            {
                throw new Exception("查询期间不存在!");
            }
            queryDate = new Ac.Model.CashFlow.Report.FlowMeterAuxiliary.FlowMeterQueryDateDto
            {
                CurrentStart = par.DateStart,
                CurrentEnd = par.DateEnd,
                // A quarter query (QueryType 1) shows the quarter number, as the profit statement does.
                FMonth = par.QueryType == 1 ? (byte)((currentPeriod.FMonth - 1) / 3 + 1) : currentPeriod.FMonth,
                YearStart = DbManger.Queryable<Ac_Bas_Period_Db>().Where(p => p.Sid == par.Sid && p.FYear == currentPeriod.FYear && p.FMonth == 1).Select(p => p.FbeginData).First()
            };

            var periodCount = DbManger.Queryable<Ac_Bas_Period_Db>().Where(p => p.Sid == par.Sid && p.FbeginData >= par.DateStart && p.FEndData <= par.DateEnd).Count();
            var lastPeriods = DbManger.Queryable<Ac_Bas_Period_Db>().Where(p => p.Sid == par.Sid && p.FbeginData < par.DateStart)
                .OrderBy(p => p.FbeginData, SqlSugar.OrderByType.Desc).Take(Math.Max(periodCount, 1)).ToList();
            if (lastPeriods.Count == Math.Max(periodCount, 1))
            {
                queryDate.LastStart = lastPeriods.Min(p => p.FbeginData);
                queryDate.LastEnd = lastPeriods.Max(p => p.FEndData);
            }

            // The projects' opening accumulated amounts belong to the year the books start in.
            isAddIniCashFlowData = currentPeriod.FYear <= (PeriodService.GetStartUsingPeroidInfo(par.Sid)?.FYear ?? 0);
        }
    }
}
