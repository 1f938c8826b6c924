/*
 * Loads detail rows from one or more existing bills so they can be imported into a new bill of
 * another type. A stored procedure returns the raw rows, and each row is then adjusted for the
 * target bill type: warehouse and cargo, discount and tax, unit conversions, cost price, floating
 * and assistant units, default dates and product barcode data. The barcode data comes from one
 * batch query read through a lookup. After that loop, prices are blanked for users without
 * price-view rights or when price import is off, and source serial numbers can be appended. The
 * smaller methods read the conversion-expense row, the user-defined grid columns and the
 * price-name settings; the last two dispose a context only when they created it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Serial;
using TelriDor.Web.BillPublicService.Common.Dto;
using SerialDto = TelriDor.Web.Models.Serial.SerialDto;

namespace TelriDor.Web.BillPublicService.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        /// <summary>
        /// Returns the prepared rows, or an empty list when the procedure finds nothing. Several
        /// later steps read the results of earlier ones, so the order of the blocks in the per-row
        /// loop matters.
        /// </summary>
        public List<OtherBillDetailsDto> LoadOtherBillDetails(LoadOtherBillDto dto)
        {
            // The connection is disposed when this block ends, so every query below that uses db
            // must run inside it.
            using (var db = _dbConnectionFacotry.Create())
            {
                var param = new SqlDbParameters();

                // Order ids are de-duplicated before joining, but product ids are not. For
                // example, OrderIds [5,5,7] become "5,7".
                var ids = string.Join(",", dto.OrderIds.Distinct());
                var pids = string.Join(",", dto.DetailProductIds);
                param.Add("@originalbilltype", dto.OriginalBilltype);
                param.Add("@Ids", ids);
                param.Add("@Productids", pids);
                param.Add("@chvOperatorID", SessionManager.EID);
                param.Add("@IsSumproduct", dto.IsSumproduct);
                param.Add("@inputplanqty",dto.inputplanqty);
                // The stored procedure receives the id lists as comma-separated strings, together
                // with the operator, the sum flag and the planned-quantity input.
                var list = db.Query<OtherBillDetailsDto>("Gp_LoadOtherBillDetails", param,
                            commandType: CommandType.StoredProcedure);
                // An empty result returns at once, so the barcode query and all row processing are
                // skipped.
                if (!list.Any())
                {
                    return new List<OtherBillDetailsDto>();
                }

                // The enum form of the target type. It is replaced further down when a split
                // target type needs another serial table.
                var billt = dto.TargetBilltype.ToBillType();
                // Target bill types that, in the branch that keeps each row's own warehouse, still
                // get the header warehouse and a default cargo as a fallback.
                List<int> castbilltype = new List<int>() { 300, 305, 215, 11, 34, 45, 301, 45, 6, 57, 201, 202 };
                    
                // Chooses where the warehouse comes from. Without multi-stock, rows take the
                // header warehouse. With multi-stock, rows keep the warehouse loaded from the
                // source bill.
                var IsmulitStock = MulStockSetting.GetIsMulStock(billt);
                
                // The PIDs of the returned rows go straight into the IN clause. Repeated PIDs,
                // such as 3,3,9, simply appear twice in the list.
                string productIds = string.Join(",", list.Select(s => s.PID));

                string sql = $"select _id,pid,pbusercode,pbfullname,pbtype,pbstandard from dbo.Bas_PType_PBUsercode where bid = @bid and pid in({productIds}) ";

                var dbParam2 = new SqlDbParameters();
                dbParam2.Add("@bid", dto.BID);
                // Reads every barcode record for these products under the given bid in one round
                // trip, instead of one query per row.
                var resouce = db.Select(sql, dbParam2);

                // A lookup returns an empty sequence for a missing pid, so the per-row read at the
                // end of the loop needs no key check.
                var resouceDict = resouce.ToLookup(s => s.GetValue<int>("pid"));
                


                foreach (var item in list)
                {
                    // A fixed price-source label is written on every imported row.
                    item.PriceSource = "其他单据导入";
                    item.Eid = dto.Eid;
                    // The header-warehouse branch runs when the bill is neither multi-stock nor a
                    // retail sale or retail return, and it always runs when IsSumproduct is set.
                    // For example, multi-stock with a retail sale target and IsSumproduct false
                    // goes to the else branch.
                    if (!(IsmulitStock || dto.TargetBilltype == (int)BillType.RETAILSALE_VCHTYPE || dto.TargetBilltype == (int)BillType.RetailBackBill) || dto.IsSumproduct)
                    {
                        // For the three allot types, the header warehouse becomes the out
                        // warehouse. KID is then cleared because these rows carry their warehouses
                        // in the out and in fields.
                        if (dto.TargetBilltype == (int)BillType.ALLOT_VCHTYPE || dto.TargetBilltype == (int)BillType.PRICE_ALLOT_VCHTYPE || dto.TargetBilltype == (int)BillType.ALLOT_APPLY_VCHTYPE)
                        {
                            item.Koutid = dto.Kid;
                            item.Koutfullname = dto.Kfullname;
                            if (item.Koutid > 0)
                            {
                                // When no default cargo is found, the out cargo is reset to 0 and
                                // an empty name rather than kept from the source row.
                                var re = GetDefaultCargo(item.Koutid);
                                if (re != null)
                                {
                                    item.OutCargoID = re.CargoID;
                                    item.OutCargoFullName = re.CargoFullName;
                                }
                                else
                                {
                                    item.OutCargoID = 0;
                                    item.OutCargoFullName = "";
                                }
                            }
                            item.KID = 0;
                            item.KFullName = "";
                        }
                        else
                        {
                            item.Kinfullname = dto.Kfullname;
                            item.KFullName = dto.Kfullname;
                            item.KID = dto.Kid;
                            item.Kinid = dto.Kid;
                            // In a packet bill, rows with detailtype 2 use the header's out
                            // warehouse instead of its main warehouse.
                            if (dto.TargetBilltype == (int)BillType.PACKET_VCHTYPE && item.detailtype == 2)
                            {
                                item.KID = dto.KOutid;
                                item.KFullName = dto.KOutfullname;
                            }
                            // A row left with no warehouse (KID ≤ 0) also has its cargo cleared.
                            if (item.KID > 0)
                            {
                                var re = GetDefaultCargo(item.KID);
                                if (re != null)
                                {
                                    item.CargoID = re.CargoID;
                                    item.CargoFullName = re.CargoFullName;
                                }
                                else
                                {
                                    item.CargoID = 0;
                                    item.CargoFullName = "";
                                }
                            }
                            else
                            {
                                item.CargoID = 0;
                                item.CargoFullName = "";
                            }
                        }
                    }
                    else
                    {
                        // Multi-stock path for allot targets. The source row's warehouse becomes
                        // the out warehouse, and its cargo is reused when set; otherwise the
                        // default cargo is looked up. A row with no warehouse falls back to the
                        // header warehouse.
                        if (dto.TargetBilltype == (int)BillType.ALLOT_VCHTYPE || dto.TargetBilltype == (int)BillType.PRICE_ALLOT_VCHTYPE || dto.TargetBilltype == (int)BillType.ALLOT_APPLY_VCHTYPE)
                        {
                            item.Koutid = item.KID;
                            item.Koutfullname = item.KFullName;
                            if (item.Koutid > 0)
                            {
                                if (item.CargoID == 0)
                                {
                                    var re = GetDefaultCargo(item.KID);
                                    if (re != null)
                                    {
                                        item.OutCargoID = re.CargoID;
                                        item.OutCargoFullName = re.CargoFullName;
                                    }
                                }
                                else
                                {
                                    item.OutCargoID = item.CargoID;
                                    item.OutCargoFullName = item.CargoFullName;
                                }
                            }
                            else if (dto.Kid > 0)
                            {
                                item.Koutid = dto.Kid;
                                item.Koutfullname = dto.Kfullname;
                                var re = GetDefaultCargo(item.Koutid);
                                if (re != null)
                                {
                                    item.OutCargoID = re.CargoID;
                                    item.OutCargoFullName = re.CargoFullName;
                                }
                            }
                            item.KID = 0;
                            item.KFullName = "";
                            // The verify quantity in the main unit starts equal to Mqty. It is
                            // converted to Verifyqty further down.
                            item.Verifymqty = item.Mqty;
                        }

                        // For the listed targets, the row's own warehouse is kept when present.
                        if (castbilltype.Contains(dto.TargetBilltype))
                        {
                            item.KID = item.KID;
                            item.KFullName = item.KFullName;
                            item.KID = item.KID;
                            item.KFullName = item.KFullName;

                            // A row without a warehouse takes the header warehouse and its default
                            // cargo. If no cargo is found, CargoID stays as loaded.
                            if (item.KID <= 0)
                            {
                                item.KID = dto.Kid;
                                item.KFullName = dto.Kfullname;
                                var re = GetDefaultCargo(dto.Kid);
                                if (re != null)
                                {
                                    item.CargoID = re.CargoID;
                                    item.CargoFullName = re.CargoFullName;
                                }
                            }
                            // Covers rows that kept their own warehouse but came with no cargo.
                            if (item.KID > 0 && item.CargoID <= 0)
                            {
                                var re = GetDefaultCargo(item.KID);
                                if (re != null)
                                {
                                    item.CargoID = re.CargoID;
                                    item.CargoFullName = re.CargoFullName;
                                }
                            }
                            
                        }
                    }
                    // For all three allot types, the in warehouse always comes from the header,
                    // whichever branch ran above. When Kinid ≤ 0, the in fields keep what the
                    // procedure returned.
                    if (dto.TargetBilltype == (int)BillType.ALLOT_APPLY_VCHTYPE || dto.TargetBilltype == (int)BillType.ALLOT_VCHTYPE || dto.TargetBilltype == (int)BillType.PRICE_ALLOT_VCHTYPE)
                    {
                        item.Kinid = dto.Kinid;
                        item.Kinfullname = dto.Kinfullname;
                        if (item.Kinid > 0)
                        {
                            var re = GetDefaultCargo(item.Kinid);
                            if (re != null)
                            {
                                item.InCargoID = re.CargoID;
                                item.InCargoFullName = re.CargoFullName;
                            }
                            else
                            {
                                item.InCargoID = 0;
                                item.InCargoFullName = "";
                            }
                        }
                    }
                    // Discount is kept only for grid types 2 and 4, and tax only for grid types 1
                    // and 4. For example, grid type 1 with discount 0.9 and tax 13 ends with
                    // discount 1 and tax 13.
                    if (item.Discount != 1 && UserConfigSetting.Gridtype != 2 && UserConfigSetting.Gridtype != 4)
                    {
                        item.Discount = 1;
                    }
                    if (item.Tax != 0 && UserConfigSetting.Gridtype != 1 && UserConfigSetting.Gridtype != 4)
                    {
                        item.Tax = 0;
                    }
                    // A discount of 0 is normalised to 1, meaning no discount.
                    if (item.Discount == 0)
                    {
                        item.Discount = 1;
                    }

                    // The product's unit rows supply the per-unit flags. The row whose uid equals
                    // the item's Uid provides the item type, goods-number and serial flags, the
                    // costing method and the service flag.
                    var ptypeUnitRows = GetPtype(item.PID);
                    if (ptypeUnitRows != null)
                    {
                        var ipname = ptypeUnitRows.Where(s => s.GetValue<int>("uid") == item.Uid).FirstOrDefault();
                        item.ItemTypeId = ipname.GetValue<int>("itemtypeid", 0);
                        item.IfUseGoodsNum = ipname.GetValue<bool>("ifusegoodsnum");      //是否启用商品号
                        item.IfSerial = ipname.GetValue<bool>("ifserial");      //是否启用序列号
                        item.CostingMethod = ipname.GetValue<int>("costingmethod", 0);    //核算方式
                        item.IsService = ipname.GetValue<bool>("isservice");
                        // Goods numbers are cleared for products that do not track them, so no
                        // stale number is carried into the target bill.
                        if (item.IfUseGoodsNum == false)
                        {
                            item.GoodsNumber = "";
                        }
                        // Costing method 3 needs a cost price for the specific warehouse and
                        // cargo. Allot and price-allot targets use the out side, because stock
                        // leaves from there.
                        if (item.CostingMethod == 3)
                        {

                            var cargoid = item.KID;
                            var scid = item.CargoID;
                            if (dto.TargetBilltype == (int)BillType.ALLOT_VCHTYPE || dto.TargetBilltype == (int)BillType.PRICE_ALLOT_VCHTYPE)
                            {
                                cargoid = item.Koutid;
                                scid = item.OutCargoID;
                            }
                            // The cost is stored as a string in three fields. Other-out bills also
                            // take it as their sale price.
                            item.GoodsCostPrice = GetCostPrice(item.PID, cargoid, scid, item.ItemId,
                                item.GoodsNumber, item.ProduceDate, item.ValidDate).ToString();
                            item.beforeprice = item.GoodsCostPrice;
                            item.CostPrice = item.GoodsCostPrice;
                            if (dto.TargetBilltype == (int)BillType.OTHEROUTBILL_VCHTYPE)
                            {
                                item.Price = item.GoodsCostPrice;
                            }
                        }

                        // The row whose uid equals Muid gives the rate between the entry unit and
                        // the base unit. With Munit "box", Unit "pcs" and rate 12, the text
                        // becomes "1box=12pcs". The format drops trailing zeros, so 12.50 shows as
                        // 12.5.
                        var ipname1 = ptypeUnitRows.Where(s => s.GetValue<int>("uid") == item.Muid).FirstOrDefault();
                        if (ipname1 != null)
                        {
                            var unitrate = ipname1.GetValue<decimal>("unitrate", 0).ToTranslateRateDecimal();
                            item.munitcode = ipname1.GetValue<string>("entrycode", "");
                            item.conversionrelationship = $"1{item.Munit}={Convert.ToDecimal(unitrate).ToString("0.########")}{item.Unit}";
                            // For these target or source types, Qty is rebuilt from Mqty times the
                            // rate. For example, Mqty 3 with rate 12 gives Qty 36. A rate of 1
                            // just copies Mqty.
                            if (dto.TargetBilltype == (int)BillType.CHANGE_PRICE_VCHTYPE ||
                                    dto.TargetBilltype == (int)BillType.ALLOT_APPLY_VCHTYPE ||
                                    dto.OriginalBilltype == (int)BillType.ALLOT_APPLY_VCHTYPE ||
                                    dto.OriginalBilltype == (int)BillType.PRODUCE_MOUDLE_VCHTYPE ||
                                    dto.OriginalBilltype == 12701 ||
                                    dto.OriginalBilltype == 12702)
                            {
                                //主数量
                                if (unitrate == 1)
                                {
                                    item.Qty = item.Mqty.ToQty();
                                }
                                else
                                {
                                    
                                    item.Qty = (item.Mqty.ToQty() * unitrate).ToQty();
                                }
                            }

                            
                            item.MunitRate = unitrate;
                        }
                        else
                        {
                            // When no unit row matches Muid, a rate of 1 is assumed, so quantities
                            // are treated as base units.
                            item.MunitRate = 1;
                        }
                        // Verify quantity in base units, for example Verifymqty 2 × MunitRate 12 =
                        // 24. This must run after MunitRate is set above.
                        item.Verifyqty = (item.Verifymqty * item.MunitRate).ToQty();


                        //流动单位
                        var ipnameFloat = ptypeUnitRows
                            .Where(s => s.GetValue<int>("ratetype") == 1).FirstOrDefault();
                        // Only the first unit row with ratetype 1 is used as the floating unit. A
                        // rate of 0 skips the division.
                        if (ipnameFloat != null)
                        {
                            item.FloatUnitRate = ipnameFloat.GetValue<decimal>("unitrate", 0);
                            item.FloatUnit = ipnameFloat.GetValue<string>("fullname", "");
                            item.FloatUId = ipnameFloat.GetValue<int>("uid", -1);
                            if (item.FloatUnitRate != 0)
                            {
                                //数量
                                item.FloatQty = (item.Qty / item.FloatUnitRate).ToQty();
                                item.VerifyFloatQty = (item.Verifyqty / item.FloatUnitRate).ToQty();
                            }
                        }

                        //辅助单位
                        var helper = TelriDor.Web.FrameWorks.IocInstance.Resolve<PTypeAsBillAppService>("");
                        // The assistant-unit text is built from Qty, so it reflects any quantity
                        // rebuilt above. The helper is resolved again for every row.
                        var customAssistantUnitslist = GetAssistant(item.PID);
                        if (customAssistantUnitslist != null)
                        {
                            item.CustomAssistantUnits = customAssistantUnitslist.ToList();
                            item.CustomAssistantUnit = helper.ConvertAssistant(item.Qty, customAssistantUnitslist.ToList());
                        }
                    }

                    if (dto.OriginalBilltype == 7051 || dto.OriginalBilltype == 8041)//成本调价调单
                    {
                        // The base unit replaces the entry unit for these two source types.
                        item.Muid = item.Uid;
                        item.Munit = item.Unit;
                    }
                    // Change-price targets drop batch and cargo details for every costing method
                    // except 3.
                    if (dto.TargetBilltype == (int)BillType.CHANGE_PRICE_VCHTYPE && item.CostingMethod != 3)
                    {
                        item.GoodsNumber = "";
                        item.ProduceDate = "";
                        item.ValidDate = "";
                        item.ItemId = 0;
                        item.CargoID = 0;
                    }
                    // For costing methods 0 and 2, change-price targets also zero both quantities.
                    if (dto.TargetBilltype == (int)BillType.CHANGE_PRICE_VCHTYPE && (item.CostingMethod == 0 || item.CostingMethod == 2))
                    {
                        item.Mqty = 0;
                        item.Qty = 0;
                    }
                    if (dto.TargetBilltype == (int)BillType.PRODUCE_MOUDLE_VCHTYPE)
                    {
                        item.stockunitname = item.Munit;
                    }

                    // Blank request, start and end dates are filled from the header. Dates already
                    // on the row are kept.
                    if (dto.TargetBilltype == (int)BillType.BUYREQUESTBILL_VCHTYPE &&
                        string.IsNullOrWhiteSpace(item.RequestDate))
                    {
                        item.RequestDate = dto.RequestDate;
                    }
                    if ((dto.TargetBilltype == (int)BillType.PRICEQUERY_VCHTYPE || dto.TargetBilltype == (int)BillType.PRICERESPONSE_VCHTYPE)
                        && string.IsNullOrWhiteSpace(item.StartDate))
                    {
                        item.StartDate = dto.StartDate;
                    }

                    if ((dto.TargetBilltype == (int)BillType.PRICEQUERY_VCHTYPE || dto.TargetBilltype == (int)BillType.PRICERESPONSE_VCHTYPE)
                        && string.IsNullOrWhiteSpace(item.EndDate))
                    {
                        item.EndDate = dto.EndDate;
                    }
                    //优先级数量
                    if ((dto.TargetBilltype == (int)BillType.PRICEQUERY_VCHTYPE || dto.TargetBilltype == (int)BillType.PRICERESPONSE_VCHTYPE)
                        && (dto.OriginalBilltype == (int)BillType.PRICEQUERY_VCHTYPE || dto.OriginalBilltype == (int)BillType.PRICERESPONSE_VCHTYPE))
                    {
                        // Here only MinMqty is reset, so MaxMqty keeps its loaded value when both
                        // source and target are price query or price response bills.
                        item.MinMqty = item.Mqty;//最早时间使用的数量以及订单数量初始化
                    }
                    else
                    {
                        item.MinMqty = item.Mqty;
                        item.MaxMqty = item.Mqty;
                    }

                    // Barcode fields are filled only when exactly one record exists for the
                    // product under this bid. With zero or several records they are left as
                    // loaded.
                    var bcs = resouceDict[item.PID];
                    if (bcs.Count() == 1)
                    {
                        item.PBUsercode = bcs.FirstOrDefault().GetValue<string>("pbusercode");
                        item.PBFullname = bcs.FirstOrDefault().GetValue<string>("pbfullname");
                        item.PBType = bcs.FirstOrDefault().GetValue<string>("pbtype");
                        item.PBStandard = bcs.FirstOrDefault().GetValue<string>("pbstandard");
                        item.PBUsercodeID = bcs.FirstOrDefault().GetValue<int>("_id");
                    }


                }

                //处理非管理员没有权限买卖单据成本价格
                if (!SessionManager.IsAdmin && (!LimitSetting.LIMIT_CHECKCOSTPRICE || !LimitSetting.LIMIT_CHECKSALEPRICE))
                {
                    // Bill-type lists used to test the direction of the import when only one of
                    // the two price permissions is missing.
                    List<int> cB = new List<int>() { 301, 34, 6, 21, 201, 17, 202, 705, 16, 57, 1601, 1602, 7051, 7052, 22, 185, 204 };
                    List<int> Cg = new List<int>() { 300, 11, 45, 305, 215, 184 };

                    foreach (var item in list)
                    {
                        // Prices are hidden when both permissions are missing. With only cost
                        // missing, they are hidden when the source is in cB and the target in Cg;
                        // with only sale missing, the reverse. Allot-apply targets without cost
                        // rights hide them unless the source is in Cg.
                        if ((!LimitSetting.LIMIT_CHECKCOSTPRICE && !LimitSetting.LIMIT_CHECKSALEPRICE) ||
                            (!LimitSetting.LIMIT_CHECKCOSTPRICE && LimitSetting.LIMIT_CHECKSALEPRICE && cB.Contains(dto.OriginalBilltype) && Cg.Contains(dto.TargetBilltype)) ||
                            (LimitSetting.LIMIT_CHECKCOSTPRICE && !LimitSetting.LIMIT_CHECKSALEPRICE && Cg.Contains(dto.OriginalBilltype) && cB.Contains(dto.TargetBilltype)) ||
                            (dto.TargetBilltype == (int)BillType.ALLOT_APPLY_VCHTYPE && !LimitSetting.LIMIT_CHECKCOSTPRICE && !Cg.Contains(dto.OriginalBilltype)))
                        {
                            // Other-out, allot and change-price targets keep their prices. Packet
                            // targets are blanked only when IsInOut is not 2 and the row's
                            // detailtype is not 2.
                            if (dto.TargetBilltype != (int)BillType.OTHEROUTBILL_VCHTYPE && dto.TargetBilltype != (int)BillType.ALLOT_VCHTYPE &&
                                dto.TargetBilltype != (int)BillType.CHANGE_PRICE_VCHTYPE && (dto.TargetBilltype != (int)BillType.PACKET_VCHTYPE ||
                                (dto.TargetBilltype == (int)BillType.PACKET_VCHTYPE && dto.IsInOut != 2 && !(item.detailtype == 2))))
                            {
                                // Price fields are set to empty strings here. The later no-import
                                // step uses null and does not touch MinTotal or MaxTotal.
                                item.Mprice = "";
                                item.Nmprice = "";
                                item.NTotal = "";
                                item.MinTotal = "";
                                item.MaxTotal = "";
                                item.Total = "";

                                item.NmDiscountPrice = "";
                                item.NDiscountTotal = "";
                                item.NmTaxPrice = "";
                                item.NTaxMoney = "";
                                item.NTaxTotal = "";
                                item.IsImportPrice = false;
                            }
                        }
                    }
                }
                //处理不导入价格
                if (dto.Isimportprice == false)
                {
                    foreach (var item in list)
                    {
                        // The same target-type exclusions as in the permission step, applied when
                        // the caller chose not to import prices.
                        if (dto.TargetBilltype != (int)BillType.OTHEROUTBILL_VCHTYPE && dto.TargetBilltype != (int)BillType.ALLOT_VCHTYPE &&
                                dto.TargetBilltype != (int)BillType.CHANGE_PRICE_VCHTYPE && (dto.TargetBilltype != (int)BillType.PACKET_VCHTYPE ||
                                (dto.TargetBilltype == (int)BillType.PACKET_VCHTYPE && dto.IsInOut != 2 && !(item.detailtype == 2))))
                        {
                                item.Mprice = null;
                                item.Nmprice = null;
                                item.NTotal = null;
                                item.Total = null;

                                item.NmDiscountPrice = null;
                                item.NDiscountTotal = null;
                                item.NmTaxPrice = null;
                                item.NTaxMoney = null;
                                item.NTaxTotal = null;
                                item.IsImportPrice = false;
                        }
                    }
                }
                //tag查单不导入序列号
                if (dto.IsSerial)
                {
                    // The original type is saved first because dto.OriginalBilltype is overwritten
                    // below. The caller's dto is therefore changed after this call, and the
                    // direction filters still need the split codes.
                    var originalbilltype = dto.OriginalBilltype;
                    // Split source codes collapse to their base code so the serial table and
                    // provider lookup use the base type. For example, 1601 and 1602 both become
                    // 16.
                    if (dto.OriginalBilltype == 1601 || dto.OriginalBilltype == 1602)
                    {
                        dto.OriginalBilltype = 16;
                    }
                    if (dto.OriginalBilltype == 7051 || dto.OriginalBilltype == 7052)
                    {
                        dto.OriginalBilltype = 705;
                    }
                    if (dto.OriginalBilltype == 8041 || dto.OriginalBilltype == 8042)
                    {
                        dto.OriginalBilltype = 804;
                    }
                    // Split target codes map to the base enum value, used only to resolve the
                    // target serial table.
                    if (dto.TargetBilltype == 1601 || dto.TargetBilltype == 1602)
                    {
                        billt = BillType.PACKET_VCHTYPE;
                    }
                    if (dto.TargetBilltype == 7051 || dto.TargetBilltype == 7052)
                    {
                        billt = BillType.SELFMADE_RECEIVEBILL_VCHTYPE;
                    }
                    if (dto.TargetBilltype == 8041 || dto.TargetBilltype == 8042)
                    {
                        billt = BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE;
                    }
                    SerialProvider provider = new SerialProvider();
                    //序列号相关表的别名，这儿现在是跟单据类型一个枚举，暂时直接这样用了。
                    BillType Ibt = dto.OriginalBilltype.ToBillType();
                    string serialtable = BillTypeOfTable.GetSerialDetailTable(Ibt);
                    string Itable = BillTypeOfTable.GetSerialDetailTable(billt);
                    // Serials are copied only when both the source and the target type have a
                    // serial detail table.
                    if (!string.IsNullOrWhiteSpace(serialtable) && !string.IsNullOrWhiteSpace(Itable))
                    {
                        // All serials for the selected bills are fetched once and then filtered in
                        // memory for each row.
                        IList<SerialDto> serialList = provider.GetSerialColumns(new SerialProvider_InParams
                        {
                            BillNumberId = dto.BillNumberIds,
                            billtype = Ibt
                        });
                        foreach (var detaItem in list)
                        {
                            if (!string.IsNullOrWhiteSpace(detaItem.BillDetailId.ToString()))
                            {
                                // Serials are attached for every target except change-price.
                                // Change-price targets get them only for costing method 3 rows
                                // when serial relation is enabled.
                                if ((detaItem.CostingMethod == 3 && UserConfigSetting.serialRelation) || dto.TargetBilltype != (int)BillType.CHANGE_PRICE_VCHTYPE)
                                {
                                    // A row may merge several source details, so both id fields
                                    // are parsed as comma lists. For example, "4,9" becomes [4,9].
                                    // A serial must match one of the detail ids and one of the
                                    // bill ids.
                                    var orderIdlist = detaItem.BillDetailId.ToString().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                                            .Select(int.Parse).ToList();
                                    var billnumberidIdlist = detaItem.BillNumberID.ToString().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                                    .Select(long.Parse).ToList();

                                    //获取物流序列号相关的详情
                                    List<SerialDto> biaoti = serialList.Where(sItem => (orderIdlist).Contains(sItem.BillDetailID) && (billnumberidIdlist).Contains(sItem.BillNumberId)).ToList();
                                    //调拨
                                    if (originalbilltype == 1601 || originalbilltype == 7051 || originalbilltype == 8041 ||
                                        ((originalbilltype == (int)BillType.PACKET_VCHTYPE || originalbilltype == (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE || originalbilltype == (int)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE) && detaItem.detailtype == 1))
                                    {
                                        // Outgoing-side rows keep serials with InOrOut 0: split
                                        // codes 1601, 7051 and 8041, or detailtype 1 rows of the
                                        // base types. Incoming-side rows keep InOrOut 1.
                                        biaoti = biaoti.Where(s => s.InOrOut == 0).ToList();
                                    }
                                    //调拨
                                    if (originalbilltype == 1602 || originalbilltype == 7052 || originalbilltype == 8042 ||
                                        ((originalbilltype == (int)BillType.PACKET_VCHTYPE || originalbilltype == (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE || originalbilltype == (int)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE) && detaItem.detailtype == 2))
                                    {
                                        biaoti = biaoti.Where(s => s.InOrOut == 1).ToList();
                                    }
                                    if (biaoti.Count > 0)
                                    {
                                        foreach (var item in biaoti)
                                        {

                                            // Each serial and its remarks are appended with a
                                            // trailing separator character, so two serials A and B
                                            // give "AяBя" added after any existing value. A null
                                            // remark adds only the separator.
                                            detaItem.Serial += item.Serial + "я";
                                            detaItem.remarks1 += item.Remarks1 + "я";
                                            detaItem.remarks2 += item.Remarks2 + "я";
                                        }
                                    }
                                }
                            }

                        }
                    }
                }

                // Returns a new list over the adjusted rows.
                return list.ToList();
            }
        }
        /// <summary>
        /// 获取转换费用信息
        /// </summary>
        /// <returns></returns>
        public IHashObject GetTranspositionCost()
        {
            // The table function is queried for the current operator. Both spellings of the code,
            // with and without the leading zero, are matched. Only the first matching row is
            // returned.
            using (var db = _dbConnectionFacotry.Create())
            {
                SqlDbParameters dbParam = new SqlDbParameters();
                dbParam.Add("@OPID", SessionManager.EID);
                var execSql = $"select * from dbo.F_AllTreeExpenseC(@OPID) where usercode = '044598' or usercode = '44598'";//转换费用的编码就是044598，不会有改的可能性
                return db.SelectFirstRow(execSql, dbParam);
            }
        }


        /// <summary>
        /// 获取明细自定义表格列
        /// </summary>
        /// <param name="configid"></param>
        /// <returns></returns>
        public HashObjectList GetBillDiyColumns(string configid, int datatype)
        {
            // This method takes its context from the container's factory, not from the connection
            // factory used by the methods above.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var gridType = GetGridType(configid);
                // A non-empty display name from the grid config overrides the default. Config rows
                // apply when their key matches this grid or has no key, and a missing IsVisible
                // counts as visible. Only columns flagged as both bill-defined and user-defined
                // are returned.
                var sql = @"select case when ISNULL(c.DisplayName,'')<>'' then c.DisplayName else a.DisplayName end displayname,b.ColumnName,a.IsDisplay FROM  Sys_Column_UserDefine a 
                                inner join Sys_Column_DisplayName b
                                on a.ColumnID = b.ColumnID
                                left join Bill_GridConfig c on b.ColumnName = c.DataField and (c.KeyID = @gridtype or c.KeyID = '' or c.KeyID is null)
                                where a.ConfigModuleID = @configid and a.DataTypeID = @datatype and b.IsBillUserDefined = 1 and b.IsUserDefined = 1 and isnull(c.IsVisible,1) in (1,-1)
                                ";

                var dbParam = new SqlDbParameters();
                dbParam.Add("@configid", configid);
                dbParam.Add("@datatype", datatype);
                dbParam.Add("@gridtype",gridType);
                var list = db.Select(sql, dbParam);

                // The as cast yields null if the select result is not a HashObjectList.
                return list as HashObjectList;

            }
        }

        /// <summary>
        /// 获取价格 参数设置
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public HashObjectList GetPriceNameAll(IDbContext db = null)
        {
            // When no context is passed, one is created here, and only that one is disposed
            // before returning; a caller's own context stays open.
            bool ownsDb = db == null;
            if (db == null)
            {
                db = IocInstance.Resolve<IDbContextFactory>("").Create();
            }
            var sql = @"select Id,FiledName,DefaultName,SetName,LimitValue from Bas_PriceNameSet";
            // Passing db.Transaction lets a caller's open transaction cover this read.
            var res = db.Select(sql, null, db.Transaction);
            if (ownsDb)
            {
                db.Dispose();
            }
            return res as HashObjectList;
        }

        /// <summary>
        /// 获取价格 参数设置
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public HashObjectList GetPriceNameByFiledName(List<string> filedNames, IDbContext db = null)
        {
            // Same ownership rule as GetPriceNameAll: only a context created here is disposed.
            bool ownsDb = db == null;
            if (db == null)
            {
                db = IocInstance.Resolve<IDbContextFactory>("").Create();
            }
            // The names arrive as one comma-joined parameter and are split in SQL by dbo.f_split.
            // An empty list sends an empty string.
            var sql = @"select Id,FiledName,DefaultName,SetName,LimitValue from Bas_PriceNameSet where FiledName in (select a from dbo.f_split(@filedNames,','))";
            var param = new SqlDbParameters();
            param.Add("@filedNames", string.Join(",", filedNames));
            var res = db.Select(sql, param, db.Transaction);
            if (ownsDb)
            {
                db.Dispose();
            }
            return res as HashObjectList;
        }


    }
}
