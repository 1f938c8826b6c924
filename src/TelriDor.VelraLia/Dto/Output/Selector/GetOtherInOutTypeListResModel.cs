using TelriDor.VelraLia.Descriptor;

namespace TelriDor.VelraLia.Dto.Output.Selector
{
    /// <summary>
    /// GetOtherInOutTypeList接口返回参数
    /// </summary>
    public class GetOtherInOutTypeListResModel
    {
        /// <summary>
        /// 费用ID
        /// </summary>
        public string BusineTypeID { get; set; }

        /// <summary>
        /// 费用名称
        /// </summary>
        public string BusineTypeName { get; set; }

        /// <summary>
        /// 第一对方账户ID
        /// </summary>
        public string AID { get; set; }

        /// <summary>
        /// 第一对方账户代码
        /// </summary>
        public string ATypeCode { get; set; }

        /// <summary>
        /// 第一对方账户名称
        /// </summary>
        public string ATypeName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
    }
}
