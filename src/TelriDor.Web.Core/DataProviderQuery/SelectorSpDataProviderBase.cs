/*
 * Provides a base for selector sources. It takes the session connection string from
 * ConnectionUtils and turns first-skip off, so the first DoQuery already runs a query. The paged
 * QueryExactly override drops first and count and calls a parameterless QueryExactly, so a table
 * that a subclass returns there becomes the exact, complete result.
 */
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;


namespace TelriDor.Web.Core.DataProviderQuery
{
    /// <summary>
    /// 选择器使用SelectorSpDataProviderBase，改写Query方法，返回一个datatable即可
    /// </summary>
    [Serializable]
    public abstract class SelectorSpDataProviderBase<TQueryArgument> : SpDataProviderBase<TQueryArgument> where TQueryArgument : new()
    {
        /// <summary>
        /// Passing false for firstSkipQuery means a selector never returns the initial empty table.
        /// </summary>
        protected SelectorSpDataProviderBase(TQueryArgument argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, false)
        {
        }

        protected override DataTable QueryExactly(int first, int count)
        {
            return QueryExactly();
        }

        /// <summary>
        /// 选择器精确返回结果后，可以选择增加 /result/fields，直接填充data.Rows里的字段值
        /// 也可以选择分别在client端设置 autoGenerateColumns为false，设置相关列数据结果回填服务端不用处理
        /// </summary>
        /// <returns></returns>
        protected virtual DataTable QueryExactly()
        {
            return null;
        }

        /// <summary>
        /// Replaces the stored arguments with the ones given.
        /// </summary>
        public override void SetQueryParams(TQueryArgument arguemnt)
        {
            queryParams = arguemnt;
        }
    }
}
