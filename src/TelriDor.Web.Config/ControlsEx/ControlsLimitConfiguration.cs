/*
 * Builds lists of attribute settings for page controls from the column rules that ColumnInfoCache
 * holds for a page, covering hiding, replacement text, read-only state and required-field marks.
 * GetUserLimitControlsData gets the page id from the controller and gathers required-field
 * entries. For users whose IsSys is not 1, it also adds permission entries from FindUserLimitData.
 * FindUserLimitData builds those entries in a factory passed to a memory cache that is named by
 * account and company, with one entry per page, field, control type and grid.
 * ClearUserLimitControlCache empties that named cache and the column data for a company, so rule
 * changes are picked up on the next lookup.
 */
using Galbenia.Web.Caches;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Script.UI.Configurations;
using TelriDor.Web.Caches;
using TelriDor.Web.Config.BaseInfoCache.Column;
using TelriDor.Web.Core.Pages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.Config.ControlsEx
{
    /// <summary>
    /// 控件I配置情况
    /// </summary>
    public class ControlsLimitConfiguration : IControlsLimitConfiguration, Galbenia.Dependency.ISingletonDependency
    {
        /// <summary>
        /// The cache name is the account id, an underscore, the company id (eid), then this key.
        /// For example, account 12 and eid 3 give "12_3limitcolumnconfig". The clear
        /// method must build the same name as the lookup.
        /// </summary>
        private const string cacheKey = "limitcolumnconfig";
        /// <summary>
        /// The same manager serves both the lookup in FindUserLimitData and the clearing in
        /// ClearUserLimitControlCache.
        /// </summary>
        public IMemoryCacheManager memoryCacheManager { get; set; }
        public ControlsLimitConfiguration(IMemoryCacheManager cacheManager)
        {
            memoryCacheManager = cacheManager;
        }

        /// <summary>
        /// 获取用户权限控件数据配置
        /// </summary>
        /// <param name="context">访问网页请求上下文</param>
        /// <param name="dataField">控件字段名</param>
        /// <param name="control">字段</param>
        public IList<ControlsConfigurationEntity> GetUserLimitControlsData(ScriptContext context, string dataField, ScriptControl control)
        {
            // A null context, a controller without ILimitPageID, or a blank page id all give null
            // rather than an empty list, so callers must treat null as "no configuration".
            if (context == null)
            {
                return null;
            }
            if (!(context.PageInfo.Controller is ILimitPageID page))
            {
                return null;
            }
            var pageid = page.GetLimitPageID();
            if (string.IsNullOrWhiteSpace(pageid))
            {
                return null;
            }

            // Required-field entries are built before the IsSys check, so system users still get
            // required marks; for Column controls this is null.
            var requireConfigList= this.InitControlRequireConfig(pageid, dataField, control);
            // System users skip permission rules entirely and get only the required-field entries.
            if(SessionManager.GetLoginUserInfo().IsSys == 1)
            {
                return requireConfigList;
            }
            var limitColumnConfigList = this.FindUserLimitData(pageid, dataField, control);
            // For Column controls only permission entries are returned; otherwise permission
            // entries come first, for example ReadOnly, LimitConfigJson, then LabelCssClass and
            // Required.
            if (requireConfigList == null)
            {
                return limitColumnConfigList;
            }
            return limitColumnConfigList.Concat(requireConfigList).ToList();
        }

        /// <summary>
        /// 清除用户限制控件缓存
        /// </summary>
        public void ClearUserLimitControlCache(int eid)
        {
            // The name must match the one built in FindUserLimitData; the account part comes from
            // the session but the company part from the eid argument, while the lookup uses
            // SessionManager.EID.
            memoryCacheManager.GetCache(SessionManager.AccountId().ToString() + "_" + eid.ToString()  + cacheKey).Clear();
            ColumnInfoCache.ClearData(eid.ToString());
        }

        /// <summary>
        /// 查找用户权限数据
        /// </summary>
        /// <param name="page">网页页面id</param>
        /// <param name="dataField">控件绑定字段名</param>
        /// <param name="control">控件</param>
        private IList<ControlsConfigurationEntity> FindUserLimitData(string page, string dataField, ScriptControl control)
        {
            // Filled inside the factory passed to Get below, and returned by that factory.
            List<ControlsConfigurationEntity> _result = new List<ControlsConfigurationEntity>();            
            string gridConfigID = string.Empty;
            // Only grid columns carry a grid config id, so other controls keep an empty grid part
            // in the key and use different rule matching.
            if(control is Galbenia.Web.Script.UI.Column)
            {
                gridConfigID = (control as Galbenia.Web.Script.UI.Column).GetGrid().ConfigID;
            }
            // The key separates pages, fields, control types and grids. Non-column controls have
            // an empty grid part, as in "P1_Name_Galbenia.Web.Script.UI.TextEdit_".
            var dataKey = $"{page}_{dataField}_{control.GetType().FullName}_{gridConfigID}";
            // Cached lists are grouped per account and current company, and within that group each
            // dataKey has its own list.
            var result = memoryCacheManager.GetCache(SessionManager.AccountId().ToString() + "_" + SessionManager.EID.ToString() + cacheKey)
                .Get(dataKey, (dataFieldKey) =>
                {
                    // A page with no rule data yields an empty list from the factory, not null.
                    var limitColumn = ColumnInfoCache.GetData(page);
                    if (limitColumn == null)
                    {
                        return _result;
                    }
                    IEnumerable<LimitColumn> targetColumn;
                    if (control is Column)
                    {
                        // Columns match rules whose field list contains dataField by
                        // SplitContains, and whose GridConfigID either lists this grid or is
                        // "AllGrid", which matches every grid.
                        targetColumn = limitColumn.Where(a => a.ColumnDataField.SplitContains(dataField) && (a.GridConfigID.SplitContains(gridConfigID) || a.GridConfigID == "AllGrid"));
                    }
                    else
                    {
                        // Non-column controls match only rules with a blank GridConfigID, so
                        // grid-specific rules never reach form fields.
                        targetColumn = limitColumn.Where(a => a.ColumnDataField.SplitContains(dataField) && string.IsNullOrWhiteSpace(a.GridConfigID));
                    }
                    foreach (var column in targetColumn)
                    {
                        // A hidden rule with no ReplaceText hides the control, and a Column also
                        // gets AllowConfig false; a hidden rule with ReplaceText keeps the control
                        // visible and shows that text instead.
                        if (!column.IsVisible)
                        {
                            if (string.IsNullOrEmpty(column.ReplaceText))
                            {
                                _result.Add(new ControlsConfigurationEntity() { AttributeName = "Visible", AttributeValue = false, IsAppendConfigJson = true });
                                if (control is Column)
                                {
                                    _result.Add(new ControlsConfigurationEntity() { AttributeName = "AllowConfig", AttributeValue = false, IsAppendConfigJson = true });
                                }
                            }
                            else
                            {
                                _result.Add(new ControlsConfigurationEntity() { AttributeName = "ReplaceText", AttributeValue = column.ReplaceText, IsAppendConfigJson = true });

                            }
                        }
                        // A rule that is both hidden and not editable adds entries from both
                        // branches, and several matching rules can add repeated entries.
                        if (!column.IsModify)
                        {
                            // Check boxes, radio button lists, check box lists and columns are
                            // also disabled, since ReadOnly alone may not stop input on them.
                            if (control is Galbenia.Web.Script.UI.CheckBox || control is RadioButtonList || control is Galbenia.Web.Script.UI.CheckBoxList || control is Column)
                            {
                                _result.Add(new ControlsConfigurationEntity() { AttributeName = "Enabled", AttributeValue = false, IsAppendConfigJson = true });
                            }
                            if (control is SelectorEdit)
                            {
                                _result.Add(new ControlsConfigurationEntity() { AttributeName = "SelectOnly", AttributeValue = false, IsAppendConfigJson = true });
                            }                            
                            // Every non-editable control gets ReadOnly true, whatever its type.
                            _result.Add(new ControlsConfigurationEntity() { AttributeName = "ReadOnly", AttributeValue = true, IsAppendConfigJson = true });
                        }
                    }
                    // Runs after all rules are applied, so the LimitConfigJson entry covers every
                    // permission entry for this key.
                    InitControlLimitConfig(_result);
                    return _result;
                });
            if (result != null)
            {
                // The cast assumes the cache hands back the List built by the factory.
                return (List<ControlsConfigurationEntity>)result;
            }
            return null;
            
        }
        /// <summary>
        /// 控件权限配置初始化
        /// </summary>
        private void InitControlLimitConfig(IList<ControlsConfigurationEntity> configData)
        {
            // The LimitConfigJson entry added here leaves IsAppendConfigJson at its default of
            // false, so it is not counted among the flagged entries.
            var appendConfigData = configData.Where(a => a.IsAppendConfigJson);
            if (appendConfigData.Count() > 0)
            {
                configData.Add(new ControlsConfigurationEntity() { AttributeName = "LimitConfigJson", AttributeValue = appendConfigData.ToJsonString() });
            }
        }

        /// <summary>
        /// 获取表格默认行数配置
        /// </summary>
        public IList<ControlsConfigurationEntity> GetGridProfileDefultData(ScriptContext context, string dataField, ScriptControl control)
        {
            // Users for whom IsLoginOp is true get null; all others get one DefaultRowCount entry
            // holding BillDefaultRowCount, with Settings.DefaultRowCount as AttributeDefultValue.
            if (SessionManager.IsLoginOp)
            {
                return null;
            }
            return new List<ControlsConfigurationEntity>()
            {
                new ControlsConfigurationEntity() { AttributeName = "DefaultRowCount", AttributeValue = UserConfigSetting.BillDefaultRowCount, AttributeDefultValue = Galbenia.Web.Script.Settings.DefaultRowCount }
            };
        }

        /// <summary>
        /// 获取必填字段
        /// </summary>
        private IList<ControlsConfigurationEntity> InitControlRequireConfig(string page, string dataField, ScriptControl control)
        {
            // Columns never get required entries; returning null here tells the caller to return
            // only the permission entries.
            if(control is Column)
            {
                return null;
            }
            IList<ControlsConfigurationEntity> _result = new List<ControlsConfigurationEntity>();
            // Unlike the permission matching, this compares ColumnDataField by exact equality, and
            // it reads the rule set with a second argument of "0".
            var tempdata = ColumnInfoCache.GetData(page, "0").Where(a => a.IsRequire && a.ColumnDataField == dataField);
            if (tempdata.Count() <= 0)
            {
                // When no rule matches, the result is an empty list rather than null, so the
                // caller still concatenates.
                return _result;
            }
            foreach(var columnData in tempdata)
            {
                // Each matching rule adds a LabelCssClass entry, so two matching rules give two
                // such entries; none of these entries is flagged IsAppendConfigJson, so none goes
                // into LimitConfigJson.
                _result.Add(new ControlsConfigurationEntity() { AttributeName = "LabelCssClass", AttributeValue = "LabelStyle" });
                if (columnData.IsBase)
                {
                    // Only rules marked IsBase also make the control required.
                    _result.Add(new ControlsConfigurationEntity() { AttributeName = "Required", AttributeValue = true });
                }
            }
            return _result;
        }
    }

    /// <summary>
    /// 权限字段信息
    /// </summary>
    public class LimitColumn
    {
        /// <summary>
        /// 登录页面id
        /// </summary>
        public string PageID { get; set; }

        /// <summary>
        /// 是否基础字段
        /// </summary>
        public bool IsBase { get; set; }

        /// <summary>
        /// 字段名
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// 控件字段
        /// </summary>
        public string ColumnDataField { get; set; }

        /// <summary>
        /// 表格列配置id
        /// </summary>
        public string GridConfigID { get; set; }

        /// <summary>
        /// 明细部分
        /// </summary>
        public string DetailPart { get; set; }

        /// <summary>
        /// 替换文本
        /// </summary>
        public string ReplaceText { get; set; }

        /// <summary>
        /// 校验字段
        /// </summary>
        public string ValidateDataField { get; set; }

        /// <summary>
        /// 是否本人数据
        /// </summary>
        public bool IsSelf { get; set; }

        /// <summary>
        /// 是否可查看
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// 是否可编辑
        /// </summary>
        public bool IsModify { get; set; }

        /// <summary>
        /// 必填
        /// </summary>
        public bool IsRequire { get; set; }

        /// <summary>
        /// 默认取值
        /// </summary>
        public string DefaultValue { get; set; }

        /// <summary>
        /// 引用字段
        /// </summary>
        public LimitColumn ReferLimitColumn { get; set; }
    }
}
