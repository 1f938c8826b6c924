/*
 * Fills in the defaults of one product row of a bill: a default price picked by a price setting,
 * the warehouse and cargo space, the WID unit and the DealBID unit. Each row-setting method walks
 * a fixed order of sources (focused row, values assigned on the search input, body, head), and the
 * first one holding an ID above zero wins. Cargo space can come from the focused row, from
 * GetGoodsOnlyCargo, from the assigned values or from GetDefaultCargo, in that order. The batch
 * method instead looks up default cargo spaces for many rows with one SQL query.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.BillPublicService.Common
{
    /// <summary>
    /// 单据公共服务类
    /// </summary>
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        /// <summary>
        /// 设置商品默认价格
        /// </summary>
        public void SetDefaultPrice(OutPtypeStockCargoAccountDto ptype, int defaultPriceSelect, BillType billType)
        {
            // Sentinel for the cost-price lookups: a returned value equal to -1 is stored as null
            // instead of as a price.
            int costPrice = -1;
            switch (defaultPriceSelect)
            {
                case (int)PtypeDefaultPrice.ReferCostPrice:
                    ptype.DefaultPrice = ptype.ReferCostPrice;
                    break;
                case (int)PtypeDefaultPrice.LastPrice:
                    ptype.DefaultPrice = ptype.RecPrice;
                    break;
                case (int)PtypeDefaultPrice.StypeRecSalePrice:
                    // A zero amgrecstypesaleprice falls back to StypeRecSalePrice, e.g. 0 and 12.5
                    // gives 12.5, while 8 and 12.5 gives 8.
                    ptype.DefaultPrice = ptype.amgrecstypesaleprice == 0 ? ptype.StypeRecSalePrice : ptype.amgrecstypesaleprice;
                    break;
                case (int)PtypeDefaultPrice.CostPrice:
                    // Only 采购加工单 bills read the cost price by PID and WID through
                    // GetWorkShopCostPrice; all other bill types read it by PID and KID. Both are
                    // rounded to the configured price digits.
                    decimal? t = (billType == BillType.采购加工单 ? GetWorkShopCostPrice(ptype.PID, ptype.WID, DigitConfigSetting.GetRountDigit(DigitType.Price)) : GetStockCostPrice(ptype.PID, ptype.KID, DigitConfigSetting.GetRountDigit(DigitType.Price)));
                    // A null result compares unequal to -1 and stays null, so DefaultPrice is null
                    // either way when no price is found.
                    ptype.DefaultPrice = t == costPrice ? null : t;
                    break;
                case (int)PtypeDefaultPrice.PreBuyPrice1:
                    ptype.DefaultPrice = ptype.PreBuyPrice1;
                    break;
                case (int)PtypeDefaultPrice.PreBuyPrice2:
                    ptype.DefaultPrice = ptype.PreBuyPrice2;
                    break;
                case (int)PtypeDefaultPrice.PreBuyPrice3:
                    ptype.DefaultPrice = ptype.PreBuyPrice3;
                    break;
                case (int)PtypeDefaultPrice.PreBuyPrice4:
                    ptype.DefaultPrice = ptype.PreBuyPrice4;
                    break;
                case (int)PtypeDefaultPrice.PreBuyPrice5:
                    ptype.DefaultPrice = ptype.PreBuyPrice5;
                    break;
                case (int)PtypeDefaultPrice.TopBuyPrice:
                    ptype.DefaultPrice = ptype.TopBuyPrice;
                    break;
                // AverageCostPrice and any unlisted setting leave DefaultPrice as it already was.
                case (int)PtypeDefaultPrice.AverageCostPrice:
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// 设置商品表行仓库信息
        /// </summary>
        public void doSetPtypeRowKtypeInfo(OutPtypeStockCargoAccountDto ptypeRow, InSearchPTypeListInput ptype, HeadKtype headKtype, BodyKtype bodyKtype, FocusedRowKtype focusedRowKtype, BillType BillType)
        {
            // Manufacture bills always use the full priority chain for the warehouse, unlike
            // non-manufacture bills, which are split on the multi-stock setting.
            if (IsManufactureBill(BillType))
            {
                // A focused row with a warehouse wins over every other source. If it also carries
                // a cargo space, both are copied and the method ends without any lookup.
                if (focusedRowKtype != null && focusedRowKtype.Kid > 0)
                {
                    ptypeRow.KID = focusedRowKtype.Kid;
                    ptypeRow.KFullName = focusedRowKtype.Kfullname;
                    if (focusedRowKtype.Cargoid > 0)
                    {
                        ptypeRow.CargoId = focusedRowKtype.Cargoid;
                        ptypeRow.Cargofullname = focusedRowKtype.Cargofullname;
                        return;
                    }
                }
                else if (ptype.AssignKid > 0)
                {
                    ptypeRow.KID = ptype.AssignKid;
                    ptypeRow.KFullName = ptype.AssignKfullname;
                }
                else if (bodyKtype != null && bodyKtype.Kid > 0)
                {
                    ptypeRow.KID = bodyKtype.Kid;
                    ptypeRow.KFullName = bodyKtype.Kfullname;
                }
                else if (headKtype != null && headKtype.Kid > 0)
                {
                    ptypeRow.KID = headKtype.Kid;
                    ptypeRow.KFullName = headKtype.Kfullname;
                }
                // Runs even when the warehouse came from another source, so a focused row with
                // Cargoid above zero but Kid of zero gives its cargo space to a row whose KID came
                // from the assigned, body or head value.
                if (focusedRowKtype != null && focusedRowKtype.Cargoid > 0)
                {
                    ptypeRow.CargoId = focusedRowKtype.Cargoid;
                    ptypeRow.Cargofullname = focusedRowKtype.Cargofullname;
                }
                else
                {
                    // In manufacture bills cargo spaces are looked up only when mngcargospace is
                    // on; otherwise the cargo fields are left untouched.
                    if (UserConfigSetting.mngcargospace)
                    {
                        // Needs KID already set above, since the lookup is made for that warehouse
                        // and the row's PID and ItemId.
                        var cargo = GetGoodsOnlyCargo(ptypeRow.PID, ptypeRow.KID, ptypeRow.ItemId, BillType);
                        if (cargo == null)
                        {
                            //　根据不同单据类型，下级仓库信息设置顺序不同
                            if (BillType == BillType.生产加工退回单 || BillType == BillType.组装分拆退回单 || BillType == BillType.形态转换退回单 || BillType == BillType.采购加工退回单)
                                cargo = new CargoStockDto { Kid = ptype.AssignKid, Kfullname = ptype.AssignKfullname, CargoID = ptype.AssignCargoid, CargoFullName = ptype.AssignCargofullname };
                            else
                                cargo = new CargoStockDto();

                            // Without an assigned cargo space, falls back to the default cargo
                            // space of the row's warehouse. If none exists, the method returns and
                            // the row keeps its previous cargo values.
                            if (cargo.CargoID == 0)
                            {
                                cargo = GetDefaultCargo(ptypeRow.KID);
                                if (cargo == null)
                                    return;
                            }
                        }

                        // Only the cargo ID and name are copied; the Kid and Kfullname held in the
                        // assigned fallback DTO never overwrite the row's warehouse.
                        ptypeRow.CargoId = cargo.CargoID;
                        ptypeRow.Cargofullname = cargo.CargoFullName;
                    }
                }
            }
            else
            {
                // Without multi-stock for this bill type the head warehouse wins over the focused
                // row, and AssignKid and the body warehouse are not consulted at all.
                if (!MulStockSetting.GetIsMulStock(BillType))
                {
                    if (headKtype != null && headKtype.Kid > 0)
                    {
                        ptypeRow.KID = headKtype.Kid;
                        ptypeRow.KFullName = headKtype.Kfullname;
                    }
                    else if (focusedRowKtype != null && focusedRowKtype.Kid > 0)//　检查当前焦点行
                    {
                        ptypeRow.KID = focusedRowKtype.Kid;
                        ptypeRow.KFullName = focusedRowKtype.Kfullname;
                    }

                }
                else
                {
                    // With multi-stock the order matches the manufacture branch: focused row,
                    // AssignKid, body, then head.
                    if (focusedRowKtype != null && focusedRowKtype.Kid > 0)
                    {
                        ptypeRow.KID = focusedRowKtype.Kid;
                        ptypeRow.KFullName = focusedRowKtype.Kfullname;
                        if (focusedRowKtype.Cargoid > 0)
                        {
                            ptypeRow.CargoId = focusedRowKtype.Cargoid;
                            ptypeRow.Cargofullname = focusedRowKtype.Cargofullname;
                            // Same early exit as in the manufacture branch: a focused row with
                            // both warehouse and cargo space needs no further lookup.
                            return;
                        }
                    }
                    else if (ptype.AssignKid > 0)
                    {
                        ptypeRow.KID = ptype.AssignKid;
                        ptypeRow.KFullName = ptype.AssignKfullname;
                    }
                    else if (bodyKtype != null && bodyKtype.Kid > 0)
                    {
                        ptypeRow.KID = bodyKtype.Kid;
                        ptypeRow.KFullName = bodyKtype.Kfullname;
                    }
                    else if (headKtype != null && headKtype.Kid > 0)
                    {
                        ptypeRow.KID = headKtype.Kid;
                        ptypeRow.KFullName = headKtype.Kfullname;
                    }
                }
                // Unlike the manufacture branch, this cargo step runs whatever mngcargospace says.
                if (focusedRowKtype != null && focusedRowKtype.Cargoid > 0)
                {
                    ptypeRow.CargoId = focusedRowKtype.Cargoid;
                    ptypeRow.Cargofullname = focusedRowKtype.Cargofullname;
                }
                else
                {
                    var cargo = GetGoodsOnlyCargo(ptypeRow.PID, ptypeRow.KID, ptypeRow.ItemId, BillType);
                    if (cargo == null)
                    {
                        // For every non-manufacture bill type the assigned cargo space is tried
                        // before the warehouse default, whereas manufacture bills try it only for
                        // the four return bill types.
                        cargo = new CargoStockDto { Kid = ptype.AssignKid, Kfullname = ptype.AssignKfullname, CargoID = ptype.AssignCargoid, CargoFullName = ptype.AssignCargofullname };
                        if (cargo.CargoID == 0)
                        {
                            cargo = GetDefaultCargo(ptypeRow.KID);
                            if (cargo == null)
                                return;
                        }
                    }
                    ptypeRow.CargoId = cargo.CargoID;
                    ptypeRow.Cargofullname = cargo.CargoFullName;
                }
            }
        }

        /// <summary>
        ///  批量设置商品表行仓库信息
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <param name="BillType"></param>
        public void doSetPtypeRowCargoInfoBatch(List<OutPtypeStockCargoAccountDto> ptypeList, BillType BillType)
        {
            // Acts only when mngcargospace is off. It then gives each row the cargo space marked
            // IsDefault=1 for its KID; with the setting on, the list is left unchanged.
            if (!UserConfigSetting.mngcargospace)
            {
                List<int> kidTemp = ptypeList.Select(ptypeRow => ptypeRow.KID).ToList();
                // Rows are sent as one comma-joined parameter, e.g. KIDs 3, 5, 3 become "3,5,3",
                // which the query splits back with f_split. Repeated KIDs only repeat values in
                // the IN list.
                string kids = string.Join(",", kidTemp.ToArray());
                string stockCargoSql = @"SELECT fullname as cargofullname,cargoid,kid FROM Bas_cargotype WHERE  Kid in (select a from f_split(@kids,','))  AND  IsDefault=1 ";

                // One connection from the factory serves the whole batch and is disposed when the
                // block ends.
                using (var uow = _dbConnectionFacotry.Create())
                {
                    var stockCargos = uow.Query<CargoStockDto>(stockCargoSql, new { kids = kids }).ToList();
                    foreach (var ptypeRow in ptypeList)
                    {
                        // If a warehouse has several default cargo spaces, the first row returned
                        // is used. Rows whose KID got no match keep their existing cargo values.
                        var cargo = stockCargos.Where(item => item.Kid == ptypeRow.KID).FirstOrDefault();
                        if (cargo != null)
                        {
                            ptypeRow.CargoId = cargo.CargoID;
                            ptypeRow.Cargofullname = cargo.CargoFullName;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 设置商品表行往来单位
        /// </summary>
        public void doSetPtypeRowWtypeInfo(OutPtypeStockCargoAccountDto ptypeRow, InSearchPTypeListInput ptype, HeadWtype headWtype, BodyWtype bodyWtype, FocusedRowWtype focusedRowWype, BillType BillType)
        {
            // The first source with WID above zero wins: focused row, assigned values, body, head.
            // If none qualifies, WID and WFullName are not changed.
            if (focusedRowWype != null && focusedRowWype.WID > 0)//　检查当前焦点行
            {
                ptypeRow.WID = focusedRowWype.WID;
                ptypeRow.WFullName = focusedRowWype.WFullName;
            }
            else if (ptype.AssignWID > 0)
            {
                ptypeRow.WID = ptype.AssignWID;
                ptypeRow.WFullName = ptype.AssignWFullName;
            }
            else if (bodyWtype != null && bodyWtype.WID > 0)
            {
                ptypeRow.WID = bodyWtype.WID;
                ptypeRow.WFullName = bodyWtype.WFullName;
            }
            else if (headWtype != null && headWtype.WID > 0)
            {
                ptypeRow.WID = headWtype.WID;
                ptypeRow.WFullName = headWtype.WFullName;
            }
        }

        /// <summary>
        /// 设置商品表行往来对账单位
        /// </summary>
        public void doSetPtypeRowBtypeInfo(OutPtypeStockCargoAccountDto ptypeRow, InSearchPTypeListInput ptype, HeadBtype headBtype, BodyBtype bodyBtype, FocusedRowBtype focusedRowBype, BillType BillType)
        {
            // Same priority as the WID chain, keyed on DealBID above zero. With no qualifying
            // source, DealBID and DealBName keep their current values.
            if (focusedRowBype != null && focusedRowBype.DealBID > 0)//　检查当前焦点行
            {
                ptypeRow.DealBID = focusedRowBype.DealBID;
                ptypeRow.DealBName = focusedRowBype.DealBName;
            }
            else if (ptype.AssignDealBID > 0)
            {
                ptypeRow.DealBID = ptype.AssignDealBID;
                ptypeRow.DealBName = ptype.AssignDealBName;
            }
            else if (bodyBtype != null && bodyBtype.DealBID > 0)
            {
                ptypeRow.DealBID = bodyBtype.DealBID;
                ptypeRow.DealBName = bodyBtype.DealBName;
            }
            else if (headBtype != null && headBtype.DealBID > 0)
            {
                ptypeRow.DealBID = headBtype.DealBID;
                ptypeRow.DealBName = headBtype.DealBName;
            }
        }
    }
}
