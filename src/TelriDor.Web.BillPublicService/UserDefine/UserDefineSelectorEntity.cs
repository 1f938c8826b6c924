/*
 * Holds a custom column's name, two data type names and an int IsDisplay flag.
 */
namespace TelriDor.Web.BillPublicService.UserDefine
{
    public class UserDefineSelectorEntity:IEntity
    {
        public string UserDefineColumnName { get; set; }
        public string DataTypeName { get; set; }
        public string DataTypeEngName { get; set; }
        public int IsDisplay { get; set; }
    }
}
