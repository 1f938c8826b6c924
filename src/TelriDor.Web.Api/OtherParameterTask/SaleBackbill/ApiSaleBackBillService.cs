/*
 * Completes a sale-back bill input before use. Header IDs become display names, the branch is
 * fixed to 2, tax, discount and price set are normalised, and a bill code is generated on request.
 * Each detail line then takes product data from its PID, a warehouse fallback from KInID, cargo
 * data, and header tax and discount defaults. Goods details, built from the values settled above,
 * are fetched last. It always returns SUCCESS; failed lookups are not turned into error codes
 * here.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Application.Sale.SaleBackBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using System;
using TelriDor.Web.Api.Dto;
using Galbenia.Dependency;

namespace TelriDor.Web.Api.OtherParameterTask.SaleBackbill
{
    public class ApiSaleBackBillService : GetInformation, IApiSaleBackBillService, ITransientDependency
    {

        public ApiResponse PackageParameter(SaleBackBillInput input)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                input.DealBName = input.DealBID <= 0 ? "" : GetBFullName(input.DealBID, dbContext);
                input.BFullName = input.BID <= 0 ? "" : GetBFullName(input.BID, dbContext);
                input.EFullName = input.EID <= 0 ? "" : GetMakerName(input.EID, dbContext);
                input.MakerName = input.Maker <= 0 ? "" : GetMakerName(Convert.ToInt32(input.Maker), dbContext);
                input.DFullName = input.DID <= 0 ? "" : GetDFullName(input.DID, dbContext);
                input.KInFullName = input.KInID <= 0 ? "" : GetStockName(input.KInID, dbContext);
                input.CFullName = input.CID <= 0 ? "" : GetCFullName(input.CID, dbContext);
                input.SID = 2;
                input.SFullName = "默认分支机构";
                // Header tax and discount are normalised before the loop because lines with no
                // value of their own inherit these results.
                input.Tax = GetTax(input.Tax);
                input.Discount = GetDiscount(input.Discount);
                input.PrePriceNum = GetPriceSet(input.PrePriceNum, dbContext);
                if (input.AutoBillCode && string.IsNullOrEmpty(input.BillCode))
                {
                    var billHeaderDto = new TelriDor.Web.BillPublicService.Common.Dto.BillHeaderDto();
                    billHeaderDto.BillDate = input.BillDate;
                    billHeaderDto.EFullName = input.EFullName;
                    billHeaderDto.MakerName = input.MakerName;
                    billHeaderDto.KFullName = input.KInFullName;
                    billHeaderDto.DFullName = input.DFullName;
                    billHeaderDto.DealBName = input.DealBName;
                    billHeaderDto.SID = 2;
                    billHeaderDto.BillType = (TelriDor.Web.Models.BillType)45;
                    input.BillCode = GetBillCode(billHeaderDto, dbContext);
                }
                foreach (var saleInputDetail in  input.Details)
                {
                    var ptypeInfo = GetPtypeInfo(saleInputDetail.PID, dbContext);
                    if (ptypeInfo != null)
                    {
                        saleInputDetail.UserCode = ptypeInfo.GetValue<string>("usercode", "");
                        saleInputDetail.FullName = ptypeInfo.GetValue<string>("fullname", "");
                        // A line's own ItemID wins; otherwise the product's itemtypeid is taken,
                        // and -1 from either source is then stored as 0. For example, ItemID null
                        // with itemtypeid -1 gives 0.
                        saleInputDetail.ItemID = saleInputDetail.ItemID ?? ptypeInfo.GetValue<int>("itemtypeid", 0);
                        saleInputDetail.ItemID = saleInputDetail.ItemID == -1 ? 0 : saleInputDetail.ItemID;
                        // CostingMethod and IsService always come from the product, overwriting
                        // the input; UID, like ItemID, only fills a missing value, here from
                        // baseunitid.
                        saleInputDetail.CostingMethod = ptypeInfo.GetValue<int>("costingmethod", 0);
                        saleInputDetail.IsService = ptypeInfo.GetValue<bool>("isservice", false);
                        saleInputDetail.UID = saleInputDetail.UID ?? ptypeInfo.GetValue<int>("baseunitid", 0);
                    }
                    // When this bill type is not multi-stock, a line with KID 0 takes the header
                    // warehouse and its name; with multi-stock each line keeps its own KID.
                    if (!MulStockSetting.GetIsMulStock(input.BillType))
                    {
                        if (saleInputDetail.KID == 0)
                        {
                            saleInputDetail.KID = Convert.ToInt32(input.KInID);
                            saleInputDetail.KFullName = input.KInFullName;
                        }
                    }
                    // The cargo lookup uses the KID settled above; a found row replaces CargoID
                    // with its cargoid.
                    var cargoInfo = GetCargoInfo(saleInputDetail.CargoID, saleInputDetail.KID, dbContext);
                    if (cargoInfo != null)
                    {
                        saleInputDetail.CargoID = cargoInfo.GetValue<int>("cargoid", 0);
                        saleInputDetail.CargofullName = cargoInfo.GetValue<string>("fullname", "");
                    }
                    saleInputDetail.Tax = saleInputDetail.Tax ?? input.Tax;
                    saleInputDetail.Discount = saleInputDetail.Discount ?? input.Discount;
                    // Goods details are requested last, after PID, KID, cargo, ItemID and
                    // CostingMethod are final; null IDs are sent as 0.
                    var goodsDetailInput = new GoodsDetailInput();
                    goodsDetailInput.Pid = saleInputDetail.PID ?? 0;
                    goodsDetailInput.Kid = saleInputDetail.KID ;
                    goodsDetailInput.CargoId = saleInputDetail.CargoID ?? 0;
                    goodsDetailInput.ItemId = saleInputDetail.ItemID ?? 0;
                    goodsDetailInput.CostingMethod = saleInputDetail.CostingMethod;
                    var goodsInfo = GetGoodsDetail(goodsDetailInput, dbContext);
                    if (goodsInfo != null)
                    {
                        saleInputDetail.ProduceDate = goodsInfo.ProduceDate;
                        saleInputDetail.ValidDate = goodsInfo.ValidDate;
                        saleInputDetail.GoodsNumber = goodsInfo.GoodsNumber;
                        saleInputDetail.GoodsCostPrice = goodsInfo.GoodsCostPrice;
                    }
                }
                // Reached only after every line is processed; an exception from a lookup
                // propagates instead of producing a response.
                return new ApiResponse(ApiCode.SUCCESS);
            }


        }


    }
}
