using TelriDor.DbConnection;


namespace TelriDor.VelraLia.Dto.Output.MainData
{
    /// <summary>
    /// Base data for one item as read for batch lookups; every field, including numeric ones like
    /// tax rates and day counts, is passed as a string.
    /// </summary>
    public class GetBatchPTypeBaseDataOutputDto
    {

        /// <summary>
        /// Both this and PTypeID are carried; they are separate values and neither is derived from
        /// the other here.
        /// </summary>
        public string PID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string PTypeID { get; set; }
        /// <summary>
        /// 商品代码
        /// </summary>
        public string PTypeCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string PTypeName { get; set; }
        /// <summary>
        /// 全名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 拼音码
        /// </summary>
        public string PyCode { get; set; }
        /// <summary>
        /// 商品类型 1商品 2促销品 3固定资产 4费用 5运费
        /// </summary>
        public string PTypeType { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        public string Standard { get; set; }
        /// <summary>
        /// 型号
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 区域
        /// </summary>
        public string Area { get; set; }
        /// <summary>
        /// 停用否
        /// </summary>
        public string IsStop { get; set; }
        /// <summary>
        /// 核算方式
        /// </summary>
        public string CostingMethod { get; set; }
        /// <summary>
        ///批号管理
        /// </summary>
        public string UseBatch { get; set; }
        /// <summary>
        ///序列号管理
        /// </summary>
        public string IfSerial { get; set; }
        /// <summary>
        ///序列号位数
        /// </summary>
        public string SerialCount { get; set; }
        /// <summary>
        ///有效天数
        /// </summary>
        public string ValidDays { get; set; }
        /// <summary>
        /// 有效期天数
        /// </summary>
        public string UsefulLifeDay { get; set; }
        /// <summary>
        /// 周转天数
        /// </summary>
        public string TurnoverDays { get; set; }
        /// <summary>
        /// 基本单位
        /// </summary>
        public string BaseUnitId { get; set; }
        /// <summary>
        /// 销售单位
        /// </summary>
        public string SaleUnitId { get; set; }
        /// <summary>
        /// 采购单位
        /// </summary>
        public string BuyUnitId { get; set; }
        /// <summary>
        /// 库存单位
        /// </summary>
        public string StockUnitId { get; set; }
        /// <summary>
        ///采购税率
        /// </summary>
        public string BuyTax { get; set; }
        /// <summary>
        /// 销售税率
        /// </summary>
        public string SaleTax { get; set; }
        /// <summary>
        /// 使用进项税控码
        /// </summary>
        public string UseEntryCode { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }





    }
}
