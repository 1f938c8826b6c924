/*
 * Makes every bill require auditing. HandleExecute returns true unconditionally, with a dto built
 * from the reason entity's identifiers and level, its ReasonTitle and an empty remark.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.BillPublicService.Auditing.AuditingReasons
{
    /// <summary>
    /// 所有单据必须审核
    /// </summary>
    public class AuditingReason_MustAllProvider : AuditingReasonBase
    {
        public AuditingReason_MustAllProvider(IDbContextFactory factory) : base(factory)
        {
        }

        protected override bool HandleExecute(out AuditingReasonVerifyDto dto)
        {
            dto = null;
            AuditingReasonVerifyDto result = new AuditingReasonVerifyDto();
            result.AuditingID = ReasonEntity.AuditingID;
            result.AuditingStepID = ReasonEntity.AuditingStepID;
            result.AuditingLevel = ReasonEntity.AuditingLevel;
            // This provider uses ReasonTitle, whereas the credit-limit provider uses ReasonText.
            result.Reason = ReasonEntity.ReasonTitle;
            result.Remarks = "";
            dto = result;
            return true;
        }

        public override string[] ReasonKey()
        {
            return new string[] { AuditingReasonSet.AllAuditing.ToString() };
        }
    }
}
