/*
 * Fills stock quantities on product stock DTOs without filtering by date. A private helper gets
 * one item's virtual stock quantity from a stored procedure, or sets it to zero when virtual stock
 * is switched off in user config. The public method opens one connection and walks the list in
 * place. For each item it fills account quantities when account quantity is enabled, else blanks
 * them, then resets and refills the virtual stock quantity.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.Core.Cryptography;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.PrintTemplete;
using TelriDor.Web.FX;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using TelriDor.Web.Sqls;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace TelriDor.Web.CoreModules.Application.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
         private void GetVirtrualStockQtyNotDate(TelriDor.DbConnection.DbContext db,PtypeStockDto ptype)
        {
            // With virtual stock disabled, no query runs and the quantity is zero.
            if (!UserConfigSetting.isVirtualStock)
            {
                ptype.VirtualStockQTY = 0;
                return;
            }

            // Besides the product and stock ids, the batch fields, session operator and costing
            // setting are passed so the procedure can match one specific batch.
            var param = new SqlDbParameters();
            param.Add("@PID",ptype.PID);
            param.Add("@OperatorId",SessionManager.EID);
            param.Add("@Kid",ptype.KID);
            param.Add("@costing",UserConfigSetting.Costing);
            param.Add("@costprice",ptype.GoodsCostPrice);
            param.Add("@goodsnumber",ptype.GoodsNumber);
            param.Add("@producedate",ptype.ProduceDate);
            param.Add("@validdate",ptype.ValidDate);
            param.Add("@itemid", ptype.ItemID);
            param.Add("@cargoid", ptype.CargoID);

            // Only the first returned row is read; any further rows are ignored.
            var result = db.Query("Gp_GetVirtualStockByConfigNotDate", param, commandType: CommandType.StoredProcedure)
                           .FirstOrDefault();

            // An empty result gives zero virtual stock instead of leaving any earlier value on the
            // item.
            if (result != null)
            {  
                ptype.VirtualStockQTY = Convert.ToDecimal(result.VirtualQty);
            }
            else
            {
                 ptype.VirtualStockQTY = 0;
            }
           
        }

        public List<PtypeStockDto> MultGoodsAllStocksQTYAndVirtualAllStockQtyNotDate(List<PtypeStockDto> ptypeList)
        {
            // A null list becomes an empty list, which is returned at once without opening a
            // connection.
            ptypeList = ptypeList ?? new List<PtypeStockDto>();
            if (ptypeList.Count <= 0)
                return ptypeList;
            // One connection serves every item and is disposed after the loop; the same list,
            // mutated in place, is returned.
            using (var db = _dbConnectionFacotry.Create())
            {
                foreach (var item in ptypeList)
                {
                    if (UserConfigSetting.PtypeAccountqty)
                    {
                        GetGoodsAllStocksQTYNotDate(db, item);
                    }
                    else
                    {
                        // Quantities are zeroed and unit strings emptied, so the item carries no
                        // leftover account values.
                        item.AccountQTY = 0;
                        item.SaleUnitQTY = string.Empty;
                        item.BuyUnitQTY = string.Empty;
                        item.StockUnitQTY = string.Empty;
                    }
                    // The virtual quantity starts at zero before each lookup.
                    item.VirtualStockQTY = 0;
                    GetVirtrualAllStockQtyNotDate(db,item);
                }
            }
            return ptypeList;
        }
    }    
}
