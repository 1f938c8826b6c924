using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Core;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCRejectBill.Domain
{
	/// <summary>
	/// 单据提交索引实体
	/// </summary>
	[TableMapper("Bill_BuyPQIndex")]
	public class BuyQCRejectBillEntity : IEntity, IModel
	{
		#region Property

		/// <summary>
		/// 单据编号
		/// </summary>
		[ColumnMapper(IsIdentity = true)]
		public long BillNumberID { get; set; }

		/// <summary>
		/// 单据日期
		/// </summary>
		public string BillDate { get; set; }

		/// <summary>
		/// 单据代号
		/// </summary>
		public string BillCode { get; set; }

		/// <summary>
		/// 单据类型
		/// </summary>
		public BillType BillType { get; set; }

		/// <summary>
		/// 备注
		/// </summary>
		public string Comment { get; set; }

		/// <summary>
		/// 门店编号
		/// </summary>
		public int SID { get; set; }

		/// <summary>
		/// 部门编号
		/// </summary>
		public int DID { get; set; }

		/// <summary>
		/// 员工编号
		/// </summary>
		public int EID { get; set; }

		/// <summary>
		/// 制单人编号
		/// </summary>
		public int Maker { get; set; }

		/// <summary>
		/// 审核人编号
		/// </summary>
		public int Reviser { get; set; }

		/// <summary>
		/// 创建日期
		/// </summary>
		public DateTime CreateDate { get; set; }

		/// <summary>
		/// 交易单位编号
		/// </summary>
		public int DealBID { get; set; }

		/// <summary>
		/// 说明
		/// </summary>
		public string Explain { get; set; }

		/// <summary>
		/// 单据实际交易时间
		/// </summary>
		public DateTime BillTime { get; set; }

		/// <summary>
		/// 最后修改时间
		/// </summary>
		public DateTime? LastUpdateTime { get; set; }

		/// <summary>
		/// 是否草稿
		/// </summary>
		public bool Draft { get; set; }

		/// <summary>
		/// 审核状态 0-未审核，1-审核中，2-已审核，3-已拒绝 
		/// </summary>
		public int IfAudit { get; set; }

		/// <summary>
		/// 审核人
		/// </summary>
		public int Auditor { get; set; }

		/// <summary>
		/// 最后审核时间
		/// </summary>
		public DateTime? CheckTime { get; set; }

		/// <summary>
		/// 单据导入导出的类型   默认-999为其他业务，-1-草稿列表导入，2-订单转格式导入，-3-格式Excel发起导入,3-格式Excel修改导入，
		/// </summary>
		public int ImportType { get; set; } = -999;

		/// <summary>
		/// 总数量
		/// </summary>
		public decimal TotalQty { get; set; }

		/// <summary>
		/// 是否被下游订单引用
		/// </summary>
		public bool IsBillRefer { get; set; }

		/// <summary>
		/// 是否被下游单据引用
		/// </summary>
		public bool IsRejectBillRefer { get; set; }

		/// <summary>
		/// 附件uuids 多个附件以,隔开
		/// </summary>
		[ColumnMapper(IsIgnored = true)]
		public string FileIDList { get; set; }

		/// <summary>
		/// 单据明细集合对象
		/// </summary>
		[ColumnMapper(IsIgnored = true)]
		public List<BuyQCRejectBillDetailEntity> Details { get; set; }

		/// <summary>
		/// 单据自定义头
		/// </summary>
		[ColumnMapper(IsIgnored = true)]
		public UserDefineBillIndexEntity UserDefineIndex { get; set; }

		/// <summary>
		/// 单据自定义体
		/// </summary>
		[ColumnMapper(IsIgnored = true)]
		public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
		#endregion
	}

	/// <summary>
	/// 单据提交实体
	/// </summary>
	[TableMapper("Bill_BuyQCRejectBill")]
	public class BuyQCRejectBillDetailEntity
	{
		/// <summary>
		/// 单据详细编号
		/// </summary>
		[ColumnMapper(IsIdentity = true)]
		public int ID { get; set; }

		/// <summary>
		/// Not mapped to a column, so it is never stored and only exists on the submitted line. The
		/// validator reports errors as row __RowIndex + 1, so it is treated as a zero-based
		/// position: 0 shows as row 1 and 4 as row 5. It must be set by the caller for each line
		/// before validation. If every line keeps the default 0, every message names row 1 and the
		/// wrong line gets flagged. Each line is matched to its failed-inspection record by
		/// FromBillNumberID, FromBillType and FromFailBillID together, and its Qty must equal that
		/// record's Qty exactly. Otherwise the save is refused with the message naming this row.
		/// </summary>
		[ColumnMapper(IsIgnored = true)]
		public int __RowIndex { get; set; }
	

		/// <summary>
		/// 单号
		/// </summary>
		public long BillNumberID { get; set; }

		/// <summary>
		/// 单据类型
		/// </summary>
		public BillType BillType { get; set; }

		/// <summary>
		/// 引用来源单据单号
		/// </summary>
		public long FromBillNumberID { get; set; }

		/// <summary>
		/// 引用来源单据编号ID
		/// </summary>
		public long FromBillID { get; set; }

		/// <summary>
		/// 引用来源单据类型
		/// </summary>
		public BillType FromBillType { get; set; }


		/// <summary>
		/// 备注
		/// </summary>
		public string Remarks { get; set; }
		/// <summary>
		/// 采购质检单ID
		/// </summary>
		public long FromFailBillID { get; set; }

		/// <summary>
		/// 数量
		/// </summary>
		public decimal Qty { get; set; }
		/// <summary>
		/// 零数
		/// </summary>
		public decimal FloatQty { get; set; }
		/// <summary>
		/// 订单回写数量
		/// </summary>
		public decimal OrderReachQty { get; set; }

		/// <summary>
		/// 订单回写零数
		/// </summary>
		public decimal OrderReachFloatQty { get; set; }
		/// <summary>
		/// 显示顺序
		/// </summary>
		public int ShowOrder { get; set; }

		/// <summary>
		/// 是否被下游订单引用
		/// </summary>
		[ColumnMapper(ColumnName = "IsBillRefer", ColumnDataType = "BIT", ColumnDescription = "是否被下游订单引用")]
		public bool IsBillRefer { get; set; }
	}
}
