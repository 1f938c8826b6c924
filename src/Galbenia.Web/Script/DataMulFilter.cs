using System;
using System.Collections.Generic;
using Galbenia.Web.Models;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// A grid's multi-condition filter: its conditions in the order the user joined them.
    /// </summary>
    [Serializable]
    public class DataMulFilter
    {
        public List<DataMulFilterItem> Items { get; set; } = new List<DataMulFilterItem>();
    }
}
