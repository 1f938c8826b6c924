/*
 * Holds a print-format ID and an error text as two independent settable strings, with no checks.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.BillCenter
{
    public class ResultMessage
    {
        /// <summary>
        /// 打印格式ID
        /// </summary>
        public string BillnumberId { get; set; }


        /// <summary>
        /// 错误信息
        /// </summary>
        public string Error { get; set; }
    }
}
