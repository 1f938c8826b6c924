#region NameSpaceReferenceList
using TelriDor;
using System;
using System.Collections.Generic;
using JalviTec.ORM;
#endregion

namespace TelriDor.Web.Manufacture.Core.Entitys
{
     /// <summary>
     /// 自制盘点单mo_Bill_MakeStockCheck
     /// 向生产实体（Bill_SelfMadeStockCheckBill_Entity）</summary>
     [TableMapper("Bill_SelfMadeStockCheckBill")]
     [Serializable]
     public class Bill_SelfMadeStockCheckBill_Entity : IEntity
     {
         /// <summary>构造函数</summary>
         public Bill_SelfMadeStockCheckBill_Entity()
         {
         }

         #region Attributes
         ///<summary>流水编号</summary>
         public long BillNumberID { get; set; }
         ///<summary>单据类型</summary>
         public int BillType { get; set; }
         ///<summary>单据明细内码</summary>
         public long ID { get; set; }
 
         ///<summary>客户/供应商</summary>
         public int SID { get; set; }
         ///<summary>生产批号</summary>
         public int PID { get; set; }
         ///<summary>物料内部编号</summary>
         public int ItemID { get; set; }
         ///<summary>货号</summary>
         public string GoodsNumber { get; set; }
         ///<summary>生产日期</summary>
         public string ProduceDate { get; set; }
         ///<summary>有效日期</summary>
         public string ValidDate { get; set; }
         ///<summary>系统数量(小单位)</summary>
         public decimal Qty { get; set; }
         ///<summary>系统辅助计量数量(大单位)</summary>
         public decimal MQty { get; set; }
         ///<summary>系统数量(辅助单位)</summary>
         public decimal FloatQty { get; set; }
         ///<summary>实际数量(小单位)</summary>
         public decimal StockQty { get; set; }
         ///<summary>实际数量(大单位)</summary>
         public decimal StockMQty { get; set; }
         ///<summary>实际数量(辅助单位)</summary>
         public decimal StockFloatQty { get; set; }
         ///<summary>小单位</summary>
         public int UID { get; set; }
         ///<summary>内部计量单位</summary>
         public int MUID { get; set; }
         ///<summary>生产系统单位内码</summary>
         public int FloatUID { get; set; }
         ///<summary>是否基本单位</summary>
         public bool IsBaseUnitID { get; set; }
         ///<summary>库存单位到辅助单位的换算系数</summary>
         public decimal MUnitRate { get; set; }
         ///<summary>相对基本单位换算比</summary>
         public decimal FloatUnitRate { get; set; }
         ///<summary>顺序号</summary>
         public int ShowOrder { get; set; }
         ///<summary>备注</summary>
         public string Remarks { get; set; }
         ///<summary>商品成本价序号</summary>
         public int GoodsCostOrder { get; set; }
         ///<summary>商品成本价</summary>
         public decimal GoodsCostPrice { get; set; }
         #endregion

         #region Loading
         ///<summary>序列号</summary>
         [IgnoreColumn]   public List<Bill_SelfMadeStockCheckBillSerial_Entity> Serials { get; set; }
         ///<summary>序列号-库存序列号</summary>
         [IgnoreColumn]   public List<Bill_SelfMadeStockCheckBillStockSerial_Entity> StockSerials { get; set; }
         #endregion
     }
}
