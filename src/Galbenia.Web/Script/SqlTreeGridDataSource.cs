/*
 * Tree grid SQL source with untyped hash parameters. It starts with an empty hash, and
 * SetQueryParams stores whatever hash it is given, including null.
 */
namespace Galbenia.Web.Script {
	using System;

	[Serializable]
	public abstract class SqlTreeGridDataSource : SqlTreeGridDataSourceBase {
		protected IHashObject queryParams;
		protected SqlTreeGridDataSource(string connectionString, string expandIDField, string expandParentIDField, object expandRootValue) : base(connectionString, expandIDField, expandParentIDField, expandRootValue) {
			this.queryParams = new HashObject();
		}

		public override void SetQueryParams(IHashObject queryParams) {
			base.SetQueryParams(queryParams);
			this.queryParams = queryParams;
		}

		public override object GetQueryParams() {
			return this.queryParams;
		}
	}
}
