using TelriDor.Web.Core.Pages;

using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// Detail request for another bill; the two flags choose invoice append or import from price
    /// records.
    /// </summary>
    [Serializable]
    public class OtherBillDetailsPageParam
    {
        /// <summary>
        /// 单据id
        /// </summary>
        public string BillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 标记是否追加发票
        /// </summary>
        public bool IsSumproduct { get; set; }

        /// <summary>
        /// 是否从报价记录里引入
        /// </summary>
        public bool Isimportprice { get; set; }
    }
}
