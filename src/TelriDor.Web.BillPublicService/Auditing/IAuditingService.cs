/*
 * Contract with a settable audit configuration, a validation step and a save that reports its
 * outcome as a ResultInfo.
 */
using TelriDor.Web.BillPublicService.DealMessage;
using TelriDor.Web.Models;

namespace TelriDor.Web.BillPublicService.Auditing
{
    public interface IAuditingService
    {
        IAuditingConfiguation AuditConfig { get; set; }

        /// <summary>
        /// Returns nothing, so any validation outcome cannot come back through a return value.
        /// </summary>
        void AuditingValidator();

        ResultInfo SaveBillAudit();
    }
}
