/*
 * Holds a plan id and a database name as two string properties.
 */
namespace TelriDor.Web.OpManage.DBManagement.DataBaseClean.Dto
{
    public class DataBaseCleanDto
    {
        public string planID { get; set; }
        public string databaseName { get; set; }
    }
}
