/*
 * Maps one sent AR/AP statement message to table Bill_ArAp_SendQueryMsg. A row stores the queried
 * date range, the customer ID (BID) and supplier ID (EID), the send time, the query parameters as
 * a string, the recipient and the content. It also stores four totals: opening, period, opening
 * unsettled and unsettled. Each total starts at 0 when not set.
 */
namespace TelriDor.Web.ReportModules.Arap.ArApAuditAccount.SummaryDetail.Entity
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.CompilerServices;
    using JalviTec.ORM;

    /// <summary>
    /// The TableMapper attribute ties this class to the table. The ColumnMapper attribute on ID
    /// marks it as the key that the mapper uses for the row.
    /// </summary>
    [System.SerializableAttribute()]
    [TableMapper("Bill_ArAp_SendQueryMsg")]
    public class ARAPSendQueryMsgEntity
    {
        /// <summary>
        /// Declared as an identity primary key, so the database generates the value when a row is
        /// inserted.
        /// </summary>
        [ColumnMapper(IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }
        /// <summary>
        /// yyyy-MM-dd可包含时分秒
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// yyyy-MM-dd可包含时分秒
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// 客户ID
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 供应商ID
        /// </summary>
        public int EID { get; set; }

        public DateTime SendTime { get; set; }

        public string QueryParams { get; set; }

        /// <summary>
        /// 初期合计
        /// </summary>
        public decimal InitTotal { get; set; } = 0;

        /// <summary>
        /// 合计
        /// </summary>
        public decimal Total { get; set; } = 0;
        /// <summary>
        /// 初期未结合计
        /// </summary>
        public decimal InitNTotal { get; set; } = 0;

        /// <summary>
        /// 未结合计
        /// </summary>
        public decimal NTotal { get; set; } = 0;

        /// <summary>
        /// 消息推送对象
        /// 推送规则：
        /// （1）	发送经营往来明细表时，根据客户信息获取员工ID，推送接收人（客户对应的跟单员）；如果根据客户没获取到员工ID拿供应商信息获取员工ID推送接收人（供应商对应的跟单员）；
        /// （2）	发送供应商经营往来明细表时，根据供应商信息获取员工ID推送接收人（供应商对应的跟单员）；
        /// （3）	推送的接收人为跟单员自己时，可以收到标题为“您的客户XXX-经营往来账明细2023-11-23至2023-11-23”
        /// （4）	推送的接收人为主管时，可以收到标题为“您的下属XXX申请发送客户XXX经营往来账明细2023-11-23至2023-11-23”
        /// </summary>
        public string ToUser { get; set; }
        public string Content { get; set; }

    }
}
