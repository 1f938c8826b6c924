namespace TelriDor.VelraLia.Dto.Output.BillQuery
{
    /// <summary>
    /// 分摊费用数据 返回模型
    /// </summary>
    public class BodyShareFeeData
    {
        /// <summary>
        /// 费用ID
        /// </summary>
        public string FeeAID { get; set; }
        /// <summary>
        /// 费用金额
        /// </summary>
        public string FeeTotal { get; set; }
        /// <summary>
        /// 未结金额
        /// </summary>
        public string NFeeTotal { get; set; }
    }
}
