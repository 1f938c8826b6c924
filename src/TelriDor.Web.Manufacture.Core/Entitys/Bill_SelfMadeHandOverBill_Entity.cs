#region NameSpaceReferenceList
using TelriDor;
using System;
using System.Collections.Generic;
using JalviTec.ORM;
#endregion

namespace TelriDor.Web.Manufacture.Core.Entitys
{
     /// <summary>
     /// 自制件/委外件报工单明细
     /// 向生产实体（Bill_SelfMadeHandOverBill_Entity）</summary>
     [TableMapper("Bill_SelfMadeHandOverBill")]
     [Serializable]
     public class Bill_SelfMadeHandOverBill_Entity : IEntity
     {
         /// <summary>构造函数</summary>
         public Bill_SelfMadeHandOverBill_Entity()
         {
         }

         #region Attributes
         ///<summary>流水编号</summary>
         public long BillNumberID { get; set; }
         ///<summary>单据类型</summary>
         public int BillType { get; set; }
         ///<summary>单据明细内码</summary>
         [ColumnMapper(IsIdentity   = true, IsPrimaryKey = true)] public int ID { get; set; }
         ///<summary>供应商</summary>
         public int SID { get; set; }
         ///<summary>生产批号</summary>
         public int PID { get; set; }
         ///<summary>BOM内码</summary>
         public int BID { get; set; }
         ///<summary>仓库</summary>
         public int WID { get; set; }
         ///<summary>转入仓库</summary>
         public int NextWID { get; set; }
         ///<summary>工作组</summary>
         public int WorkGroupID { get; set; }
         ///<summary>设备</summary>
         public int EquipmentID { get; set; }
         ///<summary>工序</summary>
         public int ProcedureID { get; set; }
         ///<summary>下一工序</summary>
         public int NextProcedureID { get; set; }
         ///<summary>货号</summary>
         public string GoodsNumber { get; set; }
         ///<summary>移交员工</summary>
         public int HandOverEID { get; set; }
         ///<summary>接收员工</summary>
         public int ReceiveEID { get; set; }
         ///<summary>工序类型</summary>
         public int ProcedureType { get; set; }
         ///<summary>起始时间</summary>
         public DateTime? StartDate { get; set; }
         ///<summary>结束时间</summary>
         public DateTime? EndDate { get; set; }
         ///<summary>计件工资</summary>
         public decimal Salary { get; set; }
         ///<summary>计时工资</summary>
         public decimal SalaryHor { get; set; }
         ///<summary>小单位内码</summary>
         public int UID { get; set; }
         ///<summary>物料</summary>
         public int ItemID { get; set; }
         ///<summary>移交数量(小单位)</summary>
         public decimal HandOverQty { get; set; }
         ///<summary>报工数量</summary>
         public decimal ReportQty { get; set; }
         ///<summary>收货数量</summary>
         public decimal ReceiveQty { get; set; }
         ///<summary>数量</summary>
         public decimal Qty { get; set; }
         ///<summary>合格数量</summary>
         public decimal QualifiedQty { get; set; }
         ///<summary>自制件报废数量(小单位)</summary>
         public decimal SelfMadeScrapQty { get; set; }
         ///<summary>材料报废数量(小单位)</summary>
         public decimal MaterialScrapQty { get; set; }
         ///<summary>让步数量</summary>
         public decimal ConcessionQty { get; set; }
         ///<summary>累计材料报废数量(小单位)</summary>
         public decimal SumMaterialScrapQty { get; set; }
         ///<summary>累积自制報废数量(小单位)</summary>
         public decimal SumSelfMadeScrapQty { get; set; }
         ///<summary>累计报废数量(小单位)</summary>
         public decimal SumScrapQty { get; set; }
         ///<summary>顺序号</summary>
         public int ShowOrder { get; set; }
         ///<summary>操作者</summary>
         public int Maker { get; set; }
         ///<summary>备注</summary>
         public string Remarks { get; set; }
         ///<summary>工序来源</summary>
         public string ProcedureSource { get; set; }
         ///<summary>工资计算方式</summary>
         public int PricingType { get; set; }
         ///<summary>允许超移</summary>
         public bool AllowOverMove { get; set; }
         ///<summary>是否是工票引用过明细</summary>
         public bool IsTicketRefer { get; set; }
         ///<summary>来源流水编号</summary>
         public long FromBillNumberID { get; set; }
         ///<summary>来源单据内码</summary>
         public int FromBillID { get; set; }
         ///<summary>来源单据类型</summary>
         public int FromBilltype { get; set; }
         ///<summary>来源派工单内码</summary>
         public int FromDispatchBillID { get; set; }
         ///<summary>工作组报工数量</summary>
         public decimal WorkGroupReportQty { get; set; }
         #endregion

         #region Loading
         ///<summary>报工多工序明细</summary>
         [IgnoreColumn]   public List<Bill_SelfMadeHandOverBill_MultiHandOver_Entity> Details { get; set; }
         ///<summary>明细行顺序号</summary>
         [IgnoreColumn]   public int __RowIndex { get; set; }
         #endregion
     }

     /// <summary>
     /// 报工单多工序-明细
     /// 向生产实体（Bill_SelfMadeHandOverBill_MultiHandOver_Entity）</summary>
     [TableMapper("Bill_SelfMadeHandOverBill_MultiHandOver")]
     [Serializable]
     public class Bill_SelfMadeHandOverBill_MultiHandOver_Entity : IEntity
     {
         /// <summary>构造函数</summary>
         public Bill_SelfMadeHandOverBill_MultiHandOver_Entity()
         {
         }

         #region Attributes
         ///<summary>单据流水编号</summary>
         public long BillNumberID { get; set; }
         ///<summary>单据类型</summary>
         public int BillType { get; set; }
         ///<summary>单据内码</summary>
         public long BillID { get; set; }
         ///<summary>报工单多工序（明细）内码</summary>
         [ColumnMapper(IsIdentity  = true, IsPrimaryKey = true)] public int ID { get; set; }
         ///<summary>接收员工</summary>
         public int ReceiveEID { get; set; }
         ///<summary>移交员工</summary>
         public int HandOverEID { get; set; }
         ///<summary>移交数量(小单位)</summary>
         public decimal HandOverQty { get; set; }
         ///<summary>合格数量(小单位)</summary>
         public decimal QualifiedQty { get; set; }
         ///<summary>让步数量(小单位)</summary>
         public decimal ConcessionQty { get; set; }
         ///<summary>自制件报废数量(小单位)</summary>
         public decimal SelfMadeScrapQty { get; set; }
         ///<summary>材料报废数量(小单位)</summary>
         public decimal MaterialScrapQty { get; set; }
         ///<summary>是否移交</summary>
         public bool IsHandOver { get; set; }
         ///<summary>顺序号</summary>
         public int ShowOrder { get; set; }
         ///<summary>备注</summary>
         public string Remarks { get; set; }
         ///<summary>移交时间</summary>
         public DateTime? HandOverTime { get; set; }
         ///<summary>后工序</summary>
         [IgnoreColumn]   public int NextProcedureID { get; set; }
         ///<summary>工作组</summary>
         [IgnoreColumn]   public int WorkGroupID { get; set; }
         ///<summary>当前任务仓库指向的仓库ID</summary>
         [IgnoreColumn]   public int WID { get; set; }
         ///<summary>下一任务仓库指向的仓库ID</summary>
         [IgnoreColumn]   public int NextWID { get; set; }
         ///<summary>操作者</summary>
         public int Maker { get; set; }
         #endregion

         #region Loading
         ///<summary>报工多工序明细数量</summary>
         [IgnoreColumn]   public List<Bill_SelfMadeHandOverBill_MultiHandOver_Qty_Entity> Details { get; set; }
         ///<summary>明细行顺序号</summary>
         [IgnoreColumn]   public int __RowIndex { get; set; }
         #endregion
     }

     /// <summary>
     /// 报工单多工序-数量
     /// 向生产实体（Bill_SelfMadeHandOverBill_MultiHandOver_Qty_Entity）</summary>
     [TableMapper("Bill_SelfMadeHandOverBill_MultiHandOver_Qty")]
     [Serializable]
     public class Bill_SelfMadeHandOverBill_MultiHandOver_Qty_Entity : IEntity
     {
         /// <summary>构造函数</summary>
         public Bill_SelfMadeHandOverBill_MultiHandOver_Qty_Entity()
         {
         }

         #region Attributes
         ///<summary>单据流水编号</summary>
         public long BillNumberID { get; set; }
         ///<summary>单据类型</summary>
         public int BillType { get; set; }
         ///<summary>单据内码</summary>
         public long BillID { get; set; }
         ///<summary>报工单多工序-数量内码</summary>
         public int ID { get; set; }
         ///<summary>报工单多工序（明细）</summary>
         public long MultiHandOverID { get; set; }
         ///<summary>工作组</summary>
         public int WorkGroupID { get; set; }
         ///<summary>人员</summary>
         public int EID { get; set; }
         ///<summary>顺序号</summary>
         public int ShowOrder { get; set; }
         ///<summary>备注</summary>
         public string Remarks { get; set; }
         ///<summary>合格数量(小单位)</summary>
         public decimal QualifiedQty { get; set; }
         ///<summary>自制件报废数量(小单位)</summary>
         public decimal SelfMadeScrapQty { get; set; }
         ///<summary>材料报废数量(小单位)</summary>
         public decimal MaterialScrapQty { get; set; }
         ///<summary>让步数量(基本单位/标准单位/小单位)</summary>
         public decimal ConcessionQty { get; set; }
         ///<summary>实用工时</summary>
         public decimal UsedHours { get; set; }
         ///<summary>明细行顺序号</summary>
         [IgnoreColumn]   public int __RowIndex { get; set; }
         #endregion
     }
}
