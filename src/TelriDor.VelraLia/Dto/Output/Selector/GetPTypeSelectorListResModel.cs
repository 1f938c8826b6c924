using TelriDor.VelraLia.Descriptor;

namespace TelriDor.VelraLia.Dto.Output.Selector
{
    /// <summary>
    /// GetPTypeSelectorList接口返回参数
    /// </summary>
    public class GetPTypeSelectorListResModel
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
        /// 本级下级商品数量
        /// </summary>
        public string SonNum { get; set; }

        /// <summary>
        /// 编码级次
        /// </summary>
        public string Level { get; set; }

        /// <summary>
        /// 商品类型别(0=商品，1=材料，2=物料，3=配件，4=固定资产，5=费用，6=应交税金，7=服务，8=零售职业，9=会员储值，10=赠品，11=原材料，12=半成品，13=产成品，14=权益,15=折扣商品)
        /// </summary>
        public string PTypeType { get; set; }

        /// <summary>
        /// 代码(第一级为自动依次排.1,2,3...第二级为上上级代码+本级代码依次向后排)
        /// </summary>
        public string PTypeCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string PTypeName { get; set; }

        /// <summary>
        /// 名称(用于查找,如代码三级,则将所有级次用-连接.如:1-2-3)
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 拼音码
        /// </summary>
        public string PyCode { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        public string Standard { get; set; }

        /// <summary>
        /// 型号
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 区位
        /// </summary>
        public string Area { get; set; }

        /// <summary>
        /// 是否采用批次管理(0=否，1=是） 
        /// </summary>
        public string UseBatch { get; set; }

        /// <summary>
        /// 是否启用序列号（0=否，1=是） 
        /// </summary>
        public string IfSerial { get; set; }

        /// <summary>
        /// 是否停用（0=否，1=是）
        /// </summary>
        public string IsStop { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
    }
}
