/*
 * Fills the query-condition page's default date range: the start from
 * StypeMonthProcSetting.MonthProcDate, the end from today's date formatted by FormatCN.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.GalbeniaImplementaction;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Base.OrderBom
{
    [NeedLogin]
    public class OrderBomListQueryParameter : PageController
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["startDate"] = StypeMonthProcSetting.MonthProcDate;
            Context["endDate"] = DateTime.Now.FormatCN();
        }
    }
}
