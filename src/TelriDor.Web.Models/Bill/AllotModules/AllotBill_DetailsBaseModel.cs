/*
 * Describes one line of a stock transfer bill. On top of the shared BillBase_DetailsModel it adds
 * the goods, quantities in the entered, base and follow units, and the source and target
 * warehouses and cargo locations. Price, Total and MPrice are nullable, so an unpriced line can be
 * told apart from a zero price. Every quantity is a plain decimal, so a missing quantity reads 0.
 */
namespace TelriDor.Web.Models.Bill.AllotModules
{
    /// <summary>
    /// 对应【AllotBill_Details】
    /// </summary>
    public class AllotBill_DetailsBaseModel : BillBase_DetailsModel, IPtypeEntityAgreeOn_Int
    {
        ///<summary>
        ///换算关系
        ///</summary>
        public string ConversionRelationShip { get; set; }

        #region 是否为服务类型商品
        public bool IsService { get; set; }
        #endregion


        #region 序列号长度

        public int SerialLength { get; set; }
        #endregion

      
        #region 是否启用序列号

        /// <summary>
        /// IfSerial is an int flag here, while IfUseGoodsNum at the end is a bool, so code reading
        /// serial settings has to use the type each property has.
        /// </summary>
        public int IfSerial { get; set; }
        #endregion
        #region 单位编码

        public string MUnitCode { get; set; }

        #endregion

        #region 草稿

        public bool Draft { get; set; }

        #endregion

        #region 商品ID
        public int ItemID { get; set; }

        #endregion

        #region 商品名称
        public string ItemName { get; set; }

        #endregion

        #region 类型ID
        public int ItemTypeID { get; set; }

        #endregion

        #region 备注
        public string Remarks { get; set; }
        #endregion


        /// <summary>
        /// PID sits beside ItemID with no label; both are plain ints and nothing here keeps them
        /// equal.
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

        #region  数量

        public decimal Qty { get; set; }

        #endregion

        #region  单价
        public decimal? Price { get; set; }

        #endregion

        #region  金额

        public decimal? Total { get; set; }
        #endregion

        #region  是基本单位

        /// <summary>
        /// IsBaseUnitID is a bool stored apart from UID and MUID, so setting UID equal to MUID does
        /// not change it.
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        #endregion

        #region  单位ID

        public int UID { get; set; }

        #endregion

        #region  基本单位

        public string MUnit { get; set; }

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

        public decimal? MPrice { get; set; }

        #endregion

        #region 对应UID字段

        /// <summary>
        /// The Float fields describe a second, follow unit on the same line, with its own UID,
        /// rate, message, name and quantity. They are stored values and are not computed from the
        /// base-unit fields.
        /// </summary>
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

        #region  单位
        public string Unit { get; set; }
        #endregion


        #region  调入仓库ID

        /// <summary>
        /// Each warehouse and cargo ID has a matching FullName string that is not derived from it,
        /// so changing an ID leaves the old name in place unless both are set together.
        /// </summary>
        public int KInID { get; set; }

        #endregion

        #region  调入仓库名称

        public string KInFullName { get; set; }

        #endregion

        #region  调出仓库ID

        public int KOutID { get; set; }

        #endregion

        #region  调出仓库名称

        public string KOutFullName { get; set; }

        #endregion

        #region  调入货位ID

        public int InCargoID { get; set; }

        #endregion

        #region  调入货位

        public string InCargoFullName { get; set; }

        #endregion

        #region  调出货位ID

        public int OutCargoID { get; set; }

        #endregion

        #region  调出货位

        public string OutCargoFullName { get; set; }

        #endregion

        #region 属性修改前的状态

        public int RedWord { get; set; }
        #endregion

        public bool IfUseGoodsNum { get; set; }
    }
}
