namespace TelriDor.Web.BasicConfigModules.Application.Dto.PtypePriceInfo
{
    using Galbenia.AutoMappers;
    using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
    using TelriDor.Web.BasicConfigModules.Domain.Model.PtypePriceInfo;

    /// <summary>
    /// AutoMapper maps this to PmPriceBatchEntity; property names must match the entity's members
    /// to map.
    /// </summary>
    [CreateMapTo(typeof(PmPriceBatchEntity))]
    public class PmPriceBatchDto
    {
        /// <summary>
        /// 方案Id
        /// </summary>
        public int? SID { get; set; }

        /// <summary>
        /// 商品范围过滤
        /// </summary>
        public string PtypeidFilter { get; set; }

        /// <summary>
        /// 商品id集合
        /// </summary>
        public string PtypeFilter { get; set; }

        /// <summary>
        /// 客商类型
        /// </summary>
        public string Kid { get; set; }

        /// <summary>
        /// 单位过滤
        /// </summary>
        public string Unitfilter { get; set; }

        /// <summary>
        /// 价格方案
        /// </summary>
        public string Pcid { get; set; }

        /// <summary>
        /// 价格过滤
        /// </summary>
        public string Pricefilter { get; set; }

        /// <summary>
        /// 目标单价
        /// </summary>
        public string DestPriceFiled { get; set; }
        /// <summary>
        /// 基准调价
        /// </summary>
        public string SrcPriceFiled { get; set; }
        /// <summary>
        /// 运算符：加、减、乘、除
        /// </summary>
        public string OperatorStr { get; set; }
        /// <summary>
        /// 调价幅度
        /// </summary>
        public decimal Value { get; set; }

        /// <summary>
        /// 对齐到小数点
        /// </summary>
        public int RoundDecimals { get; set; }
        /// <summary>
        /// 更新sql
        /// </summary>
        public string UpdateSql { get; set; }
        /// <summary>
        /// 更新为0的sql
        /// </summary>
        public string UpdateZeroSql { get; set; }
        /// <summary>
        /// 显示方式
        /// </summary>
        public int DisplayZero { get; set; } = 1;
    }
}
