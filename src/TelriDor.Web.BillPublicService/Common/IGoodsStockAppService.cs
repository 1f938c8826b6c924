using TelriDor.Web.BillPublicService.Common.Dto;
using System.Collections.Generic;

namespace TelriDor.Web.BillPublicService.Common
{
    /// <summary>
    /// 对存货库或预留库的操作
    /// </summary>
    public interface IGoodsStockAppService
    {
        /// <param name="input"></param>
        /// <returns></returns>
        ResultOutput<IList<GoodsNumberEntity>> QueryGoodsNumber(QueryGoodsNumberDto input);
    }
}
