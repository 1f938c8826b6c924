/*
 * Fills in a buy-order bill input before it is used. It looks up display names for the header's
 * counterparties, staff, department, warehouse and customer IDs, normalizes tax, discount and
 * price-set values, generates a bill code on request, and enriches each detail line with product,
 * warehouse and storage-location data. All lookups share one database context that stays open for
 * the whole call. Detail lines inherit the header's tax and discount, and, for bill types that are
 * not multi-stock, the header's warehouse.
 */
using System;
using System.Collections.Generic;

using Galbenia.Dependency;
using TelriDor.Web.Api.OtherParameterTask.Models;
using TelriDor.Web.Config;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Models;
using TelriDor.Web.Core;

using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BillPublicService.Common.Dto;

namespace TelriDor.Web.Api.OtherParameterTask.BuyOrderBill
{
    public class ApiBuyOrderBillService : CommonCalculationHelper, IApiBuyOrderBillService, ITransientDependency
    {

        public void PackageParameter(BuyOrderBillInput input)
        {
            var commonClass = new GetInformation();
            using (var db = FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // An ID of zero or below, or a null nullable ID, gives an empty name instead of a
                // database lookup.
                input.DealBName = input.DealBID > 0 ? commonClass.GetBFullName(input.DealBID, db) : "";
                input.BFullName = input.BID > 0 ? commonClass.GetBFullName(input.BID, db) : "";
                input.EFullName = input.EID <= 0 ? "" : commonClass.GetMakerName(input.EID, db);
                input.MakerName = input.Maker > 0 ? commonClass.GetMakerName(Convert.ToInt32(input.Maker), db) : "";
                input.DFullName = input.DID <= 0 ? "" : commonClass.GetDFullName(input.DID, db);
                input.KFullName = input.KID <= 0 ? "" : commonClass.GetStockName(input.KID, db);
                input.CFullName = input.CID <= 0 ? "" : commonClass.GetCFullName(input.CID, db);

                // The branch is fixed to 2, and the same value is written to the bill-code header
                // below.
                input.SID = 2;
                input.SFullName = "默认分支机构";

                input.Tax = commonClass.GetTax(input.Tax).Value;
                input.Discount = commonClass.GetDiscount(input.Discount);
                input.PrePriceNum = commonClass.GetPriceSet(input.PrePriceNum, db);

                // A code is generated only when AutoBillCode is set and the caller sent no code,
                // so a code the caller supplies is kept.
                if (input.AutoBillCode && string.IsNullOrEmpty(input.Billcode))
                {
                    var billHeaderDto = new BillHeaderDto();
                    billHeaderDto.BillDate = input.BillDate;
                    // GetValueOrDefault turns null header IDs into 0 for the code request.
                    billHeaderDto.EID = input.EID.GetValueOrDefault();
                    billHeaderDto.Maker = input.Maker;
                    billHeaderDto.KID = input.KID.GetValueOrDefault();
                    billHeaderDto.DID = input.DID.GetValueOrDefault();
                    billHeaderDto.DealBID = input.DealBID;
                    billHeaderDto.SID = 2;
                    billHeaderDto.BillType = BillType.BUYORDER_VCHTYPE;

                    input.Billcode = commonClass.GetBillCode(billHeaderDto, db);
                }



                foreach (var detail in input.Details)
                {

                    // If the product lookup returns null, the detail keeps whatever product fields
                    // the caller sent.
                    var ptypeInfo = commonClass.GetPtypeInfo(detail.PID, db);
                    if (ptypeInfo != null)
                    {
                        detail.UserCode = ptypeInfo.GetValue<string>("usercode", "");
                        detail.FullName = ptypeInfo.GetValue<string>("fullname", "");
                        // A caller-supplied ItemID wins over the product's category. The next line
                        // then maps -1 from either source to 0. For example, a null ItemID with
                        // itemtypeid -1 ends as 0.
                        detail.ItemID = detail.ItemID ?? ptypeInfo.GetValue<int>("itemtypeid", 0);
                        detail.ItemID = detail.ItemID == -1 ? 0 : detail.ItemID;

                        detail.CostingMethod = ptypeInfo.GetValue<int>("costingmethod", 0);
                        detail.IsService = ptypeInfo.GetValue<bool>("isservice", false);

                        //倚靠基本单位可能查不到，会报错信息Index was outside the bounds of the array的原因。
                        detail.UID = detail.UID ?? ptypeInfo.GetValue<int>("baseunitid", 0);
                    }


                    // When the bill type is not multi-stock, details with no warehouse take the
                    // header's; they stay at 0 if the header warehouse is null.
                    if (!MulStockSetting.GetIsMulStock(input.Billtype) && detail.KID == 0)
                    {
                        detail.KID = input.KID.GetValueOrDefault();
                        detail.KFullName = input.KFullName;
                    }

                    // This runs after the warehouse fallback, so the storage-location lookup uses
                    // the resolved KID.
                    var cargoInfo = commonClass.GetCargoInfo(detail.CargoID, detail.KID, db);

                    if (cargoInfo != null)
                    {
                        detail.CargoID = cargoInfo.GetValue<int>("cargoid", 0);
                        detail.CargofullName = cargoInfo.GetValue<string>("fullname", "");
                    }

                    // Only null line values take the header's tax and discount, which were already
                    // normalized above.
                    detail.Tax = detail.Tax ?? input.Tax;
                    detail.Discount = detail.Discount ?? input.Discount;
                }
            }


        }
    }
}
