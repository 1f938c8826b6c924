namespace TelriDor.VelraLia.Dto.Input.MainBill
{
    /// <summary>
    /// Request to pass a bill or reverse it as a red-word entry; RedReason holds the reason for the
    /// reversal.
    /// </summary>
    public class PassOrRedWordReqData: PubReqDataModel
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillTypeID { get; set; }

        /// <summary>
        /// 单据ID
        /// </summary>
        public string BillNumberID { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

    }
}
