/*
 * Prepares a sale order save input before it is stored. It fills display names for the ids it
 * carries using lookup helpers inherited from GetInformation, sets fixed branch values, and
 * applies defaults for tax, discount and price precision. When automatic coding is on and no code
 * was given, it also generates a bill code. It then walks each detail line to copy product
 * attributes, fall back to the header warehouse and a cargo slot, and inherit header tax and
 * discount. Every lookup in one call shares a single database context.
 */
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Models;
using System;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.Dtos;

namespace TelriDor.Web.Api.OtherParameterTask.SaleOrder
{
    /// <summary>
    /// 销售订单
    /// </summary>
    public class ApiSaleOrderBillService : GetInformation, IApiSaleOrderBillService, Galbenia.Dependency.ITransientDependency
    {      

        /// <summary>
        /// 处理参数值
        /// </summary>
        public void PackageParameter(SaleOrder_SaveBillInput input)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Each id that is zero or negative gets an empty name and no lookup.
                input.DealBName = input.DealBID <= 0 ? "" : GetBFullName(input.DealBID, db);
                input.BFullName = input.BID <= 0 ? "" : GetBFullName(input.BID, db);
                input.EFullName = input.EID <= 0 ? "" : GetMakerName(input.EID, db);
                input.MakerName = input.Maker <= 0 ? "" : GetMakerName(Convert.ToInt32(input.Maker), db);   //获取业务员姓名
                input.DFullName = input.DID <= 0 ? "" : GetDFullName(input.DID, db);
                input.KFullName = input.KID <= 0 ? "" : GetStockName(input.KID, db);
                input.CFullName = input.CID <= 0 ? "" : GetCFullName(input.CID, db);
                input.SID = 2;
                input.SFullName = "默认分支机构";
                input.Tax = GetTax(input.Tax);    //默认税率
                input.Discount = GetDiscount(input.Discount);   //默认折扣
                input.PrePriceNum = GetPriceSet(input.PrePriceNum, db); //默认精度数据处理
                //获取单据编码
                if (input.AutoBillCode && string.IsNullOrEmpty(input.BillCode))
                {
                    // This block comes after the name lookups above because the code generator is
                    // handed the resolved names, not the ids.
                    var header = new BillHeaderDto();
                    header.BillDate = input.BillDate;
                    header.EFullName = input.EFullName;
                    header.MakerName = input.MakerName;
                    header.KFullName = input.KFullName;
                    header.DFullName = input.DFullName;
                    header.DealBName = input.DealBName;
                    header.SID = 2;
                    header.BillType = BillType.SALEORDER_VCHTYPE;
                    input.BillCode = GetBillCode(header, db);
                }
                foreach (var detail in input.Details)
                {
                    var pInfo = GetPtypeInfo(detail.PID, db);
                    if (pInfo != null)
                    {
                        detail.UserCode = pInfo.GetValue<string>("usercode", "");
                        detail.FullName = pInfo.GetValue<string>("fullname", "");
                        // A line that has no item id takes the product's, and -1 from either
                        // source is then stored as 0.
                        detail.ItemID = detail.ItemID == null? pInfo.GetValue<int>("itemtypeid", 0): detail.ItemID;
                        detail.ItemID = detail.ItemID == -1 ? 0 : detail.ItemID;
                        detail.CostingMethod = pInfo.GetValue<int>("costingmethod", 0);
                        detail.IsService = pInfo.GetValue<bool>("isservice", false);
                        detail.UID = detail.UID == null ? pInfo.GetValue<int>("baseunitid", 0): detail.UID;
                    }
                    //单据关闭多仓库明细仓库取单据仓库
                    if (!MulStockSetting.GetIsMulStock(input.BillType) &&(detail.KID == null || detail.KID == 0))
                    {
                        // This must run before GetCargoInfo below, because the cargo lookup uses
                        // the line's warehouse.
                        detail.KID = input.KID;
                        detail.KFullName = input.KFullName;
                    }
                    var cargo = GetCargoInfo(detail.CargoID, detail.KID, db);
                    if (cargo != null)
                    {
                        detail.CargoID = cargo.GetValue<int>("cargoid", 0);
                        detail.CargofullName = cargo.GetValue<string>("fullname", "");
                    }
                    // The header values used here were already defaulted above, so a line with no
                    // tax or discount of its own gets that default.
                    detail.Tax = detail.Tax ?? input.Tax;
                    detail.Discount = detail.Discount ?? input.Discount;
                }
            }
        }   
    }
}
