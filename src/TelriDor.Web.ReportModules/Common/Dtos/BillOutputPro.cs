/*
 * Pairs an ok flag with a BillOutputStatus detail and a data string as the result of a bill
 * operation.
 */
namespace TelriDor.Web.ReportModules.Common.Dtos
{
    public class BillOutputPro
    {
        /// <summary>
        /// 判断是否有错
        /// </summary>
        public bool IsOk { get; set; }
        /// <summary>
        /// 返回错误判断错误具体信息是什么
        /// </summary>
        public BillOutputStatus Result { get; set; }

        public string data { get; set; }
    }
}
