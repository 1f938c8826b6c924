using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyOrderBill.Dtos
{
    /// <summary>
    /// 生成下游单据的方式
    /// </summary>
    public enum GenBillType
    {
        /// <summary>
        /// 逐单累加
        /// </summary>
        OneByOne = 0,
        /// <summary>
        /// 按照单据内容聚合累加
        /// </summary>
        Collect = 1
    }
}
