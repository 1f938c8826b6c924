/*
 * Three yes-or-no switches that a bill selection page queries through methods rather than
 * properties.
 */
namespace TelriDor.Web.Core.Pages
{
    public interface ISelectBillConfiguration
    {
        bool IsStype();

        bool IsCurrency();

        bool UsedThirdPartyPay();
    }
}
