using System;
using System.Data;

using Galbenia.Web.Script;

namespace TelriDor.Web.FrameWorks.Query.TypedArgumnets
{
    /// <summary>
    /// Same bridging for pagers whose rows come from DoQuery(): the subclass keeps its typed
    /// queryParams and receives each new argument through the typed overload.
    /// </summary>
    [Serializable]
    public abstract class TypedDbPagerDataSource<TQueryArgument> : DbPagerDataSourceBase
        , ITypedArgument<TQueryArgument> where TQueryArgument : new()
    {
        protected TQueryArgument queryParams;

        public abstract void SetQueryParams(TQueryArgument arguemnt);

        protected TypedDbPagerDataSource(string connectionString)
            : base(connectionString)
        {
            this.queryParams = new TQueryArgument();
        }

        public override object GetQueryParams()
        {
            return this.queryParams;
        }

        [Obsolete]
        public sealed override void SetQueryParams(IHashObject argument)
        {
            base.SetQueryParams(argument);
            if (argument != null && argument.Count > 0)
            {
                SetQueryParams(ConvertToType<TQueryArgument>(argument));
            }
        }

        protected sealed override DataTable DoQuery(DbHelper dbHelper)
        {
            return this.DoQuery();
        }

        protected abstract DataTable DoQuery();
    }
}
