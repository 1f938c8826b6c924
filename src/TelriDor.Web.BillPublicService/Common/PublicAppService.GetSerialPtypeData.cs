/*
 * Builds the product rows for a scanned serial-number bill. It loads master data for all body PIDs
 * in one query. Then, for each body row, it clones the matching product, copies the row's own
 * values onto the clone, and refreshes only the parts the row's PtypeFreshFlag selects: units,
 * warehouse, workshop, partner, price and handler. Outgoing bills may also get a batch filled in
 * when a stored procedure returns exactly one candidate. After the loop, rows that asked for
 * quantities go together to one of three stock methods, and the results are matched back onto the
 * output rows by key. The warehouse, workshop and partner holders and the price parameters are
 * created once and changed per row, so their values carry over from one row to the next.
 */
namespace TelriDor.Web.BillPublicService.Common
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using TelriDor.DbConnection;
    using TelriDor.Web.BillPublicService.Common.Dto;
    using TelriDor.Web.Caches;
    using TelriDor.Web.Config;
    using TelriDor.Web.Models;
    using TelriDor.Web.Models.Bill;
    using Galbenia.Web.Ajax;

    public partial class PublicAppService
    {
        /// <summary>
        /// 拿到串号商品列表数据
        /// </summary>
        /// <param name="serialin">扫描条码Dto</param>
        /// <returns>返回串号商品列表数据</returns>
        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            // Rows are appended in body order, so the result follows the body's order with skipped
            // rows left out.
            var outSerialPtypes = new List<SerialPtypeDto>();
            // An empty body returns an empty list without opening a connection.
            if (serialin.Body.Count == 0) return outSerialPtypes;
            // The bill type drives nearly every branch below: which warehouse a row gets, which
            // unit column the unit query reads, which batch procedure runs and which stock method
            // fills the quantities.
            var billType = serialin.Header.BillType;
            // Starts empty and is filled from the header inside the loop, just before each
            // warehouse lookup, so the helper always receives a non-null holder.
            var headerKTypeQty = new KtypeCargoDto(); // 表头仓库
            // Holds the focus row's warehouse and slot. It keeps its default values when FocusRow
            // is null, and the transfer branch later overwrites it with the focus row's out or in
            // fields.
            var bodyKTypeQty = new KtypeCargoDto();// 表体仓库             
            // 拿到主表表头传过来的默认仓库
            var bodyKTypeChange = new KtypeCargoDto();
            // The body default warehouse sent with the request is copied once and reused as the
            // fallback for every row.
            if (serialin.BodyKtype != null)
            {
                // These are the body default's plain KID fields. The transfer branch replaces them
                // with BodyKtype's out and in fields, and they are not restored for later rows.
                bodyKTypeChange.KID = serialin.BodyKtype.KID;
                bodyKTypeChange.KFullName = serialin.BodyKtype.KFullName;
                bodyKTypeChange.CargoID = serialin.BodyKtype.CargoID;
                bodyKTypeChange.CargoFullName = serialin.BodyKtype.CargoFullName;
            }
            // 拿到主表表头传过来的默认车间
            var headerWType = new WtypeDto();  // 表头车间
            // Filled only as far as the code below needs: nothing here sets it, and it is passed
            // to the workshop helper as the third holder.
            var bodyWType = new WtypeDto();    // 表体车间
            // Built from BodyWtype once and never reassigned inside the loop, unlike the warehouse
            // holders, so every row's workshop lookup sees the same body default.
            var bodyWTypeChange = new WtypeDto();
            if (serialin.BodyWtype != null)
            {
                // When BodyWtype is null, the holder keeps its default WID and name, and the
                // helper receives it in that state.
                bodyWTypeChange.WID = serialin.BodyWtype.WID;
                bodyWTypeChange.WFullName = serialin.BodyWtype.WFullName;
            }
            // 当前焦点表格仓库
            if (serialin.FocusRow != null)
            {
                // Copied once before the loop. For non-transfer bills this focus-row warehouse is
                // what every row passes to GetSerialPtypeRowKtypeInfo, unless a transfer row has
                // already overwritten it.
                bodyKTypeQty.KID = serialin.FocusRow.KID;
                bodyKTypeQty.KFullName = serialin.FocusRow.KFullName;
                bodyKTypeQty.CargoID = serialin.FocusRow.CargoID;
                bodyKTypeQty.CargoFullName = serialin.FocusRow.CargoFullName;
            }
            // 当前焦点表格车间
            if (serialin.FocusRowWtype != null)
            {
                // Passed as the third holder to GetSerialPtypeRowWtypeInfo for each row with flag
                // 512.
                bodyWType.WID = serialin.FocusRowWtype.WID;
                bodyWType.WFullName = serialin.FocusRowWtype.WFullName;
            }            
            // 往来单位初始化
            var headerDealBtype = new BtypeInfoDto(); // Dto表头往来单位
            var bodyDealBtypeQty = new BtypeInfoDto(); //Dto表体往来单位
            var bodyDealBtypeChange = new BtypeInfoDto();
            // The partner defaults are kept here, but the refresh below uses only the header
            // partner.
            if (serialin.BodyBtype!= null)
            {
                bodyDealBtypeChange.DealBID = serialin.BodyBtype.DealBID;
                bodyDealBtypeChange.DealBName = serialin.BodyBtype.DealBName;
            }            
            if (serialin.FocusRowBtype != null)
            {
                // Filled from the focus row but not passed on to any call below.
                bodyDealBtypeQty.DealBID = serialin.FocusRowBtype.DealBID;
                bodyDealBtypeQty.DealBName = serialin.FocusRowBtype.DealBName;
            }
            // 构造商品取价参数Dto
            var priceQueryParamsDto = new PtypePriceQueryParamsDto()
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
            // 扫描条码单据
            var ptypeSql = @"
                SELECT P.PID,P.TypeID,P.ParID,P.UserCode,P.FullName,P.EntryCode,P.IfUseEntryCode,P.IsMultipleEntryCode,
                    P.IfUseGoodsNum,P.IfSerial,SerialCount,P.IsService,P.IsCombinationProduct,P.ItemTypeID,P.CostingMethod,
                    PBU.PBUsercode AS CustomerCode,P.BuyTax,P.SaleTax,K.KID AS AssignKid,K.FullName AS AssignKfullname,p.BaseUnitID  as [UID],
                    CT.CargoID AS AssignCargoid,CT.FullName AS AssignCargofullname,P.BuyTax,P.SaleTax,BPA.Integral,P.WID AS AssignWID,BWS.FullName AS AssignWFullName
                FROM (SELECT a AS pid FROM dbo.f_split(@PIDS,',')) l
                INNER JOIN Bas_PType P on l.PID = P.PID
                LEFT JOIN Bas_PType_Assist BPA ON P.PID = BPA.PID
                LEFT JOIN Bas_PType_PBUsercode PBU ON P.PID = PBU.PID AND PBU.BID = @DealBID
                LEFT JOIN dbo.Bas_PType_DefaultStock DS ON P.PID = DS.PID
                LEFT JOIN dbo.Bas_Stock K ON K.KID = DS.KID
                LEFT JOIN dbo.Bas_CargoType CT ON CT.CargoID = DS.CargoID
                LEFT JOIN dbo.Bas_Workshop BWS ON BWS.WID=P.WID";
            // Also reused for the auxiliary unit query inside the loop, because that query needs
            // the same @PIDS list. The extra @DealBID is simply not referenced there.
            var ptypeParam = new SqlDbParameters();
            // PIDs are sent as one comma-joined, de-duplicated string, which dbo.f_split breaks
            // apart in SQL. 3 rows for products 5, 5 and 9 send "5,9".
            ptypeParam.Add("@PIDS", string.Join(",", serialin.Body.Select(item => item.PID).Distinct()));
            // Selects the partner-specific customer code through the PBU join. A product with no
            // code for this partner still comes back, with a null CustomerCode, because the join
            // is a LEFT JOIN.
            ptypeParam.Add("@DealBID", serialin.Header.DealBID);
            // Only a column-name suffix choice is made here. The value ends up inside the SQL text
            // of ptypeUnitSql rather than being sent as a parameter.
            var unitKeyName = string.Empty;
            // CheckBillTypeModel returns a column prefix for the bill type. When it is empty the
            // sale unit column is used.
            var billTypeHeader = CheckBillTypeModel(billType);
            // With a prefix such as X the column read is Xunitid. A null or empty prefix falls
            // back to saleunitid.
            if (!string.IsNullOrEmpty(billTypeHeader))
            {
                // 采购入库
                unitKeyName = billTypeHeader + "unitid";
            }
            else
            {
                // 销售出库
                unitKeyName = "saleunitid";
            }
            // The unit column name is spliced into the SQL text. It is either the prefix from
            // CheckBillTypeModel plus "unitid", or "saleunitid". When @MUID > 0 the row's chosen
            // unit replaces that default column in all three places.
            var ptypeUnitSql = $@"
                SELECT pu.UID,
                    pu.FullName AS Unit,
                    pua.UnitRate AS Rate,
                    puam.UID AS MUID,
                    pum.FullName AS MUnit,
                    puam.UnitRate AS MUnitRate,
                    (SELECT TOP 1 STUFF((SELECT ';'+EntryCode FROM dbo.Bas_PType_EntryCode
                        WHERE PID=p.PID AND UId= CASE WHEN @MUID>0 THEN @MUID ELSE p.{unitKeyName} END FOR XML PATH('')),1,1,'')
                    ) AS MUnitCode,
                    pun.FullName AS FloatUnit,
                    pun.UID AS FloatUID,
                    puan.UnitRate AS FloatUnitRate
                FROM Bas_PType p
                INNER JOIN Bas_PType_Unit pu ON p.BaseUnitId = pu.UID
                INNER JOIN Bas_PType_Unit_Assist pua ON p.PID = pua.PID AND p.BaseUnitId = pua.UID
                LEFT JOIN Bas_PType_Unit pum ON pum.UID = CASE WHEN @MUID>0 THEN @MUID ELSE p.{unitKeyName} END
                LEFT JOIN Bas_PType_Unit_Assist puam ON p.PID = puam.PID AND puam.UID = CASE WHEN @MUID>0 THEN @MUID ELSE p.{unitKeyName} END
                LEFT JOIN Bas_PType_Unit pun ON p.FloatUID = pun.UID
                LEFT JOIN Bas_PType_Unit_Assist puan ON p.PID = puan.PID AND p.FloatUID = puan.UID
                WHERE p.PID = @PID"; 
            // Returns the auxiliary units of every PID in the list, ordered by PID and then
            // UnitRate. After the per-product filter, each row's list is therefore in ascending
            // rate order.
            var auxiliarySql = @"
                SELECT AU.PID,AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate
                FROM Bas_PType_AuxiliaryUnits AU
                INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID
                INNER JOIN dbo.f_split(@PIDS,',') A ON AU.PID=A.a
                ORDER BY AU.PID,AU.UnitRate";
            // The connection is disposed when the using block ends. The product, unit, auxiliary
            // and batch queries, and the helpers that take conn, all run on it.
            using (var conn = this._dbConnectionFacotry.Create())
            {
                // All products are loaded in one query. The loop below then matches each body row
                // to its product in memory.
                var ptypes = conn.Query<SerialPtypeDto>(ptypeSql, ptypeParam).ToList();
                // 循环处理数据
                foreach (var row in serialin.Body)
                {
                    // This is a linear search per body row. If the joins return several rows for
                    // one PID, for example several default-stock rows, only the first one listed
                    // is used.
                    var ptype = ptypes.Where(item => item.PID == row.PID).FirstOrDefault();
                    // Rows whose PID is not found in the product table, or comes back as 0, are
                    // skipped without error. The returned list can therefore be shorter than the
                    // body, and __rowIndex is what ties each result back to its row.
                    if (ptype == null || ptype.PID == 0) continue;
                    // Several body rows can carry the same PID and all of them share one query
                    // result, so each row works on its own clone. Without it, the second row's
                    // warehouse, price or batch values would overwrite the first row's in the
                    // output list.
                    ptype = ptype.Clone() as SerialPtypeDto;
                    // Copied from the request row so the caller can put each result back in place,
                    // since skipped rows make positions unreliable.
                    ptype.__rowIndex = row.__rowIndex;
                    // The flags are copied before any refresh is tested. Later tests read either
                    // ptype.PtypeFreshFlag or row.PtypeFreshFlag, and both hold the same flags at
                    // this point.
                    ptype.PtypeFreshFlag = row.PtypeFreshFlag;
                    // The row's chosen unit is kept so the unit query can honour it; 0 means the
                    // product's default unit for this bill type.
                    ptype.MUID = row.MUID;
                    // 建议表体仓库取值
                    if (billType == BillType.Repair || billType == BillType.TransformPurchase ||
                        billType == BillType.TransformPurchaseRetreat || billType == BillType.Subcontract ||
                        billType == BillType.SubcontractIn || billType == BillType.SubcontractRetreat)
                    {
                        // For these bill types the row's own warehouse is ignored, and every row
                        // takes the header's in-warehouse before any flag-driven refresh runs.
                        ptype.KID = serialin.Header.KInID;
                        ptype.KFullName = serialin.Header.KInFullName;
                        // Looks up the default slot of that warehouse. When none is found, the
                        // slot is cleared to 0 with an empty name rather than left at the clone's
                        // value.
                        var stock = this.GetDefaultCargo(ptype.KID);
                        if (stock != null)
                        {
                            ptype.CargoID = stock.CargoID;
                            ptype.CargoFullName = stock.CargoFullName;
                        }
                        else
                        {
                            ptype.CargoID = 0;
                            ptype.CargoFullName = "";
                        }
                    }
                    else
                    {
                        // Other bill types keep the warehouse and slot sent with the row. Flags
                        // 4/8 below may still replace them.
                        ptype.KID = row.KID;
                        ptype.KFullName = row.KFullName;
                        ptype.CargoID = row.CargoID;
                        ptype.CargoFullName = row.CargoFullName;
                    }
                    // Row values are copied before any refresh, so only the parts selected by
                    // PtypeFreshFlag are recomputed and the rest return unchanged.
                    ptype.InputPrice = row.InputPrice;
                    // The transfer warehouses are copied for every bill type, but only the
                    // transfer branches and the transfer-specific batch and stock keys read them.
                    ptype.KOutID = row.KOutID;   // 调出仓库
                    ptype.KOutFullName = row.KOutFullName;
                    ptype.OutCargoID = row.OutCargoID;
                    ptype.OutCargoFullName = row.OutCargoFullName;
                    ptype.KInID = row.KInID;   // 调入仓库
                    ptype.KInFullName = row.KInFullName;
                    ptype.InCargoID = row.InCargoID;
                    // 生产过期
                    ptype.ProduceDate = row.ProduceDate;
                    // The batch fields come from the row and are replaced further down only when
                    // the automatic batch lookup finds exactly one batch.
                    ptype.ValidDate = row.ValidDate;
                    ptype.ItemID = row.ItemID;
                    ptype.GoodsNumber = row.GoodsNumber;
                    // The row's batch cost price is kept here. It is also part of the
                    // stock-quantity key, unless the costing settings zero it further down.
                    ptype.GoodsCostPrice = row.GoodsCostPrice;
                    // 拿到表体车间
                    ptype.WID = row.WID;
                    ptype.WFullName = row.WFullName;
                    // 拿到表体往来单位
                    ptype.DealBID = row.DealBID;
                    ptype.DealBName = row.DealBName;
                    // The unit refresh runs before the warehouse and price refreshes, so the price
                    // query further down sees the unit this block resolved.
                    if (ptype.PtypeFreshFlag.IsContain(2))
                    {
                        // 包装单位、基本单位刷新
                        var unitParams = new SqlDbParameters();
                        // A MUID of 0 makes every CASE in ptypeUnitSql fall back to the product's
                        // default unit column, chosen through unitKeyName.
                        unitParams.Add("@MUID", ptype.MUID);
                        unitParams.Add("@PID", ptype.PID);
                        // Flag 2 reloads the base, package and float units for this row's PID and
                        // chosen MUID. MUID may be replaced by the unit the query resolved.
                        var unitMod = conn.Query<PtypeUnitsDto>(ptypeUnitSql, unitParams).FirstOrDefault();
                        // For example, a row with MUID 0 on a bill whose prefix is empty reads
                        // p.saleunitid, so MUID comes back as the product's sale unit. A row with
                        // MUID 7 keeps 7 if that unit exists for the product.
                        ptype.UID = unitMod.UId;
                        ptype.Unit = unitMod.Unit;
                        ptype.Rate = unitMod.Rate;
                        ptype.MUID = unitMod.MUID;
                        ptype.MUnit = unitMod.MUnit;
                        ptype.MunitRate = unitMod.MunitRate;
                        ptype.MUnitCode = unitMod.MUnitCode;
                        ptype.FloatUID = unitMod.FloatUID;
                        ptype.FloatUnit = unitMod.FloatUnit;
                        ptype.FloatUnitRate = unitMod.FloatUnitRate;
                        // 副单位
                        var assistants = conn.Query<Assistant>(auxiliarySql, ptypeParam).ToList();
                        // The auxiliary query returns units for all PIDs in the request, and it
                        // runs again for each row with flag 2. The filter keeps only this
                        // product's units.
                        ptype.CustomAssistantUnits = assistants.Where(ass => ass.PID == ptype.PID).ToList();
                    }
                    // Flag 4 or 8 recomputes the warehouse. The header, body-default and focus-row
                    // holders are created once outside the loop and changed here, so values set
                    // for one row stay in them for the next row unless overwritten.
                    if (row.PtypeFreshFlag.IsContain(4) || row.PtypeFreshFlag.IsContain(8))
                    {
                        // 取每种单据类型对应的查询条件仓库
                        if (billType == BillType.TransferOut || billType == BillType.TransferIn)
                        {
                            // 调出(调入)仓库
                            if (ptype.KOutID <= 0 || ptype.OutCargoID <= 0)
                            {
                                // The out warehouse is resolved only when the out warehouse or the
                                // out slot is missing (0 or less). For example, KOutID 3 with
                                // OutCargoID 0 is resolved, while KOutID 3 with OutCargoID 5 keeps
                                // the row's values.
                                headerKTypeQty.KID = serialin.Header.KOutID;
                                headerKTypeQty.KFullName = serialin.Header.KOutFullName;
                                if (serialin.BodyKtype != null)
                                {
                                    // These are BodyKtype's out fields, not the KID fields copied
                                    // before the loop, and they stay in the holder for later rows.
                                    bodyKTypeChange.KID = serialin.BodyKtype.KOutID;
                                    bodyKTypeChange.KFullName = serialin.BodyKtype.KOutFullName;
                                    bodyKTypeChange.CargoID = serialin.BodyKtype.OutCargoID;
                                    bodyKTypeChange.CargoFullName = serialin.BodyKtype.OutCargoFullName;
                                }
                                if (serialin.FocusRow != null)
                                {
                                    bodyKTypeQty.KID = serialin.FocusRow.KOutID;
                                    bodyKTypeQty.KFullName = serialin.FocusRow.KOutFullName;
                                    bodyKTypeQty.CargoID = serialin.FocusRow.OutCargoID;
                                    bodyKTypeQty.CargoFullName = serialin.FocusRow.OutCargoFullName;
                                }
                                // GetSerialPtypeRowKtypeInfo reads the row's KID and KFullName, so
                                // they are pointed at the out-warehouse before the call. After the
                                // transfer branch they hold the in-warehouse values.
                                ptype.KID = ptype.KOutID;
                                ptype.KFullName = ptype.KOutFullName;
                                // Receives the header, body-default and focus-row holders together
                                // with the row. Its four returned fields overwrite the row's out
                                // warehouse and out slot.
                                var ktype = GetSerialPtypeRowKtypeInfo(ptype, headerKTypeQty, bodyKTypeChange, bodyKTypeQty,
                                    billType, conn);
                                ptype.KOutID = ktype.KID;
                                ptype.KOutFullName = ktype.KFullName;
                                ptype.OutCargoID = ktype.CargoID;
                                ptype.OutCargoFullName = ktype.CargoFullName;
                            }
                            // Unlike the out side, the in side is always resolved for transfer
                            // rows, even when the row already carries an in warehouse and slot.
                            headerKTypeQty.KID = serialin.Header.KInID;
                            headerKTypeQty.KFullName = serialin.Header.KInFullName;
                            if (serialin.BodyKtype != null)
                            {
                                bodyKTypeChange.KID = serialin.BodyKtype.KInID;
                                bodyKTypeChange.KFullName = serialin.BodyKtype.KInFullName;
                                bodyKTypeChange.CargoID = serialin.BodyKtype.InCargoID;
                                bodyKTypeChange.CargoFullName = serialin.BodyKtype.InCargoFullName;
                            }
                            if (serialin.FocusRow != null)
                            {
                                bodyKTypeQty.KID = serialin.FocusRow.KInID;
                                bodyKTypeQty.KFullName = serialin.FocusRow.KInFullName;
                                bodyKTypeQty.CargoID = serialin.FocusRow.InCargoID;
                                bodyKTypeQty.CargoFullName = serialin.FocusRow.InCargoFullName;
                            }
                            ptype.KID = ptype.KInID;
                            ptype.KFullName = ptype.KInFullName;
                            // ptype.CargoID and CargoFullName are not changed anywhere in the
                            // transfer branch. Only the in and out fields are written.
                            var ktype2 = GetSerialPtypeRowKtypeInfo(ptype, headerKTypeQty, bodyKTypeChange, bodyKTypeQty,
                                billType, conn);
                            ptype.KInID = ktype2.KID;
                            ptype.KInFullName = ktype2.KFullName;
                            ptype.InCargoID = ktype2.CargoID;
                            ptype.InCargoFullName = ktype2.CargoFullName;
                        }
                        else
                        {
                            // Precedence for the header warehouse: KID by default, KInID when
                            // InOrOut is 1, KOutID when it is 0, and KOutID for any manufacture
                            // bill, whatever InOrOut says.
                            headerKTypeQty.KID = serialin.Header.KID;
                            // Worked example: with header KID 1, KInID 2 and KOutID 3, InOrOut 1
                            // gives 2 and InOrOut 0 gives 3. Any other InOrOut keeps 1, and a
                            // manufacture bill gives 3 whatever InOrOut is.
                            headerKTypeQty.KFullName = serialin.Header.KFullName;
                            if (serialin.Header.InOrOut == 1)
                            {
                                headerKTypeQty.KID = serialin.Header.KInID;
                                headerKTypeQty.KFullName = serialin.Header.KInFullName;
                            }
                            else if (serialin.Header.InOrOut == 0)
                            {
                                headerKTypeQty.KID = serialin.Header.KOutID;
                                headerKTypeQty.KFullName = serialin.Header.KOutFullName;
                            }
                            if (IsManufactureBill(billType))
                            {
                                headerKTypeQty.KID = serialin.Header.KOutID;
                                headerKTypeQty.KFullName = serialin.Header.KOutFullName;
                            }
                            // The body default and focus-row holders passed here still carry
                            // whatever an earlier transfer row left in them, or their values from
                            // before the loop.
                            var ktypeBill = GetSerialPtypeRowKtypeInfo(ptype, headerKTypeQty, bodyKTypeChange, bodyKTypeQty,
                                billType, conn);
                            // The helper's result replaces the warehouse and slot, including any
                            // set from KInID and GetDefaultCargo for repair, transform and
                            // subcontract bills.
                            ptype.KID = ktypeBill.KID;
                            ptype.KFullName = ktypeBill.KFullName;
                            ptype.CargoID = ktypeBill.CargoID;
                            ptype.CargoFullName = ktypeBill.CargoFullName;
                        }
                    }
                    // 车间
                    if (row.PtypeFreshFlag.IsContain(512))
                    {
                        // The header holder always takes the header's out workshop, whatever the
                        // bill type or direction.
                        headerWType.WID = serialin.Header.WOutID;
                        headerWType.WFullName = serialin.Header.WOutFullName;
                        var wtype = GetSerialPtypeRowWtypeInfo(ptype, headerWType, bodyWTypeChange, bodyWType,
                            billType, conn);
                        // The resolved workshop becomes the @WID for repair and transform batch
                        // lookups and part of the stock-quantity key.
                        ptype.WID = wtype.WID;
                        ptype.WFullName = wtype.WFullName;
                    }
                    // 往来单位
                    if (row.PtypeFreshFlag.IsContain(2048))
                    {
                        // With this flag the header partner replaces the row's partner. That
                        // partner is then used by the subcontract batch procedure and by the stock
                        // matching after the loop.
                        headerDealBtype.DealBID = serialin.Header.DealBID;
                        headerDealBtype.DealBName = serialin.Header.DealBName;
                        ptype.DealBID = headerDealBtype.DealBID;
                        ptype.DealBName = headerDealBtype.DealBName;
                    }
                    // The price query reads MUID and KID from the row, so it must run after the
                    // unit refresh (flag 2) and the warehouse refresh (flags 4/8), which can
                    // change both values.
                    if (ptype.PtypeFreshFlag.IsContain(16))
                    {
                        // 获取价格
                        priceQueryParamsDto.PID = ptype.PID;
                        // The price parameter object is shared across rows. Only PID, MUID, KID
                        // and InputPrice change per row, and the header fields set before the loop
                        // stay constant.
                        priceQueryParamsDto.MUID = ptype.MUID;
                        priceQueryParamsDto.KID = ptype.KID;
                        priceQueryParamsDto.InputPrice = ptype.InputPrice;

                        // 抽取价格取价公共方法，写在公共类中
                        var priceList = GetPtypePriceListFirstRow(priceQueryParamsDto, conn);
                        // When no price row is found, every price field keeps what the clone
                        // already held and the unit fields stay as the unit refresh left them.
                        if (priceList != null)
                        {
                            // 是否基本单位
                            ptype.RateType = priceList.RateType;
                            ptype.IsBaseUnitID = priceList.IsBaseUnitID;
                            // A base-unit price sets UnitRate to 1 and makes MUID equal to the
                            // base UID. Otherwise the rate and unit come from the price row and
                            // UID keeps its earlier value.
                            if (priceList.IsBaseUnitID == 1)
                            {
                                // With a base-unit price, UID and MUID both become the price row's
                                // UID. Later stock matching compares UID and MUID, so this affects
                                // which quantity entries match the row.
                                ptype.UnitRate = 1;
                                ptype.UID = priceList.UID;
                                ptype.MUID = priceList.UID;
                            }
                            else
                            {
                                // Here UID is left alone, so UID stays the base unit from the
                                // product or unit query, and only MUID and the rate follow the
                                // price row.
                                ptype.UnitRate = priceList.UnitRate;
                                ptype.IsBaseUnitID = priceList.IsBaseUnitID;
                                ptype.MUID = priceList.UID;
                            }

                            // The entry code and the tracking values and their source types are
                            // copied as they stand from the price row for the client to use.
                            ptype.EntryCode = priceList.EntryCode;
                            ptype.OldRate = priceList.OldRate;
                            ptype.DiscountTrack = priceList.DiscountTrack;
                            ptype.DiscountPriceTrack = priceList.DiscountPriceTrack;
                            ptype.PriceTrack = priceList.PriceTrack;
                            ptype.TaxTrack = priceList.TaxTrack;
                            ptype.TaxPriceTrack = priceList.TaxPriceTrack;
                            ptype.DiscountTrackStype = priceList.DiscountTrackStype;
                            ptype.DiscountPriceTrackStype = priceList.DiscountPriceTrackStype;
                            ptype.PriceTrackStype = priceList.PriceTrackStype;
                            ptype.TaxTrackStype = priceList.TaxTrackStype;
                            ptype.TaxPriceTrackStype = priceList.TaxPriceTrackStype;
                            ptype.pricetracksource = priceList.pricetracksource;

                            // The purchase and preset sale and buy prices, their limits and the
                            // retail price are copied one to one.
                            ptype.RecPrice = priceList.RecPrice; //进价
                            ptype.BaseRetailPrice = priceList.BaseRetailPrice;
                            ptype.PreSalePrice1 = priceList.PreSalePrice1; //售价
                            ptype.PreSalePrice2 = priceList.PreSalePrice2;
                            ptype.PreSalePrice3 = priceList.PreSalePrice3;
                            ptype.PreSalePrice4 = priceList.PreSalePrice4;
                            ptype.PreSalePrice5 = priceList.PreSalePrice5;
                            ptype.PreSalePrice6 = priceList.PreSalePrice6;
                            ptype.PreSalePrice7 = priceList.PreSalePrice7;
                            ptype.PreSalePrice8 = priceList.PreSalePrice8;
                            ptype.PreSalePrice9 = priceList.PreSalePrice9;
                            ptype.PreSalePrice10 = priceList.PreSalePrice10;
                            ptype.PreBuyPrice1 = priceList.PreBuyPrice1;
                            ptype.PreBuyPrice2 = priceList.PreBuyPrice2;
                            ptype.PreBuyPrice3 = priceList.PreBuyPrice3;
                            ptype.PreBuyPrice4 = priceList.PreBuyPrice4;
                            ptype.PreBuyPrice5 = priceList.PreBuyPrice5;
                            ptype.PreSalePrice11 = priceList.PreSalePrice11;
                            ptype.PreSalePrice12 = priceList.PreSalePrice12;
                            ptype.PreSalePrice13 = priceList.PreSalePrice13;
                            ptype.PreBuyPrice6 = priceList.PreBuyPrice6;
                            ptype.PreBuyPrice7 = priceList.PreBuyPrice7;
                            ptype.TopSalePrice = priceList.TopSalePrice;
                            ptype.LowSalePrice = priceList.LowSalePrice;
                            ptype.TopBuyPrice = priceList.TopBuyPrice;
                            ptype.RetailPrice = priceList.RetailPrice;

                            // The per-price virtual flags pair up with the preset prices above by
                            // number.
                            ptype.IsVirtualPreSalePrice1 = priceList.IsVirtualPreSalePrice1;
                            ptype.IsVirtualPreSalePrice2 = priceList.IsVirtualPreSalePrice2;
                            ptype.IsVirtualPreSalePrice3 = priceList.IsVirtualPreSalePrice3;
                            ptype.IsVirtualPreSalePrice4 = priceList.IsVirtualPreSalePrice4;
                            ptype.IsVirtualPreSalePrice5 = priceList.IsVirtualPreSalePrice5;
                            ptype.IsVirtualPreSalePrice6 = priceList.IsVirtualPreSalePrice6;
                            ptype.IsVirtualPreSalePrice7 = priceList.IsVirtualPreSalePrice7;
                            ptype.IsVirtualPreSalePrice8 = priceList.IsVirtualPreSalePrice8;
                            ptype.IsVirtualPreSalePrice9 = priceList.IsVirtualPreSalePrice9;
                            ptype.IsVirtualPreSalePrice10 = priceList.IsVirtualPreSalePrice10;
                            ptype.IsVirtualPreSalePrice11 = priceList.IsVirtualPreSalePrice11;
                            ptype.IsVirtualPreSalePrice12 = priceList.IsVirtualPreSalePrice12;
                            ptype.IsVirtualPreSalePrice13 = priceList.IsVirtualPreSalePrice13;
                            ptype.IsVirtualPreBuyPrice1 = priceList.IsVirtualPreBuyPrice1;
                            ptype.IsVirtualPreBuyPrice2 = priceList.IsVirtualPreBuyPrice2;
                            ptype.IsVirtualPreBuyPrice3 = priceList.IsVirtualPreBuyPrice3;
                            ptype.IsVirtualPreBuyPrice4 = priceList.IsVirtualPreBuyPrice4;
                            ptype.IsVirtualPreBuyPrice5 = priceList.IsVirtualPreBuyPrice5;
                            ptype.IsVirtualPreBuyPrice6 = priceList.IsVirtualPreBuyPrice6;
                            ptype.IsVirtualPreBuyPrice7 = priceList.IsVirtualPreBuyPrice7;

                            // The recent, reference and combination prices come from the same
                            // first price row.
                            ptype.StypeRecPrice = priceList.StypeRecPrice;      //销售最近进价
                            ptype.StypeRecSalePrice = priceList.StypeRecSalePrice;  //销售最近售价
                            ptype.amgrecstypebuyprice = priceList.amgrecstypebuyprice; //合计最近进价
                            ptype.amgrecstypesaleprice = priceList.amgrecstypesaleprice;    //合计最近售价
                            ptype.RecAppraisalPrice = priceList.RecAppraisalPrice;  //最近批发价 
                            ptype.RecSendPrice = priceList.RecSendPrice;            //最近配送价
                            ptype.ReferCostPrice = priceList.ReferCostPrice;    //成本参考价
                            ptype.PReferPrice = priceList.PReferPrice;      //采购参考价
                            ptype.SReferPrice = priceList.SReferPrice;      //售价参考价
                            ptype.iscombinationproduct = priceList.iscombinationproduct;     //是否组合商品
                            ptype.combinationprice = priceList.combinationprice;    //组合价

                            // The VIP and promotion values also come from the price row, so they
                            // depend on the VipCardNo and date in the shared parameters.
                            ptype.VipDiscount = priceList.VipDiscount;
                            ptype.VipPrice = priceList.VipPrice;

                            ptype.PromotePrice = priceList.PromotePrice;
                        }
                    }
                    // 经办人ID
                    if (serialin.Header.EID > 0 && ptype.PtypeFreshFlag.IsContain(32))
                    {
                        // Runs only when the header has a handler (EID above 0). The same employee
                        // is looked up again for each row that carries flag 32.
                        var employee = GetEmployeeInfo(serialin.Header.EID);
                        ptype.EID = employee.EID;
                        ptype.EUserCode = employee.EUserCode;
                        ptype.EFullName = employee.EFullName;
                    }
                    // Automatic batch filling runs only for outgoing bills (InOrOut 0) when serial
                    // relation is off, global Costing is not 1 and the product's CostingMethod is
                    // not 1.
                    if (serialin.Header.InOrOut == 0 && !UserConfigSetting.serialRelation && UserConfigSetting.Costing != 1 && ptype.CostingMethod != 1)
                    {
                        // Sale returns and express returns look up batches held in this row's
                        // warehouse and slot for the header's trading partner.
                        if (billType == BillType.SaleRetreat || billType == BillType.ExpressBack)
                        {
                            // 根据仓库，商品id,查属于该仓库下商品最前面的一条进库型号
                            var arg2 = new SqlDbParameters();
                            // The operator is the session's EID, not the header handler used in
                            // the flag 32 block.
                            arg2.Add("@OperatorID", SessionManager.EID);
                            arg2.Add("@KID", ptype.KID);
                            arg2.Add("@PID", ptype.PID);
                            arg2.Add("@isgoodsnumber", 0);
                            arg2.Add("@billtypeid", (int)billType);
                            // The partner comes from the header, not from the row. A row refreshed
                            // by flag 2048 holds the same value anyway.
                            arg2.Add("@BID", serialin.Header.DealBID);
                            arg2.Add("@cargoid", ptype.CargoID);
                            arg2.Add("@wxproperty", 0);
                            arg2.Add("@itemid", ptype.ItemID);
                            arg2.Add("@iscombined", false);
                            arg2.Add("@SID", serialin.Header.SID);
                            arg2.Add("@isall", 0);
                            arg2.Add("@filter", "");
                            // Runs as a stored procedure with the row's current warehouse, slot
                            // and item, so it sees any warehouse the flags 4/8 refresh chose.
                            var goods = conn.Query<GoodsNumberDto>("Web_StockGoodsNumber", arg2, null, true, null, CommandType.StoredProcedure);
                            // Batch details are filled only when exactly one batch matches. With
                            // none or several, the row keeps the values it came with, and
                            // OnlyOneGoods tells the caller that a single batch was chosen.
                            if (goods != null && goods.Count() == 1)
                            {
                                // Every batch field is overwritten together, so a single-batch
                                // result fully replaces the row's batch, item and cost order.
                                var g = goods.First();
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
                        else
                        {
                            // This is the default procedure. Repair and transform bills add @WID,
                            // subcontract bills switch to the partner procedure, and other
                            // non-manufacture bills switch to the warehouse procedure.
                            var storeProc = "Web_WtypeGoodsNumber";
                            var args = new SqlDbParameters();
                            args.Add("@OperatorID", SessionManager.EID);
                            args.Add("@PID", ptype.PID);
                            args.Add("@isgoodsnumber", 0);
                            args.Add("@billtypeid", (int)billType);
                            args.Add("@itemid", ptype.ItemID);
                            args.Add("@iscombined", 0);
                            args.Add("@SID", serialin.Header.SID);
                            args.Add("@isall", 0);
                            args.Add("@filter", "");
                            if (billType == BillType.Repair || billType == BillType.TransformPurchase ||
                                billType == BillType.TransformPurchaseRetreat)
                            {
                                // The workshop value is the row's value after any flag 512
                                // refresh.
                                args.Add("@WID", ptype.WID);
                                storeProc = "Web_WtypeGoodsNumber";
                            }
                            else if (billType == BillType.Subcontract || billType == BillType.SubcontractIn ||
                                     billType == BillType.SubcontractOut || billType == BillType.SubcontractRetreat)
                            {
                                // The row's partner is sent, which is the header partner when flag
                                // 2048 was set.
                                args.Add("@DealBID", ptype.DealBID);
                                storeProc = "Web_BtypeGoodsNumber";
                            }
                            else if (!IsManufactureBill(billType))
                            {
                                // For transfers the batch is looked up in the out-warehouse and
                                // out-slot, because that is where the goods leave from.
                                args.Add("@KID", (billType == BillType.TransferOut || billType == BillType.TransferIn) ? ptype.KOutID : ptype.KID);
                                // The header partner is sent for the warehouse procedure as well,
                                // alongside the warehouse and slot.
                                args.Add("@BID", serialin.Header.DealBID);
                                args.Add("@cargoid", (billType == BillType.TransferOut || billType == BillType.TransferIn) ? ptype.OutCargoID : ptype.CargoID);
                                args.Add("@wxproperty", 0);
                                storeProc = "Web_StockGoodsNumber";
                            }
                            // The same single-batch rule as the return branch applies: zero or
                            // several results leave the row's batch untouched and OnlyOneGoods
                            // unset.
                            var goods = conn.Query<GoodsNumberDto>(storeProc, args, null, true, null, CommandType.StoredProcedure);
                            if (goods != null && goods.Count() == 1)
                            {
                                var g = goods.First();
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
                    }
                    // add至列表
                    outSerialPtypes.Add(ptype);
                }
                // Stock quantities are fetched once after the loop for all rows with flag 128,
                // 1024 or 4096, in one batched call instead of one call per row.
                var ptypeUnitInfo = outSerialPtypes.Where(item => item.PtypeFreshFlag.IsContain(128) ||
                    item.PtypeFreshFlag.IsContain(1024) ||
                    item.PtypeFreshFlag.IsContain(4096));

                // Count() runs the filter again. Nothing is queried when no row asked for
                // quantities.
                if (ptypeUnitInfo != null && ptypeUnitInfo.Count() > 0)
                {
                    // One request entry per output row with a quantity flag. Rows with identical
                    // keys produce identical entries.
                    var qTYs = new List<PtypeStockDto>();
                    ptypeUnitInfo.ToList().ForEach(item =>
                    {
                        // The cost price is sent as 0 for outgoing bills without serial relation
                        // when Costing is 0, or when Costing is 4 and the product's CostingMethod
                        // is 0. For example, a cost of 12.5 under Costing 4 with CostingMethod 0
                        // is sent as 0. The matching below applies the same rule, so both sides
                        // compare 0.
                        qTYs.Add(new PtypeStockDto()
                        {
                            PID = item.PID,
                            BillType = billType,
                            KID = (billType == BillType.TransferOut || billType == BillType.TransferIn) ? item.KOutID : item.KID,
                            CargoID = (billType == BillType.TransferOut || billType == BillType.TransferIn) ? item.OutCargoID : item.CargoID,
                            WID = item.WID,
                            DealBID = item.DealBID,
                            ItemID = item.ItemID,
                            ProduceDate = item.ProduceDate,
                            ValidDate = item.ValidDate,
                            GoodsNumber = item.GoodsNumber,
                            BaseUnitID = item.UID,
                            MUID = item.MUID,
                            GoodsCostPrice = (serialin.Header.InOrOut == 0 && !UserConfigSetting.serialRelation 
                            && (UserConfigSetting.Costing == 0 || (UserConfigSetting.Costing == 4 && item.CostingMethod == 0))) ? 0 : item.GoodsCostPrice
                        });
                    });
                    // 查询库存
                    if (billType == BillType.Repair || billType == BillType.TransformPurchase ||
                        billType == BillType.TransformPurchaseRetreat)
                    {
                        // Repair and transform bills take workshop quantities, keyed by the WID in
                        // each entry.
                        qTYs = MultGoodsWorkShopsQTY(qTYs);
                    }
                    else if (billType == BillType.Subcontract || billType == BillType.SubcontractIn ||
                             billType == BillType.SubcontractRetreat)
                    {
                        // Subcontract, subcontract-in and subcontract-retreat bills take
                        // subcontract quantities.
                        qTYs = MultGoodsSubcontractQty(qTYs);
                    }
                    else
                    {
                        // All other bill types take stock and virtual-stock quantities from the
                        // returned list, which replaces the request list.
                        qTYs = MultGoodsStocksQTYAndVirtualStockQty(qTYs, false);
                    }
                    // When the stock method returns null, the rows are returned without
                    // quantities.
                    if (qTYs != null)
                    {
                        // Each returned entry is matched against every output row whose key fields
                        // all equal it. Several rows can receive the same quantities, and a row
                        // that matches no entry keeps its earlier quantity values.
                        qTYs.ForEach(item =>
                        {
                            // 建议+视图查
                            outSerialPtypes.Where(p => p.PID == item.PID &&
                            (billType == BillType.TransferIn || billType == BillType.TransferOut ? p.KOutID:p.KID) == item.KID &&
                            (billType == BillType.TransferIn || billType == BillType.TransferOut ? p.OutCargoID:p.CargoID) == item.CargoID &&
                             p.WID == item.WID && p.DealBID == item.DealBID &&
                             p.ItemID == item.ItemID && p.ProduceDate == item.ProduceDate && p.ValidDate == item.ValidDate &&
                             p.GoodsNumber == item.GoodsNumber && p.UID == item.BaseUnitID && p.MUID == item.MUID &&
                             (serialin.Header.InOrOut == 0 && !UserConfigSetting.serialRelation
                             && (UserConfigSetting.Costing == 0 || (UserConfigSetting.Costing == 4 && p.CostingMethod == 0)) ? 0 : p.GoodsCostPrice) == item.GoodsCostPrice).ToList().ForEach(ops =>
                             {
                                 // The quantity fields are written onto the output rows
                                 // themselves, because the Where clause selects from
                                 // outSerialPtypes.
                                 ops.FloatStockQty = item.FloatStockQTY;
                                 ops.FactQTY = item.FactQTY;
                                 ops.AccountQTY = item.AccountQTY;
                                 ops.SaleUnitQTY = item.SaleUnitQTY;
                                 ops.BuyUnitQTY = item.BuyUnitQTY;
                                 ops.StockUnitQTY = item.StockUnitQTY;
                                 ops.VirtualStockQTY = item.VirtualStockQTY;
                                 ops.VirtualStockQTY = item.VirtualStockQTY;
                                 ops.WorkShopQTY = item.WorkShopQty;
                                 ops.SubcontractQTY = item.SubcontractQty;
                             });
                        });
                    }
                }
            }
            // An empty body returns the empty list before any connection is opened. Otherwise the
            // list holds one clone per body row whose product was found.
            return outSerialPtypes;
        }
    }
}
