/*
 * Lets a SQL pager data source, built from a connection string, receive its query parameters as a
 * typed TQueryArgument converted from the untyped hash.
 */
using System;

using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace TelriDor.Web.FrameWorks.Query.TypedArgumnets
{
    public abstract class TypedSqlPagerDataSource<TQueryArgument> : SqlPagerDataSource
        , ITypedArgument<TQueryArgument>
    {
        public abstract void SetQueryParams(TQueryArgument arguemnt);

        protected TypedSqlPagerDataSource(string connectionString)
            : base(connectionString)
        {
        }

        [Obsolete]
        public sealed override void SetQueryParams(IHashObject argument)
        {
            base.SetQueryParams(argument);

            // A null or empty hash still reaches the base call above, but it is never converted,
            // so the typed overload is skipped.
            if (argument != null && argument.Count > 0)
            {
                SetQueryParams(JavaScriptSerializer.CreateInstance().ConvertToType<TQueryArgument>(argument));
            }
        }
    }
}
