using System;
using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// The data of a chart page: its series, which DoRefresh fills through ClearItems and AddItem.
    /// </summary>
    [Serializable]
    public abstract class ChartDataSource
    {
        public List<ChartItem> Items { get; } = new List<ChartItem>();

        protected abstract void DoRefresh();

        protected void ClearItems()
        {
            Items.Clear();
        }

        protected ChartItem AddItem(string name)
        {
            var item = new ChartItem(name);
            Items.Add(item);
            return item;
        }
    }
}
