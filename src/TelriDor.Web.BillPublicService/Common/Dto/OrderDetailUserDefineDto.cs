/*
 * Holds one line's user-defined column values plus its InOrOut value, with no logic; OrderBillDto
 * gathers these in OrderDetailUserDefineDetails. Each member matches OrderDetailDto's property of
 * the same name in type. There is no key field, so nothing inside an instance ties it to a detail
 * row.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /// <summary>
    /// Dto for  订单明细自定义字段提交集合
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class OrderDetailUserDefineDto
	{

        #region 出入方向 1:入, -1:出
        /// <summary>
        /// A new instance holds 0, which matches neither listed direction, until InOrOut is set.
        /// </summary>
        public int InOrOut { get; set; }
        #endregion

        #region DIYColumn

        public string BillDIY_Ud1 { get; set; }

		public string BillDIY_Ud2 { get; set; }

		public string BillDIY_Ud3 { get; set; }

		public string BillDIY_Ud4 { get; set; }

		public string BillDIY_Ud5 { get; set; }

		public string BillDIY_Ud6 { get; set; }	

		public string BillDIY_Ud7 { get; set; }	

		public string BillDIY_Ud8 { get; set; }	

		public string BillDIY_Ud9 { get; set; }	

		public string BillDIY_Ud10 { get; set; }	

		public string BillDIY_Ud11 { get; set; }	

		public string BillDIY_Ud12 { get; set; }	

		public string BillDIY_Ud13 { get; set; }	

		public string BillDIY_Ud14 { get; set; }	

		public string BillDIY_Ud15 { get; set; }	

		/// <summary>
		/// Ud16–Ud25 are nullable decimals, so null can mark a value that was never sent.
		/// </summary>
		public decimal? BillDIY_Ud16 { get; set; }	

		public decimal? BillDIY_Ud17 { get; set; }	

		public decimal? BillDIY_Ud18 { get; set; }	

		public decimal? BillDIY_Ud19 { get; set; }	

		public decimal? BillDIY_Ud20 { get; set; }	

		public decimal? BillDIY_Ud21 { get; set; }	

		public decimal? BillDIY_Ud22 { get; set; }	

		public decimal? BillDIY_Ud23 { get; set; }	

		public decimal? BillDIY_Ud24 { get; set; }	

		public decimal? BillDIY_Ud25 { get; set; }	

		/// <summary>
		/// Ud26–Ud31 are ints, so an omitted value and an explicit 0 both read 0.
		/// </summary>
		public int BillDIY_Ud26 { get; set; }	

		public int BillDIY_Ud27 { get; set; }	

		public int BillDIY_Ud28 { get; set; }	

		public int BillDIY_Ud29 { get; set; }	

		public int BillDIY_Ud30 { get; set; }	

		public int BillDIY_Ud31 { get; set; }	

		public string BillDIY_Ud32 { get; set; }	

		#endregion
	}
}
