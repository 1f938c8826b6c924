/*
 * Holds one detail line of a price-adjustment bill as returned for display, as a plain property
 * set with no behavior, and AdPriceBillOutputEntity carries these rows in its Details list. It
 * mirrors AdPriceBillDetailEntity but adds readable names and extra unit data (ItemName,
 * ItemTypeID, Unit, MUID, MUnit, MUnitRate, FloatUnit), and it leaves out GoodsCostOrder and the
 * second ItemId. As with the input row, no amounts are derived here, so the before, after and
 * difference totals are whatever the filling code assigns.
 */
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Expense.AdPriceBill.Domain{
    /// <summary>
    /// 调价单明细实体类 Entity {33}
    /// </summary>
    public class AdPriceBillDetailOutputEntity {
        #region public属性

        /// <summary>
        /// FullName is the only string with an initializer, so it starts empty. Every other string
        /// here, including display names such as ItemName, Unit, MUnit and FloatUnit, stays null
        /// until it is filled.
        /// </summary>
        public string FullName { get; set; } = string.Empty;

        /// <summary>前端传来的行号，弃之不用</summary>
        public int __RowIndex { get; set; }

        /// <summary>单据内码</summary>
        public long BillNumberID { get; set; }

        /// <summary>备注</summary>
        public string Remarks { get; set; }

        /// <summary>红冲标记</summary>
        public int RedWord { get; set; }

        /// <summary>货品ID</summary>
        public int PID { get; set; }

        /// <summary>计价方式</summary>
        public int CostingMethod { get; set; }

        /// <summary>货品代码</summary>
        public string UserCode { get; set; }

        /// <summary>单据细单ID</summary>
        public int ID { get; set; }

        /// <summary>更改全部库存标志</summary>
        public int ChangeAllStock { get; set; }

        /// <summary>强行指定成本价</summary>
        public decimal InputCostPrice { get; set; }

        /// <summary>商品批次号</summary>
        public string GoodsNumber { get; set; }

        /// <summary>生产批号</summary>
        public string ProduceDate { get; set; }

        /// <summary>有效期</summary>
        public string ValidDate { get; set; }

        /// <summary>货品成本价</summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>是否指定了成本价</summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>客户间的调价</summary>
        public int SID { get; set; }

        /// <summary>客户间的调价</summary>
        public int KID { get; set; }
        
        /// <summary>[前端带入]客户全称</summary>
        public string KFullName { get; set; }

        /// <summary>修改价格的料品的生成单据号</summary>
        public int FromBillNumberID { get; set; }

        /// <summary>修改价格的料品的生成单据类型</summary>
        public BillType FromBillType { get; set; }

        /// <summary>修改价格的料品的生成单据ID</summary>
        public int FromBillID { get; set; }

        /// <summary>商品ID</summary>
        public int ItemID { get; set; }

        /// <summary>[前端带入]商品全称</summary>
        public string ItemName { get; set; }
        
        /// <summary>[前端带入]商品类别ID</summary>
        public int ItemTypeID { get; set; }
        
        /// <summary>商品ID</summary>
        public int CargoId { get; set; }
        
        /// <summary>[前端带入]商品全称</summary>
        public string CargoFullName { get; set; }

        /// <summary>数量</summary>
        public decimal Qty { get; set; }

        /// <summary>基本单位ID</summary>
        public int UID { get; set; }

        /// <summary>[前端带入]基本单位全称</summary>
        public string Unit { get; set; }

        /// <summary>多单位时进货单位ID</summary>
        public int MUID { get; set; }

        /// <summary>[前端带入]多单位时进货单位全称</summary>
        public string MUnit { get; set; }

        /// <summary>变价单位ID</summary>
        public int FloatUID { get; set; }
        
        /// <summary>多单位时进货单位换算比</summary>
        public decimal MUnitRate { get; set; } = decimal.One;

        /// <summary>变价单位换算比</summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>变价单位</summary>
        public string FloatUnit { get; set; }

        /// <summary>变价数量</summary>
        public decimal FloatQty { get; set; }

        /// <summary>调整前的单价</summary>
        public decimal BeforePrice { get; set; }

        /// <summary>调整前金额</summary>
        public decimal BeforeTotal { get; set; }

        /// <summary>
        /// This property is spelled AdRate here but Adrate on the input detail entity, so a
        /// case-sensitive copy by name between the two leaves it at 0. Nearby, MUnitRate defaults
        /// to 1 while FloatUnitRate defaults to 0. Multiplying a quantity by an unset MUnitRate,
        /// say 5 × 1, leaves 5. Dividing by an unset FloatUnitRate throws DivideByZeroException,
        /// because decimal division by zero throws.
        /// </summary>
        public decimal AdRate { get; set; }

        /// <summary>调整后单价</summary>
        public decimal AfterPrice { get; set; }

        /// <summary>调整后金额</summary>
        public decimal AfterTotal { get; set; }

        /// <summary>调整的差额</summary>
        public decimal ChangeTotal { get; set; }

        /// <summary>明细显示的先后顺序</summary>
        public int ShowOrder { get; set; }

        /// <summary>单据审核状态，为true是草稿，为false是审核</summary>
        public bool Draft { get; set; }

        /// <summary>是否期初，是期初单据置1，否则置0</summary>
        public bool IsIni { get; set; }

        /// <summary>单据类型</summary>
        public BillType BillType { get; set; }
        
        /// <summary>
        /// Unset, this holds the zero value of ModifyAuditBillDetailState, so a row built without
        /// assigning it reports that default state. Serial, IfSerial and SerialLength below default
        /// to null, 0 and 0 until filled.
        /// </summary>
        public ModifyAuditBillDetailState BillDetailState { get; set; }

        /// <summary>串号</summary>
        public string Serial { get; set; }

        /// <summary>是否启用串号</summary>
        public int IfSerial { get; set; }

        /// <summary>串号长度</summary>
        public int SerialLength { get; set; }

        /// <summary>备注1</summary>
        public string Remarks1 { get; set; }

        /// <summary>备注2</summary>
        public string Remarks2 { get; set; }

        #endregion
    }
}
