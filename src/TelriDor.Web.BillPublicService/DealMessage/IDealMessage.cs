/*
 * Defines three audit states for messages and a single send contract that reports success as a
 * boolean.
 */
using TelriDor.Web.BillPublicService.MultipleAccount;
using System.Transactions;

namespace TelriDor.Web.BillPublicService.DealMessage
{
    public enum AuditingTypeWithMsg
    {
        Auditing = 0,    //待审核

        AuditedPass = 1,    //审核通过

        AuditTurnDown = 2    //审核被驳回
    }

    public interface IDealMessage
    {
        bool SendMessage(MessageParams data);
    }
}
