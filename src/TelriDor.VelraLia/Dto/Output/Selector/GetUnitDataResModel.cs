using TelriDor.VelraLia.Descriptor;

namespace TelriDor.VelraLia.Dto.Output.Selector
{
    /// <summary>
    /// GetUnitData接口返回参数
    /// </summary>
    public class GetUnitDataResModel
    {
        /// <summary>
        /// 计量单位ID
        /// </summary>
        public string UID { get; set; }

        /// <summary>
        /// 计量单位代码
        /// </summary>
        public string UnitCode { get; set; }

        /// <summary>
        /// 计量单位名称
        /// </summary>
        public string UnitName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
    }
}
