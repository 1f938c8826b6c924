/*
 * Pager data source that takes query parameters as a hash object, passes them to the base class,
 * then keeps that same object and returns it unconverted from GetQueryParams; it stays null until
 * SetQueryParams is called.
 */
using System;

using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;

namespace Galbenia.Dress
{
    [Serializable]
    public class DressDbPagerDataSource : DressDbPagerDataSourceBase
    {
        #region 构造函数
        public DressDbPagerDataSource(string connectionString)
			: base(connectionString)
		{
		}
		#endregion



        #region 查询集
        protected IHashObject queryParams;
        public override object GetQueryParams()
        {
            return this.queryParams;
        }
        public override void SetQueryParams(IHashObject queryParams)
        {
            base.SetQueryParams(queryParams);
            this.queryParams = queryParams;
        }
		#endregion
    }
}
