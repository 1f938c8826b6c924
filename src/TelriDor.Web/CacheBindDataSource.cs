/*
 * Builds an in-memory table that lists each cache group a user can clear, for the cache management
 * page to bind. The data source takes MemoryDataProviderBase's plumbing and only overrides Query,
 * which makes one row per CacheAllList member. The page parameters are accepted but do not affect
 * the rows. Each row's id is the member's numeric value, which RemoveCache in CacheManageList
 * parses back with Enum.TryParse.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web
{
    #region 缓存查询数据源
    /// <summary>
    /// 查询条件
    /// </summary>
    [Serializable]
    public class CacheManageListPageParam : PageBaseParams
    {
    }
    /// <summary>
    /// 绑定数据源
    /// </summary>
    [Serializable]
    public class CacheBindDataSource : MemoryDataProviderBase<CacheManageListPageParam>
    {
        public CacheBindDataSource(string connectionString, CacheManageListPageParam argument, bool firstQuery = false)
            : base(connectionString, argument, firstQuery) { }

        /// <summary>
        /// Left empty because the list comes only from the enum, so no filter in the page
        /// parameters changes it.
        /// </summary>
        public override void SetQueryParams(CacheManageListPageParam argument)
        {
        }
        protected override System.Data.DataTable Query()
        {
            List<string> columnsname = new List<string>() { "id", "name", "action" };
            System.Data.DataTable data = new System.Data.DataTable();
            // Column 0 ("id") is int so it holds the enum value; "name" and "action" are strings.
            for (int i = 0; i < columnsname.Count; i++)
            {
                System.Data.DataColumn dataColumn = new System.Data.DataColumn();
                dataColumn.ColumnName = columnsname[i];
                if (i == 0)
                    dataColumn.DataType = typeof(int);
                else
                    dataColumn.DataType = typeof(string);
                data.Columns.Add(dataColumn);
            }
            // Yields one entry per enum field, pairing its value with its EnumDescription text.
            // For example, DigitConfigSetting gives value 7 and its description.
            var enumCaches = EnumDescriptionAttribute.GetFieldTexts(typeof(CacheAllList));
            foreach (var item in enumCaches)
            {
                var dataRow = data.NewRow();
                dataRow["id"] = item.EnumValue;
                dataRow["name"] = item.EnumText;
                // Every row gets the same fixed action label.
                dataRow["action"] = "移除";
                data.Rows.Add(dataRow);
            }
            return data;
        }
    }
    #endregion

    /// <summary>
    /// 缓存对象
    /// </summary>
    public enum CacheAllList
    {
        /// <summary>
        /// These numeric values become the row ids and must stay in step with the switch in
        /// RemoveCache. Renumbering a member changes which id clears which cache.
        /// </summary>
        [TelriDor.EnumDescription("用户信息")]
        UserInfoSetting = 1,

        [TelriDor.EnumDescription("多仓库配置")]
        MultStockSetting = 2,

        [TelriDor.EnumDescription("系统配置")]
        UserConfigSetting = 3,

        [TelriDor.EnumDescription("核心配置")]
        SysInfoSetting = 4,

        [TelriDor.EnumDescription("权限菜单配置")]
        SysDataSetting = 5,

        [TelriDor.EnumDescription("价格跟踪配置")]
        PriceTrackSetting = 6,

        [TelriDor.EnumDescription("小数位数配置")]
        DigitConfigSetting = 7,

        [TelriDor.EnumDescription("操作员权限")]
        LimitSetting = 8,
    }
}
