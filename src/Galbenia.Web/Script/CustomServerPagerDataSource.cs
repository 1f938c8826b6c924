/*
 * Base for pager sources that keep their query parameters as a plain hash object and return it
 * through the server-binding interface, whose show-all and server-binding setters do nothing here.
 */
using System;

namespace Galbenia.Web.Script
{
	[Serializable]
    public abstract class CustomServerPagerDataSource : PagerDataSource, IPagerDataSourceServerBinding
    {
		/// <summary>
		/// 只支持HashObject类型的参数
		/// </summary>
		protected IHashObject queryParams = new HashObject();

		public override void SetQueryParams(IHashObject queryParams) {
			base.SetQueryParams(queryParams);
			// A null argument leaves the earlier hash in place, which is the empty one from the
			// field initializer until parameters are first set.
			if (queryParams != null) {
				this.queryParams = queryParams;
			}
		}

		object IPagerDataSourceServerBinding.GetQueryParams() {
			return this.queryParams;
		}

		void IPagerDataSourceServerBinding.SetServerBinding(bool value) {
		}

		void IPagerDataSourceServerBinding.SetShowAll(bool value) {
		}
    }
}
