#region NameSpaceReferenceList
using TelriDor;
using System;
using JalviTec.ORM;
#endregion

namespace TelriDor.Web.Manufacture.Core.Entitys
{
     /// <summary>
     /// 自制盘点单-序列号
     /// 向生产实体（Bill_SelfMadeStockCheckBillSerial_Entity）</summary>
     [TableMapper("Bill_SelfMadeStockCheckBill_Serial")]
     [Serializable]
     public class Bill_SelfMadeStockCheckBillSerial_Entity : IEntity
     {
         /// <summary>构造函数</summary>
         public Bill_SelfMadeStockCheckBillSerial_Entity()
         {
         }

         #region Attributes
         ///<summary>内码</summary>
         public long ID { get; set; }
         ///<summary>流水编号</summary>
         public long BillNumberID { get; set; }
         ///<summary>单据明细内码</summary>
         public long BillDetailID { get; set; }
         ///<summary>物料信息</summary>
         public int ItemID { get; set; }
         ///<summary>序列号</summary>
         public string Serial { get; set; }
         ///<summary>正反馈提示</summary>
         public string Remarks1 { get; set; }
         ///<summary>负反馈提示</summary>
         public string Remarks2 { get; set; }
         ///<summary>货号</summary>
         public string GoodsNumber { get; set; }
         ///<summary>生产日期</summary>
         public string ProduceDate { get; set; }
         ///<summary>有效日期</summary>
         public string ValidDate { get; set; }
         ///<summary>顺序号</summary>
         public int ShowOrder { get; set; }
         ///<summary>明细行顺序号</summary>
         [IgnoreColumn]   public int __RowIndex { get; set; }
         #endregion
     }
 
     /// <summary>
     /// 自制盘点单-库存序列号
     /// 向生产实体（Bill_SelfMadeStockCheckBillStockSerial_Entity）</summary>
     [TableMapper("Bill_SelfMadeStockCheckBill_StockSerial")]
     [Serializable]
     public class Bill_SelfMadeStockCheckBillStockSerial_Entity : IEntity
     {
         /// <summary>构造函数</summary>
         public Bill_SelfMadeStockCheckBillStockSerial_Entity()
         {
         }

         #region Attributes
         ///<summary>内码</summary>
         public long ID { get; set; }
         ///<summary>流水编号</summary>
         public long BillNumberID { get; set; }
         ///<summary>单据明细内码</summary>
         public long BillDetailID { get; set; }
         ///<summary>序列号</summary>
         public string Serial { get; set; }
         ///<summary>正反馈提示</summary>
         public string Remarks1 { get; set; }
         ///<summary>负反馈提示</summary>
         public string Remarks2 { get; set; }
 
         ///<summary>物料内部编号</summary>
         public int ItemID { get; set; }
         ///<summary>货号</summary>
         public string GoodsNumber { get; set; }
         ///<summary>生产日期</summary>
         public string ProduceDate { get; set; }
         ///<summary>有效日期</summary>
         public string ValidDate { get; set; }
         ///<summary>顺序号</summary>
         public int ShowOrder { get; set; }
         #endregion

     }
}
