using Ac.Model.Enum.Report;
using SqlSugar;
using System;

namespace Ac.Model.Report.Template
{
    /// <summary>
    /// 资产负债表历史版本模型
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Report_Balance_Sheet_History")]
    public class Ac_Report_Balance_Sheet_History_Db
    {
        /// <summary>
        /// The constructor and the property initializers both set the item names to empty, so they
        /// are never null after construction.
        /// </summary>
        public Ac_Report_Balance_Sheet_History_Db()
        {
            ItemName1 = string.Empty;
            ItemName2 = string.Empty;
        }

        /// <summary>
        /// 英文主键
        /// </summary>
        public Int64 Mid { get; set; }

        /// <summary>
        /// 账套Id
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 年
        /// </summary>
        public Int16 FYear { get; set; }

        /// <summary>
        /// 会计月
        /// </summary>
        public byte FMonth { get; set; }

        /// <summary>
        /// 行次1
        /// </summary>
        public Int16 LineNumber1 { get; set; }

        /// <summary>
        /// 期初结转金额1
        /// </summary>
        public decimal BeginTotal1 { get; set; }

        /// <summary>
        /// 期末结转金额1
        /// </summary>
        public decimal EndTotal1 { get; set; }

        /// <summary>
        /// 行次2
        /// </summary>
        public Int16 LineNumber2 { get; set; }

        /// <summary>
        /// 期初结转金额2
        /// </summary>
        public decimal BeginTotal2 { get; set; }

        /// <summary>
        /// 期末结转金额2
        /// </summary>
        public decimal EndTotal2 { get; set; }



        /// <summary>
        /// 科目 1
        /// </summary>
        public string ItemName1 { get; set; } = string.Empty;

        /// <summary>
        /// 科目 2
        /// </summary>
        public string ItemName2 { get; set; } = string.Empty;

    }
}
