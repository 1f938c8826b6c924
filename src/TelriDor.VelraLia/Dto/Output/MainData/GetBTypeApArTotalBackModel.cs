namespace TelriDor.VelraLia.Dto.Output.MainData
{
    /// <summary>
    /// 往来单位 应收应付金额 返回模型
    /// </summary>
    public class GetBTypeApArTotalBackModel
    {
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string BID { get; set; }

        /// <summary>
        /// 预收账款金额
        /// </summary>
        public string YRTotal { get; set; }

        /// <summary>
        /// 预付账款金额
        /// </summary>
        public string YPTotal { get; set; }

        /// <summary>
        /// 应收账款金额
        /// </summary>
        public string ARTotal { get; set; }

        /// <summary>
        /// 应付账款金额
        /// </summary>
        public string APTotal { get; set; }

        /// <summary>
        /// 当期预收增加金额
        /// </summary>
        public string NYRTotal { get; set; }

        /// <summary>
        /// 当期预付增加金额
        /// </summary>
        public string NYPTotal { get; set; }

        /// <summary>
        /// 当期应收增加金额
        /// </summary>
        public string NARTotal { get; set; }

        /// <summary>
        /// 当期应付增加金额
        /// </summary>
        public string NAPTotal { get; set; }

        /// <summary>
        /// 信用额度
        /// </summary>
        public string Credit { get; set; }
    }
}
