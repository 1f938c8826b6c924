/*
 * Gathers product data for bills: auxiliary units per product, text that splits a quantity across
 * those units, supplier and purchase-price rows, and product info. Auxiliary units come either
 * from the Web_Bill_GetPtypeAuxiliaryUnits procedure or from joining the auxiliary-unit and unit
 * tables by product ID. They are grouped into dictionaries keyed by PID, and ConvertAssistant
 * turns one product's list plus a base quantity into display text. The price queries send one SQL
 * batch that creates a temporary table of product/unit pairs, joins against it and drops it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys.Bas;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Models.Bill;
using JalviTec.ORM;

namespace TelriDor.Web.BillPublicService.Common {

    public class PTypeAsBillAppService : ITransientDependency {
        private IDbContextFactory dbConnectionFacotry;

        public PTypeAsBillAppService(TelriDor.DbConnection.IDbContextFactory factory) {
            dbConnectionFacotry = factory;
        }

        /// <summary>
        /// Opens and disposes its own context. ToList materialises the rows before disposal.
        /// </summary>
        private IList<Assistant> GetCustomAssistant(long billnumberid, int billType, string ids = "") {
            using (var db = dbConnectionFacotry.Create()) {
                SqlDbParameters paras = new SqlDbParameters();
                paras.Add("@billtype", billType);
                paras.Add("@billNumberID", billnumberid);
                paras.Add("@ids", ids);
                return db.Query<Assistant>("Web_Bill_GetPtypeAuxiliaryUnits", paras, null, true, null, CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Uses the caller's context and leaves it open. Here the bill number is passed as a
        /// string.
        /// </summary>
        private IList<Assistant> GetCustomAssistant(string billnumberid, int billType, IDbContext db, string ids = "") {
            SqlDbParameters paras = new SqlDbParameters();
            paras.Add("@billtype", billType);
            paras.Add("@billNumberID", billnumberid);
            paras.Add("@ids", ids);
            return db.Query<Assistant>("Web_Bill_GetPtypeAuxiliaryUnits", paras, null, true, null, CommandType.StoredProcedure).ToList();
        }

        /// <summary>
        /// 单据中明细 自定义商品辅助信息
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="bill_ids"></param>
        /// <returns></returns>
        public IList<Assistant> GetCustomAssistant(int billtype, string bill_ids) {
            // Passes -1 as the bill number and forwards bill_ids as the ids parameter.
            return GetCustomAssistant(-1, billtype, bill_ids);
        }

        /// <summary>
        /// 订单中明细 自定义商品辅助信息
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <returns></returns>
        public IList<Assistant> GetOrderCustomAssistant(long billnumberid, int billtype) {
            return GetCustomAssistant(billnumberid, billtype);
        }

        /// <summary>
        /// 单据自定义商品辅助信息 以pid为key分组
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public IDictionary<int, List<Assistant>> GetCustomAssistantWithPID(long billnumberid, int billtype) {
            // A bill type or bill number of zero or less returns an empty dictionary without
            // touching the database.
            if (billtype <= 0 || billnumberid <= 0)
                return new Dictionary<int, List<Assistant>>();
            IList<Assistant> data = this.GetCustomAssistant(billnumberid, billtype);
            // Each PID gets its own list. A product with no rows has no key, so callers must check
            // for the key before indexing.
            var result = data.GroupBy(keySelector => keySelector.PID);
            return result.ToDictionary(item => item.Key, values => values.ToList());
        }

        /// <summary>
        /// 单据自定义商品辅助信息 以pid为key分组
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public IDictionary<int, List<Assistant>> GetCustomAssistantWithPID(string billnumberid, int billtype, IDbContext db) {
            // billnumberid must not be null. An empty string returns an empty dictionary.
            if (billtype <= 0 || billnumberid.Length <= 0)
                return new Dictionary<int, List<Assistant>>();
            IList<Assistant> data = this.GetCustomAssistant(billnumberid, billtype, db);
            var result = data.GroupBy(keySelector => keySelector.PID);
            return result.ToDictionary(item => item.Key, values => values.ToList());
        }

        /// <summary>
        /// 根据商品PID集合查询辅助单位
        /// </summary>
        /// <param name="pids"></param>
        /// <returns></returns>
        public IDictionary<int, List<Assistant>> GetCustomAssistantByPIDs(List<int> pids, IDbContext db = null) {
            // A context is created and disposed here only when the caller passes none, so a
            // caller's context stays open.
            var isDisposable = db == null;
            if (isDisposable) db = dbConnectionFacotry.Create();
            // The inner join keeps only auxiliary units whose UID matches a unit row. That unit's
            // full name becomes the displayed unit name.
            IList<Assistant> data = db.Queryable<PType_AuxiliaryUnitsEntity>()
                .InnerJoin<PType_UnitEntity>((a, b) => a.UID == b.UId)
                .Where(a => pids.Contains(a.PID))
                .Select((a, b) => new Assistant {
                    PID = a.PID,
                    AssistantUnitRate = a.UnitRate,
                    AssistantUnit = b.FullName,
                    AssistantUid = a.UID
                }).ToList();
            var ls = data.GroupBy(keySelector => keySelector.PID); ;
            var dictionary = ls.ToDictionary(item => item.Key, values => values.ToList());
            if (isDisposable) db.Dispose();
            return dictionary;
        }

        /// <summary>
        /// Applies the same PID grouping to a list the caller already holds. Rows sharing a PID end
        /// up in one list.
        /// </summary>
        public IDictionary<int, List<Assistant>> ConvertAssistantData(IList<Assistant> list) {
            var ls = list.GroupBy(keySelector => keySelector.PID);
            return ls.ToDictionary(item => item.Key, values => values.ToList());
        }

        public string ConvertAssistant(decimal qty, IList<Assistant> list) {
            if (list == null)
                return string.Empty;
            if (list.Count <= 0)
                return string.Empty;

            // Units are tried from the largest rate down. Each unit takes as many whole units as
            // fit, and the remainder passes to the next unit.
            var lst = list.OrderByDescending(item => item.AssistantUnitRate).ToList();
            decimal prevQty = qty;

            StringBuilder sb = new StringBuilder();

            int overIndex = 0;
            foreach (var item in lst) {
                decimal rate = item.AssistantUnitRate;
                // Units with a rate of zero or less are skipped and do not count toward finding
                // the last unit.
                if (rate <= 0) continue;
                overIndex++;
                if (prevQty <= 0)
                    break;
                decimal multiplier = Math.Floor(prevQty / rate);
                decimal ratevalue = prevQty % rate;
                // The last unit with a positive rate shows the whole remainder divided by its
                // rate, which may be a fraction. Example: qty 25 with rates 12 (box) and 1
                // (piece). Box gives floor(25/12)=2 with remainder 1. Piece is last, so it gives
                // 1/1=1, and the text reads 2box1piece, with digits as FormaDigit formats them.
                if (lst.Count(i => i.AssistantUnitRate > 0) == overIndex) {
                    sb.Append(string.Format("{0}{1}", DigitConfigSetting.FormaDigit(prevQty / rate, DigitType.Qty), item.AssistantUnit));
                    continue;
                }
                else {
                    // A higher unit that fits zero times is left out of the text.
                    if (multiplier > 0) {
                        sb.Append(string.Format("{0}{1}", DigitConfigSetting.FormaDigit(multiplier, DigitType.Qty), item.AssistantUnit));
                    }
                }
                // An exact division stops the loop, so smaller units are not listed. With the same
                // rates, qty 24 gives only 2 boxes.
                if (ratevalue <= 0)
                    break;

                prevQty = ratevalue;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds one SQL batch that creates #PMUID, inserts each (PID, unit) pair from Details,
        /// selects product, supplier, settlement unit and price columns, and then drops the table.
        /// </summary>
        public IList<PtypeSupplierEntity> GetPtypeSuppliers(List<Tuple<int, int>> Details) {
            IList<PtypeSupplierEntity> list = new List<PtypeSupplierEntity>();
            var strSql = new StringBuilder();
            strSql.Append("CREATE TABLE #PMUID(PID BIGINT,MUID INT)");
            for (int i = 0; i < Details.Count; i++) {
                strSql.Append("INSERT INTO #PMUID(PID,MUID) VALUES(" + Details[i].Item1 + "," + Details[i].Item2 + ")");
            }
            // ISNULL gives 0 for IDs and prices and empty names when a product has no supplier or
            // no matching settlement unit.
            strSql.Append(@"SELECT p.PID,pp.UID Muid,ISNULL(b.BID, 0) as dealbid,ISNULL(b.DenominateDID, 0) as bid ,ISNULL(b.fullname, '') as dealbname ,
                    ISNULL(db.fullname, '') as bfullname ,ISNULL(pp.PreBuyPrice1, 0) as PreBuyPrice1
                    ,ISNULL(pp.PreBuyPrice2, 0) as PreBuyPrice2
                    ,ISNULL(pp.PreBuyPrice3, 0) as PreBuyPrice3
                    ,ISNULL(pp.PreBuyPrice4, 0) as PreBuyPrice4
                    ,ISNULL(pp.PreBuyPrice5, 0) as PreBuyPrice5
                    ,ISNULL(pp.TopBuyPrice, 0) as TopBuyPrice
                    ,ISNULL(pp.RetailPrice, 0) as RetailPrice
                    ,ISNULL(pp.RecAmgSTypeBuyPrice, 0) as RecPrice
                    FROM Bas_PType p");
            strSql.Append(" LEFT JOIN bas_btype b ON p.BID = b.BID");
            // When BtypeAll is off, the supplier join also requires IsClient=2. Because the join
            // is LEFT, a product whose supplier fails this test is still returned, with dealbid 0
            // and empty names.
            if (!UserConfigSetting.BtypeAll) {
                strSql.Append(" AND B.IsClient=2 ");
            }
            // The inner join on #PMUID limits rows to the requested product/unit pairs that have a
            // price row. Products that are stopped for buying or deleted are excluded.
            strSql.Append(@" LEFT JOIN Bas_PType_Price pp ON p.PID=pp.PID
                                    LEFT JOIN  bas_btype db ON db.BID = b.DenominateDID
                                    INNER JOIN #PMUID PU ON PU.PID=PP.PID AND PU.MUID=PP.UID
                                WHERE  p.PID > 0 AND p.StopBuy = 0 AND p.deleted = 0 ");

            // The table is dropped in the same batch and on the same connection that created it.
            strSql.Append("DROP TABLE #PMUID");
            using (IDbContext db = dbConnectionFacotry.Create()) {
                list = db.Query<PtypeSupplierEntity>(strSql.ToString()).ToList();
            }

            return list;
        }

        /// <summary>
        /// Uses the same temporary-table pattern as GetPtypeSuppliers, but without the supplier
        /// join or the stop-buy and deleted filters. It returns prices for every requested pair
        /// that has a price row.
        /// </summary>
        public IList<PtypeSupplierEntity> GetPtypePreBuyPrice(IEnumerable<PtypeUnitEntity> Details) {
            IList<PtypeSupplierEntity> list = new List<PtypeSupplierEntity>();
            var strSql = new StringBuilder();
            strSql.Append("CREATE TABLE #PtypeMUID(PID BIGINT,MUID INT)");
            foreach (var item in Details) {
                strSql.Append("INSERT INTO #PtypeMUID(PID,MUID) VALUES(" + item.PID + "," + item.MUID + ")");
            }
            strSql.Append(@"SELECT p.PID,PU.MUID,
                          ISNULL(pp.PreBuyPrice1, 0) as PreBuyPrice1,
                          ISNULL(pp.PreBuyPrice2, 0) as PreBuyPrice2,
                          ISNULL(pp.PreBuyPrice3, 0) as PreBuyPrice3,
                          ISNULL(pp.PreBuyPrice4, 0) as PreBuyPrice4,
                          ISNULL(pp.PreBuyPrice5, 0) as PreBuyPrice5,
                          ISNULL(pp.TopBuyPrice, 0) as TopBuyPrice,
                          ISNULL(pp.RetailPrice, 0) as RetailPrice
                          FROM Bas_PType p");
            strSql.Append(@" LEFT JOIN Bas_PType_Price pp ON p.PID=pp.PID
                                    INNER JOIN #PtypeMUID PU ON PU.PID=PP.PID AND PU.MUID=PP.UID");

            // The leading space keeps DROP separate from the preceding join text.
            strSql.Append(" DROP TABLE #PtypeMUID");
            using (IDbContext db = dbConnectionFacotry.Create()) {
                list = db.Query<PtypeSupplierEntity>(strSql.ToString()).ToList();
            }

            return list;
        }

        /// <summary>
        /// Maps PtypePQInfoEntity onto dbo.bas_ptype and returns rows whose PID is in pids. The
        /// list is built before the context is disposed.
        /// </summary>
        public IList<PtypePQInfoEntity> GetPtypePQInfo(List<int> pids) {
            using (IDbContext db = dbConnectionFacotry.Create()) {
                var entities = db.Queryable<PtypePQInfoEntity>()
                    .AS("dbo.bas_ptype")
                    .Where(a => pids.Contains(a.PID))
                    .ToList();
                return entities;
            }
        }
    }
}
