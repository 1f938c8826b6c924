/*
 * Builds and caches, per tenant, employee and page, the column permissions that decide whether
 * each configured grid column is visible, editable or required. GetData reads a memory cache named
 * from tenant id, employee id and a fixed suffix, and hands GetLimitColumn in as the loader for a
 * missing "page_eid" entry. GetLimitColumn merges the page's column configuration with the
 * employee's saved rows from Sys_LimitColumnUser, including rows saved on pages that columns refer
 * to. ClearData drops the whole cache for one employee, so later calls rebuild their entries.
 */
using Galbenia.Dependency;
using Galbenia.Web.Caches;
using TelriDor.DbConnection;
using TelriDor.Web.Config.ControlsEx;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Languages.ColumnConfig;
using TelriDor.Web.Languages.Dto;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JalviTec.ORM;

namespace TelriDor.Web.Config.BaseInfoCache.Column
{
    /// <summary>
    /// 列信息缓存
    /// </summary>
    public static class ColumnInfoCache
    {
        private static readonly string _cacheName = "sys_limitcolumn";
        /// <summary>
        /// Resolved once from the IoC container when the class is first used. Every method shares
        /// this one memory cache manager.
        /// </summary>
        private static ICacheManager _cacheManager = IocManager.Instance.Resolve<IMemoryCacheManager>();
        private static ILogger Logger { get; set; } = IocInstance.Log;


        /// <summary>
        ///  根据key获取全部数据
        /// </summary>
        /// <param name="key">key </param>
        /// <param name="eid">员工id</param>
        /// <returns></returns>
        public static List<LimitColumn> GetData(string key, string eid = "")
        {
            // With no employee id given, the current session's employee is used, so results follow
            // whoever is logged in.
            if (string.IsNullOrWhiteSpace(eid))
            {
                eid = SessionManager.EID.ToString();
            }
            // Builds the item key "page_eid", for example "1001_35". GetLimitColumn splits it back
            // on '_' to recover the page and the employee.
            key = key + "_" + eid;
            // The cache name also contains the tenant and employee, so each employee of each
            // tenant has a separate cache holding one entry per page.
            var obj = _cacheManager.GetCache(SessionManager.AccountId().ToString() + eid + _cacheName).Get(key, GetLimitColumn);
            if (obj != null)
            {
                var limitColumns = (List<LimitColumn>)obj;
                return limitColumns;
            }
            // Callers never receive null. A missing result becomes an empty list.
            return new List<LimitColumn>();
        }


        /// <summary>
        /// 根据字段查询当前人限制列配置
        /// </summary>
        /// <param name="key"></param>
        /// <param name="dataField"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        public static LimitColumn GetDataByDataField(string key, string dataField, string eid = "")
        {

            // Matches on ColumnDataField only and takes the first hit. A column with several grid
            // entries returns just one of them. A field that is not found gives a new default
            // LimitColumn, never null.
            var list = GetData(key, eid);
            return list.FirstOrDefault(a => a.ColumnDataField == dataField) ?? new LimitColumn();
        }


        /// <summary>
        /// 清除数据
        /// </summary>
        /// <param name="eid"></param>
        public static void ClearData(string eid)
        {
            // Clears every page entry for this employee. The eid must be the same value GetData
            // used, including the session EID it substitutes, or a different cache is cleared.
            _cacheManager.GetCache(SessionManager.AccountId().ToString() + eid + _cacheName).Clear();
        }


        /// <summary>
        /// 缓存限制列
        /// </summary>
        /// <param name="key">页面ID + "_" + eid</param>
        /// <returns></returns>
        private static object GetLimitColumn(string key)
        {
            // Index 0 is the page and index 1 the employee id, matching the key built in GetData.
            var page = key.SplitRemoveEmpty('_')[0];
            var eid = key.SplitRemoveEmpty('_')[1];
            try
            {
                var columnPage = GetLimitColumnPageData(page);

                // columnPage is null when no employee is in session. Otherwise it is the mapped
                // module page or the page itself.
                var xml = ColumnConfigHelper.GetConfig(page, columnPage);

                List<LimitColumn> results = new List<LimitColumn>();
                List<LimitColumn> userLimitColumns;

                var columns = new StringBuilder("");

                // The first branch loads the employee's own saved rows for this page.
                columns.Append(@"SELECT  PageID,DetailPart,GridConfigID,ColumnDataField,ColumnName,EID,IsVisible,IsModify,IsRequire FROM Sys_LimitColumnUser u WHERE u.PageID=@PageID and u.eid=@EID");

                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@EID", eid);
                pars.Add("@PageID", page);

                // Collects each distinct page that any configured column refers to, so the
                // employee's saved rows on those pages are loaded in the same query.
                var data = xml.Tables.SelectMany(a => a.Columns.Where(s => !string.IsNullOrWhiteSpace(s.ReferPageID)).Select(s => s.ReferPageID)).Distinct();

                for (int i = 0; i < data.Count(); i++)
                {
                    // One UNION ALL branch per referred page, each with its own numbered
                    // parameter. For example, two referred pages give @ColumnPage0 and
                    // @ColumnPage1. Each branch reports m.ColumnPage as PageID, so these rows are
                    // keyed by the referred page.
                    columns.AppendLine($@" UNION ALL 
                                   SELECT m.ColumnPage PageID,u.DetailPart,u.GridConfigID,u.ColumnDataField,u.ColumnName,u.EID,u.IsVisible,u.IsModify,u.IsRequire  FROM Sys_LimitColumnUser u 
                                   INNER JOIN Sys_LimitColumnModule m ON u.PageID=m.PageID
                                   WHERE m.ColumnPage=@ColumnPage{i} and u.eid=@EID");
                    pars.Add($"@ColumnPage{i}", data.ElementAt(i));
                }

                using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    userLimitColumns = context.Query<LimitColumn>(columns.ToString(), pars).ToList();
                }

                // The lookup key is "PageID_DetailPart_ColumnDataField_GridConfigID". The same
                // format is rebuilt below from the configuration to find the user's own row and
                // the row on a referred page.
                var limitColumnDic = userLimitColumns.ToLookup(a => $"{a.PageID}_{a.DetailPart}_{a.ColumnDataField}_{a.GridConfigID}");
                LimitColumn selfLimitColumn = null, referLimitColumn = null;

                foreach (var table in xml.Tables)
                {
                    foreach (var column in table.Columns)
                    {
                        var data1 = new LimitColumn
                        {
                            IsBase = xml.IsBase,
                            GridConfigID = column.GridConfigID,
                            ColumnDataField = column.DataField,
                            ColumnName = column.Caption,
                            ReplaceText = column.ReplaceText,
                            ValidateDataField = column.ValidateDataField,                             
                            DefaultValue = column.DefaultValue
                        };
                        // A grouped column copies its settings from results already built for the
                        // field named by GroupDataField. Only columns processed earlier in the
                        // configuration can match, and no match adds nothing.
                        if (!string.IsNullOrWhiteSpace(column.GroupDataField))
                        {
                            var columnGroups = results.Where(a => a.ColumnDataField == column.GroupDataField);
                            var columns1 = new List<LimitColumn>();
                            foreach (var cg in columnGroups)
                            {
                                // The JSON round trip makes a separate copy for each group match,
                                // so setting one copy does not change the others or data1.
                                var groupColumn = data1.ToJsonString().ToObject<LimitColumn>();
                                groupColumn.IsVisible = cg.IsVisible;
                                groupColumn.IsModify = cg.IsModify;
                                groupColumn.IsRequire = cg.IsRequire;
                                groupColumn.GridConfigID = cg.GridConfigID;
                                groupColumn.ReplaceText = cg.ReplaceText;
                                columns1.Add(groupColumn);
                            }
                            results.AddRange(columns1);
                        }
                        else
                        {
                            // The employee's saved row for this column on this page and detail
                            // part, or null if none was saved.
                            selfLimitColumn = limitColumnDic[$"{xml.PageID}_{table.DetailPart}_{column.DataField}_{column.GridConfigID}"].FirstOrDefault();
                            if (column.IsReferColumn)
                            {
                                // If the column's own visibility carries the ReferEditableVisible
                                // flag, an extra IsSelf entry is added ahead of data1. It is
                                // always editable and never required.
                                if (((ColumnAttributeValue)Enum.Parse(typeof(ColumnAttributeValue), column.IsVisible)).HasFlag(ColumnAttributeValue.ReferEditableVisible))
                                {
                                    //若显示本身  显示 如果用户限制列表没有 则以指向页面为准
                                    results.Add(new LimitColumn
                                    {
                                        GridConfigID = column.GridConfigID,
                                        ColumnDataField = column.DataField,
                                        ColumnName = column.Caption,
                                        IsSelf = true,
                                        //本身为空  则以编辑页面的显示属性为准 否则以本身为准
                                        IsVisible = selfLimitColumn == null ? ((ColumnAttributeValue)Enum.Parse(typeof(ColumnAttributeValue), column.IsVisible)).HasFlag(ColumnAttributeValue.Visible) : selfLimitColumn.IsVisible,
                                        IsRequire = false,
                                        IsModify = true
                                    });
                                }
                                // The saved row for the referred column is found with the referred
                                // page, detail part, field and the referred column's GridConfigID.
                                referLimitColumn = limitColumnDic[$"{column.ReferPageID}_{column.ReferDetailPart}_{column.ReferColumnDataField}_{column.ReferColumn.GridConfigID}"].FirstOrDefault();
                                // With no saved row, the referred column's configured Visible flag
                                // decides. With a saved row, a configuration equal to exactly
                                // Visible forces visible. Any other value, such as Visible
                                // combined with another flag, lets the saved row decide.
                                if (referLimitColumn == null)
                                {
                                    data1.IsVisible = ((ColumnAttributeValue)Enum.Parse(typeof(ColumnAttributeValue), column.ReferColumn.IsVisible)).HasFlag(ColumnAttributeValue.Visible);
                                }
                                else
                                {
                                    //修改  如果指向报表配置了 则当前配置始终显示
                                    if (((ColumnAttributeValue)Enum.Parse(typeof(ColumnAttributeValue), column.ReferColumn.IsVisible)) == ColumnAttributeValue.Visible)
                                    {
                                        data1.IsVisible = true;
                                    }
                                    else
                                    {
                                        data1.IsVisible = referLimitColumn.IsVisible;
                                    }
                                }
                            }
                            else
                            {
                                // Same rule for a column that refers to nothing. Without a saved
                                // row the configuration flag decides. A configuration of exactly
                                // Visible always shows the column, and otherwise the employee's
                                // saved IsVisible is used.
                                if (selfLimitColumn == null)
                                {
                                    data1.IsVisible = ((ColumnAttributeValue)Enum.Parse(typeof(ColumnAttributeValue), column.IsVisible)).HasFlag(ColumnAttributeValue.Visible);
                                }
                                else
                                {
                                    if (((ColumnAttributeValue)Enum.Parse(typeof(ColumnAttributeValue), column.IsVisible)) == ColumnAttributeValue.Visible)
                                    {
                                        data1.IsVisible = true;
                                    }
                                    else
                                    {
                                        data1.IsVisible = selfLimitColumn.IsVisible;
                                    }
                                }
                            }

                            // Editability comes from the referred column only when the column
                            // refers to another and its IsReferModify has the Visible flag. In
                            // every other case the column's own configuration and saved row
                            // decide, by the same exact-Visible rule as visibility.
                            if (column.IsReferColumn && ((ColumnAttributeValue)Enum.Parse(typeof(ColumnAttributeValue), column.IsReferModify)).HasFlag(ColumnAttributeValue.Visible))
                            {
                                //优先级 编辑页面指向报表可编辑 > 编辑页勾选可编辑 > 编辑页不勾选可查看
                                if (referLimitColumn == null)
                                {
                                    data1.IsModify = ((ColumnAttributeValue)Enum.Parse(typeof(ColumnAttributeValue), column.ReferColumn.IsModify)).HasFlag(ColumnAttributeValue.Visible);
                                }
                                else
                                {
                                    data1.IsModify = referLimitColumn.IsModify;
                                }
                            }
                            else
                            {
                                if (selfLimitColumn == null)
                                {
                                    data1.IsModify = ((ColumnAttributeValue)Enum.Parse(typeof(ColumnAttributeValue), column.IsModify)).HasFlag(ColumnAttributeValue.Visible);
                                }
                                else
                                {
                                    if (((ColumnAttributeValue)Enum.Parse(typeof(ColumnAttributeValue), column.IsModify)) == ColumnAttributeValue.Visible)
                                    {
                                        data1.IsModify = true;
                                    }
                                    else
                                    {
                                        data1.IsModify = selfLimitColumn.IsModify;
                                    }
                                }
                            }
                            // Required follows the same choice as editability, switched by
                            // IsReferRequire.
                            if (column.IsReferColumn && ((ColumnAttributeValue)Enum.Parse(typeof(ColumnAttributeValue), column.IsReferRequire)).HasFlag(ColumnAttributeValue.Visible))
                            {
                                if (referLimitColumn == null)
                                {
                                    data1.IsRequire = ((ColumnAttributeValue)Enum.Parse(typeof(ColumnAttributeValue), column.ReferColumn.IsRequire)).HasFlag(ColumnAttributeValue.Visible);
                                }
                                else
                                {
                                    data1.IsRequire = referLimitColumn.IsRequire;
                                }
                            }
                            else
                            {
                                if (selfLimitColumn == null)
                                {
                                    data1.IsRequire = ((ColumnAttributeValue)Enum.Parse(typeof(ColumnAttributeValue), column.IsRequire)).HasFlag(ColumnAttributeValue.Visible);
                                }
                                else
                                {
                                    if (((ColumnAttributeValue)Enum.Parse(typeof(ColumnAttributeValue), column.IsRequire)) == ColumnAttributeValue.Visible)
                                    {
                                        data1.IsRequire = true;
                                    }
                                    else
                                    {
                                        data1.IsRequire = selfLimitColumn.IsRequire;
                                    }
                                }
                            }
                            results.Add(data1);
                        }
                    }
                }
                return results;
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Error, "列配置" + page + "缓存更新失败：" + ex.Message, ex);
                return new List<LimitColumn>();
            }
        }


        /// <summary>
        /// 获取限制列数据
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        private static string GetLimitColumnPageData(string page)
        {
            // With no employee in session, null is returned without a query.
            if (SessionManager.EID <= 0)
            {
                return null;
            }
            using var context = IocInstance.Resolve<IDbContextFactory>().Create();
            string sql = string.Format(@"SELECT ColumnPage FROM Sys_LimitColumnModule u WHERE u.PageID=@PageID ");
            SqlDbParameters pars = new SqlDbParameters();
            pars.Add("@PageID", page);
            // Returns the module page that Sys_LimitColumnModule maps this page to. With no
            // mapping row the page id itself is returned.
            return context.QueryFirstOrDefault<string>(sql, pars) ?? page;
        }
    }
}
