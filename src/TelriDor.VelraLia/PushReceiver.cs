/*
 * Each receiver is its own bit, from 1 to 32, so several can be combined with bitwise OR and
 * tested with bitwise AND. For example, BillAuditNewAuditUser | BillAuditMiddleCreateUser gives
 * 17. None is 0. There is no [Flags] attribute, so a combined value prints as its number.
 */
namespace TelriDor.VelraLia
{
    /// <summary>
    /// 推送消息类型
    /// </summary>
    enum PushReceiver
    {
        None=0,
        /// <summary>
        /// 单据审核通知-通知新审核人(个人推送)
        /// </summary>
        BillAuditNewAuditUser = 1 << 0,
        /// <summary>
        /// 单据审核通知-通知新审核人组(组推送)
        /// </summary>
        BillAuditNewHandledBy = 1 << 1,
        /// <summary>
        /// 单据审核通知-通知当前审核人(个人推送)
        /// </summary>
        BillAuditMiddleAuditUser = 1 << 2,
        /// <summary>
        /// 单据审核通知-通知当前审核人组(组推送)
        /// </summary>
        BillAuditMiddleHandledBy = 1 << 3,
        /// <summary>
        /// 单据审核通知-通知创建人
        /// </summary>
        BillAuditMiddleCreateUser = 1 << 4,

        /// <summary>
        /// 单据记账通知-通知记账人
        /// </summary>
        BillPostAccountHandledBy = 1<< 5,
    }
}
