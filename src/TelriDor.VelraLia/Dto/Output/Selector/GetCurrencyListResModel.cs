using TelriDor.VelraLia.Descriptor;

namespace TelriDor.VelraLia.Dto.Output.Selector
{
    /// <summary>
    /// GetCurrencyList接口返回参数
    /// </summary>
    public class GetCurrencyListResModel
    {
        /// <summary>
        /// 币种ID
        /// </summary>
        public string CID { get; set; }

        /// <summary>
        /// 代码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 币种名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 拼音码
        /// </summary>
        public string PyCode { get; set; }

        /// <summary>
        /// 本位币（0=否，1=是）
        /// </summary>
        public string HomeCurrency { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public string Rate { get; set; }

        /// <summary>
        /// 汇率基准（0=一个外币=N本位币,1=一个本位币=N外币）
        /// </summary>
        public string BasisType { get; set; }

        /// <summary>
        /// 汇率基准名称
        /// </summary>
        public string BasisTypeName { get; set; }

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
