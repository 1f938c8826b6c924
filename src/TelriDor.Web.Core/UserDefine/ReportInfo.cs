namespace TelriDor.Web.Core.UserDefine
{
    /// <summary>
    /// Report settings for a bill type; the header and detail flags are held as int rather than
    /// bool.
    /// </summary>
    public class ReportInfo
    {

        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillType { get; set; }


        /// <summary>
        /// 报表类型
        /// </summary>
        public int ReportType { get; set; }


        /// <summary>
        /// V6自定义抬头
        /// </summary>
        public int IsHeader { get; set; }


        /// <summary>
        /// V6自定义表体
        /// </summary>
        public int IsDetail { get; set; }
    }
}
