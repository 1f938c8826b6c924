/*
 * Three audit states, numbered 0, 1 and 2 in declaration order.
 */
namespace TelriDor.Web.BillPublicService.DealMessage
{
    public enum AuditingType
    {
        Auditing,
        AuditedPass,
        AuditTurnDown,
    }
}
