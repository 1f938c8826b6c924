/*
 * Serves bill-entry screens. It decides which salesperson and trading unit a product row inherits,
 * and reads print counts and bill codes from the database. It also reads receivable/payable
 * totals, default stock and cargo locations, and product shelf-life days, and checks whether any
 * promotion exists. It builds priced product rows from master data. Every database method except
 * the two row-resolution ones opens its own connection from _dbConnectionFacotry and disposes it
 * before returning. GetPtypeMainDataEntry writes each row's resolved values back into the body
 * objects of its BillHeaderDto, so later rows in the same call inherit them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Models;
using System.Data;
using DbType = System.Data.DbType;
using System.Data.SqlClient;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using Galbenia.Dependency;

namespace TelriDor.Web.BillPublicService.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        /// <summary>
        /// 获取商品交易备注及商品营业员信息
        /// </summary>
        /// <param name="ptypeRow">商品行当前数据</param>
        /// <param name="headWtype">单头营业员</param>
        /// <param name="bodyWtype">单身营业员</param>
        /// <param name="focusedRowWtype">焦点行营业员</param>
        /// <param name="BillType">单据类型</param>
        public WtypeDto GetSerialPtypeRowWtypeInfo(SerialPtypeDto ptypeRow, WtypeDto headWtype, WtypeDto bodyWtype, WtypeDto focusedRowWtype, BillType BillType, IDbContext db)
        {
            // Starts from a fresh WtypeDto, so a Product bill with no positive candidate WID
            // returns whatever defaults WtypeDto itself sets.
            var result = new WtypeDto();
            // Only Product bills walk the priority chain. Every other bill type simply takes the
            // header salesperson.
            if (BillType == Models.BillType.Product)
            {
                //表头有营业员时 设置单头营业员到单身
                if (focusedRowWtype.WID > 0)
                {
                    // Priority is focused row, then the row's assigned salesperson, then body,
                    // then head. Example: focused WID 0, AssignWID 7, body WID 3 gives 7. All four
                    // inputs are read in this branch, so each must be non-null.
                    result.WID = focusedRowWtype.WID;
                    result.WFullName = focusedRowWtype.WFullName;
                }
                else if (ptypeRow.AssignWID > 0)
                {
                    result.WID = ptypeRow.AssignWID;
                    result.WFullName = ptypeRow.AssignWFullName;
                }
                else if (bodyWtype.WID > 0)
                {
                    result.WID = bodyWtype.WID;
                    result.WFullName = bodyWtype.WFullName;
                }
                else if (headWtype.WID > 0)
                {
                    result.WID = headWtype.WID;
                    result.WFullName = headWtype.WFullName;
                }

                // Reached also when every candidate WID is zero or negative, leaving result unset.
                return result;
            }
            else
            {
                // Copied as-is even when the header WID is zero, so non-Product bills can return
                // an empty salesperson.
                result.WID = headWtype.WID;
                result.WFullName = headWtype.WFullName;
                return result;
            }
        }

        /// <summary>
        /// 获取商品交易备注及往来单位信息
        /// </summary>
        /// <param name="ptypeRow">商品行当前数据</param>
        /// <param name="headBtype">单头往来单位</param>
        /// <param name="bodyBtype">单身往来单位</param>
        /// <param name="focusedRowBtype">焦点行往来单位</param>
        /// <param name="BillType">单据类型</param>
        public BtypeInfoDto GetSerialPtypeRowBtypeInfo(SerialPtypeDto ptypeRow, BtypeInfoDto headBtype, BtypeInfoDto bodyBtype, BtypeInfoDto focusedRowBtype, BillType BillType, IDbContext db)
        {
            // The same pattern as the salesperson lookup above, applied to trading units keyed by
            // DealBID.
            var result = new BtypeInfoDto();

            // Only Product bills use the focused, assigned, body, head priority. Other bill types
            // take the header unit directly.
            if (BillType == Models.BillType.Product)
            {
                //表头有往来单位时 设置单头往来单位到单身
                if (focusedRowBtype.DealBID > 0)
                {
                    // Example: focused DealBID 0, AssignDealBID 0, body DealBID 12 gives 12 with
                    // the body name.
                    result.DealBID = focusedRowBtype.DealBID;
                    result.DealBName = focusedRowBtype.DealBName;
                }
                else if (ptypeRow.AssignDealBID > 0)
                {
                    result.DealBID = ptypeRow.AssignDealBID;
                    result.DealBName = ptypeRow.AssignDealBName;
                }
                else if (bodyBtype.DealBID > 0)
                {
                    result.DealBID = bodyBtype.DealBID;
                    result.DealBName = bodyBtype.DealBName;
                }
                else if (headBtype.DealBID > 0)
                {
                    result.DealBID = headBtype.DealBID;
                    result.DealBName = headBtype.DealBName;
                }

                // If no candidate has a positive DealBID, the new BtypeInfoDto is returned without
                // changes.
                return result;
            }
            else
            {
                // headBtype must be non-null here, since it is dereferenced without a check.
                result.DealBID = headBtype.DealBID;
                result.DealBName = headBtype.DealBName;
                return result;
            }
        }

        /// <summary>
        /// 获取单据打印信息
        /// </summary>
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            // Both BillType and BillNumberID must be at least 1 before any query runs. Otherwise
            // the input is returned untouched.
            if (billAssist.BillType >= 1 && billAssist.BillNumberID >= 1)
            {
                using (var db = _dbConnectionFacotry.Create())
                {
                    #region 指定打印模式，获取打印次数。

                    var sqlD = new SqlDbParameters();
                    sqlD.Add("@billtype", billAssist.BillType);
                    sqlD.Add("@billnumberid", billAssist.BillNumberID);
                    sqlD.Add("@PrintType", billAssist.PrintType);
                    // Counts are summed only over records with the same bill type, bill number and
                    // print type. SUM over no matching rows still yields one row holding NULL,
                    // which is why pintcount is checked below.
                    var SumPrintCount = db.Query("SELECT SUM(PrintCount) pintcount FROM dbo.Bill_PrintRecord WHERE BillType=@billtype AND BillNumberId=@billnumberid and PrintType = @PrintType", sqlD).FirstOrDefault();
                    if (SumPrintCount != null && SumPrintCount.pintcount != null)
                    {
                        // When there are no print records, PrintCount keeps the value the caller
                        // passed in.
                        billAssist.PrintCount = (int)SumPrintCount.pintcount;

                    }

                    #endregion 指定打印模式，获取打印次数。
                }
            }
            // The same instance that came in is returned, mutated in place.
            return billAssist;
        }

        /// <summary>
        /// Runs the stored procedure Gp_QueryBill_SaleSourceBillRefer with bill type, trading unit,
        /// product and serial. The procedure's result replaces the empty DataTable created first.
        /// </summary>
        public DataTable LoadBackBillRefer(int billtype, int dealbid, int pid, string serial)
        {
            var dt = new DataTable();
            using (var db = _dbConnectionFacotry.Create())
            {
                var sqlD = new SqlDbParameters();
                sqlD.Add("@billtype", billtype);
                sqlD.Add("@dealbid", dealbid);
                sqlD.Add("@pid", pid);
                sqlD.Add("@serial", serial);
                dt = db.QueryDataTable("Gp_QueryBill_SaleSourceBillRefer", sqlD, null, null, commandType: CommandType.StoredProcedure);
            }
            return dt;
        }

        /// <summary>
        /// 获取往来单位应付应收信息
        /// </summary>
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            // isnull turns missing amounts into zero before summing. aparbalance is AP − AR +
            // PreAR − PreAP, and arapbalance is its negation. Example: AR 100, PreAR 20, AP 30,
            // PreAP 0 gives arapbalance 50 and aparbalance −50. The N-prefixed columns repeat the
            // same sums.
            var balantsql = @" select
                                sum(isnull(artotal,0)) as artotal,
                                sum(isnull(preartotal,0)) as preartotal,
                                sum(isnull(aptotal,0)) as aptotal,
                                sum(isnull(preaptotal,0)) as preaptotal
                                ,sum(isnull(APTotal,0)-isnull(ARTotal,0)+isnull(PreARTotal,0)-isnull(PreAPTotal,0))  as aparbalance
                                ,sum(isnull(artotal,0)-isnull(PreARTotal,0)-(isnull(aptotal,0)-isnull(PreAPTotal,0)))  as arapbalance
                                ,sum(isnull(artotal,0)) as nartotal
                                ,sum(isnull(preartotal,0)) as npreartotal,
                                sum(isnull(aptotal,0)) as naptotal,
                                sum(isnull(preaptotal,0)) as npreaptotal
                                ,sum(isnull(APTotal,0)-isnull(ARTotal,0)+isnull(PreARTotal,0)-isnull(PreAPTotal,0))  as naparbalance
                                ,sum(isnull(artotal,0)-isnull(PreARTotal,0)-(isnull(aptotal,0)-isnull(PreAPTotal,0)))  as narapbalance";
            // Filtering on one bid and grouping by bid yields at most one row, and none when the
            // unit has no totals for that sid.
            balantsql += " from MAIN_btype_araptotal where bid=@bid and sid=@sid group by bid";

            YSYFTotalDto temparear = null;
            using (var db = _dbConnectionFacotry.Create())
            {
                // Only @bid and @sid appear in the SQL, so the result depends on those two values.
                temparear = db.Query<YSYFTotalDto>(balantsql, new { bid = bid, sid = sid, cid = cid }).FirstOrDefault();
            }
            // The credit check runs only when a totals row exists.
            if (temparear != null)
            {
                //计算本次应收应付是否超过信用额度。
                temparear.IsArapOverCredit = JudgeCredit(bid, sid);
            }
            else
            {
                // No totals row means every amount is reported as zero and the unit counts as not
                // over credit.
                temparear = new YSYFTotalDto();
                temparear.ARTotal = 0;
                temparear.APTotal = 0;
                temparear.PreARTotal = 0;
                temparear.PreAPTotal = 0;
                temparear.ArapBalance = 0;
                temparear.AparBalance = 0;
                temparear.NARTotal = 0;
                temparear.NAPTotal = 0;
                temparear.NPreARTotal = 0;
                temparear.NPreAPTotal = 0;
                temparear.NArapBalance = 0;
                temparear.NAparBalance = 0;
                temparear.IsArapOverCredit = false;
            }
            return temparear;

        }

        /// <summary>
        /// The optional name arguments default to empty strings and are passed straight to the
        /// stored procedure, which also receives needUpdateCodeSeed.
        /// </summary>
        public string GetBillCode(int billType, string szMonth, string szDay, string billdate, string szBillFlag, int sid, long billNumberId, string dfullname, string markerName = "", string dealBFullName = "", string WFullName = "", bool needUpdateCodeSeed = false)
        {
            var outputResult = string.Empty;
            var parameters = new SqlDbParameters();
            // @BCode is an output parameter. The procedure writes the generated code into it, and
            // it starts as an empty string.
            parameters.Add("@BCode", string.Empty, DbType.String, direction: ParameterDirection.Output);
            parameters.Add("@BType", billType);
            parameters.Add("@Month", szMonth);
            parameters.Add("@Day", szDay);
            parameters.Add("@BillDate", billdate);
            parameters.Add("@BillFlag", szBillFlag);
            parameters.Add("@sid", sid);
            parameters.Add("@DFullName", dfullname);
            parameters.Add("@CEFullName", markerName);
            parameters.Add("@DealBFullName", dealBFullName);
            parameters.Add("@WFullName", WFullName);
            parameters.Add("@BillNumberId", billNumberId);
            parameters.Add("@needUpdateCodeSeed", needUpdateCodeSeed);
            using (var db = _dbConnectionFacotry.Create())
            {
                // The call is made only to run the procedure. Its rows are not used, and the code
                // comes back through @BCode.
                db.Query("Gp_GetBillCode", parameters, null, true, null, CommandType.StoredProcedure);

                // Read after the command has run, because output parameter values are filled only
                // when execution completes.
                outputResult = parameters.Get<string>("@BCode");
                return outputResult;
            }
        }

        /// <summary>
        /// 获取默认的仓位信息
        /// </summary>
        public CargoStockDto GetDefaultCargo(int kid)
        {
            // Looks up the cargo location flagged IsDefault=1 for stock kid. Returns null when
            // that stock has none.
            string sqlgetcargoid = "SELECT fullname as cargofullname,cargoid FROM Bas_cargotype WHERE  Kid = @kid "
                                   + " AND  IsDefault=1 ";
            using (var db = _dbConnectionFacotry.Create())
            {
                var curCargo = db.Query<CargoStockDto>(sqlgetcargoid, new { kid = kid }).FirstOrDefault();
                return curCargo;
            }
        }

        /// <summary>
        /// 查询默认库和默认仓位
        /// </summary>
        public CargoStockDto GetStockAndDefaultCargo(int kid)
        {
            // The inner join returns nothing for a stock that does not exist or has no default
            // cargo, so the method then returns null. If several cargos are flagged default, TOP 1
            // keeps one of them.
            var sql = @"SELECT TOP 1 k.KID
		                        ,k.FullName as kfullname
		                        ,c.CargoID
		                        ,c.FullName as CargoFullName
                                FROM Bas_Stock k
                                 INNER JOIN Bas_CargoType c ON k.KID = c.KID AND c.IsDefault = 1
                            WHERE k.KID = @kid;";
            using (var db = _dbConnectionFacotry.Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@kid", kid);

                return db.Query<CargoStockDto>(sql, parameters).FirstOrDefault();
            }
        }

        /// <summary>
        /// 获取商品可用期天数
        /// </summary>
        public int GetPtypeUsefullifeday(int pid)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                var sqlD = new SqlDbParameters();
                sqlD.Add("@pid", pid);
                // SelectFirstRow yields null when no product has this PID, and the method then
                // falls through to 0.
                var obj = db.SelectFirstRow(@"SELECT UsefulLifeDay FROM Bas_PType WHERE PID=@PID", sqlD);
                if (obj != null)
                    return obj.GetValue<int>("usefullifeday");


            }
            // 0 is also what callers get for an unknown PID.
            return 0;
        }

        /// <summary>
        /// 获取商品默认仓位
        /// </summary>
        public List<GoodsNumberDto> GetCargoList()
        {
            var sql = string.Empty;
            var obj = new List<GoodsNumberDto>();
            using (var db = _dbConnectionFacotry.Create())
            {
                // For each product, stock and batch (GoodsNumber, ProduceDate, ValidDate), keeps
                // the cargo rows holding the largest quantity. Example: a batch with 5 in cargo A
                // and 9 in cargo B yields B. A tie yields both. Batches with NULL dates never
                // match the equality join and are left out.
                sql = @"select mg.CargoID,t2.FullName,mg.PID,mg.KID,mg.GoodsNumber,mg.ProduceDate,mg.ValidDate from Main_GoodsStocks_Qty mg 
                            inner join (
                                select  PID,KID,GoodsNumber,ProduceDate,ValidDate,MAX(Qty) as qty from Main_GoodsStocks_Qty 
                                group by PID,KID,GoodsNumber,ProduceDate,ValidDate
                            )t1 on mg.PID = t1.PID and mg.KID = t1.KID and mg.GoodsNumber = t1.GoodsNumber and mg.ProduceDate = t1.ProduceDate 
                            and mg.ValidDate = t1.ValidDate and mg.Qty = t1.qty 
                            inner join Bas_CargoType t2 on mg.CargoID = t2.CargoID;";

                // The list spans every product and stock, with no filter.
                obj = db.Query<GoodsNumberDto>(sql).ToList();

            }
            return obj;

        }

        /// <summary>
        /// 获取客户库是否存在促销单
        /// </summary>
        public bool GetExistPromotionData()
        {
            // Takes at most one ID from each of the three promotion tables. UNION removes
            // duplicates, so between 0 and 3 rows come back.
            var strsql = @"
                        select top 1 ID from Bas_PromotionIndex_BargainPrice
                        union
                        select top 1 ID from Bas_PromotionIndex_Discount
                        union
                        select top 1 ID from Bas_PromotionIndex_CutOff;";
            using (var db = _dbConnectionFacotry.Create())
            {
                // Any row from any of the three tables is enough to report true.
                var data = db.Query<int>(strsql).Count();
                if (data > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 从商品主档初始化商品信息
        /// </summary>
        /// <param name="list"></param>
        /// <param name="param"></param>
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> list, BillHeaderDto param)
        {
            //从商品主档初始化的商品，需要做批量价格查询
            PtypePriceQueryParamsDto paramsForGetPtypePrice = new PtypePriceQueryParamsDto()
            {
                SID = param.SID,
                DealBID = param.DealBID,
                BID = param.BID.Value,
                CID = param.CID,
                BillType = param.BillType,
                EID = param.EID,
                BillDate = param.BillDate,
                VipCardNo = param.VipCardNo
            };
            // The price query parameters built above read param.BID.Value, so BID must be set on
            // the header. One connection then serves the whole batch.
            using (var db = _dbConnectionFacotry.Create())
            {
                // One query entry per input row, carrying stock, product, unit and entered price,
                // so that prices are fetched in a single batch call.
                List<PtypePriceQueryParamsDtoBatch> queryList = new List<PtypePriceQueryParamsDtoBatch>();
                foreach (var ptype in list)
                {
                    var ptypeBack = new PtypePriceQueryParamsDtoBatch();
                    ptypeBack.KID = ptype.KID;
                    ptypeBack.PID = ptype.PID;
                    ptypeBack.MUID = ptype.MUID;
                    ptypeBack.InputPrice = ptype.InputPrice;
                    queryList.Add(ptypeBack);
                }

                var entities = GetPtypePriceListFirstRowBatch(queryList, paramsForGetPtypePrice, db);
                var retlist = new List<OutPtypeStockCargoAccountDto>();
                foreach (var ptype in list)
                {
                    try
                    {
                        // Matches the priced entity by unit, product and entered price. With no
                        // match, obj is null, the next line throws, and the catch below drops that
                        // input row. Inputs sharing all three keys resolve to the same object.
                        var obj = entities.Where(item => item.UID == ptype.MUID && item.PID == ptype.PID && item.InputPrice == ptype.InputPrice).FirstOrDefault();
                        //重新赋回入参PID，服务端返回值大写PID无法转驼峰设置PID。
                        obj.PID = ptype.PID;

                        // The item identifiers come from the input row, not from the priced
                        // entity.
                        obj.ItemTypeID = ptype.ItemTypeid;
                        obj.ItemId = ptype.ItemId;

                        //商品行营业员业务交易备注
                        doSetPtypeRowKtypeInfo(obj, ptype, param.HeadKtype, param.bodyKtype, param.focusedRowKtype, param.BillType);
                        // Stock and salesperson are resolved before the header trading unit is
                        // applied and before the body objects are refreshed below.
                        doSetPtypeRowWtypeInfo(obj, ptype, param.HeadWtype, param.bodyWtype, param.focusedRowWtype, param.BillType);
                        // When a header trading unit is given, it is applied to every row,
                        // whatever each row had.
                        if (param.HeadBtype != null)
                        {
                            obj.DealBID = param.HeadBtype.DealBID;
                            obj.DealBName = param.HeadBtype.DealBName;
                        }

                        obj.IsProduct = ptype.IsProduct;
                        // Writing this row's stock, cargo, salesperson and trading unit back into
                        // the body objects means the next row in the loop sees them as its body
                        // values.
                        if (param.bodyKtype != null)
                        {
                            param.bodyKtype.Kid = obj.KID;
                            param.bodyKtype.Kfullname = obj.KFullName;
                            param.bodyKtype.Cargoid = obj.CargoId;
                            param.bodyKtype.Cargofullname = obj.Cargofullname;
                        }
                        if (param.bodyWtype != null)
                        {
                            param.bodyWtype.WID = obj.WID;
                            param.bodyWtype.WFullName = obj.WFullName;
                        }
                        if (param.bodyBtype != null)
                        {
                            param.bodyBtype.DealBID = obj.DealBID;
                            param.bodyBtype.DealBName = obj.DealBName;
                        }
                        //单价选择。
                        SetDefaultPrice(obj, param.DefaultPriceSelect, param.BillType);
                        // Only rows that passed every step without an exception reach the result.
                        retlist.Add(obj);
                    }
                    catch (Exception ex)
                    {
                        #region  可能存在BUG,商品重复导致遍历异常
                        // The message is captured and discarded. Nothing is rethrown, and the loop
                        // moves on to the next input row.
                        var str = ex.Message;
                        #endregion
                    }
                }
                //批量设置仓位
                doSetPtypeRowCargoInfoBatch(retlist, param.BillType);
                // Cargo locations are set for all collected rows in one call after the loop.
                // Result order follows input order, minus any dropped rows.
                return retlist;
            }
        }
    }
}
