/*
 * Carries a single string property, zttablename.
 */
namespace TelriDor.Web.OpManage.DBManagement.ShrinkFileLog.Dto
{
    public class ShrinkFileLogDto
    {
        public string zttablename { get; set; }
    }
}
