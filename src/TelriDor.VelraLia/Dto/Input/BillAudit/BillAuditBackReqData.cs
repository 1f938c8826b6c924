namespace TelriDor.VelraLia.Dto.Input.BillAudit
{
    /// <summary>
    /// Takes an audit back; BillType is plain text here, while in BillAuditReqData it is the enum.
    /// </summary>
    public class BillAuditBackReqData: PubReqDataModel
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public string BillNumberID { get; set; }

        /// <summary>
        /// 审核员工
        /// </summary>
        public string SID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillType { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillTypeID { get; set; }

        /// <summary>
        /// 审核说明
        /// </summary>
        public string AuditExplain { get; set; }
         


    }
}
