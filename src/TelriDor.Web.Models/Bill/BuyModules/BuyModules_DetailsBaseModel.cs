/*
 * Describes one line of a purchase-side bill on top of BillBase_DetailsModel: the goods, warehouse
 * and cargo location, units and conversion, and a full set of price, discount and tax amounts,
 * most with an untaxed N-prefixed twin. Almost every quantity, price and unit ID is nullable, so
 * an unfilled amount stays null rather than 0. In the sale and transfer lines the same names are
 * mostly plain decimals or ints instead. The amounts are stored side by side, and nothing here
 * recomputes one from another.
 */
using System;

namespace TelriDor.Web.Models.Bill.BuyModules
{
    [Serializable]
    [Galbenia.Web.Ajax.EntityClassAttribute(LowerCaseKey = true)]
    public class BuyModules_DetailsBaseModel : BillBase_DetailsModel, IPtypeEntityAgreeOn_Int
    {
        #region

        /// <summary>  是否启用序列号 0-否 1-进销存 2-序列号出入库</summary>
        public int IfSerial { get; set; }

        /// <summary>  序列号要求长度</summary>
        public int SerialLength { get; set; }
        /// <summary>  
        /// 备注 
        /// </summary>
        public string Remarks { get; set; }


        #endregion

        /// <summary>  
        /// 商品ID 
        /// </summary>
        public int PID { get; set; }
        /// <summary>  
        /// 是否服务类型 
        /// </summary>
        public bool IsService { get; set; }

        /// <summary>  
        /// 是否使用序列号 
        /// </summary>
        public bool IfUseGoodsNum { get; set; }
        /// <summary>  
        /// 客户编码 
        /// </summary>
        public string CustomerCode { get; set; }

        /// <summary>  
        /// 核算方式 
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>  
        /// 商品编码 
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>  
        /// 商品全名 
        /// </summary>
        public string FullName { get; set; }
        /// <summary>  
        /// 仓库全名 
        /// </summary>
        public string KFullName { get; set; }


        #region  基本单位ID

        /// <summary>
        /// MUID and UID are int?, while CargoID, KID and ItemID below are plain int, so only the
        /// unit IDs can be absent.
        /// </summary>
        public int? MUID { get; set; }

        #endregion

        #region  单位编码

        /// <summary>
        /// Spelled MunitCode here, while the transfer line uses MUnitCode, so case-sensitive
        /// lookups treat them as different names.
        /// </summary>
        public string MunitCode { get; set; }

        #endregion

        #region  辅助单位

        public string MUnit { get; set; }

        #endregion

        #region  商品单位

        public string Unit { get; set; }

        #endregion

        #region  单位ID

        public int? UID { get; set; }

        #endregion

        #region  数量

       /// <summary>
       /// Null here means no quantity was entered. Code that sums lines must handle null, because
       /// lifted decimal arithmetic with a null operand gives null.
       /// </summary>
       public decimal? Qty { get; set; }

        #endregion

        #region  单价

       public decimal? Price { get; set; }

        #endregion

        #region  未税单价

       public decimal? NPrice { get; set; }

        #endregion

        #region  金额

       public decimal? Total { get; set; }

        #endregion

        #region  未税金额(零售)

       public decimal? NTotal { get; set; }

        #endregion

        #region  折扣(零售)

       /// <summary>
       /// The retail discount fields and the wholesale tax fields sit together on every line.
       /// Nothing here links one group to the other or to Price and Total.
       /// </summary>
       public decimal? Discount { get; set; }

        #endregion

        #region  折扣价(零售)

       public decimal? DiscountPrice { get; set; }

        #endregion

        #region  未税折扣价(零售)

       public decimal? NDiscountPrice { get; set; }

        #endregion

        #region  折扣额(零售)

       public decimal? DiscountTotal { get; set; }

        #endregion

        #region  未税折扣额(零售)

       public decimal? NDiscountTotal { get; set; }

        #endregion

        #region  税(批发)

       public decimal? Tax { get; set; }

        #endregion

        #region  含税单价(批发)

       public decimal? TaxPrice { get; set; }

        #endregion

        #region  未税含税单价(批发)

       public decimal? NTaxPrice { get; set; }

        #endregion

        #region  价税合计(批发)

       public decimal? TaxTotal { get; set; }

        #endregion

        #region  未税含税合计(批发)

       public decimal? NTaxTotal { get; set; }

        #endregion

        #region  税额

       public decimal? TaxMoney { get; set; }

        #endregion

        #region  未税含税金额

       public decimal? NTaxMoney { get; set; }

        #endregion

        #region  是基本单位

        public bool IsBaseUnitID { get; set; }

        #endregion

    
        #region  基本单位数量

        public decimal? MQty { get; set; }

        #endregion

        #region  辅助单位换算关系

        public decimal? MUnitRate { get; set; }

        #endregion

        #region 辅助单位换算关系(大单位在前,小单位在后,例如 件-瓶 一件为 12 瓶) 2 X 3 瓶
        public string MUnitMsg { get; set; }

        #endregion

        #region  基本单位单价

        public decimal? MPrice { get; set; }

        #endregion

        #region  未税基本单位单价

        public decimal? NMPrice { get; set; }

        #endregion

        #region  基本单位折扣单价

        public decimal? MDiscountPrice { get; set; }

        #endregion

        #region  未税基本单位折扣单价

        public decimal? NMDiscountPrice { get; set; }

        #endregion

        #region  基本单位含税价

        public decimal? MTaxPrice { get; set; }

        #endregion

        #region  未税基本单位含税价

        public decimal? NMTaxPrice { get; set; }

        #endregion

        #region  对应UID字段

        /// <summary>
        /// The follow-unit fields are all optional here: FloatUID, FloatUnitRate and FloatQty are
        /// nullable, and the strings default to null.
        /// </summary>
        public int? FloatUID { get; set; }

        #endregion

        #region 对应单位的换算关系

        public decimal? FloatUnitRate { get; set; }

        #endregion

        #region 对应单位的换算关系(大单位在前,小单位在后,例如 件-瓶 一件为 12 瓶) 2 X 3 瓶

        public string FloatUnitMsg { get; set; }

        #endregion

        #region 对应单位
        public string FloatUnit { get; set; }

        #endregion
    
        #region  跟随单位数量

        public decimal? FloatQty { get; set; }

        #endregion

        #region  货位ID

        /// <summary>
        /// CargoID and KID are non-nullable ints, so an unset location or warehouse reads 0, not
        /// null.
        /// </summary>
        public int CargoID { get; set; }

        #endregion

        #region  货位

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

        #region  价格来源

        /// <summary>
        /// PriceSource is free text, and this model defines no set of allowed values for it.
        /// </summary>
        public string PriceSource { get; set; }

        #endregion
        #region 价格保护ID
        /// <summary>
        /// Price protection is carried as an int PBUsercodeID plus the strings PBUsercode,
        /// PBFullname, PBType and PBStandard. The ID reads 0 when none is set, while the strings
        /// read null.
        /// </summary>
        public int PBUsercodeID { get; set; }
        public string PBUsercode { get; set; }

        public string PBFullname { get; set; }

        public string PBType { get; set; }

        public string PBStandard { get; set; }

        #endregion
    }
}
