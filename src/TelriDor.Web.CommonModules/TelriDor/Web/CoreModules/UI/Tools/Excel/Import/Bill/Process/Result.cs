/*
 * Pairs an error message with a row number, both set from the constructor's arguments.
 */
namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    /// <summary>
    /// 返回消息
    /// </summary>
    public class Result
    {
        public string errorMsg { get; set; } = "";

        public int RowId { get; set; } = -1;

        public Result(string errorMsg, int RowId)
        {
            // A null argument replaces the empty default with null.
            this.errorMsg = errorMsg;
            this.RowId = RowId;
        }
    }
}
