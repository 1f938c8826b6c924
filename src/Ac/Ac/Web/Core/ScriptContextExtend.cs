/*
 * Extension methods on ScriptContext that fill named context entries with data for query
 * conditions, grid columns, settlement types, period labels, saved query schemes, selector history
 * and sort choices. SetQueryConditionDataSource and SetGridColumnDataSource test each SourceType
 * flag on its own, so one call can fill several entries; the period flags call
 * CustomError.NoPeriodInformationPrompt before handing off to private helpers such as
 * SetOneQuarterQuery. Several lists are written as comma-separated id=name strings. The scheme and
 * selector methods store objects from SchemeService and set their entry to null first, so a
 * request without login leaves null there.
 */
using Ac.Core.Cache;
using Ac.Model;
using Ac.Model.Cache;
using Ac.Model.Enum.Report;
using Ac.Model.Report;
using Galbenia.Web.Script;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ac.Web.Core;

/// <summary>
/// Script 上下文 扩展方法封装
/// </summary>
public static partial class ScriptContextExtend
{
    /// <summary>
    /// 设置查询条件的数据源
    /// </summary>
    /// <param name="Context">The context.</param>
    /// <param name="type">The type.</param>
    public static void SetQueryConditionDataSource(this ScriptContext Context, SourceType type)
    {
        //模糊查询期间
        if ((type & SourceType.PeriodQuery) == SourceType.PeriodQuery)
        {
            CustomError.NoPeriodInformationPrompt();

            SetPeriodQuery(Context);
        }
        //模糊查询 按年的期间
        if ((type & SourceType.OnePeriodQuery) == SourceType.OnePeriodQuery)
        {
            CustomError.NoPeriodInformationPrompt();

            SetOnePeriodQuery(Context);
        }

        //当前 和 启用会计年 季度 查询条件专用
        if ((type & SourceType.OneQuarterQuery) == SourceType.OneQuarterQuery)
        {
            CustomError.NoPeriodInformationPrompt();

            SetOneQuarterQuery(Context);
        }
        //启用币别
        if ((type & SourceType.AllCurrency) == SourceType.AllCurrency)
        {
            // AllCurrency and Currency both write currencySource; when both flags are set, the
            // Currency branch runs last, so the list built with false is what remains.
            Context["currencySource"] = new Selecter.BaseInfoQueryService().GetCurrencylist(true);
        }

        //单据币别
        if ((type & SourceType.Currency) == SourceType.Currency)
        {
            Context["currencySource"] = new Selecter.BaseInfoQueryService().GetCurrencylist(false);
        }
    }

    /// <summary>
    /// 设置列头部的数据源
    /// </summary>
    /// <param name="Context">The context.</param>
    /// <param name="type">The type.</param>
    public static void SetGridColumnDataSource(this ScriptContext Context, SourceType type)
    {
        //启用币别
        if ((type & SourceType.AllCurrency) == SourceType.AllCurrency)
        {
            // The grid version writes its own key, currencyGridSource, as a string form, so it
            // does not clash with the query-condition currencySource entry.
            Context["currencyGridSource"] = new Selecter.BaseInfoQueryService().GetCurrencylistStr();
        }

        //计量单位
        if ((type & SourceType.PtypeuUnit) == SourceType.PtypeuUnit)
        {
            Context["ptypeuUnitGridSource"] = new Selecter.BaseInfoQueryService().GetPTypeUnitlistStr();
        }
    }

    /// <summary>
    /// 设置结算方式
    /// </summary>
    /// <param name="Context">The context.</param>
    /// <param name="isGrid">if set to <c>true</c> [is grid].</param>
    public static void SetSettlementType(this ScriptContext Context, bool isGrid = true)
    {
        // Only simple base-info rows with Type 2 are read, and only Id and FullName are projected
        // into new objects.
        var azList = DbManger.Queryable<Ac_Bas_Simple_Db>().Where(p => p.Type == 2).Select(p => new Ac_Bas_Simple_Db { Id = p.Id, FullName = p.FullName }).ToList();
        StringBuilder sourceDB = new StringBuilder(500);
        // The first entry depends on where the list is used: the query-condition form gets -1=全部
        // as an all choice, and the grid form gets 0= as a blank first row.
        if (!isGrid)
        {
            sourceDB.Append("-1=全部,");
        }
        else
        {
            sourceDB.Append("0=,"); //用于首行记录一个空白
        }
        for (int i = 0; i < azList.Count; i++)
        {
            // Each row after the first gets a leading comma, and the first entry already ends in
            // one; in grid mode, rows (5,A) and (7,B) give 0=,5=A,7=B.
            sourceDB.Append(string.Format("{0}{1}={2}", i > 0 ? "," : string.Empty, azList[i].Id, azList[i].FullName));
        }

        // The same builder feeds two keys, settlementTypeGridSource for grids and
        // settlementTypeSource for query conditions.
        Context[isGrid ? "settlementTypeGridSource" : "settlementTypeSource"] = sourceDB.ToString();
    }

    /// <summary>
    /// 会计期间信息绑定
    /// </summary>
    /// <param name="Context">上下文.</param>
    public static void SetAcPeriodInfo(this ScriptContext Context)
    {
        CustomError.NoPeriodInformationPrompt();

        // The period is read from the cache keyed by the logged-in user's Sid; a null result
        // produces the 无 text instead.
        Ac_Bas_Period_Cache model = CachePeriod.GetData(LoginUserInfo.Sid);
        if (model != null)
        {
            Context["AcPeriodInfo"] = string.Format("当前会计期间：{0}年第{1}期", model.FYear, model.FMonth);
        }
        else
        {
            Context["AcPeriodInfo"] = "当前会计期间：无";
        }
    }

    /// <summary>
    /// 会计期间信息绑定
    /// </summary>
    /// <param name="Context">上下文.</param>
    /// <param name="sid">扩展服务ID</param>
    public static void SetAcStartPeriodInfo(this ScriptContext Context, int sid = 0)
    {
        // A sid of 0, the default, is replaced with 2 before the lookup; any other value is passed
        // through unchanged.
        Ac_Bas_Period_Dto model = Ac.Business.Core.Bill.PeriodService.GetStartUsingPeroidInfo(sid == 0 ? 2 : sid);
        if (model != null)
        {
            Context["AcStartPeriodInfo"] = string.Format("总账启用期间：{0}年第{1}期", model.FYear, model.FMonth);
        }
        else
        {
            Context["AcStartPeriodInfo"] = "总账启用期间：无";
        }
    }


    /// <summary>
    /// 当前 和 启用会计年 季度 查询条件专用
    /// </summary>
    /// <param name="Context">The context.</param>
    /// <returns></returns>
    private static void SetOneQuarterQuery(ScriptContext Context)
    {
        // The entry is cleared first, so an empty period table leaves null rather than a value set
        // earlier on this context.
        Context["OneQuarterSource"] = null;
        var query = DbManger.GetList<Ac_Bas_Period_Db>();
        if (!query.Any())
        {
            return;
        }
        List<Tuple<string, string>> list = new List<Tuple<string, string>>();
        // The second OrderBy sets the final order by FMonth, and ToLookup keeps source order
        // within each group, so each year's periods come out in month order.
        var dic = query.OrderBy(p => p.FYear).OrderBy(p => p.FMonth).ToLookup(p => p.FYear);
        foreach (var kv in dic)
        {
            byte index = 0;
            byte beginIndex = 2;
            var periodList = kv.ToList();
            // Four quarters are built per year: quarter i runs from the begin date of the period
            // at index to the end date of the period at beginIndex, and both step by 3. For
            // example, quarter 2 uses positions 3 and 5, the fourth to sixth periods. A year with
            // fewer than 12 periods makes the indexing throw.
            for (int i = 1; i < 5; i++)
            {
                list.Add(Tuple.Create(string.Format("{0}-{1}", kv.Key, i.ToString().PadLeft(2, '0')), $"{periodList[index].FbeginData.Format("yyyy-MM-dd")},{periodList[beginIndex].FEndData.Format("yyyy-MM-dd")}"));
                index += 3;
                beginIndex += 3;
            }
        }

        // Each item is an anonymous key/value pair: the key is the year followed by -01 to -04,
        // and the value is begin,end in yyyy-MM-dd form.
        Context["OneQuarterSource"] = list.Select(p => new { key = p.Item1, value = p.Item2 });
    }

    /// <summary>
    /// 设置查询方案的数据源
    /// </summary>
    /// <param name="Context">The context.</param>
    /// <param name="querySchemeType">Type of the query scheme.</param>
    public static void SetQuerySchemeDataSource(this ScriptContext Context, QuerySchemeType querySchemeType)
    {
        Context["QuerySchemeList"] = null;

        if (!LoginUserInfo.IsLogin)
        {
            return;
        }
        var querySchemeList = new Service.SchemeService().GetList(querySchemeType);
        Context["QuerySchemeList"] = querySchemeList;
    }

    /// <summary>
    /// 设置查询方案的数据源
    /// </summary>
    /// <param name="Context">The context.</param>
    /// <param name="className">Name of the class.</param>
    public static void SetQuerySchemeDataSource(this ScriptContext Context, string className)
    {
        // Enum.Parse is case-sensitive here and throws ArgumentException when className matches no
        // QuerySchemeType member.
        QuerySchemeType type = (QuerySchemeType)Enum.Parse(typeof(QuerySchemeType), className);
        SetQuerySchemeDataSource(Context, type);
    }

    /// <summary>
    /// 设置选择器历史数据的数据源
    /// </summary>
    /// <param name="Context">The context.</param>
    /// <param name="querySchemeType">Type of the query scheme.</param>
    public static void SetSelectorDataSource(this ScriptContext Context, QuerySchemeType querySchemeType)
    {
        Context["SelectorHistoryData"] = null;

        if (!LoginUserInfo.IsLogin)
        {
            return;
        }

        var querySchemeModel = new Service.SchemeService().GetSelectorHistoryData(querySchemeType);
        Context["SelectorHistoryData"] = querySchemeModel;
    }

    /// <summary>
    /// 排序数据源
    /// </summary>
    /// <param name="Context">The context.</param>
    /// <param name="sortList">The sort list.</param>
    public static void SetSortDataSource(this ScriptContext Context, List<SortDto> sortList)
    {
        StringBuilder sourceDB = new StringBuilder(500);
        for (int i = 0; i < sortList.Count; i++)
        {
            // Each sort column becomes ColumnName=ShowName, joined by commas; an empty list stores
            // an empty string.
            sourceDB.Append(string.Format("{0}{1}={2}", i > 0 ? "," : string.Empty, sortList[i].ColumnName, sortList[i].ShowName));
        }

        Context["sortColumnSource"] = sourceDB.ToString();
        // The sort order options are fixed: 0 for ascending, 1 for descending.
        Context["sortOrderSource"] = "0=升序,1=降序";
    }
}
