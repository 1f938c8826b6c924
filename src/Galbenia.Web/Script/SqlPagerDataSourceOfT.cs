/*
 * SQL pager source with a typed parameter object T. Incoming hash parameters are converted with
 * ConvertToType, and a null hash keeps the current object. The parameterless constructor leaves
 * queryParams at default(T) until parameters are set.
 */
namespace Galbenia.Web.Script {
	using System;

	[Serializable]
	public abstract class SqlPagerDataSource<T> : SqlPagerDataSourceBase where T : new() {

		/// <summary>
		/// 参数只有QueryParams
		/// </summary>
		protected T queryParams;

		/// <summary>
		/// 参数只有QueryParams
		/// </summary>
		protected SqlPagerDataSource(string connectionString) : base(connectionString) {
			this.queryParams = new T();
		}

		protected SqlPagerDataSource() : base("") { }

		public override object GetQueryParams() {
			return this.queryParams;
		}

		public T QueryParams {
			get {
				return this.queryParams;
			}
		}

		public override void SetQueryParams(IHashObject queryParams) {
			base.SetQueryParams(queryParams);
			if (queryParams != null) {
				this.queryParams = this.ConvertToType<T>(queryParams);
			}
		}
	}
}
