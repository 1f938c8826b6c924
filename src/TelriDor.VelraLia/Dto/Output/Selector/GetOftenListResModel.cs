using TelriDor.VelraLia.Descriptor;

namespace TelriDor.VelraLia.Dto.Output.Selector
{
    /// <summary>
    /// GetOftenList接口返回参数
    /// </summary>
    public class GetOftenListResModel
    {
        /// <summary>
        /// 公司ID,读取时同时祥端ID
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// 代码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Content { get; set; }
    }
}
