using TelriDor.VelraLia.Dto.Enum.Basic;

namespace TelriDor.VelraLia.Dto.Input.BillAudit
{
    /// <summary>
    /// HandleType defaults to 1 when the JSON leaves it out.
    /// </summary>
    public class BillAuditReqData : PubReqDataModel
    {
        public int HandleType { get; set; } = 1;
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
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BillTypeToId BillType { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillTypeID { get; set; }

        /// <summary>
        /// 审核状态(2通过,3拒绝)
        /// </summary>
        public string AuditStatus { get; set; }

        /// <summary>
        /// 审核说明
        /// </summary>
        public string AuditExplain { get; set; }



    }
}
