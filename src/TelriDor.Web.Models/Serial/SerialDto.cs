namespace TelriDor.Web.Models.Serial
{
    using System;

    [Serializable]
    public class SerialDto : IDto
    {
        /// <summary>
        /// BillNumberId points to the bill header and BillDetailID to the line that owns the
        /// serial. InOrOut uses the same 1/-1 sign as the bill lines.
        /// </summary>
        public Int32 BillDetailID { get; set; }
        public Int64 BillNumberId { get; set; }
        /// <summary>
        /// 唯一码
        /// </summary>
        public String Serial { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public String Remarks1 { get; set; }
        /// <summary>
        /// 特征备注
        /// </summary>
        public String Remarks2 { get; set; }
        /// <summary>
        /// 出入库(1:入，-1:出)
        /// </summary>
        public Int32 InOrOut { get; set; }
    }
}
