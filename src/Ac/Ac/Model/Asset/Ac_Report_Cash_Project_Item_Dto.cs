using System;
using Ac.Model.Asset;

namespace Ac.Model.Asset
{
    /// <summary>
    /// 1466-项目计划收支Ac_Report_Cash_Project_Item_Dto
    /// </summary>
    [Serializable]
    public class Ac_Report_Cash_Project_Item_Dto
    {
        public Ac_Report_Cash_Project_Item_Dto()
        {
            // Starting UserCode empty keeps the Dto from carrying null into the Db type's code
            // column.
            this.UserCode = string.Empty;
        }

        /// <summary>
        /// Field for field, this Dto mirrors the Item Db type plus Id.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// mid
        /// </summary>
        public long Mid { get; set; }

        public int Sid { get; set; }

        /// <summary>
        /// true 借方 false 贷方
        /// </summary>
        public bool Direction { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 科目编号
        /// </summary>
        public int Aid { get; set; }
    }

}
