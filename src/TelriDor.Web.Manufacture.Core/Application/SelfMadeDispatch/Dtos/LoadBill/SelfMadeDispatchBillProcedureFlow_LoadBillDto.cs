using System;
using System.ComponentModel.DataAnnotations;

using Galbenia.Web.Ajax;

using AutoMapper;

using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.LoadBill
{
	/// <summary>
	/// 分单工序列表(单据详情_加载所需)
	/// </summary>
	public class SelfMadeDispatchBillProcedureFlow_LoadBillDto : BillBase_DetailsModel,
		IBillDetailsIDAgreeOn,
		IPtypeEntityAgreeOn_Int {

		/// <summary>
		/// 编码
		/// </summary>
		public string UserCode { get; set; }

		/// <summary>
		/// 名称
		/// </summary>
		public string FullName { get; set; }

		// 【SEP:1】1. Start 访问基类公共属性
		/// <summary>
		/// 【SEP:1】访问单据ID
		/// </summary>
		public int BillType { get; set; }

		/// <summary>
		/// 【SEP:1】自制处理员工键值
		/// </summary>
		/// <remarks>
		/// 车间默认值
		/// 在自制任务单时用派工类型覆盖了
		/// </remarks>
		public int SID { get; set; }

		/// <summary>
		/// 【SEP:1】物料键值
		/// </summary>
		public int PID { get; set; }
		/// <summary>
		/// 物料编码
		/// </summary>
		public string PUserCode { get; set; }
		/// <summary>
		/// 物料名称
		/// </summary>
		public string PFullName { get; set; }
		/// <summary>
		/// 关联的生产单属性行ID(EdmType_ID)
		/// </summary>
		public int RelativeProductRowID { get; set; }
		// 【SEP:1】1. End

		/// <summary>
		/// 车间键值
		/// </summary>
		public int WID { get; set; }
		/// <summary>
		/// 车间名称
		/// </summary>
		public string WFullName { get; set; }
		/// <summary>
		/// 员工键值
		/// </summary>
		public int EID { get; set; }

		/// <summary>
		/// 员工名称
		/// </summary>
		public string EFullname { get; set; }

		/// <summary>
		/// 班组键值
		/// </summary>
		public int WorkGroupID { get; set; }

		/// <summary>
		/// 班组名称
		/// </summary>
		public string WorkGroupFullName { get; set; }

		#region 设备
		/// <summary>
		/// 设备键值
		/// </summary>
		public int EquipmentID { get; set; }
		/// <summary>
		/// 设备名称
		/// </summary>
		public string EqFullName { get; set; }
		#endregion

		#region 工序
		/// <summary>
		/// 本工序键值
		/// </summary>
		public int ProcedureID { get; set; }
		#endregion

		#region 工序流向工序

		/// <summary>
		/// 下一道工序键值
		/// </summary>
		public int NextProcedureID { get; set; }
		#endregion


		#region 工序流向员工

		/// <summary>
		/// 下一道员工编码
		/// </summary>
		public string NextUserCode { get; set; }
		/// <summary>
		/// 下一道员工姓名
		/// </summary>
		public string NextFullName { get; set; }

		#endregion
		// 【SEP:1】1. End
		/// <summary>
		/// 开始日期
		/// </summary>
		public DateTime? StartDate { get; set; }
		/// <summary>
		/// 结束日期
		/// </summary>
		public DateTime? EndDate { get; set; }

		/// <summary>
		/// 工价
		/// </summary>
		public decimal Salary { get; set; }

		/// <summary>
		/// 定额工价
		/// </summary>
		public decimal SalaryHor { get; set; }

		/// <summary>
		/// 已交出数量
		/// </summary>
		public decimal HandOverQty { get; set; }

		/// <summary>
		/// 报工数量
		/// </summary>
		public decimal ReportQty { get; set; }

		/// <summary>
		/// 数量
		/// </summary>
		public decimal Qty { get; set; }

		/// <summary>
		/// 合格数量
		/// </summary>
		public decimal QualifiedQty { get; set; }

		/// <summary>
		/// 本工序自制报废数量
		/// </summary>
		public decimal SelfMadeScrapQty { get; set; }

		/// <summary>
		/// 本工序材料报废数量
		/// </summary>
		public decimal MaterialScrapQty { get; set; }

		/// <summary>
		/// 让步接收数量
		/// </summary>
		public decimal ConcessionQty { get; set; }

		/// <summary>
		/// 本工序报废合计
		/// </summary>
		public decimal SumScrapQty { get; set; }

		/// <summary>
		/// 备注
		/// </summary>
		public string Remarks { get; set; }

		/// <summary>
		/// 工序来源
		/// </summary>
		public string ProcedureSource { get; set; }

		/// <summary>
		/// 计件方式
		/// </summary>
		public int PricingType { get; set; }

		/// <summary>
		/// 允许超移
		/// </summary>
		public bool AllowOverMove { get; set; }
		/// <summary>
		/// 允许超移
		/// </summary>
		public string AllowOverMoveStr { get; set; }

		/// <summary>
		/// 已引用
		/// </summary>
		public bool IsRefer { get; set; }

		/// <summary>
		/// 有引用工票
		/// </summary>
		public bool IsTicketRefer { get; set; }

		/// <summary>
		/// 是否完成
		/// </summary>
		public bool IsDone { get; set; }

		/// <summary>
		/// 有引用接收
		/// </summary>
		public bool IsReceiveRefer { get; set; }

		/// <summary>
		/// 有引用投入
		/// </summary>
		public bool IsHandOverRefer { get; set; }

		/// <summary>
		/// 是否中止
		/// </summary>
		public bool IsStop { get; set; }

		/// <summary>
		/// 投入状态
		/// </summary>
		public int HandOverState { get; set; }

		/// <summary>
		/// 任务单ID
		/// </summary>
		public long FromBillNumberID { get; set; }
		/// <summary>
		/// 任务单明细ID
		/// </summary>
		public int FromBillID { get; set; }
		/// <summary>
		/// 任务单类型
		/// </summary>
		public int FromBillType { get; set; }
		/// <summary>
		/// 本工序接收数量
		/// </summary>
		public decimal ReceiveQty { get; set; }
	}
}
