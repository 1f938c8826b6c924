using TelriDor.VelraLia.Descriptor;

namespace TelriDor.VelraLia.Dto.Output.Selector
{
    /// <summary>
    /// GetPTypeClass接口返回参数
    /// </summary>
    public class GetPTypeClassResModel
    {
        /// <summary>
        /// 对应商品ID
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// 商品分类ID
        /// </summary>
        public string PTypeID { get; set; }

        /// <summary>
        /// 父ID
        /// </summary>
        public string ParID { get; set; }

        /// <summary>
        /// 编码级次
        /// </summary>
        public string Level { get; set; }

        /// <summary>
        /// 是否辅助类算法中启用(1=是，其他=否) 
        /// </summary>
        public string OtherClass { get; set; }

        /// <summary>
        /// 商品类别(0=商品，1=材料，2=物料，3=配件，4=固定资产，5=费用，6=应交税金，7=服务，8=零售职业，9=会员储值，10=赠品，11=原材料，12=半成品，13=产成品，14=权益,15=折扣商品)
        /// </summary>
        public string PTypeType { get; set; }

        /// <summary>
        /// 分类代码
        /// </summary>
        public string PTypeCode { get; set; }

        /// <summary>
        /// 分类名
        /// </summary>
        public string PTypeName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
    }
}
