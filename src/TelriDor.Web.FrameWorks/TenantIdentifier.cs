/*
 * Mutable pair of a company ID and a tenant ID; the parameterless constructor leaves both at 0,
 * and UserIdentifier adds a user ID.
 */
namespace TelriDor.Web.FrameWorks
{
    /// <summary>
    /// 租户标识: 公司ID + 站点ID
    /// </summary>
    public class TenantIdentifier : global::TelriDor.ITenantIdentifier
    {
        public TenantIdentifier()
        {
        }

        public TenantIdentifier(long companyID, int tenantId)
        {
            CompanyID = companyID;
            TenantId = tenantId;
        }

        public long CompanyID { get; set; }

        public int TenantId { get; set; }
    }
}
