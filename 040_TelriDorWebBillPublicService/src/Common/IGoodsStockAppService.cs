using Galbenia.Web.Filters;
using TelriDor.Modules;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Core.Authorization;
using TelriDor.Web.Models.Authorization.Permissions;
using TelriDor.Web.Models.Common;
using TelriDor.Web.Models.Common.Dto;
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
