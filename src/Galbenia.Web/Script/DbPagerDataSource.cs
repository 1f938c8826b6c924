/*
 * Keeps a grid's query parameters as a typed T and loads its rows through the parameterless
 * DoQuery. SetQueryParams converts the incoming hash to T after the base class has already dropped
 * the loaded rows.
 */
using System;
using System.Data;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// A DbPagerDataSourceBase whose query parameters are a T and whose rows come from
    /// DoQuery().
    /// </summary>
    [Serializable]
    public abstract class DbPagerDataSource<T> : DbPagerDataSourceBase where T : new()
    {
        protected T queryParams;

        protected DbPagerDataSource()
        {
            this.queryParams = new T();
        }

        protected DbPagerDataSource(string connectionString)
            : base(connectionString)
        {
            this.queryParams = new T();
        }

        public T QueryParams
        {
            get { return this.queryParams; }
        }

        public override object GetQueryParams()
        {
            return this.queryParams;
        }

        public override void SetQueryParams(IHashObject queryParams)
        {
            // The base call runs first and clears the loaded rows, so the next read queries again
            // with the new T.
            base.SetQueryParams(queryParams);
            // A null hash leaves the previous T in place.
            if (queryParams != null)
                this.queryParams = this.ConvertToType<T>(queryParams);
        }

        /// <summary>
        /// The DbHelper that LoadTable creates and disposes is not passed on.
        /// </summary>
        protected sealed override DataTable DoQuery(DbHelper dbHelper)
        {
            return this.DoQuery();
        }

        protected abstract DataTable DoQuery();
    }
}
