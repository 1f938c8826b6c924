using System;
using Ac.Model.Asset;
using SqlSugar;

namespace Ac.Model.Asset
{
    /// <summary>
    /// 1466-项目计划收支Ac_Report_Cash_Project_Item_Db
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Report_Cash_Project_Item")]
    public class Ac_Report_Cash_Project_Item_Db : BaseDb
    {
        /// <summary>
        /// 1466-项目计划收支Ac_Report_Cash_Project_Item_Db
        /// </summary>
        public Ac_Report_Cash_Project_Item_Db()
        {           
            // Only UserCode starts empty; the numeric fields default to zero and Direction to
            // false, which reads as credit.
            this.UserCode = string.Empty; 
        }


        /// <summary>
        /// mid
        /// </summary>
        public long Mid { get; set; }

        /// <summary>
        /// Mid holds the Index record's id; Type and Aid have no range check here.
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// true 借方 false 贷方
        /// </summary>
        public bool Direction { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 科目编号
        /// </summary>
        public int Aid { get; set; }
    }
}
