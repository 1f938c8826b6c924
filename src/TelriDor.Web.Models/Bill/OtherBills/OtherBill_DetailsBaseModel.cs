/*
 * Describes one detail line of the other bills on top of BillBase_DetailsModel: goods, warehouse,
 * cargo location, unit conversion, follow-unit data, cost-price protection and a per-line
 * BillType. All quantities and prices are plain decimals and all IDs plain ints, so unset values
 * read 0.
 */
namespace TelriDor.Web.Models.Bill.OtherBills
{
    /// <summary>
    /// 对应【ODetails】
    /// </summary>
    public class OtherBill_DetailsBaseModel : BillBase_DetailsModel
    {
        ///<summary>
        ///换算关系
        ///</summary>
        public string ConversionRelationShip { get; set; }

        #region 商品全名
        /// <summary>
        /// Initialized to string.Empty, so a new line reports an empty name rather than null. Every
        /// other string here starts null, and a check for null alone will not catch an unnamed
        /// line.
        /// </summary>
        public string FullName { get; set; } = string.Empty;
        #endregion

        #region 单位编码

        public string MunitCode { get; set; }

        #endregion

        #region  数量

        public decimal Qty { get; set; }

        #endregion

        #region  单价

        public decimal Price { get; set; }

        #endregion

        #region  未税单价

        /// <summary>
        /// Nmprice and NPrice are separate decimals with different labels; note the casing Nmprice,
        /// unlike NMPrice on the sale line.
        /// </summary>
        public decimal Nmprice { get; set; }

        #endregion

        #region  未税未折扣单价

        public decimal NPrice { get; set; }

        #endregion

        #region  金额

        public decimal Total { get; set; }

        #endregion

        #region  是基本单位

        public bool IsBaseUnitID { get; set; }

        #endregion

        #region  单位ID

        public int UID { get; set; }

        #endregion

        #region  基本单位ID

        public int MUID { get; set; }

        #endregion

        #region  基本单位数量

        public decimal MQty { get; set; }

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

        #region 跟随UID
        public int FloatUID { get; set; }
        #endregion

        #region 跟随单位的换算关系
        public decimal FloatUnitRate { get; set; }

        #endregion

        #region 跟随单位的换算关系(大单位在前,小单位在后,例如 件-瓶 一件为 12 瓶) 2 X 3 瓶
        public string FloatUnitMsg { get; set; }

        #endregion

        #region 跟随单位
        public string FloatUnit { get; set; }

        #endregion

        #region 草稿
        public bool Draft { get; set; }
        #endregion

        #region  跟随单位数量

        public decimal FloatQty { get; set; }

        #endregion

        #region  货位ID

        public int CargoID { get; set; }

        #endregion

        #region  商品ID

        public int ItemID { get; set; }

        #endregion

        #region  类型ID

        public int ItemTypeID { get; set; }

        #endregion

        #region 供应商店铺ID
        public int SID { get; set; }

        #endregion


        #region  备注

        public string Remarks { get; set; }

        #endregion
        #region  仓库全名

        public string KFullName { get; set; }

        #endregion

        #region  货位全名

        public string CargoFullName { get; set; }

        #endregion

        #region  商品名称

        public string ItemName { get; set; }

        #endregion

        #region  客户编码

        public string CustomerCode { get; set; }

        #endregion

        #region  商品单位

        public string Unit { get; set; }

        #endregion

        #region  商品辅助单位

        public string MUnit { get; set; }

        #endregion

        #region  仓库ID

        public int KID { get; set; }

        #endregion

        #region  业务类型

        /// <summary>
        /// BillType here is a plain int, while AuditingEntity types its BillType with the BillType
        /// enum, so comparing the two needs a cast.
        /// </summary>
        public int BillType { get; set; }

        #endregion

        #region  商品ID

        /// <summary>
        /// PID and ItemID are both labelled as the goods ID and both are plain ints; the model does
        /// not keep them in step.
        /// </summary>
        public int PID { get; set; }

        #endregion

        #region  核算方式

        public int CostingMethod { get; set; }

        #endregion

        #region  商品编码
        public string UserCode { get; set; }

        #endregion

        #region 是否启用序列号

        public bool IfUseGoodsNum { get; set; }

        #endregion

        #region 采购成本价保护

        /// <summary>
        /// Only the ID and code of the cost-price protection are kept here, fewer fields than the
        /// purchase and sale lines carry.
        /// </summary>
        public int PBUsercodeID { get; set; }
        public string PBUsercode { get; set; }

        #endregion

    }

}
