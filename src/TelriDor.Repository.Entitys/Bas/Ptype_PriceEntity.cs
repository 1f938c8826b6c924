using JalviTec.ORM;

namespace TelriDor.Repository.Entitys.Bas
{
    /// <summary>
    /// 物料单位价格
    /// </summary>
    [TableMapper("Bas_PType_Price")]
    public class Ptype_PriceEntity
    {
        /// <summary>
        /// 主键
        /// </summary>
        [ColumnMapper(IsIdentity =true,IsPrimaryKey =true)]
        public int _ID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 单位ID
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 连规换算
        /// </summary>
        public bool RateType { get; set; }
        /// <summary>
        /// 主副计量单位对应数量
        /// </summary>
        public decimal UnitRate { get; set; }
        /// <summary>
        /// 是否主计量单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 单位条码
        /// </summary>
        public string EntryCode { get; set; }
        /// <summary>
        /// 单位对应的多条码
        /// </summary>
        public bool IsMultipleEntryCode { get; set; }
        /// <summary>
        /// 采购价1级
        /// </summary>
        public decimal PreBuyPrice1 { get; set; }
        /// <summary>
        /// 采购价2级
        /// </summary>
        public decimal PreBuyPrice2 { get; set; }
        /// <summary>
        /// 采购价3级
        /// </summary>
        public decimal PreBuyPrice3 { get; set; }
        /// <summary>
        /// 采购价4级
        /// </summary>
        public decimal PreBuyPrice4 { get; set; }
        /// <summary>
        /// 采购价5级
        /// </summary>
        public decimal PreBuyPrice5 { get; set; }
        /// <summary>
        /// 预设销售价1级
        /// </summary>
        public decimal PreSalePrice1 { get; set; }
        /// <summary>
        /// 预设销售价2级
        /// </summary>
        public decimal PreSalePrice2 { get; set; }
        /// <summary>
        /// 预设销售价3级
        /// </summary>
        public decimal PreSalePrice3 { get; set; }
        /// <summary>
        /// 预设销售价4级
        /// </summary>
        public decimal PreSalePrice4 { get; set; }
        /// <summary>
        /// 预设销售价5级
        /// </summary>
        public decimal PreSalePrice5 { get; set; }
        /// <summary>
        /// 预设销售价6级
        /// </summary>
        public decimal PreSalePrice6 { get; set; }
        /// <summary>
        /// 预设销售价7级
        /// </summary>
        public decimal PreSalePrice7 { get; set; }
        /// <summary>
        /// 预设销售价8级
        /// </summary>
        public decimal PreSalePrice8 { get; set; }
        /// <summary>
        /// 预设销售价9级
        /// </summary>
        public decimal PreSalePrice9 { get; set; }
        /// <summary>
        /// 预设销售价10级
        /// </summary>
        public decimal PreSalePrice10 { get; set; }
        /// <summary>
        /// 零售价
        /// </summary>
        public decimal RetailPrice { get; set; }
        /// <summary>
        /// 最高销售价
        /// </summary>
        public decimal TopSalePrice { get; set; }
        /// <summary>
        /// 最低销售价
        /// </summary>
        public decimal LowSalePrice { get; set; }
        /// <summary>
        /// 最高采购价
        /// </summary>
        public decimal TopBuyPrice { get; set; }
        /// <summary>
        /// 参考成本价
        /// </summary>
        public decimal ReferCostPrice { get; set; }
        /// <summary>
        /// 大组最近进货价
        /// </summary>
        public decimal RecAmgSTypeBuyPrice { get; set; }
        /// <summary>
        /// 大组最近销货价
        /// </summary>
        public decimal RecAmgSTypeSalePrice { get; set; }
        /// <summary>
        /// 最小采购批量
        /// </summary>
        public decimal MinBuyQty { get; set; }

    }
}
