using System;
using System.Data;

using Galbenia.Web.Script;

namespace TelriDor.Web.FrameWorks.Query.TypedArgumnets
{
    /// <summary>
    /// Same bridging for pagers that query one page at a time: DoQuery(first, count) gives the
    /// page's rows, then DoSum gives the number of all rows and the totals, kept for GetSumData.
    /// </summary>
    [Serializable]
    public abstract class TypedSpPagerDataSource<TQueryArgument> : SpPagerDataSourceBase
        , ITypedArgument<TQueryArgument> where TQueryArgument : new()
    {
        protected TQueryArgument queryParams;

        private IHashObject sumCache;

        public abstract void SetQueryParams(TQueryArgument arguemnt);

        protected TypedSpPagerDataSource(string connectionString)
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
            this.sumCache = null;
            if (argument != null && argument.Count > 0)
            {
                SetQueryParams(ConvertToType<TQueryArgument>(argument));
            }
        }

        public override void InvalidateCache()
        {
            base.InvalidateCache();
            this.sumCache = null;
        }

        protected sealed override DataTable DoQuery(DbHelper dbHelper, int first, int count, out int itemCount)
        {
            DataTable table = this.DoQuery(first, count);
            this.sumCache = this.DoSum(out itemCount);
            return table;
        }

        protected abstract DataTable DoQuery(int first, int count);

        protected abstract IHashObject DoSum(out int itemCount);

        /// <summary>
        /// The totals of the last query; before any query, those DoSum gives now.
        /// </summary>
        protected IHashObject GetSumData()
        {
            if (this.sumCache == null)
            {
                this.sumCache = this.DoSum(out int itemCount);
            }
            return this.sumCache;
        }
    }
}
