/*
 * Puts the current login's accounting periods into the script context as key and value pairs, one
 * set per period and one per year.
 */
using Galbenia.Web.Script;
using Models;
using System;
using System.Linq;

namespace Ac.Web.Core;

public static partial class ScriptContextExtend
{
    /// <summary>
    /// 期间查询条件：Context["PeriodSource"] 为各会计期间，键为 "年-两位期号"（如 "2023-02"），值为 "开始日期,结束日期"
    /// </summary>
    private static void SetPeriodQuery(ScriptContext Context)
    {
        // Months are padded to two digits so every key has the same width; the projection is
        // deferred and is evaluated when the context entry is enumerated.
        Context["PeriodSource"] = DbManger.GetList<Ac_Bas_Period_Db>(p => p.Sid == LoginUserInfo.Sid)
            .OrderBy(p => p.FYear).ThenBy(p => p.FMonth)
            .Select(p => new { key = $"{p.FYear}-{p.FMonth.ToString().PadLeft(2, '0')}", value = $"{p.FbeginData.Format("yyyy-MM-dd")},{p.FEndData.Format("yyyy-MM-dd")}" });
    }

    /// <summary>
    /// 按年的期间查询条件：Context["OnePeriodSource"] 为各会计年度，键为年度，值为 "年度开始日期,年度结束日期"
    /// </summary>
    private static void SetOnePeriodQuery(ScriptContext Context)
    {
        // Each year spans from its earliest period start to its latest period end.
        Context["OnePeriodSource"] = DbManger.GetList<Ac_Bas_Period_Db>(p => p.Sid == LoginUserInfo.Sid)
            .GroupBy(p => p.FYear).OrderBy(p => p.Key)
            .Select(p => new { key = p.Key.ToString(), value = $"{p.Min(s => s.FbeginData).Format("yyyy-MM-dd")},{p.Max(s => s.FEndData).Format("yyyy-MM-dd")}" });
    }
}
