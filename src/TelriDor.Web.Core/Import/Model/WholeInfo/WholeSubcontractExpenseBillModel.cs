using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    /// <summary>
    /// 委外加工实体表体
    /// </summary>
    [Serializable]
    public class WholeSubcontractExpenseBillModel : WholeUserDefineBill
    {
        /// <summary>
        /// Links the row back to its position in the sheet so that errors can be reported against
        /// it.
        /// </summary>
        public int RowId { get; set; }

        /// <summary>
        /// Fee type text from the sheet; FeeType holds the id matched to it.
        /// </summary>
        public string FeeTypeInfo { get; set; }

        /// <summary>
        /// 费用类型
        /// </summary>
        public int FeeType { get; set; }

        /// <summary>
        /// 项目
        /// </summary>
        public string AtemInfo { get; set; }

        /// <summary>
        /// Both totals are nullable, so a missing amount stays distinct from zero.
        /// </summary>
        public decimal? NTotal { get; set; }

        public decimal? Total { get; set; }

        public string Remarks { get; set; }

        /// <summary>
        /// Account id for this row.
        /// </summary>
        public int AId { get; set; }

        /// <summary>
        /// 工序档案编码
        /// </summary>
        public string VipCode { get; set; }

        /// <summary>
        /// 工序档案密码
        /// </summary>
        public string VipPassword { get; set; }

        /// <summary>
        /// 工序档案ID
        /// </summary>
        public int VipId { get; set; }

		/// <summary>
		/// 自定义有效性
		/// </summary>
		public int? BillDIY_Ud26 { get; set; }

		/// <summary>
		/// 自定义有效性
		/// </summary>
		public int? BillDIY_Ud27 { get; set; }

		/// <summary>
		/// 自定义有效性
		/// </summary>
		public int? BillDIY_Ud28 { get; set; }

		/// <summary>
		/// 自定义有效性
		/// </summary>
		public int? BillDIY_Ud29 { get; set; }

		/// <summary>
		/// 自定义有效性
		/// </summary>
		public int? BillDIY_Ud30 { get; set; }

		/// <summary>
		/// 自定义有效性
		/// </summary>
		public int? BillDIY_Ud31 { get; set; }
	}
}
