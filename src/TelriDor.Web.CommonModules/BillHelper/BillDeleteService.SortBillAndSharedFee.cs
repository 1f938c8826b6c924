/*
 * Gathers and orders the bills in a batch delete, and finds the bills linked to a given source
 * bill through the shared-source, shared-fee, fee, fund, credence and ARAP index tables. SortBill
 * fills in missing bill and post times from each bill's index table, then orders the batch by
 * SortIndex and then PostTime, both descending. Most lookups come in pairs: one opens and disposes
 * its own database context, and the other runs on the caller's context and transaction. The shared
 * lookups also report a draft flag through a ref parameter, and the Check methods reduce a query
 * to whether any row exists.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Linq;
using System.Web;
using System.Data;
using Galbenia.Web.Script;
using JalviTec.ORM;
namespace TelriDor.Web.CommonModules.BillHelper
{
    public partial class BillDeleteService : WebService
    {
        /// <summary>
        /// Updates each item of the input batch in place and returns a new DTO that holds the same
        /// item objects, reordered. Only BillInfos is set on the result, so other properties of the
        /// input DTO are not carried over.
        /// </summary>
        private BillBatchDeleteInfoDto SortBill(BillBatchDeleteInfoDto bills, IDbContext dbContext)
        {
            BillBatchDeleteInfoDto s = new BillBatchDeleteInfoDto();
            foreach (var item in bills.BillInfos)
            {
                // BillCategory is set for every item, including items whose BillTime is already
                // known.
                item.BillCategory = BillTypeOfTable.GetPassSortID(item.BillType);
                // Only items whose BillTime was never set get a database lookup and a possible
                // SortIndex override. Items that already have a time keep their PostTime and
                // SortIndex as given.
                if (item.BillTime == DateTime.MinValue)
                {
                    string strCsql = "";
                    // These three bill types have no separate post time column in their index
                    // table, so BillTime is selected twice, once under the name PostTime. This
                    // keeps the row shape the same as in the other branch, and the reads below
                    // work for both.
                    if (item.BillType == BillType.GiroIncome || item.BillType == BillType.GiroPay ||
                        item.BillType == BillType.CustomStatement)
                    {
                        strCsql = string.Format(@"SELECT  TOP 1 BillTime,BillTime as PostTime FROM {0} WHERE BillnumberID=@billnumberid AND BillType=@billtype", BillTypeOfTable.GetIndexTable(item.BillType));
                    }
                    else
                    {
                        strCsql = string.Format(@"SELECT  TOP 1 BillTime,PostTime FROM {0} WHERE BillnumberID=@billnumberid AND BillType=@billtype", BillTypeOfTable.GetIndexTable(item.BillType));
                    }
                    SqlDbParameters parameters = new SqlDbParameters();
                    // The table name is formatted into the SQL from the bill type, while the ID
                    // and type are passed as parameters. Both queries filter on both, so a bill
                    // number shared by two bill types in one table returns the right row.
                    parameters.Add("@billnumberid", item.BillNumberID);
                    parameters.Add("@billtype", item.BillType);
                    // The lookup runs inside the caller's transaction. When no row matches, the
                    // times stay at DateTime.MinValue, and the descending PostTime sort then
                    // places that item last among items with the same SortIndex.
                    var billResult = dbContext.SelectFirstRow(strCsql.ToString(), parameters, dbContext.Transaction);
                    if (billResult != null)
                    {
                        item.BillTime = billResult.GetValue<DateTime>("billtime");
                        item.PostTime = billResult.GetValue<DateTime>("posttime");
                    }
                    //修复收付款通知单，共享标识显示问题
                    if (item.ImportType == -784 ||
                        item.ImportType == -785 ||
                        item.ImportType == -786)
                    {
                        // Any item with one of the three listed import types is given SortIndex
                        // -9, and a FundBill among them is given -8. Because the sort is
                        // descending, such a fund bill comes before the other bills of that group.
                        // For example, -8 sorts ahead of -9.
                        item.SortIndex = -9;
                        if (item.BillType == BillType.FundBill)
                        {
                            item.SortIndex = -8;
                        }
                    }
                }
            }

            // The sort is by SortIndex, highest first, and ties are broken by the latest PostTime
            // first. For example, items (SortIndex 0, 10:00), (-8, 12:00) and (0, 11:00) come out
            // as (0, 11:00), (0, 10:00), (-8, 12:00).
            s.BillInfos = bills.BillInfos.OrderByDescending(i => i.SortIndex).ThenByDescending(i => i.PostTime).ToList();

            return s;
        }

        /// <summary>
        /// 共享销售单
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public IHashObjectList GetSharedBySource(long billnumberid, int billtype, ref int draft)
        {
            // Finds the shared-source bills created from the given bill. Because the WHERE clause
            // tests i.RedWord = 0, a row whose left join finds no index match has a NULL RedWord
            // and is dropped. Only source rows with a matching index row that has RedWord 0 come
            // back.
            string strCSql = @"SELECT distinct b.billnumberid,b.draft,i.billcode,i.redword,b.billtype FROM DBO.BILL_SHAREDSOURCEBILL b left join DBO.BILL_SHAREDFEEINDEX i on b.BILLNUMBERID = i.BILLNUMBERID AND b.billtype = i.billtype where b.FROMBILLNUMBERID = @INTBLUEBILLNUMBERID AND b.FROMBILLTYPE = @INTBILLTYPE AND i.RedWord = 0 ";
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@INTBLUEBILLNUMBERID", billnumberid);
            param.Add("@INTBILLTYPE", billtype);

            // Opens a private context that is disposed when the using block ends, so this query
            // does not join any outer transaction.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var hash = context.Select(strCSql.ToString(), param, context.Transaction);
                // Skips null rows and rows with a non-positive billnumberid. The first row that
                // passes decides the outcome, and the rows after it are never checked.
                foreach (var item in hash)
                {
                    if (item == null) { continue; }
                    if (item.GetValue<Int64>("billnumberid") <= 0) { continue; }
                    // Only draft values 0 and 1 are copied to the ref parameter. Any other value
                    // leaves the caller's draft unchanged, even though the list is still returned.
                    int i = item.GetValue<int>("draft");
                    if (i == 0)
                    {
                        draft = 0;
                    }
                    else if (i == 1)
                    {
                        draft = 1;
                    }
                    // Returns the whole result list, not only the row that passed the checks. The
                    // list may therefore still contain rows that the loop would have skipped.
                    return hash;
                }
            }
            // Returns null, not an empty list, when there are no rows or none has a positive
            // billnumberid, so callers must check for null.
            return null;
        }
        /// <summary>
        /// 共享销售小票业务单
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public IHashObjectList GetSharedBySource(long billnumberid, int billtype, ref int draft, IDbContext dbContext)
        {
            // Same query and draft handling as the overload above, but it runs on the caller's
            // context and transaction. It can therefore see rows that the caller has written but
            // not yet committed.
            string strCSql = @"SELECT distinct b.billnumberid,b.draft,i.billcode,i.redword,b.billtype FROM DBO.BILL_SHAREDSOURCEBILL b left join DBO.BILL_SHAREDFEEINDEX i on b.BILLNUMBERID = i.BILLNUMBERID AND b.billtype = i.billtype where b.FROMBILLNUMBERID = @INTBLUEBILLNUMBERID AND b.FROMBILLTYPE = @INTBILLTYPE AND i.RedWord = 0 ";
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@INTBLUEBILLNUMBERID", billnumberid);
            param.Add("@INTBILLTYPE", billtype);

            var hash = dbContext.Select(strCSql.ToString(), param, dbContext.Transaction);
            foreach (var item in hash)
            {
                if (item == null) { continue; }
                if (item.GetValue<Int64>("billnumberid") <= 0) { continue; }
                int i = item.GetValue<int>("draft");
                if (i == 0)
                {
                    draft = 0;
                }
                else if (i == 1)
                {
                    draft = 1;
                }
                return hash;
            }

            return null;
        }
        /// <summary>
        /// 共享销售小票业务单
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public IHashObjectList GetSharedBySourceAll(long billnumberid, int billtype, ref int draft, IDbContext dbContext)
        {
            // Identical to the context overload of GetSharedBySource, and it keeps the RedWord = 0
            // filter. Its results therefore match that overload for the same inputs.
            string strCSql = @"SELECT distinct b.billnumberid,b.draft,i.billcode,i.redword,b.billtype FROM DBO.BILL_SHAREDSOURCEBILL b left join DBO.BILL_SHAREDFEEINDEX i on b.BILLNUMBERID = i.BILLNUMBERID AND b.billtype = i.billtype where b.FROMBILLNUMBERID = @INTBLUEBILLNUMBERID AND b.FROMBILLTYPE = @INTBILLTYPE AND i.RedWord = 0 ";
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@INTBLUEBILLNUMBERID", billnumberid);
            param.Add("@INTBILLTYPE", billtype);

            var hash = dbContext.Select(strCSql.ToString(), param, dbContext.Transaction);
            foreach (var item in hash)
            {
                if (item == null) { continue; }
                if (item.GetValue<Int64>("billnumberid") <= 0) { continue; }
                int i = item.GetValue<int>("draft");
                if (i == 0)
                {
                    draft = 0;
                }
                else if (i == 1)
                {
                    draft = 1;
                }
                return hash;
            }

            return null;
        }

        /// <summary>
        /// 共享费用单
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObjectList GetSharedByFee(long billnumberid, int billtype, ref int draft)
        {
            // Same pattern as GetSharedBySource, except that the links are read from
            // BILL_SHAREDFEEBILL, joined to the same shared fee index. The RedWord = 0 test on the
            // joined table again drops rows that have no index match.
            string strCSql = @"SELECT distinct b.billnumberid,b.draft,i.billcode,i.redword,b.billtype FROM DBO.BILL_SHAREDFEEBILL b left join DBO.BILL_SHAREDFEEINDEX i on b.BILLNUMBERID = i.BILLNUMBERID AND b.billtype = i.billtype where b.FROMBILLNUMBERID = @INTBLUEBILLNUMBERID AND b.FROMBILLTYPE = @INTBILLTYPE and i.RedWord = 0 ";
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@INTBLUEBILLNUMBERID", billnumberid);
            param.Add("@INTBILLTYPE", billtype);

            // Uses its own disposable context, separate from any transaction the caller may hold.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var hash = context.Select(strCSql.ToString(), param, context.Transaction);
                // The first row with a positive billnumberid sets draft (only when it is 0 or 1),
                // and the full list is returned at once.
                foreach (var item in hash)
                {
                    if (item == null) { continue; }
                    if (item.GetValue<Int64>("billnumberid") <= 0) { continue; }
                    int i = item.GetValue<int>("draft");
                    if (i == 0)
                    {
                        draft = 0;
                    }
                    else if (i == 1)
                    {
                        draft = 1;
                    }
                    return hash;
                }
            }

            return null;
        }
        /// <summary>
        /// 共享费用单
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public IHashObjectList GetSharedByFee(long billnumberid, int billtype, ref int draft, IDbContext dbContext)
        {
            // Context-taking form of GetSharedByFee. It has the same query and the same
            // null-on-no-valid-row result, and runs inside the caller's transaction.
            string strCSql = @"SELECT distinct b.billnumberid,b.draft,i.billcode,i.redword,b.billtype FROM DBO.BILL_SHAREDFEEBILL b left join DBO.BILL_SHAREDFEEINDEX i on b.BILLNUMBERID = i.BILLNUMBERID AND b.billtype = i.billtype where b.FROMBILLNUMBERID = @INTBLUEBILLNUMBERID AND b.FROMBILLTYPE = @INTBILLTYPE and i.RedWord = 0 ";
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@INTBLUEBILLNUMBERID", billnumberid);
            param.Add("@INTBILLTYPE", billtype);

            var hash = dbContext.Select(strCSql.ToString(), param, dbContext.Transaction);
            foreach (var item in hash)
            {
                if (item == null) { continue; }
                if (item.GetValue<Int64>("billnumberid") <= 0) { continue; }
                int i = item.GetValue<int>("draft");
                if (i == 0)
                {
                    draft = 0;
                }
                else if (i == 1)
                {
                    draft = 1;
                }
                return hash;
            }

            return null;
        }
        /// <summary>
        /// 共享费用单
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public IHashObjectList GetSharedByFeeAll(long billnumberid, int billtype, ref int draft, IDbContext dbContext)
        {
            // Same query and draft handling as the context overload of GetSharedByFee, including
            // the RedWord = 0 filter.
            string strCSql = @"SELECT distinct b.billnumberid,b.draft,i.billcode,i.redword,b.billtype FROM DBO.BILL_SHAREDFEEBILL b left join DBO.BILL_SHAREDFEEINDEX i on b.BILLNUMBERID = i.BILLNUMBERID AND b.billtype = i.billtype where b.FROMBILLNUMBERID = @INTBLUEBILLNUMBERID AND b.FROMBILLTYPE = @INTBILLTYPE AND i.RedWord = 0";
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@INTBLUEBILLNUMBERID", billnumberid);
            param.Add("@INTBILLTYPE", billtype);

            var hash = dbContext.Select(strCSql.ToString(), param, dbContext.Transaction);
            foreach (var item in hash)
            {
                if (item == null) { continue; }
                if (item.GetValue<Int64>("billnumberid") <= 0) { continue; }
                int i = item.GetValue<int>("draft");
                if (i == 0)
                {
                    draft = 0;
                }
                else if (i == 1)
                {
                    draft = 1;
                }
                return hash;
            }

            return null;
        }

        /// <summary>
        /// 获取销售单相关的费用单、凭证
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public IHashObjectList GetShareFee(long billnumberid, int billtype)
        {
            // Collects the bills sourced from the given bill that carry one of the three listed
            // import types and have redword 0. Rows come from both the fee index and the fund
            // index. DISTINCT applies within each half, and UNION ALL keeps any row that appears
            // in both halves.
            string strCSql = @"SELECT distinct b.billnumberid,b.draft,b.billcode,b.billtype,b.poster,b.posttime,b.redword FROM DBO.BILL_FEEINDEX b 
                           where b.FROMBILLNUMBERID = @INTBLUEBILLNUMBERID AND b.FROMBILLTYPE = @INTBILLTYPE AND (b.IMPORTTYPE = -786 or b.IMPORTTYPE = -785 or b.IMPORTTYPE = -784) AND b.redword = 0
                           UNION ALL 
                           SELECT distinct a.billnumberid,a.draft,a.billcode,a.billtype,a.poster,a.posttime,a.redword FROM DBO.BILL_FUNDINDEX a 
                           where a.FROMBILLNUMBERID = @INTBLUEBILLNUMBERID AND a.FROMBILLTYPE = @INTBILLTYPE AND (a.IMPORTTYPE = -786 or a.IMPORTTYPE = -785 or a.IMPORTTYPE = -784) AND a.redword = 0 ";
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@INTBLUEBILLNUMBERID", billnumberid);
            param.Add("@INTBILLTYPE", billtype);

            // Returns the Select result straight from inside the using block, so the context is
            // disposed once the list is returned. An empty result is passed through as is, without
            // being turned into null.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return context.Select(strCSql.ToString(), param, context.Transaction);
            }
        }
        /// <summary>
        /// Same filter as GetShareFee, applied to the credence index only, and it runs on its own
        /// context.
        /// </summary>
        public IHashObjectList GetShareFeeCredence(long billnumberid, int billtype)
        {
            string strCSql = @"SELECT distinct b.billnumberid,b.draft,b.billcode,b.billtype,b.poster,b.posttime,b.redword FROM DBO.BILL_CREDENCEINDEX b 
                           where b.FROMBILLNUMBERID = @INTBLUEBILLNUMBERID AND b.FROMBILLTYPE = @INTBILLTYPE AND (b.IMPORTTYPE = -786 or b.IMPORTTYPE = -785 or b.IMPORTTYPE = -784) AND b.redword = 0
                           ";
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@INTBLUEBILLNUMBERID", billnumberid);
            param.Add("@INTBILLTYPE", billtype);

            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return context.Select(strCSql.ToString(), param, context.Transaction);
            }
        }
        /// <summary>
        /// Same UNION query as the first GetShareFee overload, run on the caller's context and
        /// transaction.
        /// </summary>
        public IHashObjectList GetShareFee(long billnumberid, int billtype, IDbContext dbContext)
        {
            string strCSql = @"SELECT distinct b.billnumberid,b.draft,b.billcode,b.billtype,b.poster,b.posttime,b.redword FROM DBO.BILL_FEEINDEX b 
                           where b.FROMBILLNUMBERID = @INTBLUEBILLNUMBERID AND b.FROMBILLTYPE = @INTBILLTYPE AND (b.IMPORTTYPE = -786 or b.IMPORTTYPE = -785 or b.IMPORTTYPE = -784) AND b.redword = 0
                           UNION ALL 
                           SELECT distinct a.billnumberid,a.draft,a.billcode,a.billtype,a.poster,a.posttime,a.redword FROM DBO.BILL_FUNDINDEX a 
                           where a.FROMBILLNUMBERID = @INTBLUEBILLNUMBERID AND a.FROMBILLTYPE = @INTBILLTYPE AND (a.IMPORTTYPE = -786 or a.IMPORTTYPE = -785 or a.IMPORTTYPE = -784) AND a.redword = 0 ";
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@INTBLUEBILLNUMBERID", billnumberid);
            param.Add("@INTBILLTYPE", billtype);

            return dbContext.Select(strCSql.ToString(), param, dbContext.Transaction);
        }
        /// <summary>
        /// Same credence index query as the first GetShareFeeCredence overload, run on the caller's
        /// context and transaction.
        /// </summary>
        public IHashObjectList GetShareFeeCredence(long billnumberid, int billtype, IDbContext dbContext)
        {
            string strCSql = @"SELECT distinct b.billnumberid,b.draft,b.billcode,b.billtype,b.poster,b.posttime,b.redword FROM DBO.BILL_CREDENCEINDEX b 
                           where b.FROMBILLNUMBERID = @INTBLUEBILLNUMBERID AND b.FROMBILLTYPE = @INTBILLTYPE AND (b.IMPORTTYPE = -786 or b.IMPORTTYPE = -785 or b.IMPORTTYPE = -784) AND b.redword = 0
                           ";
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@INTBLUEBILLNUMBERID", billnumberid);
            param.Add("@INTBILLTYPE", billtype);

            return dbContext.Select(strCSql.ToString(), param, dbContext.Transaction);
        }
        /// <summary>
        /// Like the context overload of GetShareFee, but it has no redword filter. Rows of any
        /// redword value are returned from both the fee and the fund index.
        /// </summary>
        public IHashObjectList GetShareFeeAll(long billnumberid, int billtype, IDbContext dbContext)
        {
            string strCSql = @"SELECT distinct b.billnumberid,b.draft,b.billcode,b.billtype,b.poster,b.posttime,b.redword FROM DBO.BILL_FEEINDEX b 
                           where b.FROMBILLNUMBERID = @INTBLUEBILLNUMBERID AND b.FROMBILLTYPE = @INTBILLTYPE AND (b.IMPORTTYPE = -786 or b.IMPORTTYPE = -785 or b.IMPORTTYPE = -784)
                           UNION ALL 
                           SELECT distinct a.billnumberid,a.draft,a.billcode,a.billtype,a.poster,a.posttime,a.redword FROM DBO.BILL_FUNDINDEX a 
                           where a.FROMBILLNUMBERID = @INTBLUEBILLNUMBERID AND a.FROMBILLTYPE = @INTBILLTYPE AND (a.IMPORTTYPE = -786 or a.IMPORTTYPE = -785 or a.IMPORTTYPE = -784) ";
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@INTBLUEBILLNUMBERID", billnumberid);
            param.Add("@INTBILLTYPE", billtype);

            return dbContext.Select(strCSql.ToString(), param, dbContext.Transaction);
        }
        /// <summary>
        /// Like the context overload of GetShareFeeCredence, but it has no redword filter, so
        /// credence rows of any redword value are returned.
        /// </summary>
        public IHashObjectList GetShareFeeCredenceAll(long billnumberid, int billtype, IDbContext dbContext)
        {
            string strCSql = @"SELECT distinct b.billnumberid,b.draft,b.billcode,b.billtype,b.poster,b.posttime,b.redword FROM DBO.BILL_CREDENCEINDEX b 
                           where b.FROMBILLNUMBERID = @INTBLUEBILLNUMBERID AND b.FROMBILLTYPE = @INTBILLTYPE AND (b.IMPORTTYPE = -786 or b.IMPORTTYPE = -785 or b.IMPORTTYPE = -784)
                           ";
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@INTBLUEBILLNUMBERID", billnumberid);
            param.Add("@INTBILLTYPE", billtype);

            return dbContext.Select(strCSql.ToString(), param, dbContext.Transaction);
        }

        /// <summary>
        /// 验证销售小票是否有资金单据,存在返回true
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        public bool CheckIfFromFeeBefore(long billNumberId, int billType)
        {
            // Checks the bill given by the parameters itself, not the bills sourced from it: the
            // parameters are matched against BILLNUMBERID and BILLTYPE. The result is true when
            // that bill exists in the fund or credence index and meets all of these conditions: it
            // has one of the three import types, its FROMBILLTYPE is in the listed set, and its
            // source bill is present with redword 0 in the buy, sale or stock index.
            using (IDbContext tdb = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                string strSQL = @"SELECT a.BILLNUMBERID FROM DBO.BILL_FUNDINDEX a
                INNER JOIN (
                SELECT BILLNUMBERID,BILLTYPE FROM BILL_BUYINDEX bi where bi.redword = 0
                UNION ALL
                SELECT BILLNUMBERID,BILLTYPE FROM BILL_SALEINDEX si where si.redword = 0
                UNION ALL
                SELECT BILLNUMBERID,BILLTYPE FROM BILL_STOCKINDEX pi where pi.redword = 0
                ) t1 on a.frombillnumberid = t1.billnumberid and a.frombilltype = t1.billtype
                where a.BILLNUMBERID = @BILLNUMBERID AND a.BILLTYPE = @BILLTYPE AND (a.IMPORTTYPE = -786 or a.IMPORTTYPE = -785 or a.IMPORTTYPE = -784) AND a.FROMBILLTYPE IN (11,34,16)

                UNION ALL
                (SELECT c.BILLNUMBERID FROM DBO.Bill_CredenceIndex c
                INNER JOIN (
                SELECT BILLNUMBERID,BILLTYPE FROM BILL_BUYINDEX bi where bi.redword = 0
                UNION ALL
                SELECT BILLNUMBERID,BILLTYPE FROM BILL_SALEINDEX si where si.redword = 0
                UNION ALL
                SELECT BILLNUMBERID,BILLTYPE FROM BILL_STOCKINDEX pi where pi.redword = 0
                ) t on c.frombillnumberid = t.billnumberid and c.frombilltype = t.billtype
                where c.BILLNUMBERID = @BILLNUMBERID AND c.BILLTYPE = @BILLTYPE AND (c.IMPORTTYPE = -786 or c.IMPORTTYPE = -785 or c.IMPORTTYPE = -784) AND c.FROMBILLTYPE IN (11,34,16)
                )";
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@billnumberid", billNumberId);
                parameters.Add("@billtype", billType);
                // Only the row count is used, so the number of matching rows does not matter, just
                // whether there is at least one. The last argument is passed through unchanged to
                // QueryDataTable.
                return tdb.QueryDataTable(strSQL, parameters, tdb.Transaction, 3600).Rows.Count > 0;
            }
        }

        /// <summary>
        /// 验证该小票单是否有业务单据,存在返回true
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        public bool CheckIfFromSaleFee(long billNumberId, int billType)
        {
            // Also tests the given bill itself. It looks for an ARAP index row of that bill with
            // import type -785 and FROMBILLTYPE 11 whose source bill exists in the sale index. The
            // sale index is not filtered on redword here.
            using (IDbContext tdb = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                string strSQL = @"SELECT b.BILLNUMBERID FROM DBO.BILL_ARAPINDEX b
                inner join dbo.bill_saleindex s on s.billnumberid = b.frombillnumberid and s.billtype = b.frombilltype
                where b.BILLNUMBERID = @BILLNUMBERID AND b.BILLTYPE = @BILLTYPE AND b.IMPORTTYPE = -785 AND b.FROMBILLTYPE = 11";
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@billnumberid", billNumberId);
                parameters.Add("@billtype", billType);
                // Returns true as soon as the query yields at least one row, and false when it
                // yields none.
                return tdb.QueryDataTable(strSQL, parameters, tdb.Transaction, 3600).Rows.Count > 0;
            }
        }

        /// <summary>
        /// 获取该小票的业务单据
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        public IHashObjectList GetBillsFromSaleFee(long billNumberId, int billType)
        {
            // Works in the opposite direction from CheckIfFromSaleFee: it lists ARAP index bills
            // whose source is the given bill. The query requires FROMBILLTYPE to equal both
            // @BILLTYPE and 11, so rows come back only when billType is 11. The rows are ordered
            // by billtype ascending.
            using (IDbContext tdb = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                string strSQL = @"SELECT BILLNUMBERID,BILLTYPE,BILLCODE,POSTER,POSTTIME,redword FROM DBO.BILL_ARAPINDEX b  
                where b.FROMBILLNUMBERID = @BILLNUMBERID AND b.FROMBILLTYPE = @BILLTYPE AND b.IMPORTTYPE = -785 AND b.FROMBILLTYPE = 11 order by b.billtype asc";
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@billnumberid", billNumberId);
                parameters.Add("@billtype", billType);
                return tdb.Select(strSQL, parameters, tdb.Transaction, 3600);
            }
        }
        /// <summary>
        /// 获取该小票的业务单据
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        public IHashObjectList GetBillsFromSaleFee(long billNumberId, int billType, IDbContext dbContext)
        {
            // Same query as the overload above, run on the caller's context and transaction
            // instead of a new context.
            string strSQL = @"SELECT BILLNUMBERID,BILLTYPE,BILLCODE,POSTER,POSTTIME,redword FROM DBO.BILL_ARAPINDEX b  
            where b.FROMBILLNUMBERID = @BILLNUMBERID AND b.FROMBILLTYPE = @BILLTYPE AND b.IMPORTTYPE = -785 AND b.FROMBILLTYPE = 11 order by b.billtype asc";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@billnumberid", billNumberId);
            parameters.Add("@billtype", billType);
            return dbContext.Select(strSQL, parameters, dbContext.Transaction, 3600);
        }
    }
}
