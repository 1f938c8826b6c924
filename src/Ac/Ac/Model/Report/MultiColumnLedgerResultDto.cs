using Ac.Model.Enum.Bill;
using System;
using System.Collections.Generic;
using System.Data;

namespace Ac.Model.Report
{
    /// <summary>
    /// 多栏账Dto
    /// </summary>
    [Serializable]
    public class MultiColumnLedgerResultDto
    {
        /// <summary>
        /// 列属性
        /// </summary>
        public Dictionary<string, string> Columns { get; set; }
        /// <summary>
        /// 数据
        /// </summary>
        public DataTable Data { get; set; }
    }
}
