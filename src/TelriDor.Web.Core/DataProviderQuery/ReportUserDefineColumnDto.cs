/*
 * Holds a user-defined report column's name, its new name, an int type code and a default name.
 */
namespace TelriDor.Web.Core.DataProviderQuery
{
    public class ReportUserDefineColumnDto
    {
        public string UserDefineColumnName { get; set; }
        public string NewUserDefineColumnName { get; set; }
        public int FiledType { get; set; }
        public string DefaultName { get; set; }
    }
}
