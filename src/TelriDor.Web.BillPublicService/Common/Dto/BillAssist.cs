/*
 * Pairs a bill's print counters with its integer bill type and long bill number ID, and both print
 * fields start at zero.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /// <summary>
    /// 单据打印次数和类型
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class BillAssist
    {
        public int PrintCount { get; set; } = 0;

        public int PrintType { get; set; } = 0;

        public int BillType { get; set; }

        public long BillNumberID { get; set; }
    }
}
