using System;
using System.Collections.Generic;
using System.Data;

namespace Ac.Model.Report
{
    /// <summary>
    /// 分部收益表Dto
    /// </summary>
    [Serializable]
    public class DepartmentalIncomeStatementDto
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
