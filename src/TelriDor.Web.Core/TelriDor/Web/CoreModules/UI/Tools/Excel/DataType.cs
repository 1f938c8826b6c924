/*
 * Three value kinds, numbered 0 to 2: decimal, date-time and string.
 */
namespace TelriDor.Web.CoreModules.UI.Tools.Excel {
    public enum DataType {
        Decimal = 0,
        DateTime = 1,
        String = 2,
    }
}
