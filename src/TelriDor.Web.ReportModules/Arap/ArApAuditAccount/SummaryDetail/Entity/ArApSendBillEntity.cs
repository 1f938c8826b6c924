namespace TelriDor.Web.ReportModules.Arap.ArApAuditAccount.SummaryDetail.Entity
{
    using System;

    /// <summary>
    /// Input for sending a customer statement. QueryMsgID links it to the stored query message and
    /// is 0 until that link exists.
    /// </summary>
    [System.SerializableAttribute()]
    public class ArApSendBillEntity
    {
        /// <summary>
        /// 客户ID
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 客户名称
        /// </summary>
        public string BFullName { get; set; }

        public string BUserCode { get; set; }

        /// <summary>
        /// 起始日期
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime EndDate { get; set; }
        /// <summary>
        /// 发送的内容(包含查询条件)
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 查询条件json
        /// </summary>
        public string QueryParams { get; set; }
        /// <summary>
        /// 发送时间
        /// </summary>
        public DateTime SendTime { get; set; }
        /// <summary>
        /// 操作员ID
        /// </summary>
        public int OperatorID { get; set; }

        /// <summary>
        /// 操作员名称
        /// </summary>
        public string OperatorName { get; set; }

        public string OperatorUserCode { get; set; }

        /// <summary>
        /// 微信开放接口ID
        /// </summary>
        public string OpenID { get; set; }

        /// <summary>
        /// 初期合计
        /// </summary>
        public decimal InitTotal { get; set; } = 0;
        /// <summary>
        /// 合计
        /// </summary>

        public decimal Total { get; set; } = 0;
        /// <summary>
        /// 消息表关联编号
        /// </summary>
        public long QueryMsgID { get; set; } = 0;
    }
}
