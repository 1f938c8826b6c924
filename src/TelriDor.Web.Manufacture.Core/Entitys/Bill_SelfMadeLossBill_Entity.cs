/*
 * Defines a loss bill as a header plus detail lines for the ORM: each detail row maps to table
 * Bill_SelfMadeLossBill, and the header type reuses every column of Bill_SelfMadeStockIndex_Entity
 * by inheriting from it. The header carries its lines in a Details list that is not mapped to a
 * column, so filling that list is up to the calling code. Detail rows hold a quantity in the small
 * unit (Qty), in the internal unit (MQty, with MUnitRate) and in the auxiliary unit (FloatQty,
 * with FloatUnitRate), plus price, total and serial-number settings. Only __RowIndex and Fullname
 * are explicitly excluded from mapping.
 */
#region NameSpaceReferenceList
using TelriDor;
using System;
using System.Collections.Generic;
using JalviTec.ORM;
#endregion

namespace TelriDor.Web.Manufacture.Core.Entitys
{
     /// <summary>
     /// 向生产实体（Bill_SelfMadeLossBillDetail_Entity） </summary>
     [TableMapper("Bill_SelfMadeLossBill")]
     [Serializable]
     public class Bill_SelfMadeLossBillDetail_Entity : IEntity
     {
         /// <summary> 构造函数 </summary>
         public Bill_SelfMadeLossBillDetail_Entity()
         {
         }
         
         #region Attributes
         ///<summary>流水编号</summary>
         public long BillNumberID { get; set; }
         ///<summary>单据类型</summary>
         public int BillType { get; set; }
         ///<summary>单据明细内码</summary>
         public long ID { get; set; }
         ///<summary>领料人</summary>
         public int SID { get; set; }
         ///<summary>生产批号</summary>
         public int PID { get; set; }
         ///<summary>物料信息</summary>
         public int ItemID { get; set; }
         ///<summary>仓库</summary>
         public int WID { get; set; }
         ///<summary>货号</summary>
         public string GoodsNumber { get; set; }
         ///<summary>生产日期</summary>
         public string ProduceDate { get; set; }
         ///<summary>有效日期</summary>
         public string ValidDate { get; set; }
         ///<summary>数量(小单位)</summary>
         public decimal Qty { get; set; }
         ///<summary>辅助数量(小单位)</summary>
         public decimal MQty { get; set; }
         ///<summary>小单位</summary>
         public int UID { get; set; }
         ///<summary>内部计量单位</summary>
         public int MUID { get; set; }
         ///<summary>库存单位到辅助单位的换算系数</summary>
         public decimal MUnitRate { get; set; }
         ///<summary>单价</summary>
         public decimal? Price { get; set; }
         ///<summary>金额</summary>
         public decimal Total { get; set; }
         ///<summary>辅助单位数量</summary>
         public decimal FloatQty { get; set; }
         ///<summary>生产系统单位内码</summary>
         public int FloatUID { get; set; }
         ///<summary>相对基本单位换算比</summary>
         public decimal FloatUnitRate { get; set; }
         ///<summary>辅助单位信息</summary>
         public string FloatUnitMsg { get; set; }
         ///<summary>是否基本单位</summary>
         public bool IsBaseUnitID { get; set; }
         ///<summary>顺序号</summary>
         public int ShowOrder { get; set; }
         ///<summary>备注</summary>
         public string Remarks { get; set; }
         ///<summary>商品成本价序号</summary>
         public int GoodsCostOrder { get; set; }
         ///<summary>制单类型 =0 自制 =1 委外 =2 采购 =3 销售</summary>
         public int SelfMadeType { get; set; }
         #endregion

         #region NoColumnList
         ///<summary>序列号</summary>
         public string Serial { get; set; }
         ///<summary>正反馈提示</summary>
         public string Remarks1 { get; set; }
         ///<summary>负反馈提示</summary>
         public string Remarks2 { get; set; }
         ///<summary>是否启用序列号管理=1 管理</summary>
         public int IfSerial { get; set; }
         ///<summary>需填序列号的数量</summary>
         public int SerialCount { get; set; }
         ///<summary>序列号的长度</summary>
         public int SerialLength { get; set; }
         ///<summary>序列号中带有商品货号</summary>
         public bool IfUseGoodsNum { get; set; }
         ///<summary>是否服务属性 0否1是</summary>
         public bool IsService { get; set; }
         ///<summary>当前单据明细是否引用过 =1 已引用 =0 没有被引用</summary>
         public int Draft { get; set; }
         ///<summary>="1"的记录为红字行（即：返单行），单价为负数，排除在保修之外。主要在销售出库和采购入库中使用</summary>
         public int RedWord { get; set; }
         #endregion
 
         #region NoColumnAttribute
         ///<summary>明细行顺序号</summary>
         [IgnoreColumn]     public int __RowIndex { get; set; }
         ///<summary>物料的全名</summary>
         [IgnoreColumn]     public string Fullname { get; set; }
         #endregion
     }
     /// <summary>
     /// 报损单 --用于归属明细-序列号-
     /// 向生产实体（Bill_SelfMadeLossBill_Entity）</summary>
     public class Bill_SelfMadeLossBill_Entity : Bill_SelfMadeStockIndex_Entity
     {
         #region CustomDefineAttributes
         /// <summary>
         /// Marked IgnoreColumn so the mapper does not look for a Details column in the header
         /// table; each element is a Bill_SelfMadeLossBillDetail_Entity mapped to its own table. It
         /// has no initializer, so it stays null until code assigns it, and callers must check for
         /// null before enumerating.
         /// </summary>
         [IgnoreColumn]     public List<Bill_SelfMadeLossBillDetail_Entity> Details { get; set; }
         #endregion
         /// <summary>
         /// Chains to the parameterless Bill_SelfMadeStockIndex_Entity constructor so the inherited
         /// header's own setup runs first. This constructor adds nothing itself and leaves Details
         /// null.
         /// </summary>
         public Bill_SelfMadeLossBill_Entity() : base()
         { }

     }
}
