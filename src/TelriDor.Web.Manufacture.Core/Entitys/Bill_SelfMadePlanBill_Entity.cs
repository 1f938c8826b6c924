#region NameSpaceReferenceList
using TelriDor;
using TelriDor.Web.Models;
using System;
using JalviTec.ORM;
#endregion

namespace TelriDor.Web.Manufacture.Core.Entitys
{
     /// <summary>
     /// 自制件生产计划单
     /// 向生产实体（Bill_SelfMadePlanBill_Entity）</summary>
     [TableMapper("Bill_SelfMadePlanBill")]
     [Serializable]
     public class Bill_SelfMadePlanBill_Entity : IEntity, IBillDetailsQtyPropertyAgreeOn, IAgreeOn, IBillDetailsFloatQtyPropertyAgreeOn
     {
         /// <summary>构造函数</summary>
         public Bill_SelfMadePlanBill_Entity()
         {
         }

         #region Attributes
         ///<summary>流水编号</summary>
         public long BillNumberID { get; set; }
         ///<summary>单据类型</summary>
         public int BillType { get; set; }
         ///<summary>单据明细内码</summary>
         public long ID { get; set; }
 
         ///<summary>供应商名称</summary>
         public int SID { get; set; }
         ///<summary>工作组</summary>
         public int WID { get; set; }
         ///<summary>生产批号</summary>
         public int PID { get; set; }
         ///<summary>物料内部编号</summary>
         public int ItemID { get; set; }
         ///<summary>货号</summary>
         public string GoodsNumber { get; set; }
         ///<summary>生产数量(小单位)</summary>
         public decimal Qty { get; set; }
         ///<summary>小单位</summary>
         public int UID { get; set; }
         ///<summary>开始日期</summary>
         public DateTime? StartDate { get; set; }
         ///<summary>结束日期</summary>
         public DateTime? EndDate { get; set; }
         ///<summary>任务数量</summary>
         public decimal TaskQty { get; set; }
         ///<summary>备注</summary>
         public string Remarks { get; set; }
         ///<summary>是否完成</summary>
         public bool IsDone { get; set; }
         ///<summary>是否终止</summary>
         public bool IsStop { get; set; }
         ///<summary>生产天数</summary>
         public decimal PlanDay { get; set; }
         ///<summary>是否基本单位</summary>
         public bool IsBaseUnitID { get; set; }
         ///<summary>辅助单位内码</summary>
         public int FloatUID { get; set; }
         ///<summary>相对基本单位的换算比</summary>
         public decimal FloatUnitRate { get; set; }
         ///<summary>辅助单位数量</summary>
         public decimal FloatQty { get; set; }
         ///<summary>顺序号</summary>
         public int ShowOrder { get; set; }
 
         ///<summary>是否引用过</summary>
         public bool IsBillRefer { get; set; }
         ///<summary>MRP引用</summary>
         public bool IsMRPRefer { get; set; }
         #endregion

     }
}
