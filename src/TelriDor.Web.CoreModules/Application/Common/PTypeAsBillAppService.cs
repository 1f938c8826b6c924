/*
 * Loads auxiliary-unit rows for the products on a bill from a stored procedure, groups them by
 * product, and turns a quantity into mixed-unit text. It also reads each product's purchase prices
 * for a list of product and unit pairs. The Int64 overloads open and dispose their own context
 * from the factory. The string overloads run on a context the caller passes in and do not dispose
 * it. Each price method sends one command batch that creates a temp table, inserts the pairs,
 * selects the prices joined on that table and then drops it.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.Core;
using TelriDor.DbConnection;
using TelriDor.Models;
using TelriDor.Models.Bill;
using TelriDor.Web.Config;
using TelriDor.Web.Enums;
using TelriDor.Web.Help.V1;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TelriDor.Web.CoreModules.Application.Common
{
    public class PTypeAsBillAppService : ITransientDependency
    {
        /// <summary>
        /// The factory stays the same for the service's lifetime, and every query method except the
        /// string overloads asks it for a fresh context.
        /// </summary>
        private IDbContextFactory dbConnectionFacotry;

        public PTypeAsBillAppService(IDbContextFactory factory)
        {
            this.dbConnectionFacotry = factory;
        }

        #region 商品的辅助数据
        /// <summary>
        /// 获取单据商品的辅助数据
        /// </summary>
        /// <param name="billnumberid">单据id</param>
        /// <param name="billType">单据类型</param>
        /// <param name="ids">ids</param>
        private IList<Assistant> GetCustomAssistant(Int64 billnumberid, int billType, string ids = "")
        {
            using (var db = dbConnectionFacotry.Create())
            {
                var sqlParameters = new SqlDbParameters();
                sqlParameters.Add("@billtype", billType);
                sqlParameters.Add("@billNumberID", billnumberid);
                sqlParameters.Add("@ids", ids);
                return db.Query<Assistant>("Web_Bill_GetPtypeAuxiliaryUnits", sqlParameters, isBuffered: true, commandType: System.Data.CommandType.StoredProcedure).ToList();
            }
        }

        ///<summary>
        ///获取单据商品的辅助数据
        ///</summary>
        /// <param name="billnumberid">单据id</param>
        ///<param name="billType">单据类型</param>
        /// <param name="db">db</param>
        /// <param name="ids">ids</param>
        private IList<Assistant> GetCustomAssistant(string billnumberid, int billType, DbContext db, string ids = "")
        {
            {
                var sqlParameters = new SqlDbParameters();
                sqlParameters.Add("@billtype", billType);
                sqlParameters.Add("@billNumberID", billnumberid);
                sqlParameters.Add("@ids", ids);
                return db.Query<Assistant>("Web_Bill_GetPtypeAuxiliaryUnits", sqlParameters, isBuffered: true, commandType: System.Data.CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// 获取单据商品的辅助数据
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="bill_ids">ids</param>
        public IList<Assistant> GetCustomAssistant(int billtype, string bill_ids)
        {
            // This passes -1 as the bill number and forwards the ids unchanged, so the procedure
            // gets both the sentinel and the id list.
            return GetCustomAssistant(-1, billtype, bill_ids);
        }

        public IList<Assistant> GetOrderCustomAssistant(Int64 billnumberid, int billtype)
        {
            return GetCustomAssistant(billnumberid, billtype);
        }

        /// <summary>
        /// 获取单据商品的辅助数据
        /// </summary>
        /// <param name="billnumberid">单据id</param>
        /// <param name="billtype">单据类型</param>
        public IDictionary<Int64, List<Assistant>> GetCustomAssistantWithPID(Int64 billnumberid, int billtype)
        {
            // A zero or negative bill type or id returns an empty dictionary without touching the
            // database.
            if (billtype <= 0 || billnumberid <= 0)
                return new Dictionary<Int64, List<Assistant>>();

            var list = this.GetCustomAssistant(billnumberid, billtype, "");
            // Each key is a distinct PID, so ToDictionary cannot meet a duplicate key, and each
            // list keeps the order the procedure returned.
            var groupLists = list.GroupBy(keySelector => keySelector.PID);

            return groupLists.ToDictionary(
                item => item.Key,
                values => values.ToList()
            );
        }

        /// <summary>
        /// 获取单据商品的辅助数据
        /// </summary>
        /// <param name="billnumberid">单据id</param>
        /// <param name="billtype">单据类型</param>
        /// <param name="db">db</param>
        public IDictionary<Int64, List<Assistant>> GetCustomAssistantWithPID(string billnumberid, int billtype, TelriDor.DbConnection.DbContext db)
        {
            // An empty id string returns an empty dictionary before the caller's context is used.
            if (billtype <= 0 || billnumberid.Length <= 0)
                return new Dictionary<Int64, List<Assistant>>();

            var list = this.GetCustomAssistant(billnumberid, billtype, db, "");
            var groupLists = list.GroupBy(keySelector => keySelector.PID);

            return groupLists.ToDictionary(
                item => item.Key,
                values => values.ToList()
            );
        }

        public IDictionary<Int64, List<Assistant>> ConvertAssistantData(IList<Assistant> list)
        {
            // This gives the same grouping as GetCustomAssistantWithPID, for rows the caller
            // already holds.
            var groupLists = list.GroupBy(keySelector => keySelector.PID);

            return groupLists.ToDictionary(
                item => item.Key,
                values => values.ToList()
            );
        }

        /// <summary>
        /// 转换辅助单位，取最小的整数部分
        /// </summary>
        /// <param name="qty"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public string ConvertAssistant(decimal qty, IList<Assistant> list)
        {
            if (list == null)
                return string.Empty;
            if (list.Count <= 0)
                return string.Empty;

            // Units are tried from the largest rate down, so each larger unit takes as many whole
            // units as it can before the remainder moves on.
            var lists = list.OrderByDescending(item => item.AssistantUnitRate).ToList();
            var remain = qty;
            var sb = new StringBuilder();
            int index = 0;
            foreach (var item in lists)
            {
                decimal rate = item.AssistantUnitRate;
                // Units with a zero or negative rate are skipped and do not advance index, so they
                // never count as the last unit.
                if (rate <= 0)
                    continue;

                index += 1;
                // A quantity of zero or less breaks on the first positive-rate unit, so the result
                // is an empty string.
                if (remain <= 0)
                {
                    break;
                }

                // For example, qty 17 with rates 10, 3 and 1 gives 1 of the first unit with 7
                // left, then 2 of the second with 1 left. The last unit prints 1, giving "1" +
                // unit, "2" + unit, "1" + unit with no separators.
                decimal digit = Math.Floor(remain / rate);
                decimal next = remain % rate;
                // Only the last entry with a positive rate shows a fraction, e.g. remaining 5 at
                // rate 2 prints 2.5.
                if (lists.Count(a => a.AssistantUnitRate > 0) == index)
                {
                    sb.Append(string.Format("{0}{1}", TelriDor.Web.Config.DigitConfigSetting.FormaDigit(remain / rate, TelriDor.DigitType.QtyDigit), item.AssistantUnit));
                }
                else
                {
                    if (digit > 0)
                    {
                        sb.Append(string.Format("{0}{1}", TelriDor.Web.Config.DigitConfigSetting.FormaDigit(digit, TelriDor.DigitType.QtyDigit), item.AssistantUnit));
                    }

                    // When the quantity divides evenly, such as 20 at rate 10, the loop stops
                    // after the first unit and smaller units are not printed.
                    if (next <= 0)
                    {
                        break;
                    }

                    remain = next;
                }
            }

            return sb.ToString();
        }

        #endregion

        /// <summary>
        /// 主要功能:获取供应商信息
        /// 参数说明:Details（商品ID，商品大单位MuiD，）
        /// </summary>
        /// <param name="Details"></param>
        /// <returns></returns>
        public IList<PtypeSupplierEntity> GetPtypeSuppliers(List<Tuple<int, int>> Details)
        {
            IList<PtypeSupplierEntity> list = new List<PtypeSupplierEntity>();

            StringBuilder sbSql = new StringBuilder();

            // The pairs go into a session temp table so that one INNER JOIN limits the result to
            // the requested product and unit combinations.
            sbSql.Append("CREATE TABLE #PMUID(PID BIGINT,MUID INT)");

            //批量插入表值
            for (int i = 0; i < Details.Count; i++)
            {
                // There is one INSERT per tuple. An empty list inserts nothing, so the join
                // returns no rows.
                sbSql.Append("INSERT INTO #PMUID(PID,MUID) VALUES(" + Details[i].Item1 + "," + Details[i].Item2 + ")");
            }

            // The aliases match the entity's property names. b.BID fills DealBID, b.DenominateDID
            // fills BID, and pp.UID fills Muid.
            sbSql.Append(@"SELECT p.PID,pp.UID Muid,ISNULL(b.BID, 0) as dealbid,ISNULL(b.DenominateDID, 0) as bid ,ISNULL(b.fullname, '') as dealbname ,
                    ISNULL(db.fullname, '') as bfullname ,ISNULL(pp.PreBuyPrice1, 0) as PreBuyPrice1
                    ,ISNULL(pp.PreBuyPrice2, 0) as PreBuyPrice2
                    ,ISNULL(pp.PreBuyPrice3, 0) as PreBuyPrice3
                    ,ISNULL(pp.PreBuyPrice4, 0) as PreBuyPrice4
                    ,ISNULL(pp.PreBuyPrice5, 0) as PreBuyPrice5
                    ,ISNULL(pp.TopBuyPrice, 0) as TopBuyPrice
                    ,ISNULL(pp.RetailPrice, 0) as RetailPrice
                    ,ISNULL(pp.RecAmgSTypeBuyPrice, 0) as RecPrice
                    FROM Bas_PType p");
            sbSql.Append(" LEFT JOIN bas_btype b ON p.BID = b.BID");
            if (!UserConfigSetting.BtypeAll)
            {
                // The filter sits in the ON clause, not in WHERE. A product whose unit fails it
                // still comes back, with a deal id of 0 and empty names.
                sbSql.Append(" AND B.IsClient=2 ");
            }
            sbSql.Append(@" LEFT JOIN Bas_PType_Price pp ON p.PID=pp.PID
                                    LEFT JOIN  bas_btype db ON db.BID = b.DenominateDID
                                    INNER JOIN #PMUID PU ON PU.PID=PP.PID AND PU.MUID=PP.UID
                                WHERE  p.PID > 0 AND p.StopBuy = 0 AND p.deleted = 0 ");

            // The temp table is dropped in the same batch, so nothing is left on the connection
            // when it is disposed.
            sbSql.Append("DROP TABLE #PMUID");

            using (var DB = dbConnectionFacotry.Create())
            {
                list = DB.Query<PtypeSupplierEntity>(sbSql.ToString()).ToList();
            }

            return list;
        }

        /// <summary>
        /// 根据传过来的商品ID，大包装MuiD，获取相应的供应商进价
        /// </summary>
        /// <param name="Details"></param>
        /// <returns></returns>
        public IList<PtypeSupplierEntity> GetPtypePreBuyPrice(IEnumerable<PtypeUnitEntity> Details)
        {
            IList<PtypeSupplierEntity> list = new List<PtypeSupplierEntity>();

            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("CREATE TABLE #PtypeMUID(PID BIGINT,MUID INT)");
            //批量插入表值
            foreach (var item in Details)
            {
                // PID and MUID come from Int64 properties and are written straight into the batch
                // text.
                sbSql.Append("INSERT INTO #PtypeMUID(PID,MUID) VALUES(" + item.PID + "," + item.MUID + ")");
            }

            // MUID is taken from the requested pair. Unlike GetPtypeSuppliers, this query has no
            // StopBuy, deleted or PID > 0 filter, and selects no unit or name columns.
            sbSql.Append(@"SELECT p.PID,PU.MUID,
                          ISNULL(pp.PreBuyPrice1, 0) as PreBuyPrice1,
                          ISNULL(pp.PreBuyPrice2, 0) as PreBuyPrice2,
                          ISNULL(pp.PreBuyPrice3, 0) as PreBuyPrice3,
                          ISNULL(pp.PreBuyPrice4, 0) as PreBuyPrice4,
                          ISNULL(pp.PreBuyPrice5, 0) as PreBuyPrice5,
                          ISNULL(pp.TopBuyPrice, 0) as TopBuyPrice,
                          ISNULL(pp.RetailPrice, 0) as RetailPrice
                          FROM Bas_PType p");

            // The INNER JOIN on the temp table again returns only pairs that have a price row for
            // that exact unit.
            sbSql.Append(@" LEFT JOIN Bas_PType_Price pp ON p.PID=pp.PID
                                    INNER JOIN #PtypeMUID PU ON PU.PID=PP.PID AND PU.MUID=PP.UID");
            sbSql.Append(" DROP TABLE #PtypeMUID");
            using (var DB = dbConnectionFacotry.Create())
            {
                list = DB.Query<PtypeSupplierEntity>(sbSql.ToString()).ToList();
            }

            return list;
        }

    }
}
