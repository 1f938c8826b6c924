/*
 * Flags queried for select-bill pages: stype, currency and third-party pay.
 */
namespace TelriDor.Web.CommonModules.Selectors
{
    public interface ISelectBillConfiguration
    {
        bool IsStype();
        bool IsCurrency();
        bool UsedThirdPartyPay();
    }
}
