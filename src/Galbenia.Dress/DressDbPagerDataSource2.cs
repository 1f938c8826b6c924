/*
 * Pager data source for the size grid that turns the query parameters into an instance of T,
 * replacing it on each SetQueryParams.
 */
using System;

using Galbenia.Web.Script;

namespace Galbenia.Dress
{
    [Serializable]
    public class DressDbPagerDataSource2<T> : Dress2DbPagerDataSourceBase where T : new()
    {
        /// <summary>
        /// Starts as new T(), so GetQueryParams returns a default instance before any parameters
        /// are set.
        /// </summary>
        private T queryParams = new T();

        public DressDbPagerDataSource2(string connectionString)
			: base(connectionString)
        {}

        public override object GetQueryParams()
        {
            return this.queryParams;
        }

        public override void SetQueryParams(IHashObject queryParams)
        {
            base.SetQueryParams(queryParams);

            this.queryParams = base.ConvertToType<T>(queryParams);
        }
    }
}
