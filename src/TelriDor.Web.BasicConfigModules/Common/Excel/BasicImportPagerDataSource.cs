/*
 * Serves one page of imported Excel rows from the DataTable that the import controllers keep in
 * ExcelDataCache under a cache id. Query fetches the whole cached table, reports its full row
 * count as the item total, and copies into an empty clone only the rows whose RowId lies in the
 * requested window. The cache id comes from the constructor's query parameters or a later
 * SetQueryParams call, and it must match the id used when the table was cached, because no
 * database query runs here.
 */
using System;
using System.Data;
using System.Linq;
using TelriDor.Web.BasicConfigModules.Common.PageRefrences.Excel;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Script;
using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.Common.Excel
{
    /// <summary>
    /// 导入数据提供器
    /// </summary>
    [Serializable]
    public class BasicImportPagerDataSource : SpDataProviderBase<BasicImportDataPageParams>
    {
        /// <summary>
        /// 初始化<see cref="BasicImportPagerDataSource"/>
        ///  实例.
        /// </summary>
        /// <param name="queryParams">当前页面的查询参数</param>
        public BasicImportPagerDataSource(BasicImportDataPageParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        /// <summary>
        /// 执行数据库查询请求.
        /// </summary>
        /// <param name="first">起始行号</param>
        /// <param name="count">每页数据条数</param>
        /// <returns>使用DataTable封装的数据集</returns>
        protected override DataTable Query(int first, int count)
        {
            var sqlParam = new SqlDbParameters();
            // Exclusive upper bound of the window: with first = 20 and count = 10, rows with RowId
            // 20 to 29 are returned.
            int to = first + count;
            //截取需要显示的数据
            var dt = ExcelDataCache.GetData(this.queryParams.CacheId);
            // With no cached rows the result is a table without columns, and the item total is not
            // set.
            if (dt.Rows.Count == 0)
            {
                return new DataTable();
            }
            //复制表结构
            var dtNew = dt.Clone();
            //截取行号的语句
            var filter = "RowId>=" + first + " AND" + " RowId<" + to;
            //获取需截取的数据
            var dates = dt.Select(filter);
            //设置数据表总数
            SetItemCount(dt.Rows.Count);
            //把数据添加到新表
            foreach (var item in dates)
            {
                // ImportRow copies each matched row into the clone, so the page carries the cached
                // columns, including RowId, result and ErrMsg.
                dtNew.ImportRow(item);
            }
            return dtNew;
        }
        /// <summary>
        /// 设置查询时需要使用的额外参数
        /// </summary>
        /// <param name="argument">查询参数对象</param>
        public override void SetQueryParams(BasicImportDataPageParams argument)
        {
            // Only CacheId is taken from the new arguments; the other fields of queryParams keep
            // their earlier values.
            this.queryParams.CacheId = argument.CacheId;
        }

    }
}
