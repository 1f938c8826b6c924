/*
 * Flags a bill when its partner has overdue receivables, as reported by the stored procedure
 * Web_Auditing_CheckOverdueReceivables. HandleExecute returns false without querying when Data is
 * null or BID is not positive. Otherwise it reads the first row the procedure returns. That row's
 * rcount decides the outcome, and its bfullname becomes the remark.
 */
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.BillPublicService.Auditing.AuditingReasons
{
    /// <summary>
    /// 存在超期应收款审核
    /// </summary>
    public class AuditingReason_OverdueReceivablesProvider : AuditingReasonBase
    {
        public AuditingReason_OverdueReceivablesProvider(IDbContextFactory factory) : base(factory)
        {
        }

        protected override bool HandleExecute(out AuditingReasonVerifyDto dto)
        {
            dto = null;
            if (Data == null)
            {
                return false;
            }
            if (!(Data.BID > 0))
            {
                return false;
            }

            var overdue = IsExists(Data.BID);
            // If the procedure returns no row, the rule is treated as not applying.
            if (overdue == null)
            {
                return false;
            }

            // rcount and bfullname are read from a dynamic row, so a missing column fails only at
            // runtime.
            bool hasOverdue = overdue.rcount > 0;
            if (hasOverdue)
            {
                dto = new AuditingReasonVerifyDto();
                dto.AuditingID = ReasonEntity.AuditingID;
                dto.AuditingLevel = ReasonEntity.AuditingLevel;
                dto.AuditingStepID = ReasonEntity.AuditingStepID;
                dto.Reason = ReasonEntity.ReasonTitle;
                dto.Remarks = string.Format("{0}", overdue.bfullname);
            }
            return hasOverdue;
        }

        private dynamic IsExists(long BID)
        {
            using (IDbContext db = DBFactory.Create())
            {
                // The BID property of the anonymous object supplies the procedure's parameter.
                // FirstOrDefault runs inside the using block, before the context is disposed.
                return db.Query("Web_Auditing_CheckOverdueReceivables", new { BID }, null, true, null, CommandType.StoredProcedure)
                         .FirstOrDefault();
            }
        }

        public override string[] ReasonKey()
        {
            return new string[] { AuditingReasonSet.OverdueReceivables.ToString() };
        }
    }
}
