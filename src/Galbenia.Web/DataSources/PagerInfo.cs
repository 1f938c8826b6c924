using Galbenia.Web.Script;

namespace Galbenia.Web.DataSources
{
    /// <summary>
    /// One request of a grid for a page of its data. The data source is the one the user's pager
    /// left in the cache (PagerID under UID), else a new one of the registered ProviderName; it
    /// gets the grid's parameters, state, orders and filter, answers, and is cached again.
    /// </summary>
    public class PagerInfo
    {
        private readonly PagerArgs args;

        public PagerInfo(PagerArgs args)
        {
            this.args = args;
        }

        /// <summary>
        /// Returns { itemCount, itemList } for the rows first .. first+count-1.
        /// </summary>
        public object GetPagerData(IHashObject queryParams, DataOrder[] orders, DataFilter filter, object state, int first, int count)
        {
            this.args.Validay();
            var cache = Settings.CacheProvider;
            var dataSource = cache?.Get(this.args.UID, this.args.PagerID) as IPagerDataSource;
            if (dataSource == null)
            {
                if (string.IsNullOrEmpty(this.args.ProviderName))
                    throw new ScriptTagException("分页数据已失效，请刷新页面");
                dataSource = PagerFactory.Get(this.args.ProviderName);
                if (dataSource == null)
                    throw new ScriptTagException("找不到数据源 " + this.args.ProviderName);
            }
            dataSource.PagerId = this.args.PagerID;
            dataSource.UserIdentifier = this.args.UID;
            dataSource.GridExpandInfoId = this.args.GridExpandInfoId;
            dataSource.ShowBaseInfoExpand = this.args.ShowBaseInfoExpand;
            dataSource.HasReportFormula = this.args.HasReportFormula;
            if (this.args.ColumnData != null && this.args.ColumnData.Count > 0)
                dataSource.ColumnData = this.args.ColumnData;

            var pager = dataSource as PagerDataSource;
            if (pager != null)
            {
                if (queryParams != null)
                    pager.SetQueryParams(queryParams);
                pager.SetOrders(orders);
                pager.SetFilter(filter, null);
            }
            state = state ?? this.args.State;
            if (state != null && dataSource is IPagerDataState stateful)
                stateful.SetState(state);

            var result = new HashObject();
            result["itemCount"] = dataSource.GetItemCount();
            result["itemList"] = dataSource.GetItemList(first, count);
            cache?.Add(this.args.UID, this.args.PagerID, dataSource);
            return result;
        }
    }
}
