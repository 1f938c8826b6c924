/*
 * Resolves price, cargo-location, stock-quantity, ledger-balance and bill-navigation data for bill
 * entry by running stored procedures and SQL against the bill database. Some methods take the
 * caller's IDbContext, so they run on that connection. The rest open their own connection from
 * _dbConnectionFacotry and dispose it before returning. The stock-quantity methods fill lists of
 * PtypeStockDto according to the UserConfigSetting flags PtypeAccountqty and PtypeVirtualStock.
 * The batch variant packs its rows into DataTables and sends them as table parameters, so each
 * procedure is called once instead of once per item.
 */
namespace TelriDor.Web.BillPublicService.Common
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Galbenia;
    using Galbenia.Dependency;
    using Galbenia.Web.Script;
    using Config;
    using DbConnection;
    using Dto;
    using Models;
    using JalviTec.ORM;

    public partial class PublicAppService: IPublicAppService, ITransientDependency
    {
        /// <summary>
        /// 查询转单价信息
        /// </summary>
        /// <param name="queryParam"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public OutPtypeStockCargoAccountDto GetPtypePriceListFirstRow(PtypePriceQueryParamsDto queryParam, IDbContext db)
        {
            // Every field of the query object goes to the procedure as a scalar parameter,
            // including MUID, which is also used below to pick the returned row.
            var sqlParam = new SqlDbParameters();
            sqlParam.Add("@MUID", queryParam.MUID);//露出指定数据
            sqlParam.Add("@PID", queryParam.PID);//货品id
            sqlParam.Add("@CID", queryParam.CID);//客户id
            sqlParam.Add("@SID", queryParam.SID);//仓库id
            sqlParam.Add("@BID", queryParam.BID);//往来单位id
            sqlParam.Add("@DealBID", queryParam.DealBID);//业务员id
            sqlParam.Add("@BillType", queryParam.BillType);//单据类型
            sqlParam.Add("@KID", queryParam.KID);//机构id
            sqlParam.Add("@EID", queryParam.EID);//操作员id
            sqlParam.Add("@BillDate", queryParam.BillDate);//单据日期
            sqlParam.Add("@VipCardNo", queryParam.VipCardNo);//会员卡号
            sqlParam.Add("@InputPrice", queryParam.InputPrice);//单价或是折扣
            // ToList reads every row the procedure returns, then Where keeps only rows whose UID
            // equals MUID. If none match, FirstOrDefault returns null, so callers must handle a
            // null result.
            var dataResult = db.Query<OutPtypeStockCargoAccountDto>("Web_QueryConvertUnitPriceInfo", sqlParam,
                commandType: CommandType.StoredProcedure).ToList().Where(item => item.UID == queryParam.MUID);
            return dataResult.FirstOrDefault();
        }

        /// <summary>
        /// 查询转单价信息批量[用于列表]
        /// </summary>
        /// <param name="list"></param>
        /// <param name="queryParam"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public List<OutPtypeStockCargoAccountDto> GetPtypePriceListFirstRowBatch(List<PtypePriceQueryParamsDtoBatch> list, PtypePriceQueryParamsDto queryParam, IDbContext db)
        {
            // Unlike the single-row method, MUID, KID and InputPrice are not sent as scalars here;
            // per-line values reach the procedure only through the @PTypeList table.
            SqlDbParameters sqlParam = new SqlDbParameters();
            sqlParam.Add("@CID", queryParam.CID);//客户id
            sqlParam.Add("@SID", queryParam.SID);//仓库id
            sqlParam.Add("@BID", queryParam.BID);//往来单位id
            sqlParam.Add("@DealBID", queryParam.DealBID);//业务员id
            sqlParam.Add("@BillType", queryParam.BillType);//单据类型
            sqlParam.Add("@EID", queryParam.EID);//操作员id
            sqlParam.Add("@BillDate", queryParam.BillDate);//单据日期
            sqlParam.Add("@VipCardNo", queryParam.VipCardNo);//会员卡号
            // The list becomes a DataTable sent as the "UnitPriceInfoDto" table type, so the
            // columns ToDataTable produces from PtypePriceQueryParamsDtoBatch have to fit that
            // type.
            sqlParam.Add("@PTypeList", list.ToDataTable(), "UnitPriceInfoDto");//货品id

            // All returned rows are passed back unfiltered and unpaired with the input list, so
            // callers must match rows to their lines by the keys in each row.
            var dataResult = db.Query<OutPtypeStockCargoAccountDto>("Web_QueryConvertUnitPriceInfoBatch", sqlParam, commandType: CommandType.StoredProcedure).ToList();

            return dataResult;
        }

        /// <summary>
        /// 单据是否生成凭证检验
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="BillType"></param>
        /// <returns></returns>
        public long CkeackBillIfMonthProc(long BillNumberID, int BillType) {
            // The inner join keeps only import-cost rows whose MonthProcID exists in
            // Main_ListTable, and ISNULL turns a null voucher id into 0.
            var sql = "SELECT TOP 1 ISNULL(CredenceBillNumberID,0) AS CredenceBillNumberID " +
                      "FROM Main_MonthProc_ImportCost A " +
                      "INNER JOIN Main_ListTable B ON A.MonthProcID=B.MonthProcID WHERE A.BillNumberId=@BillNumberID " +
                      "AND A.BillType=@BillType";
            var param = new SqlDbParameters();
            param.Add("@BillNumberID", BillNumberID);
            param.Add("@BillType", BillType);
            // Opens its own connection instead of taking a caller's context; it is disposed when
            // the using block ends.
            using (var db = _dbConnectionFacotry.Create())
            {
                var result = db.SelectFirstRow(sql, param);
                // Returns 0 when no row matches, the same value ISNULL gives a matched row with no
                // voucher id, so 0 means "no voucher" in both cases.
                if (result == null || !result.ContainsKey("credencebillnumberid"))
                {
                    return 0;
                }
                // The column is read as int and widened to the long return type.
                return result.GetValue<int>("credencebillnumberid");
            }
        }

        /// <summary>
        /// 查看当前还存在的上下单据
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="billNumberID"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public DataTable GetLastOrNextBillInfo(BillType billtype, long billNumberID, int flag, bool IsIni)
        {
            // This empty table is only the fallback; on success it is replaced by the procedure's
            // result.
            var result = new DataTable();
            using (var db = _dbConnectionFacotry.Create())
            {
                var sqlParam = new SqlDbParameters();
                // The operator id comes from the session and the three permission settings come
                // from LimitSetting; flag and IsIni are passed through unchanged.
                sqlParam.Add("@OperatorID", SessionManager.EID);
                sqlParam.Add("@billtype", billtype);
                sqlParam.Add("@billnumberid", billNumberID);
                sqlParam.Add("@flag", flag);
                sqlParam.Add("@isini", IsIni);
                sqlParam.Add("@queryotherbill", LimitSetting.LIMIT_OTHER_BILL_PROGRESS_VIEW);
                sqlParam.Add("@queryotherdraftbill", LimitSetting.LIMIT_OTHER_DRAFT_BILL_VIEW);
                sqlParam.Add("@queryotherinvoicebill", LimitSetting.LIMIT_ALLOWSEE_THIERINVOICE);
                result = db.QueryDataTable("GP_GetLastOrNextBillInfo", sqlParam, null, null, CommandType.StoredProcedure);
            }
            return result;
        }

        /// <summary>
        /// 获取暂习科目的信息
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                // Parameters go as an anonymous object with lowercase names instead of
                // SqlDbParameters; FirstOrDefault yields null when the procedure returns no rows.
                var result = db.Query<ACBillAtypeDto>("Web_GetAtype", new {billtype = billType, sid = sid, eid = SessionManager.EID},
                    commandType: CommandType.StoredProcedure).FirstOrDefault();
                return result;
            }
        }

        /// <summary>
        /// 获取发票种类
        /// </summary>
        /// <returns></returns>
        public List<InvoiceModeDto> GetInvoiceMode()
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                // Reads every row of Sys_InvoiceMode with no filter or ORDER BY; _ID is aliased to
                // InvoiceMode so it binds to that DTO property.
                var result = db.Query<InvoiceModeDto>(@"SELECT  [_ID] as InvoiceMode,
                                                        FullName,
                                                        Tax,
                                                        ShowOrder,
                                                        IsDefault FROM Sys_InvoiceMode");
                return result.ToList();
            }
        }

        /// <summary>
        /// 获取应收应付余额
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="sid"></param>
        /// <param name="cid"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        public YSYFTotalDto GetBtypeNArapInfo(int bid, int sid,int cid, int billType)
        {
            // aparbalance is AP - AR + PreAR - PreAP and arapbalance is (AR - PreAR) - (AP -
            // PreAP), so each is the other negated. For example, AR 500, PreAR 100, AP 200 and
            // PreAP 50 give arapbalance 250 and aparbalance -250; the n-prefixed columns use the
            // same formulas.
            var sql = @"  select TOP 1 isnull(nARTotal,0) as nartotal,
                                isnull(npreartotal,0) as npreartotal,
                                isnull(naptotal,0) as naptotal,
                                isnull(npreaptotal,0) as npreaptotal,
                                isnull(ARTotal,0) as artotal,
                                isnull(preartotal,0) as preartotal,
                                isnull(aptotal,0) as aptotal,
                                isnull(preaptotal,0) as preaptotal
                                ,(isnull(APTotal,0)-isnull(ARTotal,0)+isnull(PreARTotal,0)-isnull(PreAPTotal,0))  as aparbalance
                                ,(isnull(artotal,0)-isnull(PreARTotal,0)-(isnull(aptotal,0)-isnull(PreAPTotal,0)))  as arapbalance
                                ,(isnull(nAPTotal,0)-isnull(nARTotal,0)+isnull(nPreARTotal,0)-isnull(nPreAPTotal,0))  as naparbalance
                                ,(isnull(nartotal,0)-isnull(nPreARTotal,0)-(isnull(naptotal,0)-isnull(nPreAPTotal,0)))  as narapbalance ";
            // The row is chosen by the bid, sid and cid combination, and TOP 1 limits the result
            // to one row.
            sql += " from MAIN_btype_araptotal where bid=@bid and sid=@sid   and cid=@cid ";

            YSYFTotalDto result = null;
            using (var db = _dbConnectionFacotry.Create())
            {
                var sqlParam = new SqlDbParameters();
                sqlParam.Add("@bid", bid);
                sqlParam.Add("@sid", sid);
                sqlParam.Add("@cid", cid);
                // The connection is disposed before the credit check below, so JudgeCredit runs
                // after this query's connection has closed.
                result = db.Query<YSYFTotalDto>(sql, sqlParam).FirstOrDefault();
            }
            // The credit flag is computed only when a balance row exists; with no row, every total
            // and balance is set to 0 and the flag is false.
            if (result != null)
            {
                result.IsArapOverCredit = JudgeCredit(bid, sid);
            }
            else
            {
                result = new YSYFTotalDto();
                result.ARTotal = 0;
                result.APTotal = 0;
                result.PreARTotal = 0;
                result.PreAPTotal = 0;
                result.ArapBalance = 0;
                result.AparBalance = 0;
                result.NARTotal = 0;
                result.NAPTotal = 0;
                result.NPreARTotal = 0;
                result.NPreAPTotal = 0;
                result.NArapBalance = 0;
                result.NAparBalance = 0;
                result.IsArapOverCredit = false;
            }
            return result;
        }

        /// <summary>
        /// For each requested line, picks one cargo location and returns it with the line's PID,
        /// ItemId and BillType, all on a single connection shared by every lookup.
        /// </summary>
        public List<OutBatchGetGoodsOnlyCargoDto> BatchGetGoodsOnlyCargo(List<BatchGetGoodsOnlyCargoDto> dtos)
        {
            var outResult = new List<OutBatchGetGoodsOnlyCargoDto>();
            using (var db = _dbConnectionFacotry.Create())
                foreach (var item in dtos)
                {
                    // Skips a request when an earlier output has the same Kid, ItemId, BillType
                    // and PID. The Kid stored in outputs comes from the resolved cargo record, so
                    // a duplicate is skipped only when that Kid equals item.KID.
                    if (outResult.Any(a => a.Kid == item.KID && a.ItemId == item.ItemId && a.BillType == item.BillType && a.PID == item.PID))
                    {
                        continue;
                    }
                    var oneResult = new CargoStockDto();
                    // With cargo-space management off, every line gets the default cargo of its
                    // KID, and no stock is looked at.
                    if (!UserConfigSetting.mngcargospace)
                    {
                        oneResult = GetDefaultCargo(item.KID, db);//老模式获取机构下的默认货位
                    }
                    else
                    {
                        // Lists locations holding nonzero stock of this PID under this KID,
                        // grouped so each cargo appears once; the query fills only CargoID and
                        // CargoFullName.
                        var sql = @"SELECT a.cargoid,b.fullname as cargofullname FROM Main_goodsstocks_qty a inner join Bas_cargotype b on a.cargoid=b.cargoid WHERE a.Qty <>0 AND a.PID = @pid AND a.KID = @kid";
                        var param = new SqlDbParameters();
                        param.Add("@pid", item.PID);
                        param.Add("@kid", item.KID);
                        // A positive ItemId narrows the stock to that item; zero or a negative
                        // value ignores ItemId.
                        if (item.ItemId > 0)
                        {
                            param.Add("@itemid", item.ItemId);
                            sql = sql + " AND a.ItemID = @itemid GROUP BY a.CargoID,b.fullname";
                        }
                        else
                        {
                            sql = sql + " GROUP BY a.CargoID,b.fullname";
                        }
                        List<CargoStockDto> rows = null;
                        rows = db.Query<CargoStockDto>(sql, param).ToList();
                        // Only a single location with stock is used directly. With none, or with
                        // two or more, the line falls back to the configured defaults below.
                        if (rows != null && rows.Count() == 1)
                        {
                            oneResult = rows.FirstOrDefault();
                        }
                        else
                        {
                            // Falls back to the default cargo configured for the PID and bill
                            // type, and then to the KID's default cargo when that returns null.
                            oneResult = GetPtypeDefaultCargo(item.PID, item.BillType, db, item.KID);//单据保存货位默认取ptype，订单发出货位，物品档案货位，机构货位
                            if (oneResult == null) oneResult = GetDefaultCargo(item.KID, db);//单据保存货位默认取ptype，订单发出货位，物品档案货位，机构货位
                        }
                    }
                    // PID, ItemId and BillType are copied from the request; Kid, Kfullname,
                    // CargoID and CargoFullName come from whichever record the steps above
                    // selected.
                    var result = new OutBatchGetGoodsOnlyCargoDto
                    {
                        PID = item.PID,
                        ItemId=item.ItemId,
                        BillType = item.BillType,
                        Kid = oneResult.Kid,
                        Kfullname = oneResult.Kfullname,
                        CargoID = oneResult.CargoID,
                        CargoFullName =  oneResult.CargoFullName
                    };
                    outResult.Add(result);
                }
            return outResult;
        }

        /// <summary>
        /// 批量获取经营总数量与虚拟经营总数量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public List<PtypeStockDto> BacthMultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList, IDbContext db)
        {
            // A null list becomes empty, and an empty list is returned at once with no database
            // call.
            ptypeList = ptypeList ?? new List<PtypeStockDto>();
            if (ptypeList.Count <= 0) return ptypeList;
            var tbGoodesTable = new DataTable();
            // These columns are added without a type, so they are string columns; their names and
            // order form the rows sent to Web_GetBacthGoodsStocksQTY.
            string[] strCol = { "KeyID", "PID", "KID", "ItemID", "CargoID", "IfUseCargo", "GoodsCostPrice", "GoodsNumber", "producedate", "validdate", "stockqtyenddate", "baseunitid", "MUID", "isSelectedGoodsNo" };
            for (var i = 0; i < strCol.Length; i++)
            {
                tbGoodesTable.Columns.Add(strCol[i]);
            }
            var tbVirtualTable = new DataTable();
            // Column layout of the table sent to Gp_GetBacthVirtualStockByConfig.
            string[] strVirtualCol = { "KeyID", "PID", "KID", "GoodsCostPrice", "GoodsNumber", "producedate", "validdate", "ItemID", "CargoID" };
            for (var i = 0; i < strVirtualCol.Length; i++)
            {
                tbVirtualTable.Columns.Add(strVirtualCol[i]);
            }
            // Each item is offered to a helper for each enabled flag, and the helper writes that
            // item's data into the table it is given.
            foreach (var item in ptypeList)
            {
                if (UserConfigSetting.PtypeVirtualStock)
                {
                    GetBacthVirtrualStockQty(tbVirtualTable, item);
                }
                if (UserConfigSetting.PtypeAccountqty)
                {
                    CheckGoodsStocksQTY(item, tbGoodesTable);
                }
            }
            // With both flags on and both tables filled, ptypeList is replaced by the goods
            // procedure's rows, and virtual quantities are then attached to those rows by keyID.
            if (UserConfigSetting.PtypeAccountqty && UserConfigSetting.PtypeVirtualStock && tbGoodesTable.Rows.Count > 0 && tbVirtualTable.Rows.Count > 0)
            {
                var p = new SqlDbParameters();
                p.Add("@TB_GoodsTable", tbGoodesTable);
                ptypeList = db.Query<PtypeStockDto>("Web_GetBacthGoodsStocksQTY", p, commandType: CommandType.StoredProcedure).ToList();//方法与单据经营库存方式一致
                //获取经营总数量
                var p2 = new SqlDbParameters();
                p2.Add("@TB_VirtrualTable", tbVirtualTable);
                // ToLookup groups the virtual rows by keyID; a missing key yields an empty
                // sequence, so FirstOrDefault is null and the item keeps 0.
                var listVirtrual = db.Query<PtypeStockDto>("Gp_GetBacthVirtualStockByConfig", p2, commandType: CommandType.StoredProcedure).ToLookup(s => s.keyID);//方法与单据经营库存方式一致
                foreach (var t in ptypeList)
                {
                    // Reset first so a row with no virtual match shows 0; for example, if keyID 7
                    // has no virtual row, its VirtualStockQTY stays 0.
                    t.VirtualStockQTY = 0;

                    if (listVirtrual[t.keyID] != null && listVirtrual[t.keyID].FirstOrDefault() != null)
                    {
                        t.VirtualStockQTY = listVirtrual[t.keyID].FirstOrDefault().VirtualStockQTY;                    }
                }
            }
            else if (UserConfigSetting.PtypeAccountqty && tbGoodesTable.Rows.Count > 0)
            {
                // Reached when only the accounting flag is on, or when the virtual table is empty;
                // the list becomes the goods procedure's rows alone.
                var p = new SqlDbParameters();
                p.Add("@TB_GoodsTable", tbGoodesTable);
                ptypeList = db.Query<PtypeStockDto>("Web_GetBacthGoodsStocksQTY", p, commandType: CommandType.StoredProcedure).ToList();//方法与单据经营库存方式一致
            }
            else if (UserConfigSetting.PtypeVirtualStock && tbVirtualTable.Rows.Count > 0)
            {
                // Reached when only the virtual flag applies; the list becomes the virtual
                // procedure's rows, with quantities as that procedure returns them.
                var p2 = new SqlDbParameters();
                p2.Add("@TB_VirtrualTable", tbVirtualTable);
                ptypeList = db.Query<PtypeStockDto>("Gp_GetBacthVirtualStockByConfig", p2, commandType: CommandType.StoredProcedure).ToList();//方法与单据经营库存方式一致
            }
            // When no branch runs, ptypeList is still the non-empty input, so this case arises
            // only when a procedure returned no rows. A single placeholder with zero and empty
            // quantities and default keys is then added.
            if (ptypeList.Count == 0)
            {
                var pgsd = new PtypeStockDto();
                pgsd.AccountQTY =0;
                pgsd.SaleUnitQTY = string.Empty;
                pgsd.BuyUnitQTY = string.Empty;
                pgsd.StockUnitQTY = string.Empty;
                pgsd.VirtualStockQTY = 0;
                ptypeList.Add(pgsd);
            }
            return ptypeList;
        }

        /// <summary>
        /// 获取多货品经营总数量和虚拟经营总数量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQtyAll(List<PtypeStockDto> ptypeList)
        {
                // A null list becomes empty, and an empty list is returned unchanged.
                ptypeList = ptypeList ?? new List<PtypeStockDto>();
                if (ptypeList.Count <= 0) return ptypeList;
                // Opens a connection for the loop. Each item then takes two lookups keyed by PID
                // alone, with no KID, cargo or date passed.
                using (_dbConnectionFacotry.Create())
                    foreach (var item in ptypeList)
                    {
                    item.AccountQTY = GetGoodsStocksQTY(item.PID);
                    item.VirtualStockQTY = GetGoodsStocksVirtualQTY(item.PID);
                }
                return ptypeList;

        }

        /// <summary>
        /// PTYPE实时经营库存/经营总数量（不区分日期）
        /// </summary>
        /// <returns></returns>
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQtyNotDate(List<PtypeStockDto> ptypeList)
        {
             // A null list becomes empty, and an empty list is returned before any connection is
             // opened.
             ptypeList = ptypeList ?? new List<PtypeStockDto>();
             if (ptypeList.Count <= 0) return ptypeList;
             using (var db = _dbConnectionFacotry.Create())
             {
                 foreach (var item in ptypeList)
                 {
                     // With the accounting flag off, the quantities are cleared to 0 and empty
                     // strings instead of being queried.
                     if (UserConfigSetting.PtypeAccountqty)
                     {
                         GetGoodsStocksQTYNotDate(db, item);/*设定 配置参数：经营库存以出入库实时计算*/
                     }
                     else
                     {
                         item.AccountQTY = 0;
                         item.SaleUnitQTY = string.Empty;
                         item.BuyUnitQTY = string.Empty;
                         item.StockUnitQTY = string.Empty;
                     }
                     // Reset before the helper so an earlier value on the item does not carry into
                     // the call; virtual stock is computed whatever the flags are.
                     item.VirtualStockQTY = 0;
                     GetVirtrualStockQtyNotDate(db, item); //设定 配置参数：经营虚拟库存以出入库实时计算
                 }
             }
             return ptypeList;
        }

        /// <summary>
        /// PTYPE实时经营库存/经营虚拟库存数量（不区分货位，不区分日期）
        /// </summary>
        /// <returns></returns>
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQtyNotCargoID(List<PtypeStockDto> ptypeList)
        {
            // A null list becomes empty, and an empty list is returned before any connection is
            // opened.
            ptypeList = ptypeList ?? new List<PtypeStockDto>();
            if (ptypeList.Count <= 0) return ptypeList;
            using (var db = _dbConnectionFacotry.Create())
            {
                foreach (var item in ptypeList)
                {
                    // With the accounting flag on, stock is read without splitting by cargo;
                    // otherwise the quantities are cleared to 0 and empty strings.
                    if (UserConfigSetting.PtypeAccountqty)
                    {
                        GetGoodsStocksQTYNotCargoID(db, item);/*设定 配置参数：经营库存以出入库实时计算*/
                    }
                    else
                    {
                        item.AccountQTY = 0;
                        item.SaleUnitQTY = string.Empty;
                        item.BuyUnitQTY = string.Empty;
                        item.StockUnitQTY = string.Empty;
                    }
                    // Virtual stock uses the same date-independent helper as
                    // MultGoodsStocksQTYAndVirtualStockQtyNotDate, after the same reset to 0.
                    item.VirtualStockQTY = 0;
                    GetVirtrualStockQtyNotDate(db, item); //设定 配置参数：经营虚拟库存以出入库实时计算
                }
            }
            return ptypeList;
        }
    }
}
