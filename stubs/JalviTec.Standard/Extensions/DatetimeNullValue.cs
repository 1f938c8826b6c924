// Stand-in for the JalviTec standard library (no package registry serves it), only the members its callers use:
// the date a text that is no date reads as.
namespace JalviTec.Standard.Extensions
{
    public enum DatetimeNullValue
    {
        MinValue,
        MaxValue
    }
}
