using TelriDor.VelraLia.Descriptor;

namespace TelriDor.VelraLia.Dto.Output.Selector
{
    /// <summary>
    /// GetBTypeList接口返回参数
    /// </summary>
    public class GetBTypeListBackModel
    {
        /// <summary>
        /// 对应单位ID
        /// </summary>
        public string BID { get; set; }

        /// <summary>
        /// 单位分类ID
        /// </summary>
        public string BTypeID { get; set; }

        /// <summary>
        /// 父ID
        /// </summary>
        public string ParID { get; set; }

        /// <summary>
        /// 本级下级档案数量
        /// </summary>
        public string SonNum { get; set; }

        /// <summary>
        /// 编码级次
        /// </summary>
        public string Level { get; set; }

        /// <summary>
        /// 客户供应商类型(0=供应商，1=客户，2=供应和客户)
        /// </summary>
        public string CustomerType { get; set; }

        /// <summary>
        /// 代码(第一级为自动依次向后排.1,2,3...第二级为上上级代码+本级代码依次向后排)
        /// </summary>
        public string BTypeCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string BTypeName { get; set; }

        /// <summary>
        /// 名称(用于查找,如代码三级,则将所有级次用-连接.如:1-2-3)
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 归口单位ID
        /// </summary>
        public string DenominateBID { get; set; }

        /// <summary>
        /// 归口单位代码
        /// </summary>
        public string DenominateBTypeCode { get; set; }

        /// <summary>
        /// 归口单位名称
        /// </summary>
        public string DenominateBTypeName { get; set; }

        /// <summary>
        /// 拼音码
        /// </summary>
        public string PyCode { get; set; }

        /// <summary>
        /// 业务员ID
        /// </summary>
        public string EID { get; set; }

        /// <summary>
        /// 业务员代码
        /// </summary>
        public string ETypeCode { get; set; }

        /// <summary>
        /// 业务员名称
        /// </summary>
        public string ETypeName { get; set; }

        /// <summary>
        /// 区域ID
        /// </summary>
        public string ARID { get; set; }

        /// <summary>
        /// 区域代码
        /// </summary>
        public string AreaCode { get; set; }

        /// <summary>
        /// 区域名称
        /// </summary>
        public string AreaName { get; set; }

        /// <summary>
        /// 采购价格类型（0=零售价，1=最低售价，2=批发价，3=配送价，4=会员价，5=应收价，6=成本价）
        /// </summary>
        public string BuyPriceType { get; set; }

        /// <summary>
        /// 采购折扣
        /// </summary>
        public string BuyDiscount { get; set; }

        /// <summary>
        /// 销售价格类型（0=零售价，1=最低售价，2=批发价，3=配送价，4=会员价，5=应收价，6=成本价）
        /// </summary>
        public string SalePriceType { get; set; }

        /// <summary>
        /// 销售折扣
        /// </summary>
        public string SaleDiscount { get; set; }

        /// <summary>
        /// 币种ID
        /// </summary>
        public string CID { get; set; }

        /// <summary>
        /// 跟踪价格(0=客户供应商价格，1=价格表，2=价格方案)
        /// </summary>
        public string PriceTrack { get; set; }

        /// <summary>
        /// 电话1
        /// </summary>
        public string Tel1 { get; set; }

        /// <summary>
        /// 电话2
        /// </summary>
        public string Tel2 { get; set; }

        /// <summary>
        /// 电话3
        /// </summary>
        public string Tel3 { get; set; }

        /// <summary>
        /// 联系地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 是否停用（0=否，1=是）
        /// </summary>
        public string IsStop { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 应收账款收款月份最后一日 
        /// </summary>
        public string GatheringMonthDay { get; set; }

        /// <summary>
        /// 应付账款付款月份最后一日 
        /// </summary>
        public string PaymentMonthDay { get; set; }

        /// <summary>
        /// 应收票据收款月份最后一日 
        /// </summary>
        public string GatheringDzMonthDay { get; set; }

        /// <summary>
        /// 应付票据付款月份最后一日 
        /// </summary>
        public string PaymentDzMonthDay { get; set; }

        /// <summary>
        /// 收款限期日 
        /// </summary>
        public string GatheringLimitDay { get; set; }

        /// <summary>
        /// 付款限期日 
        /// </summary>
        public string PaymentLimitDay { get; set; }
    }
}
