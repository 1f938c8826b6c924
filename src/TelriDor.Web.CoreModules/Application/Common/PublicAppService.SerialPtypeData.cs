/*
 * Builds product rows for the serial-number product lines of a bill, as one member of the partial
 * PublicAppService class. GetSerialPtypeData loads all requested products in one query, then walks
 * the request body in order. For each row it copies the matching product and fills the sections
 * picked by the row's PtypeFreshFlag values: units (2), stock and cargo location (4 or 8), prices
 * (16) and employee (32). Stock quantities (128) are then fetched in one batched call after the
 * loop. One DbContext is opened for the whole method and passed to the location and price-list
 * helpers, and three location records plus the price parameter object are created once and reused
 * across rows.
 */
using Galbenia.Dependency;
using DapperExtensions;
using DapperExtensions.Predicate;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Common;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.References.Interface;
using TelriDor.Web.FrameWorks.Dapper;
using TelriDor.Web.FrameWorks.Dapper.DbSqlPredicate;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Vip;
using TelriDor.Web.PublicService;
using TelriDor.Web.ServiceFactory;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.Application.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        #region 获取序列号商品目录数据        
        /// <summary>
        /// 获取序列号商品目录数据
        /// </summary>
        /// <param name="serialin">TelriDor.Web.CoreModules.Application.Common.Dtos.SerialPtypeSearchDto</param>
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            #region 数据验证
            // Body and Header must be non-null; an empty Body returns the empty list before any
            // database work.
            List<SerialPtypeDto> outSerialPtypes = new List<SerialPtypeDto>();
            if (serialin.Body.Count == 0) { return outSerialPtypes; }
            #endregion

            BillType billType = serialin.Header.BillType;

            #region 当前商品仓位信息
            // These location records are created once and shared by every row of the loop below.
            // ktypeInfo carries the bill header's stock, bodyKtypeInfo the BodyKtype choice, and
            // defaultStockInfo the focused row's stock and cargo. The transfer branch rewrites
            // them per row, so values set for one row can remain in them for the next.
            KtypeCargoDto ktypeInfo = new KtypeCargoDto();
            KtypeCargoDto defaultStockInfo = new KtypeCargoDto();
            KtypeCargoDto bodyKtypeInfo = new KtypeCargoDto();
            // bodyKtypeInfo starts from the inbound side of BodyKtype; when BodyKtype is null it
            // keeps the empty values of a new KtypeCargoDto.
            if (serialin.BodyKtype != null)
            {
                bodyKtypeInfo.KID = serialin.BodyKtype.KInID;
                bodyKtypeInfo.KFullName = serialin.BodyKtype.KInFullName;
                bodyKtypeInfo.CargoID = serialin.BodyKtype.InCargoID;
                bodyKtypeInfo.CargoFullName = serialin.BodyKtype.InCargoFullName;
            }
            KtypeCargoDto tmpKtypeInfo = new KtypeCargoDto();

            // defaultStockInfo starts from the focused row's single KID and CargoID; the transfer
            // branch later replaces these with the focused row's outbound or inbound fields.
            if (serialin.FocusRow != null)
            {
                defaultStockInfo.KID = serialin.FocusRow.KID;
                defaultStockInfo.KFullName = serialin.FocusRow.KFullName;
                defaultStockInfo.CargoID = serialin.FocusRow.CargoID;
                defaultStockInfo.CargoFullName = serialin.FocusRow.CargoFullName;
            }
            #endregion

            #region 当前商品价格信息参数
            // Bill-level pricing inputs are filled once. PID, MUID, KID and InputPrice are
            // overwritten for each row just before the price lookup, so the object carries the
            // current row's values when it is used.
            PtypePriceQueryParamsDto ptypePricePara = new PtypePriceQueryParamsDto
            {
                SID = serialin.Header.SID,
                DealBID = serialin.Header.DealBID,
                BID = serialin.Header.BID,
                CID = serialin.Header.CID,
                BillType = billType,
                EID = serialin.Header.EID,
                BillDate = serialin.Header.BillDate,
                VipCardNo = serialin.Header.VipCardNo
            };
            #endregion

            #region 序列号商品
            // Loads each requested product once. f_split turns the comma list into rows, and the
            // inner join drops PIDs that are not in Bas_PType. The PBU join picks the customer
            // code only for the dealing partner @DealBID. The DS, K and CT joins return the
            // product's default stock and cargo as the Assign columns, which are null in the
            // result set when no default stock row exists.
            string ptypesql = @"
                SELECT P.PID,P.TypeID,P.ParID,P.UserCode,P.FullName,P.EntryCode,P.IfUseEntryCode,P.IsMultipleEntryCode,
                    P.IfUseGoodsNum,P.IfSerial,SerialCount,P.IsService,P.IsCombinationProduct,P.ItemTypeID,P.CostingMethod,
                    PBU.PBUsercode AS CustomerCode,P.BuyTax,P.SaleTax,K.KID AS AssignKid,K.FullName AS AssignKfullname,
                    CT.CargoID AS AssignCargoid,CT.FullName AS AssignCargofullname,P.BuyTax,P.SaleTax,BPA.Integral
                    ,p.BaseUnitID  as [UID]
                FROM (SELECT a AS pid FROM dbo.f_split(@PIDS,',')) l
                INNER JOIN Bas_PType P on l.PID = P.PID
                LEFT JOIN Bas_PType_Assist BPA ON P.PID = BPA.PID
                LEFT JOIN Bas_PType_PBUsercode PBU ON P.PID = PBU.PID AND PBU.BID = @DealBID
                LEFT JOIN dbo.Bas_PType_DefaultStock DS ON P.PID = DS.PID
                LEFT JOIN dbo.Bas_Stock K ON K.KID = DS.KID
                LEFT JOIN dbo.Bas_CargoType CT ON CT.CargoID = DS.CargoID";

            SqlDbParameters sqlParameters = new SqlDbParameters();
            // PIDs are de-duplicated before joining, e.g. body PIDs 5, 7, 5 give "5,7". The same
            // parameter set is reused later by the auxiliary-unit query, which also reads @PIDS.
            sqlParameters.Add("@PIDS", string.Join(",", serialin.Body.Select(item => item.PID).Distinct()));
            sqlParameters.Add("@DealBID", serialin.Header.DealBID);
            #endregion

            #region 序列号商品计量单位信息
            string unitSql = string.Empty;
            // The default measuring-unit column depends on the bill type: a non-empty prefix from
            // CheckBillTypeModel yields prefix + "unitid", otherwise saleunitid is used. The name
            // is spliced into the SQL text rather than passed as a parameter, so it must name an
            // existing Bas_PType column.
            string strbillunitname = CheckBillTypeModel(billType);
            if (!string.IsNullOrEmpty(strbillunitname))
            {
                unitSql = strbillunitname + "unitid";
            }
            else
            {
                unitSql = "saleunitid";
            }

            // Resolves one product's units: the base unit and its rate, the measuring unit, and
            // the float unit. The measuring unit is the row's @MUID when above zero, otherwise the
            // bill-type default column. MUnitCode joins that unit's entry codes with ';' through
            // FOR XML PATH, and STUFF drops the leading separator, e.g. codes A1 and B2 give
            // ";A1;B2" and then "A1;B2". Because of the inner joins, a product without a base-unit
            // assist row returns no row.
            string unitListSql = $@"
                SELECT pu.UID,
                    pu.FullName AS Unit,
                    pua.UnitRate AS Rate,
                    puam.UID AS MUID,
                    pum.FullName AS MUnit,
                    puam.UnitRate AS MUnitRate,
                    (SELECT TOP 1 STUFF((SELECT ';'+EntryCode FROM dbo.Bas_PType_EntryCode
                        WHERE PID=p.PID AND UId= CASE WHEN @MUID>0 THEN @MUID ELSE p.{unitSql} END FOR XML PATH('')),1,1,'')
                    ) AS MUnitCode,
                    pun.FullName AS FloatUnit,
                    pun.UID AS FloatUID,
                    puan.UnitRate AS FloatUnitRate
                FROM Bas_PType p
                INNER JOIN Bas_PType_Unit pu ON p.BaseUnitId = pu.UID
                INNER JOIN Bas_PType_Unit_Assist pua ON p.PID = pua.PID AND p.BaseUnitId = pua.UID
                LEFT JOIN Bas_PType_Unit pum ON pum.UID = CASE WHEN @MUID>0 THEN @MUID ELSE p.{unitSql} END
                LEFT JOIN Bas_PType_Unit_Assist puam ON p.PID = puam.PID AND puam.UID = CASE WHEN @MUID>0 THEN @MUID ELSE p.{unitSql} END
                LEFT JOIN Bas_PType_Unit pun ON p.FloatUID = pun.UID
                LEFT JOIN Bas_PType_Unit_Assist puan ON p.PID = puan.PID AND p.FloatUID = puan.UID
                WHERE p.PID = @PID";
            #endregion

            #region 获取商品辅助计量单位
            // Returns the auxiliary units of every requested product, sorted by product and then
            // by ascending rate; the caller filters the result down to one PID.
            string assistantunitSQL = $@"
                SELECT AU.PID,AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate
                FROM Bas_PType_AuxiliaryUnits AU
                INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID
                INNER JOIN dbo.f_split(@PIDS,',') A ON AU.PID=A.a
                ORDER BY AU.PID,AU.UnitRate";
            #endregion          

            // One connection serves every query here and the helpers that take db. It is disposed
            // when the block ends, after the stock-quantity update.
            using (DbContext db = _dbConnectionFacotry.Create())
            {
                #region 获取商品信息
                // Fetched once for all rows; each body row below picks its product from this list
                // by PID.
                List<SerialPtypeDto> dt = db.Query<SerialPtypeDto>(ptypesql, sqlParameters, null, true, null, null).ToList();
                #endregion

                #region 遍历商品记录信息
                foreach (SerialPtypeSearchBodyDto row in serialin.Body)
                {
                    // Body rows whose PID was not returned, or which map to PID 0, are skipped and
                    // produce no output row, so the result can be shorter than Body.
                    SerialPtypeDto ptype = dt.Where(item => item.PID == row.PID).FirstOrDefault();
                    if (ptype == null || ptype.PID == 0) continue;
                     // Each row works on the object Clone returns rather than on the entry in dt,
                     // which is looked up again by every body row with the same PID.
                     ptype = ptype.Clone() as SerialPtypeDto;
                    // Row identity and the client's current values are copied onto the product
                    // first. The sections below overwrite only the fields their flag asks for, so
                    // sections that are not flagged return what the client sent.
                    ptype.__rowIndex = row.__rowIndex;
                    ptype.PtypeFreshFlag = row.PtypeFreshFlag;

                    // MUID from the row becomes @MUID in the unit query; a value of zero or less
                    // makes that query use the bill-type default unit column.
                    ptype.MUID = row.MUID;

                    ptype.KID = row.KID;
                    ptype.KFullName = row.KFullName;
                    ptype.CargoID = row.CargoID;
                    ptype.CargoFullName = row.CargoFullName;
                    ptype.InputPrice = row.InputPrice;

                    ptype.KOutID = row.KOutID;
                    ptype.KOutFullName = row.KOutFullName;
                    ptype.OutCargoID = row.OutCargoID;
                    ptype.OutCargoFullName = row.OutCargoFullName;

                    ptype.KInID = row.KInID;
                    ptype.KInFullName = row.KInFullName;
                    ptype.InCargoID = row.InCargoID;

                    ptype.ProduceDate = row.ProduceDate;
                    ptype.ValidDate = row.ValidDate;
                    ptype.ItemID = row.ItemID;
                    ptype.GoodsNumber = row.GoodsNumber;
                    ptype.GoodsCostPrice = row.GoodsCostPrice;

                    #region 读取商品计量单位信息
                    // Flag 2 refreshes units. The measuring unit from the query replaces the row's
                    // MUID, so a row sent with MUID 0 comes back with the bill-type default unit.
                    // The query is expected to find the product's base unit.
                    if ((row.PtypeFreshFlag).IsContain(2))
                    {
                        SqlDbParameters gpara = new SqlDbParameters();
                        gpara.Add("@MUID", ptype.MUID);
                        gpara.Add("@PID", ptype.PID);
                        PtypeUnitsDto line = db.Query<PtypeUnitsDto>(unitListSql, gpara).FirstOrDefault();

                        ptype.UID = line.UId;
                        ptype.Unit = line.Unit;
                        ptype.Rate = line.Rate;
                        ptype.MUID = line.MUID;
                        ptype.MUnit = line.MUnit;
                        ptype.MunitRate = line.MunitRate;
                        ptype.MUnitCode = line.MUnitCode;
                        ptype.FloatUID = line.FloatUID;
                        ptype.FloatUnit = line.FloatUnit;
                        ptype.FloatUnitRate = line.FloatUnitRate;
                        #region 商品自由辅助数量
                        // The auxiliary-unit query covers all requested PIDs and is rerun for each
                        // flagged row. Only the current product's units are kept, in ascending
                        // rate order.
                        List<Assistant> unitlist = db.Query<Assistant>(assistantunitSQL, sqlParameters).ToList();
                        ptype.CustomAssistantUnits = unitlist.Where(ass => ass.PID == ptype.PID).ToList();
                        #endregion
                    }
                    #endregion

                    #region 获取商品仓位信息
                    // Flags 4 or 8 resolve stock and cargo through GetSerialPtypeRowKtypeInfo,
                    // which receives the header stock, the body default and the focused-row
                    // default alongside the product.
                    if (row.PtypeFreshFlag.IsContain(4) || row.PtypeFreshFlag.IsContain(8))
                    {
                        // StockAdjustment and COSExpenseSettle carry an outbound and an inbound
                        // side, and each side is resolved separately. The outbound side is
                        // resolved only when its stock is not positive or its cargo is not above
                        // zero. The inbound side is resolved every time this branch runs.
                        if (billType == BillType.StockAdjustment || billType == BillType.COSExpenseSettle)
                        {
                            if (ptype.KOutID <= 0 || !(ptype.OutCargoID > 0))
                            {
                                // The shared location records are switched to the outbound fields
                                // of the header, BodyKtype and focused row before the call.
                                ktypeInfo.KID = serialin.Header.KOutID;
                                ktypeInfo.KFullName = serialin.Header.KOutFullName;
                                if (serialin.BodyKtype != null)
                                {
                                    bodyKtypeInfo.KID = serialin.BodyKtype.KOutID;
                                    bodyKtypeInfo.KFullName = serialin.BodyKtype.KOutFullName;
                                    bodyKtypeInfo.CargoID = serialin.BodyKtype.OutCargoID;
                                    bodyKtypeInfo.CargoFullName = serialin.BodyKtype.OutCargoFullName;
                                }

                                if (serialin.FocusRow != null)
                                {
                                    defaultStockInfo.KID = serialin.FocusRow.KOutID;
                                    defaultStockInfo.KFullName = serialin.FocusRow.KOutFullName;
                                    defaultStockInfo.CargoID = serialin.FocusRow.OutCargoID;
                                    defaultStockInfo.CargoFullName = serialin.FocusRow.OutCargoFullName;
                                }
                                // ptype.KID and KFullName are set to the side being resolved, so
                                // the helper gets that side in the product it is given; the result
                                // is written to the Out fields only.
                                ptype.KID = ptype.KOutID;
                                ptype.KFullName = ptype.KOutFullName;
                                tmpKtypeInfo = GetSerialPtypeRowKtypeInfo(ptype, ktypeInfo, bodyKtypeInfo, defaultStockInfo, billType, db);
                                ptype.KOutID = tmpKtypeInfo.KID;
                                ptype.KOutFullName = tmpKtypeInfo.KFullName;
                                ptype.OutCargoID = tmpKtypeInfo.CargoID;
                                ptype.OutCargoFullName = tmpKtypeInfo.CargoFullName;
                            }

                            // The shared records are switched back to the inbound fields, which
                            // also leaves them holding inbound values for the next row.
                            ktypeInfo.KID = serialin.Header.KInID;
                            ktypeInfo.KFullName = serialin.Header.KInFullName;
                            if (serialin.BodyKtype != null)
                            {
                                bodyKtypeInfo.KID = serialin.BodyKtype.KInID;
                                bodyKtypeInfo.KFullName = serialin.BodyKtype.KInFullName;
                                bodyKtypeInfo.CargoID = serialin.BodyKtype.InCargoID;
                                bodyKtypeInfo.CargoFullName = serialin.BodyKtype.InCargoFullName;
                            }

                            if (serialin.FocusRow != null)
                            {
                                defaultStockInfo.KID = serialin.FocusRow.KInID;
                                defaultStockInfo.KFullName = serialin.FocusRow.KInFullName;
                                defaultStockInfo.CargoID = serialin.FocusRow.InCargoID;
                                defaultStockInfo.CargoFullName = serialin.FocusRow.InCargoFullName;
                            }
                            // After this, ptype.KID holds the row's inbound stock as sent rather
                            // than the resolved one, and the price lookup reads it. The batch
                            // lookup and stock quantities use the Out fields for these bill types.
                            ptype.KID = ptype.KInID;
                            ptype.KFullName = ptype.KInFullName;
                            tmpKtypeInfo = GetSerialPtypeRowKtypeInfo(ptype, ktypeInfo, bodyKtypeInfo, defaultStockInfo, billType, db);
                            ptype.KInID = tmpKtypeInfo.KID;
                            ptype.KInFullName = tmpKtypeInfo.KFullName;
                            ptype.InCargoID = tmpKtypeInfo.CargoID;
                            ptype.InCargoFullName = tmpKtypeInfo.CargoFullName;
                        }
                        else
                        {
                            // Other bill types pick one header stock: InOrOut 1 uses the inbound
                            // stock, 0 the outbound stock, and any other value the header KID.
                            // bodyKtypeInfo and defaultStockInfo keep the values they were given
                            // before the loop.
                            ktypeInfo.KID = serialin.Header.KID;
                            ktypeInfo.KFullName = serialin.Header.KFullName;
                            if (serialin.Header.InOrOut == 1)
                            {
                                ktypeInfo.KID = serialin.Header.KInID;
                                ktypeInfo.KFullName = serialin.Header.KInFullName;
                            }
                            else if (serialin.Header.InOrOut == 0) //默认出仓为转出仓
                            {
                                ktypeInfo.KID = serialin.Header.KOutID;
                                ktypeInfo.KFullName = serialin.Header.KOutFullName;
                            }
                            // The resolved stock and cargo replace the row's single KID and
                            // CargoID.
                            tmpKtypeInfo = GetSerialPtypeRowKtypeInfo(ptype, ktypeInfo, bodyKtypeInfo, defaultStockInfo, billType, db);
                            ptype.KID = tmpKtypeInfo.KID;
                            ptype.KFullName = tmpKtypeInfo.KFullName;
                            ptype.CargoID = tmpKtypeInfo.CargoID;
                            ptype.CargoFullName = tmpKtypeInfo.CargoFullName;
                        }
                    }
                    #endregion

                    #region 商品价格信息
                    // Flag 16 refreshes prices from the first price-list row for the product,
                    // unit, stock and input price. A null result leaves every price field as the
                    // client sent it.
                    if (ptype.PtypeFreshFlag.IsContain(16))
                    {
                        ptypePricePara.PID = ptype.PID;
                        ptypePricePara.MUID = ptype.MUID;
                        ptypePricePara.KID = ptype.KID;
                        ptypePricePara.InputPrice = ptype.InputPrice;
                        OutPtypePriceStockCargoAccountDto pricedt = GetPtypePriceListFirstRow(ptypePricePara, db);
                        if (pricedt != null)
                        {
                            ptype.RateType = pricedt.RateType;
                            ptype.IsBaseUnitID = pricedt.IsBaseUnitID;
                            // When the price row reports the normal-unit marker, the unit rate is
                            // forced to 1 and both UID and MUID take the price row's unit.
                            // Otherwise the price row's rate and unit become the measuring unit,
                            // and UID keeps the base unit.
                            if (pricedt.IsBaseUnitID == (int)ProductTypeUID.NOMALUNITID)
                            {
                                ptype.UnitRate = 1;
                                ptype.UID = pricedt.UID;
                                ptype.MUID = pricedt.UID;
                            }
                            else
                            {
                                ptype.UnitRate = pricedt.UnitRate;
                                ptype.IsBaseUnitID = pricedt.IsBaseUnitID;
                                ptype.MUID = pricedt.UID;
                            }
                            ptype.EntryCode = pricedt.EntryCode;
                            ptype.OldRate = pricedt.OldRate;
                            ptype.DiscountTrack = pricedt.DiscountTrack;
                            ptype.DiscountPriceTrack = pricedt.DiscountPriceTrack;
                            ptype.PriceTrack = pricedt.PriceTrack;
                            ptype.TaxTrack = pricedt.TaxTrack;
                            ptype.TaxPriceTrack = pricedt.TaxPriceTrack;

                            ptype.DiscountTrackStype = pricedt.DiscountTrackStype;
                            ptype.DiscountPriceTrackStype = pricedt.DiscountPriceTrackStype;
                            ptype.PriceTrackStype = pricedt.PriceTrackStype;
                            ptype.TaxTrackStype = pricedt.TaxTrackStype;
                            ptype.TaxPriceTrackStype = pricedt.TaxPriceTrackStype;
                            ptype.pricetracksource = pricedt.pricetracksource;

                            ptype.RecPrice = pricedt.RecPrice;
                            ptype.BaseRetailPrice = pricedt.BaseRetailPrice;

                            ptype.PreSalePrice1 = pricedt.PreSalePrice1;
                            ptype.PreSalePrice2 = pricedt.PreSalePrice2;
                            ptype.PreSalePrice3 = pricedt.PreSalePrice3;
                            ptype.PreSalePrice4 = pricedt.PreSalePrice4;
                            ptype.PreSalePrice5 = pricedt.PreSalePrice5;
                            ptype.PreSalePrice6 = pricedt.PreSalePrice6;
                            ptype.PreSalePrice7 = pricedt.PreSalePrice7;
                            ptype.PreSalePrice8 = pricedt.PreSalePrice8;
                            ptype.PreSalePrice9 = pricedt.PreSalePrice9;
                            ptype.PreSalePrice10 = pricedt.PreSalePrice10;

                            ptype.PreBuyPrice1 = pricedt.PreBuyPrice1;
                            ptype.PreBuyPrice2 = pricedt.PreBuyPrice2;
                            ptype.PreBuyPrice3 = pricedt.PreBuyPrice3;
                            ptype.PreBuyPrice4 = pricedt.PreBuyPrice4;
                            ptype.PreBuyPrice5 = pricedt.PreBuyPrice5;

                            ptype.PreSalePrice11 = pricedt.PreSalePrice11;
                            ptype.PreSalePrice12 = pricedt.PreSalePrice12;
                            ptype.PreSalePrice13 = pricedt.PreSalePrice13;

                            ptype.PreBuyPrice6 = pricedt.PreBuyPrice6;
                            ptype.PreBuyPrice7 = pricedt.PreBuyPrice7;

                            ptype.TopSalePrice = pricedt.TopSalePrice;
                            ptype.LowSalePrice = pricedt.LowSalePrice;
                            ptype.TopBuyPrice = pricedt.TopBuyPrice;
                            ptype.RetailPrice = pricedt.RetailPrice;

                            ptype.IsVirtualPreSalePrice1 = pricedt.IsVirtualPreSalePrice1;
                            ptype.IsVirtualPreSalePrice2 = pricedt.IsVirtualPreSalePrice2;
                            ptype.IsVirtualPreSalePrice3 = pricedt.IsVirtualPreSalePrice3;
                            ptype.IsVirtualPreSalePrice4 = pricedt.IsVirtualPreSalePrice4;
                            ptype.IsVirtualPreSalePrice5 = pricedt.IsVirtualPreSalePrice5;
                            ptype.IsVirtualPreSalePrice6 = pricedt.IsVirtualPreSalePrice6;
                            ptype.IsVirtualPreSalePrice7 = pricedt.IsVirtualPreSalePrice7;
                            ptype.IsVirtualPreSalePrice8 = pricedt.IsVirtualPreSalePrice8;
                            ptype.IsVirtualPreSalePrice9 = pricedt.IsVirtualPreSalePrice9;
                            ptype.IsVirtualPreSalePrice10 = pricedt.IsVirtualPreSalePrice10;
                            ptype.IsVirtualPreSalePrice11 = pricedt.IsVirtualPreSalePrice11;
                            ptype.IsVirtualPreSalePrice12 = pricedt.IsVirtualPreSalePrice12;
                            ptype.IsVirtualPreSalePrice13 = pricedt.IsVirtualPreSalePrice13;


                            ptype.IsVirtualPreBuyPrice1 = pricedt.IsVirtualPreBuyPrice1;
                            ptype.IsVirtualPreBuyPrice2 = pricedt.IsVirtualPreBuyPrice2;
                            ptype.IsVirtualPreBuyPrice3 = pricedt.IsVirtualPreBuyPrice3;
                            ptype.IsVirtualPreBuyPrice4 = pricedt.IsVirtualPreBuyPrice4;
                            ptype.IsVirtualPreBuyPrice5 = pricedt.IsVirtualPreBuyPrice5;
                            ptype.IsVirtualPreBuyPrice6 = pricedt.IsVirtualPreBuyPrice6;
                            ptype.IsVirtualPreBuyPrice7 = pricedt.IsVirtualPreBuyPrice7;

                            ptype.StypeRecPrice = pricedt.StypeRecPrice;
                            ptype.StypeRecSalePrice = pricedt.StypeRecSalePrice;
                            ptype.amgrecstypebuyprice = pricedt.amgrecstypebuyprice;
                            ptype.amgrecstypesaleprice = pricedt.amgrecstypesaleprice;

                            ptype.RecAppraisalPrice = pricedt.RecAppraisalPrice;
                            ptype.RecSendPrice = pricedt.RecSendPrice;
                            ptype.ReferCostPrice = pricedt.ReferCostPrice;
                            ptype.PReferPrice = pricedt.PReferPrice;
                            ptype.SReferPrice = pricedt.SReferPrice;
                            ptype.iscombinationproduct = pricedt.iscombinationproduct;
                            ptype.combinationprice = pricedt.combinationprice;
                            ptype.VipDiscount = pricedt.VipDiscount;
                            ptype.VipPrice = pricedt.VipPrice;
                            ptype.PromotePrice = pricedt.PromotePrice;
                        }

                        // With PrePriceId 20 the default price is the stock cost price at the
                        // configured price rounding; a result of -1 from GetStockCostPrice becomes
                        // null. This runs even when the price lookup returned null.
                        if (serialin.Header.PrePriceId == 20)
                        {
                            decimal stockCostPrice = GetStockCostPrice(ptype.PID, ptype.KID, DigitConfigSetting.GetRountDigit(DigitType.Price));
                            ptype.DefaultPrice = stockCostPrice != -1 ? stockCostPrice : (decimal?)null;
                        }
                    }
                    #endregion

                    #region 业务员
                    // Flag 32 fills the employee from the header EID; an EID of zero or less skips
                    // it.
                    if (serialin.Header.EID > 0 && (ptype.PtypeFreshFlag).IsContain(32))
                    {
                        EmployeeDto tmp = GetEmployeeInfo(serialin.Header.EID);
                        ptype.EID = tmp.EID;
                        ptype.EUserCode = tmp.EUserCode;
                        ptype.EFullName = tmp.EFullName;
                    }
                    #endregion

                    #region 获取当前行商品批号             
                    // A batch is looked up only for outbound bills, when serialRelation is off and
                    // neither the global costing nor the product's costing method is batch
                    // costing.
                    if (serialin.Header.InOrOut == 0 && !UserConfigSetting.serialRelation
                           && UserConfigSetting.Costing != (int)PtypeCostMethod.BatchCost && ptype.CostingMethod != (int)PtypeCostMethod.BatchCost)
                    {
                        SqlDbParameters gpara = new SqlDbParameters();
                        gpara.Add("@OperatorID", SessionManager.EID);
                        // Transfer bill types search the outbound stock and cargo; others use KID
                        // and CargoID.
                        gpara.Add("@KID", (billType == BillType.StockAdjustment || billType == BillType.COSExpenseSettle) ? ptype.KOutID : ptype.KID);
                        gpara.Add("@PID", ptype.PID);
                        gpara.Add("@isgoodsnumber", 0);
                        gpara.Add("@billtypeid", (int)billType);
                        gpara.Add("@BID", serialin.Header.DealBID);
                        gpara.Add("@cargoid", (billType == BillType.StockAdjustment || billType == BillType.COSExpenseSettle) ? ptype.OutCargoID : ptype.CargoID);
                        gpara.Add("@wxproperty", 0);
                        gpara.Add("@itemid", ptype.ItemID);
                        gpara.Add("@iscombined", false);
                        gpara.Add("@SID", serialin.Header.SID);
                        gpara.Add("@isall", 0);
                        gpara.Add("@filter", "");
                        IEnumerable<GoodsNumberDto> gdt = db.Query<GoodsNumberDto>("Web_StockGoodsNumber", gpara, null, true, null, CommandType.StoredProcedure);
                        // Only a result of exactly one batch is applied. Zero or several batches
                        // leave the row's batch fields as sent and OnlyOneGoods unset.
                        if (gdt != null && gdt.Count() == 1)
                        {
                            GoodsNumberDto g = gdt.First();
                            ptype.ProduceDate = g.ProduceDate;
                            ptype.ValidDate = g.ValidDate;
                            ptype.GoodsCostPrice = g.Price;
                            ptype.GoodsNumber = g.GoodsNumber;
                            ptype.ItemID = g.ItemId;
                            ptype.ItemName = g.ItemName;
                            ptype.GoodsCostOrder = g.GoodsOrder;
                            ptype.OnlyOneGoods = true;
                        }        
                    }
                    #endregion

                    // Rows are added in body order, after all per-row sections have run.
                    outSerialPtypes.Add(ptype);
                }
                #endregion

                #region 更新序列号商品实际库存信息
                // Flag 128 rows get stock quantities in one batched call after the loop, so the
                // locations, units and batches resolved above are the keys that are sent.
                var dt2 = outSerialPtypes.Where(item => item.PtypeFreshFlag.IsContain(128));
                if (dt2 != null && dt2.Count() > 0)
                {
                    List<PtypeStockDto> ptypeStockDto = new List<PtypeStockDto>();
                    dt2.ToList().ForEach(item =>
                    {
                        // Each key uses the outbound location for transfer bill types. The cost
                        // price is sent as 0 for outbound bills with serialRelation off when
                        // costing is 0, or when costing is comprehensive and the product's costing
                        // method is 0. For example, an outbound row with cost 12.5 under costing 0
                        // is sent with 0.
                        ptypeStockDto.Add(new PtypeStockDto
                        {
                            PID = item.PID,
                            BillType = billType,
                            KID = (billType == BillType.StockAdjustment || billType == BillType.COSExpenseSettle) ? item.KOutID : item.KID,
                            CargoID = (billType == BillType.StockAdjustment || billType == BillType.COSExpenseSettle) ? item.OutCargoID : item.CargoID,
                            ItemID = item.ItemID,
                            ProduceDate = item.ProduceDate,
                            ValidDate = item.ValidDate,
                            GoodsNumber = item.GoodsNumber,
                            BaseUnitID = item.UID,
                            MUID = item.MUID,
                            GoodsCostPrice = (serialin.Header.InOrOut == 0 && !UserConfigSetting.serialRelation
                       && (UserConfigSetting.Costing == 0 || (UserConfigSetting.Costing == (int)PtypeCostMethod.COMPREHENSIVE && item.CostingMethod == 0))) ? 0 : item.GoodsCostPrice
                        });
                    });
                    // The returned list replaces the request list; a null result leaves every
                    // row's quantities unchanged.
                    ptypeStockDto = MultGoodsStocksQTYAndVirtualStockQty(ptypeStockDto);
                    if (ptypeStockDto != null)
                    {
                        ptypeStockDto.ForEach(item =>
                        {
                            // Results are matched back on every key field, recomputing the
                            // location and the zeroed cost price exactly as they were built above.
                            // Changing one expression without the other stops rows from matching.
                            // All output rows with equal keys receive the same quantities, and
                            // rows with no matching result keep their previous values.
                            outSerialPtypes.Where(p => p.PID == item.PID
                            && (billType == BillType.StockAdjustment || billType == BillType.COSExpenseSettle ? p.KOutID : p.KID) == item.KID
                            && (billType == BillType.StockAdjustment || billType == BillType.COSExpenseSettle ? p.OutCargoID : p.CargoID) == item.CargoID
                            && p.ItemID == item.ItemID
                            && p.ProduceDate == item.ProduceDate
                            && p.ValidDate == item.ValidDate
                            && p.GoodsNumber == item.GoodsNumber
                            && p.UID == item.BaseUnitID
                            && p.MUID == item.MUID
                            && ((serialin.Header.InOrOut == 0 && !UserConfigSetting.serialRelation
                            && (UserConfigSetting.Costing == 0 || (UserConfigSetting.Costing == (int)PtypeCostMethod.COMPREHENSIVE && p.CostingMethod == 0))) ? 0 : p.GoodsCostPrice) == item.GoodsCostPrice
                            ).ToList().ForEach(ops =>
                            {
                                ops.FloatStockQty = item.FloatStockQTY;
                                ops.FactQTY = item.FactQTY;
                                ops.AccountQTY = item.AccountQTY;
                                ops.SaleUnitQTY = item.SaleUnitQTY;
                                ops.BuyUnitQTY = item.BuyUnitQTY;
                                ops.StockUnitQTY = item.StockUnitQTY;
                                ops.VirtualStockQTY = item.VirtualStockQTY;
                                ops.VirtualStockQTY = item.VirtualStockQTY;
                            });
                        });
                    }
                }
                #endregion
            }
            // Rows come back in body order, without the rows that were skipped.
            return outSerialPtypes;
        }
        #endregion

    }
}
