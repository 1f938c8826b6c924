using System;
using Ac.Model.Enum;
using Ac.Model.Asset;

namespace Ac.Model.Asset
{
    /// <summary>
    /// 1466-项目计划收支Ac_Report_Cash_Project_Index_Dto
    /// </summary>
    [Serializable]
    public class Ac_Report_Cash_Project_Index_Dto
    {
        /// <summary>
        /// 借方科目名称
        /// </summary>
        public string BorrowFullName { get; set; } = string.Empty;

        /// <summary>
        /// 贷方科目名称
        /// </summary>
        public string LoanFullName { get; set; } = string.Empty;

        /// <summary>
        /// 借方科目
        /// </summary>
        public string BorrowAid { get; set; } = string.Empty;

        /// <summary>
        /// 贷方科目
        /// </summary>
        public string LoanAid { get; set; } = string.Empty;

        /// <summary>
        /// The constructor only fills UserCode, FullName and Comment; CreateDate is not stamped
        /// here as it is in the Db type, so it stays DateTime.MinValue until set.
        /// </summary>
        public Ac_Report_Cash_Project_Index_Dto()
        {
     
			this.UserCode = string.Empty;
			this.FullName = string.Empty;
			this.Comment = string.Empty;
        }

        /// <summary>
        /// The four account fields above are strings with empty defaults and have no column in the
        /// Db type; they only serve the screen.
        /// </summary>
        public long Id { get; set; }

        public int Sid { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// true 借方 false 贷方
        /// </summary>
        public bool Direction { get; set; }

        /// <summary>
        /// 累计
        /// </summary>
        public decimal AccumulateTotal { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 创建还是修改
        /// </summary>
        public OperationType OperationType { get; set; }
    }

}
