namespace TelriDor.VelraLia.Dto.Input.MainBill
{
    /// <summary>
    /// Requests a bill code. WorkMode takes "web" or "app".
    /// </summary>
    public class GetBillCodeReqData : PubReqDataModel
    {
        /// <summary>
        /// 管理职员ID
        /// </summary>
        public string SID { get; set; }

        /// <summary>
        /// 工作模式(web:web前台,app:app移动端)
        /// </summary>
        public string WorkMode { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillType { get; set; }

        /// <summary>
        /// 单据类型ID
        /// </summary>
        public string BillTypeID { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        
        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }
    }
}
