/*
 * SQL pager source with untyped hash parameters. The parameterless constructor passes an empty
 * connection string, so the base class computes counts and sums without a database and returns no
 * item list.
 */
namespace Galbenia.Web.Script {
    using System;

    [Serializable]
    public abstract class SqlPagerDataSource : SqlPagerDataSourceBase
    {

        protected IHashObject queryParams = new HashObject();

        protected SqlPagerDataSource(string connectionString)
            : base(connectionString)
        {
        }

        protected SqlPagerDataSource() : base("") { }
        public override object GetQueryParams()
        {
            return this.queryParams;
        }

        public override void SetQueryParams(IHashObject queryParams) {
			base.SetQueryParams(queryParams);
			if (queryParams != null) {
				this.queryParams = queryParams;
			}
		}
    } 
}
