/*
 * Describes one line of a sales-side bill on top of BillBase_DetailsModel. It carries goods,
 * warehouse and cargo location, base and follow units, and retail discount and wholesale tax
 * amounts with their untaxed N-prefixed twins. It also holds a reference cost price, a promotion
 * flag and price protection. Unlike the purchase line, amounts and IDs here are plain decimals and
 * ints, so an unset value reads 0, and MQty is the only nullable number. Each amount is stored on
 * its own, with no property computing one from another.
 */
namespace TelriDor.Web.Models.Bill.SaleModules
{
    /// <summary>
    /// Implements IPtypeEntityAgreeOn_Int like the purchase and transfer lines, so all three can be
    /// handled through that interface.
    /// </summary>
    public class SaleModules_DetailsBaseModel : BillBase_DetailsModel, IPtypeEntityAgreeOn_Int
    {
        /// <summary>
        /// SerialLength and IfSerial are unlabelled ints; IfUseGoodsNum further down is a separate
        /// bool.
        /// </summary>
        public int SerialLength { get; set; }

        public int IfSerial { get; set; }

        ///<summary>客户编码</summary>
        public string CustomerCode { get; set; }

        ///<summary>单位编码</summary>
        public string MunitCode { get; set; }



        #region 价格来源
        public string PriceSource { get; set; }

        #endregion

        #region  单位ID

        /// <summary>
        /// UID is a non-nullable int here, unlike the int? UID on the purchase line.
        /// </summary>
        public int UID { get; set; }
        
        #endregion

        ///<summary>数量</summary>
        public decimal Qty { get; set; }

        ///<summary>单价</summary>
        public decimal Price { get; set; }

        ///<summary>未税单价</summary>
        public decimal NPrice { get; set; }

        ///<summary>金额</summary>
        public decimal Total { get; set; }

        ///<summary>未税金额</summary>
        public decimal NTotal { get; set; }

        ///<summary>折扣(零售)</summary>
        public decimal Discount { get; set; }

        ///<summary>折扣价(零售)</summary>
        public decimal DiscountPrice { get; set; }

        ///<summary>未税折扣价(零售)</summary>
        public decimal NDiscountPrice { get; set; }

        ///<summary>折扣额(零售)</summary>
        public decimal DiscountTotal { get; set; }

        ///<summary>未税折扣额</summary>
        public decimal NDiscountTotal { get; set; }

        ///<summary>税(批发)</summary>
        public decimal Tax { get; set; }

        ///<summary>含税单价(批发)</summary>
        public decimal TaxPrice { get; set; }

        ///<summary>未税含税单价(批发)</summary>
        public decimal NTaxPrice { get; set; }

        ///<summary>价税合计(批发)</summary>
        public decimal TaxTotal { get; set; }

        ///<summary>未税含税合计(批发)</summary>
        public decimal NTaxTotal { get; set; }

        ///<summary>税额</summary>
        public decimal TaxMoney { get; set; }

        ///<summary>未税含税金额</summary>
        public decimal NTaxMoney { get; set; }



        #region  基本单位ID

        public int MUID { get; set; }

        #endregion

        #region  是否基本单位ID

        public bool IsBaseUnitID { get; set; }

        #endregion

        #region  基本单位数量

        /// <summary>
        /// MQty is decimal? while Qty is decimal, so arithmetic that mixes them yields decimal?.
        /// For example, Qty 5 plus a null MQty gives null, not 5.
        /// </summary>
        public decimal? MQty { get; set; }

        #endregion

        #region  基本单位

        public string MUnit { get; set; }

        #endregion

        #region  单位

        public string Unit { get; set; }

        #endregion

        #region  辅助单位换算关系

        public decimal MUnitRate { get; set; }

        #endregion

        #region  辅助单位换算关系(大单位在前,小单位在后,例如 件-瓶 一件为 12 瓶) 2 X 3 瓶

        public string MUnitMsg { get; set; }

        #endregion

        #region  基本单位单价

        public decimal MPrice { get; set; }
        #endregion

        #region  基本单位未税单价

        public decimal NMPrice { get; set; }
        #endregion

        #region  基本单位折扣单价

        public decimal MDiscountPrice { get; set; }

        #endregion

        #region  基本单位未税折扣单价

        public decimal NMDiscountPrice { get; set; }

        #endregion

        #region  基本单位含税价

        public decimal MTaxPrice { get; set; }
        #endregion

        #region  基本单位未税含税单价

        public decimal NMTaxPrice { get; set; }
        #endregion



        #region 对应UID字段

        public int FloatUID { get; set; }

        #endregion

        #region 对应单位的换算关系

        public decimal FloatUnitRate { get; set; }

        #endregion

        #region 对应单位的换算关系(大单位在前,小单位在后,例如 件-瓶 一件为 12 瓶) 2 X 3 瓶

        public string FloatUnitMsg { get; set; }

        #endregion

        #region 对应单位
        public string FloatUnit { get; set; }
        #endregion

        #region 跟随单位数量

        public decimal FloatQty { get; set; }

        #endregion

        #region  货位ID

        public int CargoID { get; set; }

        #endregion

        #region  货位全名

        public string CargoFullName { get; set; }

        #endregion

        #region  类型ID

        public int ItemTypeID { get; set; }

        #endregion

        #region  商品ID

        public int ItemID { get; set; }

        #endregion

        #region  商品名称

        public string ItemName { get; set; }

        #endregion

        #region  仓库ID

        public int KID { get; set; }

        #endregion

        #region 仓库全名

        public string KFullName { get; set; }

        #endregion

        #region  备注

        public string Remarks { get; set; }

        #endregion


        /// <summary>
        /// PID has no label here; like ItemID it is a plain int, and nothing ties the two together.
        /// </summary>
        public int PID { get; set; }


        #region  核算方式

        public int CostingMethod { get; set; }

        #endregion

        #region 商品编码
        public string UserCode { get; set; }

        #endregion

        #region 商品全名
        public string FullName { get; set; }
        #endregion

        #region 是否为服务类型商品
        public bool IsService { get; set; }
        #endregion



        #region 参考成本价

        /// <summary>
        /// ReferCostPrice is stored, not computed, and reads 0 until filled.
        /// </summary>
        public decimal ReferCostPrice { get; set; }

        #endregion

        #region 是否启用序列号

        public bool IfUseGoodsNum { get; set; }
        #endregion

        #region 促销
        /// <summary>
        /// IfPromotion is an int rather than a bool and reads 0 on a new line.
        /// </summary>
        public int IfPromotion { get; set; }

        #endregion

        #region 价格保护ID
        /// <summary>
        /// The price protection fields use the same five names as on the purchase line, so values
        /// can be copied between the two by name.
        /// </summary>
        public int PBUsercodeID { get; set; }
        public string PBUsercode { get; set; }
        public string PBFullname { get; set; }
        public string PBType { get; set; }
        public string PBStandard { get; set; }
        #endregion
    }
}
