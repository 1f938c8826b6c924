/*
 * Reads product price, promotion and unit data from the database for bill entry. Most methods open
 * a DbContext from the connection factory and dispose it on return. GetPtypePriceListFirstRow
 * instead runs on a context the caller passes in, so GetPtypeMainDataEntry can run every per-item
 * price query on one connection. The unit lookups pick a product unit column, join the base, main
 * and float units, and then attach auxiliary units with a second query on the same context. The
 * price lookups call Web_QueryConvertUnitPriceInfo and keep the row whose UID matches a requested
 * unit.
 */
using System.Collections.Generic;
using System.Linq;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Common.PrePrice;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        /// <summary>
        /// Runs GP_GetBrandSaleDiscount and reads only the first row. The dynamic result is cast to
        /// decimal, so the procedure is expected to return a row whose BrandSaleDiscount column
        /// holds a decimal.
        /// </summary>
        public decimal GetBrandSaleDiscount(int PID, int DealBID)
        {
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@intPID", PID);
            dbParameters.Add("@intDealBID", DealBID);
            using (DbContext db = _dbConnectionFacotry.Create())
            {
                dynamic res = db.Query(@"GP_GetBrandSaleDiscount", dbParameters, commandType: System.Data.CommandType.StoredProcedure).FirstOrDefault();
                return (decimal)res.BrandSaleDiscount;
            }
        }

        /// <summary>
        /// ISNULL makes a product type whose PriceTrackEnable is null read as 0, so callers get 0
        /// rather than a null value.
        /// </summary>
        public int GetPriceTrackEnable(int BID)
        {
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@intBID", BID);

            using (DbContext db = _dbConnectionFacotry.Create())
            {
                int PriceTrackEnable = db.ExecuteScalar<int>(@"SELECT  ISNULL(PriceTrackEnable,0) PriceTrackEnable FROM Bas_BType WHERE BID=@intBID", dbParameters);
                return PriceTrackEnable;
            }
        }

        /// <summary>
        /// Passes all nine values to GP_GetPTypePromoteInfo and returns its first row as an
        /// IHashObject. BillDate goes in as a string, so the procedure receives it in whatever form
        /// the caller supplied. The result is buffered, so the row is fully read before the context
        /// is disposed.
        /// </summary>
        public IHashObject GetPromotionPriceInfo(string BillDate, int SID, int BID, int DealBID, int VIPID, int PID, int KID, int UID, int EID)
        {
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@datBillDate", BillDate);
            dbParameters.Add("@intSID", SID);
            dbParameters.Add("@intBID", BID);
            dbParameters.Add("@intDealBID", DealBID);
            dbParameters.Add("@intVIPID", VIPID);
            dbParameters.Add("@intPID", PID);
            dbParameters.Add("@intKID", KID);
            dbParameters.Add("@intUID", UID);
            dbParameters.Add("@intEID", EID);
            using (DbContext db = _dbConnectionFacotry.Create())
            {
                IHashObject res = db.SelectFirstRow("GP_GetPTypePromoteInfo", dbParameters, null, commandType: System.Data.CommandType.StoredProcedure, buffered: true);
                return res;
            }
        }

        public string GetAllBuyPriceTypeList()
        {
            // These seven fixed price-type IDs are passed to PriceNameSetUtils. The names it
            // returns are joined into one string by CovertToString with a comma separator.
            int[] list = new int[7] { 1, 2, 3, 4, 5, 6, 17 };

            PriceNameSetUtils PriceNameUtils = new PriceNameSetUtils(_dbConnectionFacotry);
            List<PriceNameDto> BuyPriceNameList = PriceNameUtils.GetListData(list);
            return CovertToString(BuyPriceNameList, ",", false);
        }

        /// <summary>
        /// Returns one product's units for a bill. The main-unit column is chosen from the bill
        /// type: buyunitid for the purchase group, saleunitid for the sales group and stockunitid
        /// for the stock group. It also returns the product-level and main-unit entry codes and the
        /// auxiliary rates from V_PType_AuxiliaryUnits.
        /// </summary>
        public PtypeUnitsDto GetPtypeUnitInfo(int pid, BillType billType)
        {
            // {0} is replaced by the chosen unit column. Each STUFF(... FOR XML PATH('')) subquery
            // joins entry codes with ';' and then strips the leading separator, so codes A and B
            // come back as "A;B". PtypeCode takes the codes stored with UId -1, and MUnitCode
            // takes those stored against the main unit. The float-unit and auxiliary-view joins
            // are LEFT joins, so their columns are null when missing and the row is kept.
            string sql = @"SELECT
                                p.PID,p.typeId,p.ParId,p.IfUseGoodsNum,
                                (SELECT TOP 1 STUFF((SELECT ';'+EntryCode FROM dbo.Bas_PType_EntryCode
                                    WHERE PID=p.PID AND UId=-1
                                    FOR XML PATH('')),1,1,'')
                                ) AS PtypeCode,
                                p.BaseUnitId AS uid,
                                pu.FullName AS unit,
                                pua.UnitRate AS rate,
                                p.{0} AS muid,
                                pum.FullName AS munit,
                                puam.UnitRate AS munitrate,
                                (SELECT TOP 1 STUFF((SELECT ';'+EntryCode FROM dbo.Bas_PType_EntryCode
                                    WHERE PID=p.PID AND UId=p.{0}
                                    FOR XML PATH('')),1,1,'')
                                ) AS MUnitCode,
                                pun.FullName AS FloatUnit ,
                                p.FloatUID AS FloatUID ,
                                puan.UnitRate AS FloatUnitRate ,
                                VPA.auxrate1,
                                VPA.auxrate2,
                                VPA.auxrate3,
                                VPA.auxfullname1,
                                VPA.auxfullname2,
                                VPA.auxfullname3
                            FROM dbo.Bas_PType p
                            LEFT JOIN V_PType_AuxiliaryUnits VPA ON P.PID = VPA.PID
                            LEFT JOIN Bas_PType_Unit pun ON p.FloatUID = pun.UID
                            LEFT JOIN Bas_PType_Unit_Assist puan ON p.PID = puan.PID AND p.FloatUID = puan.UID
                            INNER JOIN Bas_PType_Unit pu ON p.BaseUnitId = pu.UID
                            INNER JOIN Bas_PType_Unit_Assist pua ON p.PID = pua.PID AND p.BaseUnitId = pua.UID
                            INNER JOIN Bas_PType_Unit pum ON p.{0} = pum.UID
                            INNER JOIN Bas_PType_Unit_Assist puam ON p.PID = puam.PID AND p.{0} = puam.UID
                            WHERE p.PID=@PID ";

            string sunit = string.Empty;
            // Checks the bill-type number against three fixed lists in order. The first list that
            // contains it decides the column. For example, bill type 17 falls in the third list
            // and gives stockunitid.
            int billTypeId = (int)billType;
            //采购类单据
            if (billTypeId == 34 || billTypeId == 161 || billTypeId == 6 || billTypeId == 144
                || billTypeId == 145 || billTypeId == 146 || billTypeId == 147 || billTypeId == 185
                || billTypeId == 204 || billTypeId == 301 || billTypeId == 126 || billTypeId == 163
                || billTypeId == 400 || billTypeId == 401 || billTypeId == 404 || billTypeId == 418)
            {
                sunit = "buyunitid";
            }
            //销售类单据
            else if (billTypeId == 11 || billTypeId == 160 || billTypeId == 45 || billTypeId == 140
                     || billTypeId == 141 || billTypeId == 142 || billTypeId == 143 || billTypeId == 305
                     || billTypeId == 184 || billTypeId == 300 || billTypeId == 139 || billTypeId == 162
                     || billTypeId == 215 || billTypeId == 402 || billTypeId == 403 || billTypeId == 405
                     || billTypeId == 313 || billTypeId == 12 || billTypeId == 46 || billTypeId == 419)
            {
                sunit = "saleunitid";
            }
            //库存类单据
            else if (billTypeId == 17 || billTypeId == 21 || billTypeId == 187 || billTypeId == 188
                     || billTypeId == 202 || billTypeId == 201 || billTypeId == 9 || billTypeId == 306
                     || billTypeId == 14 || billTypeId == 420)
            {
                sunit = "stockunitid";
            }
            else
            {
                // Any bill type outside the three lists uses the sales unit, the same as the sales
                // group.
                sunit = "saleunitid";
            }
            SqlDbParameters dbParameters = new SqlDbParameters();
            using (DbContext db = _dbConnectionFacotry.Create())
            {
                dbParameters.Add("@PID", pid);
                // The column name from the bill-type branches is pasted into the SQL text through
                // string.Format, so it can only come from the fixed names chosen above, never from
                // input. All four unit joins are INNER, so a product with no matching unit or
                // assist row gives no row. FirstOrDefault then returns null, and the method
                // returns null.
                PtypeUnitsDto res = db.Query<PtypeUnitsDto>(string.Format(sql, sunit), dbParameters, buffered: true).FirstOrDefault();
                if (res == null)
                    return null;
                //获取辅助计量单位
                res.CustomAssistantUnits = db.Query<TelriDor.Web.Models.Bill.Assistant>(@"SELECT  AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate FROM Bas_PType_AuxiliaryUnits AU
                                            INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID WHERE AU.PID= @PID ORDER BY AU.UnitRate", dbParameters, buffered: true).ToList();
                // CustomAssistantUnits is filled from the same @PID parameter set in ascending
                // UnitRate order. A product with no auxiliary units gets an empty list, not null.
                return res;
            }
        }

        /// <summary>
        /// Works like GetPtypeUnitInfo, but the caller names the main unit directly instead of it
        /// being derived from a bill type. It leaves out the entry-code columns and the
        /// auxiliary-rate view columns.
        /// </summary>
        public PtypeUnitsDto GetPtypeUnitInfoByMUID(int pid, int muid)
        {
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@PID", pid);
            dbParameters.Add("@MUID", muid);
            using (DbContext db = _dbConnectionFacotry.Create())
            {
                // The main unit is joined on the given @MUID and not on a product column, so any
                // unit ID can be asked for. An unknown MUID leaves munit and munitrate null rather
                // than dropping the row. If the product itself is missing, res is null and the
                // method returns null.
                PtypeUnitsDto res = db.Query<PtypeUnitsDto>(@"
                    SELECT
                        p.PID,p.typeId,p.ParId,p.IfUseGoodsNum,
                        p.BaseUnitId AS uid,
                        pu.FullName AS unit,
                        pua.UnitRate AS rate,
                        puam.UID AS muid,
                        pum.FullName AS munit,
                        puam.UnitRate AS munitrate,
                        pun.FullName AS FloatUnit ,
                        p.FloatUID AS FloatUID ,
                        puan.UnitRate AS FloatUnitRate
                    FROM dbo.Bas_PType p
                    LEFT JOIN Bas_PType_Unit pun ON p.FloatUID = pun.UID
                    LEFT JOIN Bas_PType_Unit_Assist puan ON p.PID = puan.PID AND p.FloatUID = puan.UID
                    INNER JOIN Bas_PType_Unit pu ON p.BaseUnitId = pu.UID
                    INNER JOIN Bas_PType_Unit_Assist pua ON p.PID = pua.PID AND p.BaseUnitId = pua.UID
                    LEFT JOIN Bas_PType_Unit pum ON pum.UId=@MUID
                    LEFT JOIN Bas_PType_Unit_Assist puam ON p.PID = puam.PID AND puam.UID=@MUID
                    WHERE p.PID=@PID", dbParameters, buffered: true).FirstOrDefault();
                if (res == null)
                    return null;
                //获取辅助计量单位
                res.CustomAssistantUnits = db.Query<TelriDor.Web.Models.Bill.Assistant>(@"SELECT  AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate FROM Bas_PType_AuxiliaryUnits AU
                                            INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID WHERE AU.PID= @PID ORDER BY AU.UnitRate", dbParameters, buffered: true).ToList();
                // The auxiliary-unit list is filled the same way as in GetPtypeUnitInfo, ordered
                // by UnitRate.
                return res;
            }
        }

        /// <summary>
        /// Returns unit data for many products with two queries in total, not two per product.
        /// Unlike GetPtypeUnitInfo, the main-unit joins here are LEFT joins, so a product whose
        /// bill-type unit column has no matching unit still comes back, with null muid, munit and
        /// munitrate.
        /// </summary>
        public List<PtypeUnitsDto> GetPtypeUnitInfoList(List<int> pidList, BillType billType)
        {
            string sql = @"SELECT
                                p.PID,p.typeId,p.ParId,p.IfUseGoodsNum,
                                p.BaseUnitId AS uid,
                                pu.FullName AS unit,
                                pua.UnitRate AS rate,
                                puam.UID AS muid,
                                pum.FullName AS munit,
                                puam.UnitRate AS munitrate,
                                pun.FullName AS FloatUnit ,
                                p.FloatUID AS FloatUID ,
                                puan.UnitRate AS FloatUnitRate
                            FROM dbo.Bas_PType p
                            LEFT JOIN Bas_PType_Unit pun ON p.FloatUID = pun.UID
                            LEFT JOIN Bas_PType_Unit_Assist puan ON p.PID = puan.PID AND p.FloatUID = puan.UID
                            INNER JOIN Bas_PType_Unit pu ON p.BaseUnitId = pu.UID
                            INNER JOIN Bas_PType_Unit_Assist pua ON p.PID = pua.PID AND p.BaseUnitId = pua.UID
                            LEFT JOIN Bas_PType_Unit pum ON p.{0} = pum.UID
                            LEFT JOIN Bas_PType_Unit_Assist puam ON p.PID = puam.PID AND p.{0} = puam.UID
                            INNER JOIN dbo.f_split(@PIDS,',') A ON p.PID=A.a ";
            string sunit = string.Empty;
            // The text returned by CheckBillTypeModel is put in front of "unitid" to form the
            // column name. A null or empty result falls back to saleunitid.
            string billTypeModel = CheckBillTypeModel(billType);

            if (!string.IsNullOrEmpty(billTypeModel))
            {
                sunit = billTypeModel + "unitid";
            }
            else
            {
                sunit = "saleunitid";
            }

            SqlDbParameters dbParameters = new SqlDbParameters();
            using (DbContext db = _dbConnectionFacotry.Create())
            {
                // The IDs are sent as one comma-separated string, so [5, 9] becomes "5,9".
                // dbo.f_split turns that string into rows whose column a is joined to PID. The
                // first query has no ORDER BY, so the order of the returned rows is left to the
                // database.
                string PIDS = string.Join(",", pidList);
                dbParameters.Add("@PIDS", PIDS);
                List<PtypeUnitsDto> res = db.Query<PtypeUnitsDto>(string.Format(sql, sunit), dbParameters, buffered: true).ToList();
                //获取辅助计量单位
                List<TelriDor.Web.Models.Bill.Assistant> asss = db.Query<TelriDor.Web.Models.Bill.Assistant>(@"
                        SELECT AU.PID,AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate
                        FROM Bas_PType_AuxiliaryUnits AU
                        INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID
                        INNER JOIN dbo.f_split(@PIDS,',') A ON AU.PID=A.a
                        ORDER BY AU.PID,AU.UnitRate", dbParameters, buffered: true).ToList();

                // Each product takes the auxiliary rows with its own PID. Where keeps the query
                // order, so each list stays sorted by UnitRate, and a product with no auxiliary
                // units gets an empty list. Every product scans the whole list, so the cost grows
                // with products times auxiliary rows.
                res.ForEach(ptypeUnit =>
                {
                    ptypeUnit.CustomAssistantUnits = asss.Where(ass => ass.PID == ptypeUnit.PID).ToList();
                });

                return res;
            }
        }

        /// <summary>
        /// Returns every row from Web_QueryConvertUnitPriceInfo for the query. Picking one unit's
        /// row by UID is left to callers such as GetPtypePrice.
        /// </summary>
        public List<PtypePriceDto> GetPtypePriceList(PtypePriceQueryParamsDto queryParam)
        {
            SqlDbParameters dbParameters = new SqlDbParameters();
            using (DbContext db = _dbConnectionFacotry.Create())
            {
                dbParameters.Add("@MUID", queryParam.MUID);
                dbParameters.Add("@PID", queryParam.PID);
                dbParameters.Add("@CID", queryParam.CID);
                dbParameters.Add("@SID", queryParam.SID);
                dbParameters.Add("@BID", queryParam.BID);
                dbParameters.Add("@DealBID", queryParam.DealBID);
                dbParameters.Add("@BillType", queryParam.BillType);
                dbParameters.Add("@KID", queryParam.KID);
                dbParameters.Add("@EID", queryParam.EID);
                dbParameters.Add("@BillDate", queryParam.BillDate);
                dbParameters.Add("@VipCardNo", queryParam.VipCardNo);
                dbParameters.Add("@InputPrice", queryParam.InputPrice);
                var res = db.Query<PtypePriceDto>("Web_QueryConvertUnitPriceInfo", dbParameters, buffered: true, commandType: System.Data.CommandType.StoredProcedure);
                return res.ToList();
            }
        }

        /// <summary>
        /// Runs the same procedure as GetPtypePriceList, but on the caller's context, which it does
        /// not dispose. Parameters are built fresh on each call, so the caller may keep reusing and
        /// changing one queryParam object between calls.
        /// </summary>
        public OutPtypePriceStockCargoAccountDto GetPtypePriceListFirstRow(PtypePriceQueryParamsDto queryParam, DbContext db, int billtype = 0)
        {
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@MUID", queryParam.MUID);
            dbParameters.Add("@PID", queryParam.PID);
            dbParameters.Add("@CID", queryParam.CID);
            dbParameters.Add("@SID", queryParam.SID);
            dbParameters.Add("@BID", queryParam.BID);
            dbParameters.Add("@DealBID", queryParam.DealBID);
            dbParameters.Add("@BillType", queryParam.BillType);
            dbParameters.Add("@KID", queryParam.KID);
            dbParameters.Add("@EID", queryParam.EID);
            dbParameters.Add("@BillDate", queryParam.BillDate);
            dbParameters.Add("@VipCardNo", queryParam.VipCardNo);
            dbParameters.Add("@InputPrice", queryParam.InputPrice);
            var res = db.Query<OutPtypePriceStockCargoAccountDto>("Web_QueryConvertUnitPriceInfo", dbParameters, buffered: true, commandType: System.Data.CommandType.StoredProcedure);

            // For bill types 57, 16 and 14 the returned row is matched on queryParam.UID. For
            // every other value, including the default 0, it is matched on MUID. If no row
            // matches, the method returns null.
            if (billtype == 57 || billtype == 16 || billtype == 14)
            {
                return res.ToList().Where(item => item.UID == queryParam.UID).FirstOrDefault();
            }
            else
            {
                return res.ToList().Where(item => item.UID == queryParam.MUID).FirstOrDefault();
            }
        }

        /// <summary>
        /// 获取商品货款明细价格（只含价格信息）
        /// </summary>
        /// <param name="queryParam"></param>
        /// <returns></returns>
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            // Keeps only the price row whose UID equals the requested main unit. When no row
            // matches, currPrice is null.
            var prices = this.GetPtypePriceList(queryParam);

            var currPrice = prices.Where(item => item.UID == queryParam.MUID).FirstOrDefault();

            // When PrePriceID is 20, DefaultPrice is replaced by the stock cost price for this
            // product and warehouse. That price is rounded to the digit count configured for buy
            // prices.
            if (queryParam.PrePriceID == 20)
            {
                currPrice.DefaultPrice = this.GetStockCostPrice(queryParam.PID, queryParam.KID, DigitConfigSetting.GetRountDigit(TelriDor.DigitType.BuyPrice));
            }

            return currPrice;
        }


        /// <summary>
        /// 批量获取商品计量单位信息
        /// </summary>
        /// <param name="list"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public List<OutPtypePriceStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> list, BillHeaderDto param, int billtype = 0)
        {

            using (DbContext db = _dbConnectionFacotry.Create())
            {
                List<OutPtypePriceStockCargoAccountDto> data = new List<OutPtypePriceStockCargoAccountDto>();


                // One query object is reused for every item. The header fields are set once here,
                // and the per-item fields are overwritten on each pass. param.BID must have a
                // value, because .Value is read from it.
                PtypePriceQueryParamsDto queryParams = new PtypePriceQueryParamsDto();
                queryParams.CID = param.CID;
                queryParams.SID = param.SID;
                queryParams.BID = param.BID.Value;
                queryParams.DealBID = param.DealBID;
                queryParams.BillType = param.BillType;
                queryParams.EID = param.EID;
                queryParams.VipCardNo = param.VipCardNo;
                queryParams.BillDate = param.BillDate;
                foreach (var item in list)
                {
                    queryParams.KID = item.KID;
                    queryParams.PID = item.PID;
                    queryParams.MUID = item.MUID;
                    queryParams.UID = item.UID;
                    queryParams.InputPrice = item.InputPrice;
                    // The bill type passed down to choose between UID and MUID matching is
                    // param.BillType.
                    var dto = GetPtypePriceListFirstRow(queryParams, db, billtype: (int)param.BillType);

                    // When no price row matches, an empty DTO is used instead, so every input item
                    // still yields an output row carrying at least its PID and item fields.
                    if (dto == null)
                        dto = new OutPtypePriceStockCargoAccountDto();

                    dto.PID = item.PID;

                    //添加ItemTypeid
                    dto.ItemTypeID = item.ItemTypeid;
                    //ItemId
                    dto.ItemId = 0;
                    //设置默认价格类型
                    dto.DefaultPriceSelect = param.DefaultPriceSelect;
                    //明细是否还用头部的机构
                    doSetPtypeRowKtypeInfo(dto, item, param.HeadKtype, param.bodyKtype, param.focusedRowKtype, param.BillType);//机构信息
                    // After the warehouse is set for this row, its warehouse and cargo are copied
                    // into param.bodyKtype. The next item's doSetPtypeRowKtypeInfo call therefore
                    // receives the previous row's values, which makes the loop order matter. After
                    // the loop, the caller's bodyKtype holds the last row's values.
                    param.bodyKtype.Kid = dto.KID;
                    param.bodyKtype.Kfullname = dto.KFullName;
                    param.bodyKtype.Cargoid = dto.CargoId;
                    param.bodyKtype.Cargofullname = dto.Cargofullname;
                    //设置默认价格
                    SetDefaultPrice(dto, param.DefaultPriceSelect);

                    data.Add(dto);
                }

                return data;
            }
        }
    }
}
