/*
 * Adds to the company and tenant identity pair a settable flag recording whether that tenant is
 * active.
 */
namespace TelriDor.Web.FrameWorks
{
    public class ActiveTentantData : TenantIdentifier
    {
        public ActiveTentantData(long companyID, int tenantId,bool isActive)
            : base(companyID, tenantId)
        {             
            IsActive = isActive;
        }

        public bool IsActive { get; set; }
      }
}
