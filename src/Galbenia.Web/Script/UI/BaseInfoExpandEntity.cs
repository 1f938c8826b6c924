using System;
using System.Collections.Generic;
using System.Web;

namespace Galbenia.Web.Script.UI
{
    public class BaseInfoExpandEntity
    {
        public int PrimaryKey { get; set; }

        public string TableName { get; set; } = "";

        /// <summary>
        /// Initialized to an empty list so callers can add fields without a null check.
        /// </summary>
        public List<DataField> DataField { get; set; } = new List<DataField>();
    }

    public class DataField
    {
        public string datafield { get; set; }

        /// <summary>
        /// 文本数据
        /// </summary>
        public string datatype = "System.String";

        /// <summary>
        /// 权限项: empty, or the OperatorLimit code that must be granted to see the value
        /// </summary>
        public string Limit { get; set; } = "";
    }
}
