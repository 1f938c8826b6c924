/*
 * Fills stock figures into each entry in place over one database context: account quantity and
 * unit text when the user setting allows, otherwise blanks, and virtual stock for every entry.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQtyNotDate(List<PtypeStockDto> ptypeList)
        {
            List<PtypeStockDto> result = ptypeList ?? new List<PtypeStockDto>();
            // A null input becomes a new empty list and is returned here without opening a
            // connection, so the loop never sees null.
            if (result.Count <= 0)
            {
                return result;
            }
            // One context serves every lookup and is disposed after the loop.
            using (DbContext dbContext = this._dbConnectionFacotry.Create())
            {
                foreach (PtypeStockDto item in ptypeList)
                {
                    if (UserConfigSetting.PtypeAccountqty)
                    {
                        GetGoodsStocksQTYNotDate(dbContext, item);
                    }
                    else
                    {
                        // With the setting off, any values the caller sent are replaced.
                        item.AccountQTY = 0m;
                        item.SaleUnitQTY = string.Empty;
                        item.BuyUnitQTY = string.Empty;
                        item.StockUnitQTY = string.Empty;
                    }
                    item.VirtualStockQTY = 0m;
                    GetVirtrualStockQtyNotDate(dbContext, item);
                }
            }
            // This is the input list itself, with its entries changed in place.
            return ptypeList;
        }
    }
}
