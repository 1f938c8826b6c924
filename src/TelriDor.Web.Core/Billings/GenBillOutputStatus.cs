/*
 * Three output states for bill generation, numbered 0 to 2.
 */
namespace TelriDor.Web.Core.Billings
{
    public enum GenBillOutputStatus
    {
        Overview = 0,

        Success = 1,

        Fail = 2
    }
}
