using Ac.Model.Attr;
using Ac.Model.System.Excel;
using Ac.Model.System.Excel.Entity;
using System;

namespace Ac.Model.System.ExcelNew.Entity
{
    /// <summary>
    /// 凭证导入实体类
    /// </summary>
    [Serializable]
    public class Ac_Bill_Voucher_Import_Dto : ImportExportBase
	{
		/// <summary>
		/// 凭证日期
		/// </summary>
		[Column("凭证日期", required: true)]
		public string BillDate { get; set; } = string.Empty;

		/// <summary>
		/// 凭证字
		/// </summary>
		[Column("凭证字", required: true)]
		public string Type { get; set; } = string.Empty;

		/// <summary>
		/// 字号
		/// </summary>
		[Column("凭证号", required: true)]
		public string VoucherNo { get; set; } = string.Empty;

		/// <summary>
		/// 附件数
		/// </summary>
		[Column("附件数", TextAlign.Left)]
		public string AttachCount { get; set; } = string.Empty;

		/// <summary>
		/// 备注
		/// </summary>
		[Column("备注", TextAlign.Left)]
		public string Comment { get; set; } = string.Empty;

		/// <summary>
		/// 摘要
		/// </summary>
		[Column("摘要", TextAlign.Left, Area = 1)]
		public string CommentDetail { get; set; } = string.Empty;

		/// <summary>
		/// 科目编号
		/// </summary>
		[Column("科目编号", required: true, Area = 1)]
		public string AUserCode { get; set; } = string.Empty;

		/// <summary>
		/// 币种编号
		/// </summary>
		[Column("币种编号", TextAlign.Left, Area = 1)]
		public string CUserCode { get; set; } = string.Empty;

		/// <summary>
		/// 汇率
		/// </summary>
		[Column("汇率", TextAlign.Left, Area = 1)]
		public string Rate { get; set; } = string.Empty;

		/// <summary>
		/// 原币金额
		/// </summary>
		[Column("原币金额", TextAlign.Left, Area = 1)]
		public string Total { get; set; } = string.Empty;

		/// <summary>
		/// 本币借方
		/// </summary>
		[Column("本币借方", TextAlign.Left, Area = 1, RequiredCondition = true)]
		public string BorrowTotal { get; set; } = string.Empty;

		/// <summary>
		/// 本币贷方
		/// </summary>
		[Column("本币贷方", TextAlign.Left, Area = 1, RequiredCondition = true)]
		public string LoanTotal { get; set; } = string.Empty;



		/// <summary>
		/// 往来单位编号
		/// </summary>
		[Column("往来单位编号", TextAlign.Left, Area = 1)]
		public string BUserCode { get; set; } = string.Empty;

		/// <summary>
		/// 职员编号
		/// </summary>
		[Column("职员编号", TextAlign.Left, Area = 1)]
		public string EUserCode { get; set; } = string.Empty;

		/// <summary>
		/// 部门编号
		/// </summary>
		[Column("部门编号", TextAlign.Left, Area = 1)]
		public string DUserCode { get; set; } = string.Empty;

		/// <summary>
		/// 商品编号
		/// </summary>
		[Column("商品编号", TextAlign.Left, Area = 1)]
		public string PUserCode { get; set; } = string.Empty;

		/// <summary>
		/// 数量
		/// </summary>
		[Column("数量", TextAlign.Left, Area = 1)]
		public string Qty { get; set; } = string.Empty;

		/// <summary>
		/// 单价
		/// </summary>
		[Column("单价", TextAlign.Left, Area = 1)]
		public string Price { get; set; } = string.Empty;

	}
}
