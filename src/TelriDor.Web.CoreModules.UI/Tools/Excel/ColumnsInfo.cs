/*
 * Holds one column's identifier, display name and type name, all as strings.
 */
namespace TelriDor.Web.CoreModules.UI.Tools.Excel
{
    public class ColumnsInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string TypeName { get; set; }
    }
}
