using System.Collections.Generic;
using Galbenia.Web.Ajax;

using AutoMapper;

using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Reflection;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.LoadBill
{
	/// <summary>
	/// 分单_列表展示(单据详情_加载所需)
	/// </summary>
	[Serializable]
	[EntityClass(LowerCaseKey = true)]
	public class SelfMadeDispatchBillIndex_LoadBillDto : BillBase_IndexModel, INewBillResponse, IBillIndexAgreeOn, IObjectClone {

		// 【SEP:1】1. Start
		/// <summary>
		/// 子表列表
		/// </summary>
		public List<SelfMadeDispatchBillDetail_LoadBillDto> Details { get; set; }
		/// <summary>
		/// Procedure-flow rows for the bill, loaded alongside Details; may be null when no steps
		/// are loaded.
		/// </summary>
		public List<SelfMadeDispatchBillProcedureFlow_LoadBillDto> ProcedureFlows { get; set; }
		/// <summary>
		/// 客户默认值(供应商键值)
		/// </summary>
		public int SID { get; set; }
		/// <summary>
		/// 客户默认值(供应商名称)
		/// </summary>
		public string SFullName { get; set; }

		/// <summary>
		/// 【SEP:1】车间键值
		/// </summary>
		public int WID { get; set; }

		/// <summary>
		/// 【SEP:1】车间名称
		/// </summary>
		public string WFullName { get; set; }

		/// <summary>
		/// 【SEP:1】员工_供应商:Lv.1
		/// </summary>
		public int EID { get; set; }

		/// <summary>
		/// 【SEP:1】员工：Lv.1全称
		/// </summary>
		public string EFullName { get; set; }

		/// <summary>
		/// 【SEP:1】部门
		/// </summary>
		public int DID { get; set; }

		/// <summary>
		/// 【SEP:1】部门全称
		/// </summary>
		public string DFullName { get; set; }

		/// <summary>
		/// 审核
		/// </summary>
		public int IfAudit { get; set; }

		/// <summary>
		/// Auditor holds a user key as int, with AuditorName separate, so the display name is not
		/// derived from this field.
		/// </summary>
		public int Auditor { get; set; }
		/// <summary>
		/// 审核时间
		/// </summary>
		public DateTime? AuditTime { get; set; }

		/// <summary>
		/// 附件列表
		/// </summary>
		public string FileIDList { get; set; }
		/// <summary>
		/// 是否有附件
		/// </summary>
		public bool WithFile { get; set; }
		/// <summary>
		/// 【SEP:1】总数量
		/// </summary>
		public decimal TotalQty { get; set; }
		/// <summary>
		/// 【SEP:1】已交出数量
		/// </summary>
		public decimal HandOverQty { get; set; }

		/// <summary>
		/// 【SEP:1】本工序报废合计（主单位）
		/// </summary>
		public decimal SumScrapQty { get; set; }

		/// <summary>
		/// 【SEP:1】已接收数量
		/// </summary>
		public decimal ReceiveQty { get; set; }

		/// <summary>
		/// 【SEP:1】已验合格数量
		/// </summary>
		public decimal ReachQty { get; set; }
		/// <summary>
		/// 【SEP:1】是否完成
		/// </summary>
		public int IsDone { get; set; }

		/// <summary>
		/// 【SEP:1】是否中止
		/// </summary>
		public int IsStop { get; set; }

		/// <summary>
		/// 是否被投入引用
		/// </summary>
		public int IsHandOver { get; set; }

		/// <summary>
		/// 是否被投入引用
		/// </summary>
		public int IsHandOverRefer { get; set; }

		/// <summary>
		/// 是否被接收单引用
		/// </summary>
		public int HandOverType { get; set; }

		/// <summary>
		/// 制单人名称
		/// </summary>
		public string AuditorName { get; set; }

		/// <summary>
		/// 是否有被工票引用
		/// </summary>
		public bool IsTicketRefer { get; set; }

		/// <summary>
		/// 是否被接收单引用
		/// </summary>
		public bool IsReceiveRefer { get; set; }

		/// <summary>
		/// 是否被质检报检引用
		/// </summary>
		public bool IsPQBillRefer { get; set; }

		/// <summary>
		/// 是否被质检引用
		/// </summary>
		public bool IsQCBillRefer { get; set; }
		/// <summary>
		/// 导入类型 依次是 表头 单据明细 工序跟踪 -1不是导入 其他值在原始单据的定义中
		/// </summary>
		public int ImportType { get; set; } = -999;

		/// <summary>
		/// 草稿状态
		/// </summary>
		public bool Draft { get; set; } = true;

		// 【SEP:1】1. End
		string INewBillResponse.BillCode { get => base.BillCode; set => base.BillCode = value; }
		/// <summary>
		/// Every interface member below is an explicit implementation forwarding to the base-class
		/// property, so both interfaces read and write the same stored BillCode, BillDate, BillType
		/// and BillNumberID.
		/// </summary>
		string INewBillResponse.BillDate { get => base.BillDate; set => base.BillDate = value; }
		BillType INewBillResponse.BillType { get => base.BillType; set => base.BillType = value; }
		long INewBillResponse.BillNumberID { get => base.BillNumberID; set => base.BillNumberID = value; }
		string IBillIndexAgreeOn.BillCode { get => base.BillCode; set => base.BillCode = value; }
		string IBillIndexAgreeOn.BillDate { get => base.BillDate; set => base.BillDate = value; }
		BillType IBillIndexAgreeOn.BillType { get => base.BillType; set => base.BillType = value; }
		long IBillIndexAgreeOn.BillNumberID { get => base.BillNumberID; set => base.BillNumberID = value; }
		/// <summary>
		/// Maker, Reviser and CreateDate are exposed only through IBillIndexAgreeOn and forward to
		/// the base class.
		/// </summary>
		int IBillIndexAgreeOn.Maker { get => base.Maker; set => base.Maker = value; }
		string IBillIndexAgreeOn.MakerName { get => base.MakerName; set => base.MakerName = value; }
		int IBillIndexAgreeOn.Reviser { get => base.Reviser; set => base.Reviser = value; }
		string IBillIndexAgreeOn.ReviserName { get => base.ReviserName; set => base.ReviserName = value; }
		DateTime IBillIndexAgreeOn.CreateDate { get => base.CreateDate; set => base.CreateDate = value; }

		/// <summary>
		/// 部门条码类型
		/// </summary>
		public int GridType { get; set; }
	}


	/// <summary>
	/// 自制分单APP传值
	/// </summary>
	public class SelfMadeDispatchOrderIndex_LoadBillDtoToApp : SelfMadeDispatchBillIndex_LoadBillDto
	{
		/// <summary>
		/// 自制分单APP传值
		/// </summary>
		public SelfMadeDispatchOrderIndex_LoadBillDtoToApp(SelfMadeDispatchBillIndex_LoadBillDto parent)
		{
			// Copies every public property of parent onto this instance by name and type through
			// reflection, which lets the app DTO start from a loaded index DTO without listing
			// fields.
			foreach (PropertyInfo source in parent.GetType().GetProperties())
			{
				// GetProperty with the property type only matches a target of exactly that type,
				// so a same-named property of a different type is skipped.
				PropertyInfo target = this.GetType().GetProperty(source.Name, source.PropertyType);
				// Null values are not copied, so a property left null on parent keeps this
				// instance's initializer value; for example, ImportType stays -999 and Draft stays
				// true unless parent supplies a value.
				object value = source.GetValue(parent);
				if (target != null && value != null && target.CanWrite)
				{
					// Properties without a setter, such as get-only members, are skipped by the
					// CanWrite check rather than throwing.
					target.SetValue(this, value);
				}
			}
		}
		/// <summary>
		/// These three lists exist only on the app DTO, so the reflection copy from the parent
		/// never fills them; they stay null until set separately.
		/// </summary>
		public List<SelfMadeTicketDetailToApp> ticketDetails { get; set; }
		public List<SelfMadeHandOverDetailToApp> handoverDetails { get; set; }
		public List<SelfMadeReceiveBillToApp> receiveDetails { get; set; }
	}
}
