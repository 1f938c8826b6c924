/*
 * Obsolete stored-procedure pager source, and any use is a compile error. It keeps query
 * parameters as a raw hash and invalidates its cached results whenever the filter changes.
 */
namespace Galbenia.Web.Script {
	using System;
	using Galbenia.Web.DataSources;

    [Obsolete("不使用弱类型", true)]
    [Serializable]
	public abstract class SpPagerDataSource : SpPagerDataSourceBase {

		protected IHashObject queryParams;
		protected SpPagerDataSource(string connectionString) : base(connectionString) {
			this.queryParams = new HashObject();
		}

		public override void SetQueryParams(IHashObject queryParams) {
			base.SetQueryParams(queryParams);
			this.queryParams = queryParams;
		}

		public override void SetFilter(DataFilter filter) {
			base.SetFilter(filter);
			base.InvalidateCache();
		}

		public override object GetQueryParams() {
			return this.queryParams;
		}
	}
}
