/*
 * Serves pager rows from a DataTable the subclass builds in memory rather than from a database
 * query, and converts incoming hash parameters into the typed parameter object T.
 */
namespace Galbenia.Web.DataSources {
    using System;
    using System.Data;
    using Galbenia.Web.Script;

    [Serializable]
	public abstract class MemoryPagerDataSource<T> : DbPagerDataSourceBase where T : IMemoryQueryParams, new() {

		protected T queryParams;

		public MemoryPagerDataSource() {
		}

		public T QueryParams {
			get {
				return this.queryParams;
			}
		}

		public override void SetQueryParams(IHashObject queryParams) {
			base.SetQueryParams(queryParams);
			this.queryParams = this.ConvertToType<T>(queryParams);
		}

		public override object GetQueryParams() {
			return this.queryParams;
		}

		/// <summary>
		/// Sealed so that subclasses override only the parameterless DoQuery; the database helper
		/// passed in is ignored.
		/// </summary>
		protected sealed override DataTable DoQuery(DbHelper dbHelper) {
			return this.DoQuery();
		}
		protected abstract DataTable DoQuery();
    }
}
