using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Core.Application.Base.OrderBom.Dto.InDto
{
	#region 子表模型

	/// <summary>
    /// 订单BOM-工序模型；
    /// </summary>
	[Serializable]
	public class OrderBomProcedureInPutDto {
		/// <summary>
		/// Row position from the client grid; it is not virtual and has no documented meaning
		/// beyond that position.
		/// </summary>
		public int __RowIndex { get; set; }
		/// <summary>
		/// Id；
		/// </summary>
		public virtual long Id { get; set; }
		/// <summary>
		/// 订单BOMId；
		/// </summary>
		public virtual int BomId { get; set; }

		/// <summary>
		/// 工序ID；
		/// </summary>
		public virtual int ProcedureID { get; set; }

		/// <summary>
		/// 下一工序ID；
		/// </summary>
		public virtual int NextProcedureID { get; set; }

		/// <summary>
		/// 工作班组ID；
		/// </summary>
		public virtual int WorkGroupID { get; set; }

		/// <summary>
		/// 工作中心ID；
		/// </summary>
		public virtual int WID { get; set; }
		/// <summary>
		/// Name sent alongside WID; only the id is keyed.
		/// </summary>
		public virtual String WFullName { get; set; }

		/// <summary>
		/// 计价方式；
		/// </summary>
		public virtual int PricingType { get; set; }

		/// <summary>
		/// 计件单价；
		/// </summary>
		public virtual decimal Salary { get; set; }

		/// <summary>
		/// 计时单价；
		/// </summary>
		public virtual decimal SalaryHor { get; set; }
		/// <summary>
		/// Same flag as on the output model, which also returns a text form of it.
		/// </summary>
		public virtual bool AllowOverMove { get; set; }

		/// <summary>
		/// 设备ID；
		/// </summary>
		public virtual int EID { get; set; }
		/// <summary>
		/// Name sent alongside EID; only the id is keyed.
		/// </summary>
		public virtual String EFullName { get; set; }

		/// <summary>
		/// 替换设备ID；
		/// </summary>
		public virtual int EquipmentID { get; set; }

		/// <summary>
		/// 排序号；
		/// </summary>
		public virtual int ShowOrder { get; set; }

		/// <summary>
		/// 备注；
		/// </summary>
		public virtual String Remarks { get; set; }
		/// <summary>
		/// Links the uploaded procedure files to this row, while the output model returns FileNames
		/// and FileIds instead.
		/// </summary>
		public virtual string FileGuid { get; set; }
		
	}

	/// <summary>
    /// 订单BOM-副产品模型；
    /// </summary>
	[Serializable]
	public class OrderBomSideProductInPutDto {
		/// <summary>
		/// Row position from the client grid, as on the procedure input model.
		/// </summary>
		public int __RowIndex { get; set; }
		/// <summary>
		/// Id；
		/// </summary>
		public virtual long Id { get; set; }

		/// <summary>
		/// 订单BOMId；
		/// </summary>
		public virtual int BomId { get; set; }

		/// <summary>
		/// 产品ID；
		/// </summary>
		public virtual int PID { get; set; }
		/// <summary>
		/// Name sent alongside PID; note PID here is Pid on the output model.
		/// </summary>
		public virtual String FullName { get; set; }

		/// <summary>
		/// 基本数量；
		/// </summary>
		public virtual decimal Qty { get; set; }

		/// <summary>
		/// 预期分摊比例；
		/// </summary>
		public virtual decimal ShareRate { get; set; }

		/// <summary>
		/// 排序号；
		/// </summary>
		public virtual int ShowOrder { get; set; }

		/// <summary>
		/// 备注；
		/// </summary>
		public virtual String Remarks { get; set; }
		
	}

	#endregion 子表模型

	#region 树形模型

	/// <summary>
    /// 订单BOM-明细模型；
    /// </summary>
	[Serializable]
	[EntityClass(LowerCaseKey=true)]
	[Galbenia.AutoMappers.CreateMapTo(typeof(TelriDor.Web.Manufacture.Core.Domain.Base.OrderBom.Entity.OrderBomTreeEntity))]
	public class OrderBomTreeInPutDto {
		/// <summary>
		/// Row position from the client grid; the AutoMapper map to the tree entity carries it only
		/// if the entity has a member of the same name.
		/// </summary>
		public int __RowIndex { get; set; }
		/// <summary>
		/// Id；
		/// </summary>
		public virtual int Id { get; set; }

		/// <summary>
		/// 订单BOMId；
		/// </summary>
		public virtual int BomId { get; set; }

		/// <summary>
		/// 产品ID；
		/// </summary>
		public virtual int Pid { get; set; }

		/// <summary>
		/// 代码；
		/// </summary>
		public virtual String UserCode { get; set; }

		/// <summary>
		/// 产品；
		/// </summary>
		public virtual String Name { get; set; }

		/// <summary>
		/// 数量；
		/// </summary>
		public virtual decimal Qty { get; set; }

		/// <summary>
		/// 损耗率；
		/// </summary>
		public virtual decimal LossRate { get; set; }

		/// <summary>
		/// 需求数量；
		/// </summary>
		public virtual decimal RequireQty { get; set; }

		/// <summary>
		/// 层次号；
		/// </summary>
		public virtual decimal Level { get; set; }

		/// <summary>
		/// 明细Id；
		/// </summary>
		public virtual int DetailId { get; set; }

		/// <summary>
		/// 父明细Id；
		/// </summary>
		public virtual int ParDetailId { get; set; }

		/// <summary>
		/// 上级分配比例；
		/// </summary>
		public virtual decimal ParRate { get; set; }

		/// <summary>
		/// 来源BOM类型；
		/// </summary>
		public virtual int FromBomType { get; set; }

		/// <summary>
		/// 来源BOMID；
		/// </summary>
		public virtual int FromBomID { get; set; }

		/// <summary>
		/// 来源BOM明细ID；
		/// </summary>
		public virtual int FromBomDetailID { get; set; }

		/// <summary>
		/// 工序ID；
		/// </summary>
		public virtual int ProcedureID { get; set; }

		/// <summary>
		/// 备注；
		/// </summary>
		public virtual string Remark { get; set; } = "";
	}

	#endregion 树形模型

	#region 主表模型

	/// <summary>
    /// 订单BOM模型；
    /// </summary>
	[Serializable]
	[EntityClass(LowerCaseKey=true)]
	[Galbenia.AutoMappers.CreateMapTo(typeof(TelriDor.Web.Manufacture.Core.Domain.Base.OrderBom.Entity.OrderBomEntity))]
	[TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions.Validator(typeof(TelriDor.Web.Manufacture.Core.Application.Base.OrderBom.Dto.Validation.OrderBomIndexValidator))]
	[TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions.Validator(typeof(TelriDor.Web.CommonModules.Validation.UserParam.BomDefineValidator))]
	public class OrderBomInPutDto {
		/// <summary>
		/// BomId；
		/// </summary>
		public virtual int BomId { get; set; }

		/// <summary>
		/// 物料代码；
		/// </summary>
		public virtual string BomCode { get; set; }

		/// <summary>
		/// 产品全称；
		/// </summary>
		public virtual string BomName { get; set; }

		/// <summary>
		/// BOM版本；
		/// </summary>
		public virtual string BomVersion { get; set; }

		/// <summary>
		/// 固定工时；
		/// </summary>
		public virtual decimal FixedTime { get; set; }

		/// <summary>
		/// 备注；
		/// </summary>
		public virtual string Comment { get; set; }

		/// <summary>
		/// 说明；
		/// </summary>
		public virtual string Explain { get; set; }

		/// <summary>
		/// 制单人；
		/// </summary>
		public virtual int Maker { get; set; }

		/// <summary>
		/// 修改人；
		/// </summary>
		public virtual int Reviser { get; set; }

		/// <summary>
		/// 审核人；
		/// </summary>
		public virtual int Auditor { get; set; }
		/// <summary>
		/// Audit fields sent with the bill; SaveOrAudit selects between a plain save and save with
		/// audit.
		/// </summary>
		public virtual bool IfAudit { get; set; }
		public virtual int SaveOrAudit { get; set; }
		/// <summary>
		/// Dates and times travel as strings, so their format is set by the client and parsed
		/// elsewhere; the output model returns BillDate as a DateTime.
		/// </summary>
		public virtual string BillDate { get; set; }
		public virtual string CreateDate { get; set; }
		public virtual string LastUpDateTime { get; set; }
		public virtual string AuditTime { get; set; }
		public virtual string BillTime { get; set; }

		/// <summary>
		/// 来源单据编号ID；
		/// </summary>
		public virtual long OrderBillNumberId { get; set; }

		/// <summary>
		/// 来源单据类型；
		/// </summary>
		public virtual int OrderBillType { get; set; }

		/// <summary>
		/// 来源单据ID；
		/// </summary>
		public virtual int OrderBillId { get; set; }

		/// <summary>
		/// 物料版本库BOMid；
		/// </summary>
		public virtual int FromBomID { get; set; }

		/// <summary>
		/// 物料版本库BOM类型；
		/// </summary>
		public virtual int FromBomType { get; set; }

		/// <summary>
		/// BOM类型；
		/// </summary>
		public virtual int BomType { get; set; } = 1;
		/// <summary>
		/// A single tree row, separate from the TreeData and Details lists.
		/// </summary>
		public virtual OrderBomTreeInPutDto Data { get; set; }

		/// <summary>
		/// 草稿置标记；
		/// </summary>
		public virtual int Status { get; set; }

		/// <summary>
		/// 标记GUID；
		/// </summary>
		public virtual string BaseGuid { get; set; }

		/// <summary>
		/// 生产BOM产品-窗树表数据；
		/// </summary>
		public virtual List<OrderBomTreeInPutDto> TreeData { get; set; }

		/// <summary>
		/// 产出节点；
		/// </summary>
		public virtual bool IfPNodeShowAll { get; set; }

		/// <summary>
		/// 产出预期比例总计；
		/// </summary>
		public virtual decimal ShareRateTotal { get; set; } = 100;

		/// <summary>
		/// 订单BOM草稿库-窗从档；
		/// </summary>
		public virtual List<OrderBomTreeInPutDto> Details { get; set; }

		/// <summary>
		/// 订单BOM草稿库-窗副产品；
		/// </summary>
		public virtual List<OrderBomSideProductInPutDto> SideProducts { get; set; }

		/// <summary>
		/// 订单BOM草稿库-窗工序；
		/// </summary>
		public virtual List<OrderBomProcedureInPutDto> Procedures { get; set; }		
		/// <summary>
		/// Custom field values travel in separate lists for header, details, side products and
		/// procedures, not in the BillDIY_Ud fields the output models return.
		/// </summary>
		public virtual TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillIndexDto UserDefineIndex { get; set; }
		public virtual List<TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto> UserDefineDetail { get; set; }
		public virtual List<TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto> UserDefineSideProducts { get; set; }
		public virtual List<TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto> UserDefineProcedures { get; set; }
        /// <summary>
        /// 工序下达；
        /// </summary>
        public virtual int ProcedureType { get; set; }

        /// <summary>
        /// 树表视图下，下级的子从
        /// </summary>
        public int CheckIndex { get; set; }
    }
    #endregion 主表模型
}
