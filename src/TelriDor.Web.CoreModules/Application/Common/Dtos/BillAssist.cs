using Galbenia.Web.Ajax;

namespace TelriDor.Web.CoreModules.Application.Common.Dtos
{
    /// <summary>
    /// 单据id的对象
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class BillAssist
    {
        /// <summary>
        ///		单据类型值
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        ///		单据id
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        ///		打印次数
        /// </summary>
        public int PrintCount { get; set; } = 0;
    }
}
