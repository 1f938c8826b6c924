using System;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeTask
{
    /// <summary>
    /// 自制任务单_工序流程实体
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeTaskBill_ProcedureFlow", "")]
    public class Bill_SelfMadeTaskBill_ProcedureFlow_Entity : IEntity, IModel
    {
        /// <summary>
        /// 自增主键
        /// </summary>
        public int ID { set; get; }
        /// <summary>
        /// 客户单号
        /// </summary>
        public long BillNumberID { set; get; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { set; get; }
        /// <summary>
        /// 物料BomID
        /// </summary>
        public int BomID { set; get; }
        /// <summary>
        /// 父物料BomID
        /// </summary>
        public int PID { set; get; }
        /// <summary>
        /// 父物料序ID
        /// </summary>
        public int ProcedureID { set; get; }
        /// <summary>
        /// 下道工序ID
        /// </summary>
        public int NextProcedureID { set; get; }
        /// <summary>
        /// 工序工种ID
        /// </summary>
        public int WorkGroupID { set; get; }
        /// <summary>
        /// 工序计划开始时间
        /// </summary>
        public DateTime? StartDate { set; get; }
        /// <summary>
        /// 工序计划结束时间
        /// </summary>
        public DateTime? EndDate { set; get; }
        /// <summary>
        /// 计件工资单价
        /// </summary>
        public decimal Salary { set; get; }
        /// <summary>
        /// 计时工资单价
        /// </summary>
        public decimal SalaryHor { set; get; }
        /// <summary>
        /// 比例已转移
        /// </summary>
        public int AllowOverMove { set; get; }
        /// <summary>
        /// 计价方式
        /// </summary>
        public int PricingType { set; get; }
        /// <summary>
        /// 员工ID
        /// </summary>
        public int EID { set; get; }
        /// <summary>
        /// 车间ID
        /// </summary>
        public int WID { set; get; }
        /// <summary>
        /// 设备ID
        /// </summary>
        public int EquipmentID { set; get; }
        /// <summary>
        /// 损耗数量
        /// </summary>
        public decimal ConcessionQty { set; get; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { set; get; }
        /// <summary>
        /// 显示顺序
        /// </summary>
        public int ShowOrder { set; get; }
        /// <summary>
        /// 关联明细表产品行ID
        /// </summary>
        public int RelativeProductRowID { set; get; }
        /// <summary>
        /// 基于产量
        /// </summary>
        public decimal ProductQty { set; get; }
        /// <summary>
        /// 派工数量
        /// </summary>
        public decimal DispatchQty { set; get; }
        /// <summary>
        /// 缴库数量
        /// </summary>
        public decimal HandOverQty { set; get; }
        /// <summary>
        /// 通知产量
        /// </summary>
        public decimal ReportQty { set; get; }
        /// <summary>
        /// 工序来源
        /// </summary>
        public string ProcedureSource { get; set; }
        /// <summary>
        /// 领料数量
        /// </summary>
        public decimal GetMaterialQty { set; get; }
        /// <summary>
        /// 退料数量
        /// </summary>
        public decimal BackMaterialQty { set; get; }
        /// <summary>
        /// 产量未加损耗基于任务数量 
        /// </summary>
        public decimal IniReportQty { set; get; }
        /// <summary>
        /// 是否引用过
        /// </summary>
        public bool IsRefer { get; set; } 
        /// <summary>
        /// 自制品报废数量
        /// </summary>
        public decimal SelfMadeScrapQty { get; set; }
        /// <summary>
        /// 材料报废数量
        /// </summary>
        public decimal MaterialScrapQty { get; set; }
        /// <summary>
        /// 合格数量
        /// </summary>
        public decimal QualifiedQty { get; set; }
    } 
     
}
