#region NameSpaceReferenceList
using AutoMapper;
using TelriDor;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Caches;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using JalviTec.ORM;
#endregion
namespace TelriDor.Web.Manufacture.Core.Entitys
{
     /// <summary>向生产实体</summary>
     [TableMapper("Bill_SelfMadeDispatchIndex")]
     [Serializable]
     public class Bill_SelfMadeDispatchIndex_Entity : IBillIndexEntity
     {
         /// <summary>构造函数</summary>
         public Bill_SelfMadeDispatchIndex_Entity()
         {
         }
 
         #region Attributes
         ///<summary>流水编号</summary>
         [ColumnMapper(IsIdentity = true, IsPrimaryKey = true)]  public long BillNumberID { get; set; }
         ///<summary>单据类型</summary>
         public int BillType { get; set; }
         ///<summary>单号</summary>
         public string BillCode { get; set; }
         ///<summary>日期</summary>
         public DateTime BillDate { get; set; } = DateTime.Now;
         ///<summary>时间</summary>
         public DateTime BillTime { get; set; } = DateTime.Now;
         ///<summary>创建日期</summary>
         public DateTime CreateDate { get; set; } = DateTime.Now;
         ///<summary>供应商</summary>
         public int SID { get; set; }
         ///<summary>部门</summary>
         public int DID { get; set; }
         ///<summary>人员</summary>
         public int EID { get; set; }
         ///<summary>工作组</summary>
         public int WID { get; set; }
         ///<summary>摘要</summary>
         public string Explain { get; set; }
         ///<summary>备注</summary>
         public string Comment { get; set; }
         ///<summary>是否审核</summary>
         public int IfAudit { get; set; }
         ///<summary>审核人</summary>
         public int Auditor { get; set; }
         ///<summary>审核时间</summary>
         public DateTime? AuditTime { get; set; }
         ///<summary>导入类型</summary>
         public int ImportType { get; set; }
         ///<summary>制单人</summary>
         public int Maker { get; set; }
         ///<summary>修改人</summary>
         public int Reviser { get; set; }
         ///<summary>最后修改时间</summary>
         public DateTime? LastUpdateTime { get; set; }
         ///<summary>是否有影像</summary>
         public bool WithFile { get; set; }
         ///<summary>合计数量数量</summary>
         public decimal TotalQty { get; set; }
          ///<summary>移交数量</summary>
         public decimal HandOverQty { get; set; }
          ///<summary>合计报废数量</summary>
         public decimal SumScrapQty { get; set; }
          ///<summary>收货数量</summary>
         public decimal ReceiveQty { get; set; }
          ///<summary>实收数量</summary>
         public decimal ReachQty { get; set; }
          ///<summary>是否完工</summary>
         public int IsDone { get; set; }
          ///<summary>是否终止</summary>
         public int IsStop { get; set; }
          ///<summary>是否移交</summary>
         public int IsHandOver { get; set; }
          ///<summary>移交关闭</summary>
         public int IsHandOverRefer { get; set; }
          ///<summary>移交类型</summary>
         public int HandOverType { get; set; }
         #endregion

         #region Loading
         ///<summary>单据明细</summary>
         [IgnoreColumn]   public List<Bill_SelfMadeDispatchDetail_Entity> Details { get; set; }
         ///<summary>单据工序明细</summary>
         [IgnoreColumn]   public List<Bill_SelfMadeDispatchProcedureFlow_Entity> ProcedureFlows { get; set; }
         ///<summary>头部自定义项</summary>
         [IgnoreColumn]   public UserDefineBillIndexEntity UserDefineIndex { get; set; }
         ///<summary>明细自定义项</summary>
         [IgnoreColumn]   public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
         ///<summary>工序明细自定义项</summary>
         [IgnoreColumn]   public List<UserDefineBillDetailEntity> ProcedureFlowUserDefineDetail { get; set; }
         #endregion

         #region 运行时
         ///<summary>租户Id</summary>
         [IgnoreColumn]   public int TenantId { get; set; }
         ///<summary>当前操作人</summary>
         [IgnoreColumn]   public int CurrentEID { get; set; }
         #endregion
     }

     /// <summary>
     /// 自制件派工单工序流程
     /// 向生产实体（Bill_SelfMadeDispatchProcedureFlow_Entity）</summary>
     [TableMapper("Bill_SelfMadeDispatchBill_ProcedureFlow")]
     [Serializable]
     public class Bill_SelfMadeDispatchProcedureFlow_Entity : IEntity
     {
         /// <summary>构造函数</summary>
         public Bill_SelfMadeDispatchProcedureFlow_Entity()
         {
         }

         #region Attributes
         ///<summary>流水编号</summary>
         public long BillNumberID { get; set; }
         ///<summary>单据类型</summary>
         public int BillType { get; set; }
         ///<summary>单据明细内码</summary>
         [ColumnMapper(IsIdentity = true, IsPrimaryKey = true)] public int ID { get; set; }
         ///<summary>供应商</summary>
         public int SID { get; set; }
         ///<summary>生产批号</summary>
         public int PID { get; set; }
         ///<summary>相关明细内码ID</summary>
         public int RelativeProductRowID { get; set; }
         ///<summary>仓库</summary>
         public int WID { get; set; }
         ///<summary>人员</summary>
         public int EID { get; set; }
         ///<summary>工作组</summary>
         public int WorkGroupID { get; set; }
         ///<summary>设备</summary>
         public int EquipmentID { get; set; }
         ///<summary>工序</summary>
         public int ProcedureID { get; set; }
         ///<summary>下一工序</summary>
         public int NextProcedureID { get; set; }
         ///<summary>生产日期</summary>
         public DateTime? StartDate { get; set; }
         ///<summary>完工日期</summary>
         public DateTime? EndDate { get; set; }
         ///<summary>计件工资</summary>
         public decimal Salary { get; set; }
         ///<summary>计时工资</summary>
         public decimal SalaryHor { get; set; }
         ///<summary>移交数量</summary>
         public decimal HandOverQty { get; set; }
         ///<summary>报工数量</summary>
         public decimal ReportQty { get; set; }
         ///<summary>派工数量</summary>
         public decimal Qty { get; set; }
         ///<summary>合格数量</summary>
         public decimal QualifiedQty { get; set; }
         ///<summary>自制品报废数量</summary>
         public decimal SelfMadeScrapQty { get; set; }
         ///<summary>材料报废数量</summary>
         public decimal MaterialScrapQty { get; set; }
         ///<summary>让步数量</summary>
         public decimal ConcessionQty { get; set; }
         ///<summary>累计材料报废数量</summary>
         public decimal SumMaterialScrapQty { get; set; }
         ///<summary>累计自制報废数量</summary>
         public decimal SumSelfMadeScrapQty { get; set; }
         ///<summary>累计报废数量</summary>
         public decimal SumScrapQty { get; set; }
         ///<summary>顺序号</summary>
         public int ShowOrder { get; set; }
         ///<summary>备注</summary>
         public string Remarks { get; set; }
         ///<summary>工序来源</summary>
         public string ProcedureSource { get; set; }
         ///<summary>工资计算方式</summary>
         public int PricingType { get; set; }
         ///<summary>允许超移</summary>
         public bool AllowOverMove { get; set; }
         ///<summary>是否引用过</summary>
         public bool IsRefer { get; set; }
         ///<summary>是否是工票引用过明细</summary>
         public bool IsTicketRefer { get; set; }
         ///<summary>来源流水编号</summary>
         public long FromBillNumberID { get; set; }
         ///<summary>来源单据内码</summary>
         public int FromBillID { get; set; }
         ///<summary>来源单据类型</summary>
         public int FromBillType { get; set; }
         ///<summary>是否需要移交派工数量=0已移交,=1未移交</summary>
         public int HandOverState { get; set; }
         #endregion
     }

     /// <summary>
     /// 自制件派工单明细
     /// 向生产实体（Bill_SelfMadeDispatchDetail_Entity）</summary>
     [TableMapper("Bill_SelfMadeDispatchBill")]
     [Serializable]
     public class Bill_SelfMadeDispatchDetail_Entity : IEntity
     {
         ///<summary>终止原因</summary>
         public string StopReason { get; set; } = "";

         /// <summary>构造函数</summary>
         public Bill_SelfMadeDispatchDetail_Entity()
         {
         }

         #region Attributes
         ///<summary>流水编号</summary>
         public long BillNumberID { get; set; }
         ///<summary>单据类型</summary>
         public int BillType { get; set; }
         ///<summary>单据明细内码</summary>
         [ColumnMapper(IsIdentity = true, IsPrimaryKey = true)] public int ID { get; set; }
         ///<summary>工序流程明细内码</summary>
         public int SID { get; set; }
         ///<summary>生产批号</summary>
         public int PID { get; set; }
         ///<summary>BOM内码</summary>
         public int BID { get; set; }
         ///<summary>工作组</summary>
         public int WID { get; set; }
         ///<summary>领料人</summary>
         public int EID { get; set; }
         ///<summary>工序流程</summary>
         public int ProcedureFlowID { get; set; }
         ///<summary>工序类型</summary>
         public int ProcedureType { get; set; }
         ///<summary>物料</summary>
         public int ItemID { get; set; }
         ///<summary>货号</summary>
         public string GoodsNumber { get; set; }
         ///<summary>相关明细内码ID</summary>
         public int RelativeProductRowID { get; set; }
         ///<summary>派工数量(基本单位/标准单位/小单位)</summary>
         public decimal Qty { get; set; }
         ///<summary>移交的移交产量(基本单位/标准单位/小单位)</summary>
         public decimal HandOverQty { get; set; }
         ///<summary>报工数量(基本单位/标准单位/小单位)</summary>
         public decimal ReportQty { get; set; }
         ///<summary>收货数量(基本单位/标准单位/小单位)</summary>
         public decimal ReceiveQty { get; set; }
         ///<summary>实收数量(基本单位/标准单位/小单位)</summary>
         public decimal ReachQty { get; set; }
         ///<summary>合格数量(基本单位/标准单位/小单位)</summary>
         public decimal QualifiedQty { get; set; }
         ///<summary>自制件报废数量(基本单位/标准单位/小单位)</summary>
         public decimal SelfMadeScrapQty { get; set; }
         ///<summary>材料报废数量(基本单位/标准单位/小单位)</summary>
         public decimal MaterialScrapQty { get; set; }
         ///<summary>让步数量(基本单位/标准单位/小单位)</summary>
         public decimal ConcessionQty { get; set; }
         ///<summary>移交状态</summary>
         public int HandOverState { get; set; }
         ///<summary>合计报废数量(基本单位/标准单位/小单位)</summary>
         public decimal SumScrapQty { get; set; }
         ///<summary>收货中转数量(基本单位/标准单位/小单位)</summary>
         public decimal ReceiveTrashQty { get; set; }
         ///<summary>收货正常数量(基本单位/标准单位/小单位)</summary>
         public decimal ReceiveNormalQty { get; set; }
         ///<summary>未收货数量(基本单位/标准单位/小单位)</summary>
         public decimal NoReceiveQty { get; set; }
         ///<summary>派工数量(辅助单位)</summary>
         public decimal FloatQty { get; set; }
         ///<summary>移交的移交产量(辅助单位)</summary>
         public decimal HandOverFloatQty { get; set; }
         ///<summary>报工数量(辅助单位)</summary>
         public decimal ReceiveFloatQty { get; set; }
         ///<summary>实收数量(辅助单位)</summary>
         public decimal ReachFloatQty { get; set; }
         ///<summary>合格数量(辅助单位)</summary>
         public decimal QualifiedFloatQty { get; set; }
         ///<summary>自制件报废数量(辅助单位)</summary>
         public decimal SelfMadeScrapFloatQty { get; set; }
         ///<summary>材料报废数量(辅助单位)</summary>
         public decimal MaterialScrapFloatQty { get; set; }
         ///<summary>让步数量(辅助单位)</summary>
         public decimal ConcessionFloatQty { get; set; }
         ///<summary>合计报废数量(辅助单位)</summary>
         public decimal SumScrapFloatQty { get; set; }
         ///<summary>收货中转数量(辅助单位)</summary>
         public decimal ReceiveTrashFloatQty { get; set; }
         ///<summary>收货正常数量(辅助单位)</summary>
         public decimal ReceiveNormalFloatQty { get; set; }
         ///<summary>未收货数量(辅助单位)</summary>
         public decimal NoReceiveFloatQty { get; set; }
         ///<summary>生产系统单位内码</summary>
         public int UID { get; set; }
         ///<summary>辅助单位内码</summary>
         public int FloatUID { get; set; }
         ///<summary>相对基本单位换算比</summary>
         public decimal FloatUnitRate { get; set; }
         ///<summary>起始日期</summary>
         public DateTime? StartDate { get; set; }
         ///<summary>截止日期</summary>
         public DateTime? EndDate { get; set; }
         ///<summary>已使用天数</summary>
         public decimal UsedDays { get; set; }
         ///<summary>顺序号</summary>
         public int ShowOrder { get; set; }
         ///<summary>备注</summary>
         public string Remarks { get; set; }
         ///<summary>是否完成</summary>
         public int IsDone { get; set; }
         ///<summary>是否终止</summary>
         public int IsStop { get; set; }
         ///<summary>是否参考过</summary>
         public int IsHandOverRefer { get; set; }
         ///<summary>是否参考过</summary>
         public int IsReceiveRefer { get; set; }
         ///<summary>产品类型:0生产</summary>
         public int SelfMadeType { get; set; }
         ///<summary>来源流水编号</summary>
         public long FromBillNumberID { get; set; }
         ///<summary>来源单据内码</summary>
         public int FromBillID { get; set; }
         ///<summary>来源单据类型</summary>
         public int FromBilltype { get; set; }
         #endregion
     }
}
