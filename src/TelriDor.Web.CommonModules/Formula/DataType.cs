/*
 * Internal two-member enum, with String numbered 0 and Decimal 1, visible only inside this
 * assembly.
 */
namespace TelriDor.Web.CommonModules.Formula
{
    enum DataType
    {
        String,
        Decimal
    }
}
