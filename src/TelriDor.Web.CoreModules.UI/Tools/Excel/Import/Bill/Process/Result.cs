/*
 * Pairs an error message with a row id; the constructor replaces the defaults, empty and -1, with
 * its arguments.
 */
namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    /// <summary>
    /// 最后生成的result中的实体
    /// </summary>
    public class Result
    {
        public string errorMsg { get; set; } = "";
        public int RowId { get; set; } = -1;
        public Result(string errorMsg, int RowId)
        {
            this.errorMsg = errorMsg;
            this.RowId = RowId;
        }
    }
}
