/*
 * Base for memory-backed providers whose connection string comes from the session through
 * ConnectionUtils, so subclasses supply only the typed query argument.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI.Columns;
using TelriDor.DbConnection;
using System.Web;
using Galbenia.Web.Constants;

using JalviTec.ORM;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Core.DataProviderQuery
{
    /// <summary>
    /// Query时候需查询所有条件，不进行跳过，所有条件都不设置默认条件情况下此类才有效。
    /// </summary>
    /// <typeparam name="TQueryArgument"></typeparam>
    [Serializable]
    public abstract class QueryExactlyDataProviderBase<TQueryArgument>
        : MemoryDataProviderBase<TQueryArgument>
        where TQueryArgument : new()
    {
        /// <summary>
        /// Passes the session connection-string source, the argument and false to the memory base.
        /// </summary>
        public QueryExactlyDataProviderBase(TQueryArgument argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, false)
        {

        }
    }
}
