/*
 * Tree grid SQL source with a typed parameter object T. The constructor creates a new T, and each
 * SetQueryParams call replaces it with the hash converted by ConvertToType.
 */
namespace Galbenia.Web.Script {
	using System;

	[Serializable]
	public abstract class SqlTreeGridDataSource<T> : SqlTreeGridDataSourceBase where T : new() {
		protected T queryParams;
		protected SqlTreeGridDataSource(string connectionString, string expandIDField, string expandParentIDField, object expandRootValue) : base(connectionString, expandIDField, expandParentIDField, expandRootValue) {
			this.queryParams = new T();
		}

		public override object GetQueryParams() {
			return this.queryParams;
		}

		public override void SetQueryParams(IHashObject queryParams) {
			base.SetQueryParams(queryParams);
			this.queryParams = this.ConvertToType<T>(queryParams);
		}
	}
}
