/*
 * Generic pager data source that converts the incoming hash object into a typed T through the base
 * ConvertToType and returns that typed object from GetQueryParams.
 */
using System;

using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;

namespace Galbenia.Dress
{
    [Serializable]
    public class DressDbPagerDataSource<T> : DressDbPagerDataSourceBase  where T:new()
    {
        #region 构造函数
        public DressDbPagerDataSource(string connectionString)
			: base(connectionString)
		{
            // default(T) is null only for reference types, which then get a fresh instance; value
            // types keep their default.
            queryParams =  default(T) == null ? new T() : default(T);
        }
		#endregion

		#region 查询集
        protected T queryParams;
        public override object GetQueryParams()
        {
            return this.queryParams;
        }
        public override void SetQueryParams(IHashObject queryParams)
        {
            base.SetQueryParams(queryParams);
            this.queryParams = base.ConvertToType<T>(queryParams);
        }
		#endregion
    }
}
