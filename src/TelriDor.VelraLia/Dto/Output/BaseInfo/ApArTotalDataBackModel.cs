namespace TelriDor.VelraLia.Dto.Output.BaseInfo
{
    /// <summary>
    /// Receivable and payable totals for a partner; all amounts arrive as strings, so callers parse
    /// them before arithmetic.
    /// </summary>
    public class ApArTotalDataBackModel
    {
        /// <summary>
        /// 应收金额（原币）
        /// </summary>
        public string YRTotal { get; set; }
        /// <summary>
        /// 应付金额（原币）
        /// </summary>
        public string YPTotal { get; set; }
        /// <summary>
        /// 应收余额（本位币）
        /// </summary>
        public string ARTotal { get; set; }
        /// <summary>
        /// 应付余额（本位币）
        /// </summary>

        public string APTotal { get; set; }
        /// <summary>
        /// 逾期应收金额（原币）
        /// </summary>
        public string NYRTotal { get; set; }
        /// <summary>
        /// 逾期应付金额（原币）
        /// </summary>
        public string NYPTotal { get; set; }
        /// <summary>
        /// 逾期应收余额（本位币）
        /// </summary>
        public string NARTotal { get; set; }
        /// <summary>
        /// 逾期应付余额（本位币）
        /// </summary>
        public string NAPTotal { get; set; }
        /// <summary>
        /// 客户折扣
        /// </summary>
        public string Credit { get; set; }
    }
}
