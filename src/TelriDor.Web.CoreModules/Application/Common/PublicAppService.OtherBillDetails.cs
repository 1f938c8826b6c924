/*
 * Builds the detail rows that are brought into a target bill from other bills, and looks up bill
 * info through a stored procedure. LoadOtherBillDetails gets the base rows from
 * Gp_LoadOtherBillDetails, then enriches each row in turn: warehouse and cargo defaults chosen by
 * target bill type and the multi-stock setting, discount and tax resets, product data from
 * GetPtype, unit conversions, assistant units from GetAssistant, and product attribute codes.
 * After that loop it blanks prices according to permissions and the import-price flag, then
 * appends serial numbers. Each query method opens and disposes its own context from
 * _dbConnectionFacotry, so per-row helpers open a new context for each row. The serial step
 * overwrites dto.OriginalBilltype, so the caller's dto is changed.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Helper;
using TelriDor.Web.CoreModules.Application.Printing.Dtos;
using TelriDor.Web.Exceptions;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Pay;
using TelriDor.Web.Models.Print;
using TelriDor.Web.Models.Serial;
using TelriDor.Web.Models.ViewDto;
using TelriDor.Web.Models.WR;
using TelriDor.Web.Print;
using TelriDor.Web.WR;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Configuration;

namespace TelriDor.Web.CoreModules.Application.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        /// <summary>
        /// Connection factory shared by every method in this part of the class; each method creates
        /// its own context inside a using block rather than holding one open.
        /// </summary>
        private IDbContextFactory _dbConnectionFacotry;
        #region 关联单据Grid

        /// <summary>
        /// Runs GP_GetLastOrNextBillInfo and returns its table as is; flag and IsIni are passed
        /// through unchanged, so what they select is decided by the procedure.
        /// </summary>
        public DataTable GetLastOrNextBillInfo(BillType billtype, long billNumberID, int flag, bool IsIni)
        {
            // Starts as an empty table and is replaced by the query result inside the using block.
            DataTable dt = new DataTable();
            using (DbContext context = _dbConnectionFacotry.Create())
            {
                SqlDbParameters parms = new SqlDbParameters();
                // The operator id comes from the session, so the result depends on the logged-in
                // user as well as on the arguments.
                parms.Add("@OperatorID", SessionManager.EID);
                parms.Add("@billtype", billtype);
                parms.Add("@billnumberid", billNumberID);
                parms.Add("@flag", flag);
                parms.Add("@isini", IsIni);
                // Three of the user's permission settings are sent along so the procedure receives
                // the current view limits for other users' bills, draft bills and invoices.
                parms.Add("@queryotherbill", LimitSetting.LIMIT_OTHER_BILL_PROGRESS_VIEW);
                parms.Add("@queryotherdraftbill", LimitSetting.LIMIT_OTHER_DRAFT_BILL_VIEW);
                parms.Add("@queryotherinvoicebill", LimitSetting.LIMIT_ALLOWSEE_THIERINVOICE);
                dt = context.QueryDataTable("GP_GetLastOrNextBillInfo", parms, null, null, CommandType.StoredProcedure);
            }
            return dt;
        }

        //关联其他单据
        public List<OtherBillDetailsDto> LoadOtherBillDetails(LoadOtherBillDto dto)
        {
            // The context stays open for the whole method because the attribute-code query below
            // reuses it, while GetPtype, GetAssistant and the other helpers open their own.
            using (DbContext context = _dbConnectionFacotry.Create())
            {
                SqlDbParameters parms = new SqlDbParameters();
                // Order ids are de-duplicated before joining, so {5,5,9} is sent as "5,9"; product
                // ids are joined as given, duplicates included.
                string idS = string.Join(",", dto.OrderIds.Distinct());
                string productIds = string.Join(",", dto.DetailProductIds);
                parms.Add("@originalbilltype", dto.OriginalBilltype);
                parms.Add("@Ids", idS);
                parms.Add("@Productids", productIds);
                parms.Add("@chvOperatorID", SessionManager.EID);
                parms.Add("@IsSumproduct", dto.IsSumproduct);
                parms.Add("@inputplanqty", dto.inputplanqty);
                // Materialized to a list because the loop below changes each row in place and
                // later passes walk the same rows again.
                var result = context.Query<OtherBillDetailsDto>("Gp_LoadOtherBillDetails", parms, null, true, null, CommandType.StoredProcedure).ToList();
                // Target type as an enum; the serial step may replace it for composite codes,
                // otherwise this value is used there.
                BillType targetBilltype = dto.TargetBilltype.ToBillType();
                // Target bill type codes for which, in the multi-stock branch, each row keeps its
                // own warehouse and only falls back to the header warehouse when it has none.
                var enum采购入库 = new List<int>() { 300, 305, 215, 11, 34, 45, 301, 45, 6, 57, 201, 202 };
                // Together with targets 305 and 215 and the IsSumproduct flag, this decides
                // whether rows take the header warehouse or keep the warehouse from the source
                // bill.
                bool isMulitstock = MulStockSetting.GetIsMulStock(targetBilltype);
                string types = result.Count > 0 ? string.Join(",", result.Select(s => s.PID)) : "null";
                // The pid list is put into the SQL text, not passed as a parameter. It holds only
                // numeric PIDs. If there are no result rows it becomes "in(null)", which matches
                // no rows.
                string sql = $"select _id,pid,pbusercode,pbfullname,pbtype,pbstandard from dbo.Bas_PType_PBUsercode where bid = @bid and pid in({types}) ";
                SqlDbParameters parms1 = new SqlDbParameters();
                parms1.Add("@bid", dto.BID);
                var pbuser = context.Select(sql, parms1);
                // Lookup keyed by pid; indexing a missing key returns an empty sequence, so
                // products without attribute codes need no special case below.
                var PBUsercodeSet = pbuser.ToLookup(s => s.GetValue<long>("pid"));
                foreach (var item in result)
                {
                    item.PriceSource = "其他单据导入";
                    item.Eid = dto.Eid;
                    // Header-warehouse branch: taken when the target is single-stock and is not
                    // 305 or 215, or whenever IsSumproduct is set. Example: single-stock, target
                    // 300 takes this branch; target 305 goes to the else branch unless
                    // IsSumproduct is true.
                    if (!(isMulitstock || dto.TargetBilltype == 305 || dto.TargetBilltype == 215) || dto.IsSumproduct)
                    {
                        // For targets 17, 21 and 22 the header warehouse goes to the out side and
                        // KID is cleared; if the header has no warehouse, the out cargo is left as
                        // the procedure returned it.
                        if (dto.TargetBilltype == 17 || dto.TargetBilltype == 21 || dto.TargetBilltype == 22)
                        {
                            item.Koutid = dto.Kid;
                            item.Koutfullname = dto.Kfullname;
                            if (item.Koutid > 0)
                            {
                                var cargo = GetDefaultCargo(item.Koutid);
                                if (cargo != null)
                                {
                                    item.OutCargoID = cargo.CargoID;
                                    item.OutCargoFullName = cargo.CargoFullName;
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
                            {
                                item.Kinfullname = dto.Kfullname;
                                item.KFullName = dto.Kfullname;
                                //单据仓库赋值到分仓
                                item.KID = dto.Kid;
                                item.Kinid = dto.Kid;
                                //产成品入库
                                if (dto.TargetBilltype == 16 && item.detailtype == 2)
                                {
                                    item.KID = dto.KOutid;
                                    item.KFullName = dto.KOutfullname;
                                }
                            }


                            // The row cargo is reset to 0 and an empty name whenever there is no
                            // warehouse or no default cargo, so stale cargo from the source bill
                            // is not kept here.
                            if (item.KID > 0)
                            {
                                //明细货位
                                var cargo = GetDefaultCargo(item.KID);
                                if (cargo != null)
                                {
                                    item.CargoID = cargo.CargoID;
                                    item.CargoFullName = cargo.CargoFullName;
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
                        // Multi-stock branch for 17, 21 and 22: the row's own warehouse and cargo
                        // move to the out side; an existing cargo is kept and a default is looked
                        // up only when CargoID is 0. If the row has no warehouse, the header Kid
                        // is used. Verifymqty is then set from Mqty.
                        if (dto.TargetBilltype == 17 || dto.TargetBilltype == 21 || dto.TargetBilltype == 22)
                        {
                            item.Koutid = item.KID;
                            item.Koutfullname = item.KFullName;
                            if (item.Koutid > 0)
                            {
                                if (item.CargoID == 0)
                                {
                                    var cargo = GetDefaultCargo(item.KID);
                                    if (cargo != null)
                                    {
                                        item.OutCargoID = cargo.CargoID;
                                        item.OutCargoFullName = cargo.CargoFullName;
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
                                var cargo = GetDefaultCargo(item.Koutid);
                                if (cargo != null)
                                {
                                    item.OutCargoID = cargo.CargoID;
                                    item.OutCargoFullName = cargo.CargoFullName;
                                }
                            }
                            item.KID = 0;
                            item.KFullName = "";
                            item.Verifymqty = item.Mqty;
                        }
                        // Unlike the header branch, a missing default cargo here leaves CargoID as
                        // it was rather than resetting it to 0.
                        if (enum采购入库.Contains(dto.TargetBilltype))
                        {
                            item.KID = item.KID;
                            item.KFullName = item.KFullName;
                            if (item.KID > 0 && item.CargoID <= 0)
                            {
                                //明细货位
                                var cargo = GetDefaultCargo(item.KID);
                                if (cargo != null)
                                {
                                    item.CargoID = cargo.CargoID;
                                    item.CargoFullName = cargo.CargoFullName;
                                }
                            }
                            else if (item.KID <= 0 && dto.Kid > 0)
                            {
                                item.KID = dto.Kid;
                                item.KFullName = dto.Kfullname;
                                //明细货位
                                var cargo = GetDefaultCargo(dto.Kid);
                                if (cargo != null)
                                {
                                    item.CargoID = cargo.CargoID;
                                    item.CargoFullName = cargo.CargoFullName;
                                }
                            }
                        }

                    }
                    // For 22, 17 and 21 the in-warehouse always comes from the header, in either
                    // branch; in-cargo is only touched when that warehouse id is positive.
                    if (dto.TargetBilltype == 22 || dto.TargetBilltype == 17 || dto.TargetBilltype == 21)
                    {
                        item.Kinid = dto.Kinid;
                        item.Kinfullname = dto.Kinfullname;
                        if (item.Kinid > 0)
                        {
                            var cargo = GetDefaultCargo(item.Kinid);
                            if (cargo != null)
                            {
                                item.InCargoID = cargo.CargoID;
                                item.InCargoFullName = cargo.CargoFullName;
                            }
                            else
                            {
                                item.InCargoID = 0;
                                item.InCargoFullName = "";
                            }
                        }
                    }
                    // Discount is kept only for the discount and two-tax grid types, tax only for
                    // the tax and two-tax grid types; otherwise they fall back to 1 and 0.
                    if (item.Discount != 1 && UserConfigSetting.Gridtype != BillGridType.DiscountGrid && UserConfigSetting.Gridtype != BillGridType.TwoTaxGrid)
                    {
                        item.Discount = 1;
                    }
                    if (item.Tax != 0 && UserConfigSetting.Gridtype != BillGridType.TaxGrid && UserConfigSetting.Gridtype != BillGridType.TwoTaxGrid)
                    {
                        item.Tax = 0;
                    }
                    //默认值
                    if (item.Discount == 0)
                    {
                        item.Discount =1;
                    }
                    //带出ptype的值
                    var ptype = GetPtype(item.PID);
                    if (ptype != null)
                    {
                        var ptypeItem = ptype.FirstOrDefault();
                        item.ItemTypeId = ptypeItem.GetValue<int>("itemtypeid", 0);
                        item.IfUseGoodsNum = ptypeItem.GetValue<bool>("ifusegoodsnum");
                        item.IfSerial = ptypeItem.GetValue<bool>("ifserial");
                        item.CostingMethod = ptypeItem.GetValue<int>("costingmethod", 0);
                        item.IsService = ptypeItem.GetValue<bool>("isservice");
                        if (item.IfUseGoodsNum == false)
                        {
                            item.GoodsNumber = "";
                        }
                        // Only for originals 127, 12701 and 12702 is the base unit id replaced
                        // from the product data.
                        if (dto.OriginalBilltype == 127 || dto.OriginalBilltype == 12701 || dto.OriginalBilltype == 12702)
                        {
                            item.Uid = ptypeItem.GetValue<int>("uid", 0);
                        }
                        // For costing method 3 the cost price is fetched for the row's warehouse
                        // and cargo, or for the out warehouse and out cargo on targets 17 and 21,
                        // and stored as text in three price fields; target 202 also takes it as
                        // Price.
                        if (item.CostingMethod == 3)
                        {
                            var knummer = item.KID;
                            var cId = item.CargoID;
                            if (dto.TargetBilltype == 17 || dto.TargetBilltype == 21)
                            {
                                knummer = item.Koutid;
                                cId = item.OutCargoID;
                            }
                            item.GoodsCostPrice = GetCostPrice(item.PID, knummer, cId, item.ItemId, item.GoodsNumber, item.ProduceDate, item.ValidDate).ToString();
                            item.beforeprice = item.GoodsCostPrice;
                            item.CostPrice = item.GoodsCostPrice;
                            if (dto.TargetBilltype == 202)
                            {
                                item.Price = item.GoodsCostPrice;
                            }
                        }
                        // The unit row matching Muid gives the rate. Example: Munit "box", rate
                        // 12, Unit "pcs" gives "1box=12pcs"; the format drops trailing zeros, so
                        // 12.5000 shows as 12.5.
                        var munit = ptype.Where(s => s.GetValue<int>("uid") == item.Muid).FirstOrDefault();
                        if (munit != null)
                        {
                            decimal unitRate = munit.GetValue<decimal>("unitrate", 0).ToTranslateRateDecimal();
                            item.munitcode = munit.GetValue<string>("entrycode", "");
                            item.conversionrelationship = $@"1{item.Munit}={Convert.ToDecimal(unitRate).ToString("0.########")}{item.Unit}";
                            // Only these target/original types recompute Qty from Mqty, e.g. Mqty
                            // 3 at rate 12 gives Qty 36; other types keep the Qty from the
                            // procedure.
                            if (dto.TargetBilltype == 57 || dto.TargetBilltype == 22 || dto.OriginalBilltype == 22 || dto.OriginalBilltype == 127 || dto.OriginalBilltype == 12701 || dto.OriginalBilltype == 12702)
                            {
                                if (unitRate == 1)
                                {
                                    item.Qty = item.Mqty.ToQty();
                                }
                                else
                                {
                                    item.Qty = (item.Mqty.ToQty() * unitRate).ToQty();
                                }
                            }
                            item.MunitRate = unitRate;
                        }
                        else
                        {
                            // With no unit row matching Muid the rate defaults to 1, so Verifyqty
                            // below equals Verifymqty.
                            item.MunitRate = 1;
                        }
                        // Example: Verifymqty 2 at MunitRate 12 gives Verifyqty 24.
                        item.Verifyqty = (item.Verifymqty * item.MunitRate).ToQty();
                        //换算率为浮动才转浮动单位
                        var QXunit = ptype.Where(s => s.GetValue<int>("ratetype") == 1).FirstOrDefault();
                        if (QXunit != null)
                        {
                            item.FloatUnitRate = QXunit.GetValue<decimal>("unitrate", 0);
                            item.FloatUnit = QXunit.GetValue<string>("fullname", ""); ;
                            item.FloatUId = QXunit.GetValue<int>("uid", -1);
                            if (item.FloatUnitRate != 0)
                            {
                                item.FloatQty = (item.Qty / item.FloatUnitRate).ToQty();
                                item.VerifyFloatQty = (item.Verifyqty / item.FloatUnitRate).ToQty();
                            }
                        }
                        //辅助单位
                        var bll = FrameWorks.IocInstance.Resolve<PTypeAsBillAppService>();
                        var assistant = GetAssistant(item.PID);
                        if (assistant != null)
                        {
                            item.CustomAssistantUnits = assistant.ToList();
                            item.CustomAssistantUnit = bll.ConvertAssistant(item.Qty, assistant.ToList());
                        }
                    }
                    // For originals 7051 and 8041 the main unit is set back to the base unit; this
                    // runs after MunitRate and Verifyqty were computed from the earlier Muid, so
                    // those values are not recalculated.
                    if (dto.OriginalBilltype == 7051 || dto.OriginalBilltype == 8041)
                    {
                        item.Muid = item.Uid;
                        item.Munit = item.Unit;
                    }
                    // For target 57, rows not using costing method 3 lose batch number, dates,
                    // item id and cargo.
                    if (dto.TargetBilltype == 57 && item.CostingMethod != 3)
                    {
                        item.GoodsNumber = "";
                        item.ProduceDate = "";
                        item.ValidDate = "";
                        item.ItemId = 0;
                        item.CargoID = 0;
                    }
                    if (dto.TargetBilltype == 57 && (item.CostingMethod == 0 || item.CostingMethod == 2))
                    {
                        item.Mqty = 0;//库存调整类单免生成数量等于0
                        item.Qty = 0;
                    }
                    if (dto.TargetBilltype == 127)
                    {
                        item.stockunitname = item.Munit;
                    }
                    // A request date already on the row wins; the header date only fills blanks.
                    if (dto.TargetBilltype == 204)
                    {
                        if (string.IsNullOrWhiteSpace(item.RequestDate))
                            item.RequestDate = dto.RequestDate;
                    }

                    // For targets 184 and 185, blank start and end dates are filled from the
                    // header.
                    if ((dto.TargetBilltype == 185 || dto.TargetBilltype == 184) && string.IsNullOrWhiteSpace(item.StartDate))
                    {
                        item.StartDate = dto.StartDate;
                    }

                    if ((dto.TargetBilltype == 185 || dto.TargetBilltype == 184) && string.IsNullOrWhiteSpace(item.EndDate))
                    {
                        item.EndDate = dto.EndDate;
                    }


                    // MinMqty is set in both branches; MaxMqty is only overwritten when source and
                    // target are not both 184/185, so between those types it keeps the procedure's
                    // value.
                    if ((dto.TargetBilltype == 185 || dto.TargetBilltype == 184)
                        && (dto.OriginalBilltype == 185 || dto.OriginalBilltype == 184))
                    {
                        item.MinMqty = item.Mqty;
                    }
                    else
                    {
                        item.MinMqty = item.Mqty;
                        item.MaxMqty = item.Mqty;
                    }

                    //商品属性
                    var pbUserProducts = PBUsercodeSet[item.PID];
                    // Attribute codes are copied only when the product has exactly one entry for
                    // this bid; with none or several the fields stay unset.
                    if (pbUserProducts.Count() == 1)
                    {
                        item.PBUsercode = pbUserProducts.FirstOrDefault().GetValue<string>("pbusercode");
                        item.PBFullname = pbUserProducts.FirstOrDefault().GetValue<string>("pbfullname");
                        item.PBType = pbUserProducts.FirstOrDefault().GetValue<string>("pbtype");
                        item.PBStandard = pbUserProducts.FirstOrDefault().GetValue<string>("pbstandard");
                        item.PBUsercodeID = pbUserProducts.FirstOrDefault().GetValue<int>("_id");
                    }

                }
                //字段为空，且不是管理员不需要返回这些信息
                if (SessionManager.IsAdmin == false && (LimitSetting.LIMIT_CHECKCOSTPRICE == false || LimitSetting.LIMIT_CHECKSALEPRICE == false))
                {
                    var originalOutBillType = new List<int>() { 301, 34, 6, 21, 201, 17, 202, 705, 16, 57, 1601, 1602, 7051, 7052,22,185,204 };
                    var originalInBillType = new List<int>() { 300, 11, 45, 305, 215,184 };
                    foreach (var item in result)
                    {
                        // With neither permission, every row is blanked (subject to the target
                        // filter below). With cost only, blanking happens when the original is in
                        // the in-list and the target in the out-list. With sale only, when the
                        // original is in the out-list and the target in the in-list, or the target
                        // is 22 and the original is not in the in-list. Example: sale only,
                        // original 301, target 300 is blanked.
                        if (
                            !((LimitSetting.LIMIT_CHECKCOSTPRICE || LimitSetting.LIMIT_CHECKSALEPRICE)
                            && (LimitSetting.LIMIT_CHECKCOSTPRICE
                            || !LimitSetting.LIMIT_CHECKSALEPRICE
                            || !originalOutBillType.Contains(dto.OriginalBilltype)
                            || !originalInBillType.Contains(dto.TargetBilltype))
                            && (!LimitSetting.LIMIT_CHECKCOSTPRICE
                            || LimitSetting.LIMIT_CHECKSALEPRICE
                            || !originalInBillType.Contains(dto.OriginalBilltype)
                            || !originalOutBillType.Contains(dto.TargetBilltype)))
                            || (dto.TargetBilltype == 22 && LimitSetting.LIMIT_CHECKCOSTPRICE == false&& !originalInBillType.Contains(dto.OriginalBilltype)))
                        {
                            // Targets 202, 17 and 57 are never blanked; target 16 is blanked only
                            // when IsInOut is not 2 and the row's detailtype is not 2.
                            if (dto.TargetBilltype != 202 && dto.TargetBilltype != 17 && dto.TargetBilltype != 57)
                            {
                                if (dto.TargetBilltype != 16 || (dto.TargetBilltype == 16 && dto.IsInOut != 2 && (dto.TargetBilltype == 16 && item.detailtype != 2)))
                                {
                                    // This pass sets empty strings and also clears MinTotal and
                                    // MaxTotal; the import-price pass below uses null and leaves
                                    // those two alone.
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
                }
                // When prices are not to be imported, the same target filter is applied and the
                // price fields become null.
                if (dto.Isimportprice == false)
                {
                    foreach (var item in result)
                    {
                        if (dto.TargetBilltype != 202 && dto.TargetBilltype != 17 && dto.TargetBilltype != 57)
                        {
                            if (dto.TargetBilltype != 16 || (dto.TargetBilltype == 16 && dto.IsInOut != 2 && (dto.TargetBilltype == 16 && item.detailtype != 2)))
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
                }
                //序列号关联
                if (dto.IsSerial)
                {
                    // Keeps the unmapped original code, because the next lines overwrite
                    // dto.OriginalBilltype and the InOrOut filters below need the composite code.
                    var originalBillTypeNotuse = dto.OriginalBilltype;
                    // Composite codes are folded into their base type for the serial lookup:
                    // 1601/1602 to 16, 7051/7052 to 705, 8041/8042 to 804; the target codes are
                    // mapped the same way onto named bill types.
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
                    if (dto.TargetBilltype == 1601 || dto.TargetBilltype == 1602)
                    {
                        targetBilltype = BillType.产成品入库单;
                    }
                    if (dto.TargetBilltype == 7051 || dto.TargetBilltype == 7052)
                    {
                        targetBilltype = BillType.RETAILSALE_VCHTYPE;
                    }
                    if (dto.TargetBilltype == 8041 || dto.TargetBilltype == 8042)
                    {
                        targetBilltype = BillType.RetailBackBill;
                    }
                    var serProv = new SerialProvider();//取序列号服务  
                    var orginalBillType = dto.OriginalBilltype.ToBillType();//针对销售/进货/调拨两种方式组合的单据取协同单据类型                
                    string orginalSerTable = BillTypeOfTable.GetSerialDetailTable(orginalBillType);//取序列号明细表
                    string targetSerTable = BillTypeOfTable.GetSerialDetailTable(targetBilltype);//取序列号明细表
                    // Serials are attached only when both bill types have a serial detail table.
                    if (!string.IsNullOrWhiteSpace(orginalSerTable) && !string.IsNullOrWhiteSpace(targetSerTable))
                    {
                        // All serial rows for the source bills are loaded once, then filtered in
                        // memory for each detail row.
                        var colums = serProv.GetSerialColumns(new SerialProvider_InParams { BillNumberId = dto.BillNumberIds, billtype = orginalBillType });//获取单据序列号 全量数据
                        foreach (var OtherBillDetailsDto in result)
                        {
                            if (!string.IsNullOrWhiteSpace(OtherBillDetailsDto.BillDetailId.ToString()))
                            {
                                // && binds tighter than ||, so for target 57 only costing-method-3
                                // rows with serial relation enabled get serials; every other
                                // target gets them for all rows.
                                if (OtherBillDetailsDto.CostingMethod == 3 && UserConfigSetting.serialRelation || dto.TargetBilltype != 57)
                                {
                                    // Detail and bill ids may be comma-separated lists. Example:
                                    // BillDetailId "12,15" with BillNumberID "3" matches serial
                                    // rows with detail 12 or 15 in bill 3.
                                    var orderIdlist = OtherBillDetailsDto.BillDetailId.ToString().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                                    var billnumberidIdlist = OtherBillDetailsDto.BillNumberID.ToString().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                                    var colums1 = colums.Where(sItem => orderIdlist.Contains(sItem.BillDetailID) && billnumberidIdlist.Contains(sItem.BillNumberId)).ToList();

                                    // Rows on the first side of a composite or two-sided bill keep
                                    // only InOrOut 0 serials, rows on the second side only InOrOut
                                    // 1; other originals are not filtered by direction.
                                    if (originalBillTypeNotuse == 1601 || originalBillTypeNotuse == 7051 || originalBillTypeNotuse == 8041 || ((originalBillTypeNotuse == 804 || originalBillTypeNotuse == 705) && OtherBillDetailsDto.detailtype == 1) || (originalBillTypeNotuse == 16 && OtherBillDetailsDto.detailtype == 1))
                                    {
                                        colums1 = colums1.Where(s => s.InOrOut == 0).ToList();
                                    }
                                    if (originalBillTypeNotuse == 1602 || originalBillTypeNotuse == 7052 || originalBillTypeNotuse == 8042 || ((originalBillTypeNotuse == 804 || originalBillTypeNotuse == 705) && OtherBillDetailsDto.detailtype == 2) || (originalBillTypeNotuse == 16 && OtherBillDetailsDto.detailtype == 2))
                                    {
                                        colums1 = colums1.Where(s => s.InOrOut == 1).ToList();
                                    }
                                    if (colums1.Count > 0)
                                    {
                                        foreach (var column in colums1)
                                        {
                                            //换行符替换序列号粘贴明细报错分辨率无法对齐的问题
                                            OtherBillDetailsDto.Serial += column.Serial + "я";
                                            OtherBillDetailsDto.remarks1 += column.Remarks1 + "я";
                                            OtherBillDetailsDto.remarks2 += column.Remarks2 + "я";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Returns a new list over the same, already modified row objects.
                return result.ToList();
            }
        }

        /// <summary>
        /// Returns one row per unit linked to the product; the left joins give a single row with
        /// null unit columns when it has no units, and no rows when the pid is absent from
        /// Bas_PType.
        /// </summary>
        public IHashObjectList GetPtype(int pid)
        {
            using (DbContext context = _dbConnectionFacotry.Create())
            {
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@pid", pid);
                // The subquery joins all entry codes for the product and unit with ';' through FOR
                // XML PATH, and STUFF removes the leading ';', so codes "A" and "B" become "A;B".
                var ptype = context.Select(@"select IsService,IfUseGoodsNum,ItemTypeid,IfSerial,costingMethod,
(SELECT TOP 1 STUFF((SELECT ';'+EntryCode FROM dbo.Bas_PType_EntryCode
                                    WHERE PID=@pid  AND UId=b.UId
                                    FOR XML PATH('')),1,1,'')
                                ) 
                     EntryCode,c.FullName,b.UnitRate,b.UId,ratetype from Bas_PType a 
                 left join Bas_PType_Unit_Assist b on a.PID=b.PID left join Bas_PType_Unit c on c.UId = b.UId where a.PID =  @pid", parms);
                return ptype;
            }
        }

        /// <summary>
        /// Returns the product's auxiliary units with their names and rates, ordered by rate
        /// ascending; an empty list when the product has none.
        /// </summary>
        public List<TelriDor.Web.Models.Bill.Assistant> GetAssistant(int pid)
        {
            using (DbContext context = _dbConnectionFacotry.Create())
            {
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@pid", pid);
                var record = context.Query<Assistant>(@"
                        SELECT AU.PID,AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate
                        FROM Bas_PType_AuxiliaryUnits AU
                        INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID
                        where au.pid =@pid 
                        ORDER BY AU.PID,AU.UnitRate", parms).ToList();
                return record;
            }
        }
        #endregion
    }
}
