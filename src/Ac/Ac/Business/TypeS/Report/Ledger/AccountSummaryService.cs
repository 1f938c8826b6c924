/*
 * Builds an account summary report. It loads the accounts of the requested Sid, sums voucher
 * BorrowTotal and LoanTotal amounts per leaf account (and per currency when needed), and rolls
 * those sums up into parent accounts, type subtotals and a grand total. GetPageList stores the
 * query and currency mode in fields that GetAccountList, BuildEmptyData, GetBillData and
 * DataProcessing read in that order. BuildEmptyData makes a zero row for each account and currency
 * so accounts without vouchers still appear. Result rows sort by Cid, then Type, then SortId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using Ac.IBusiness.Report.Ledger;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using Microsoft.SqlServer.Server;
using Ac.Model.Enum.Report;
using Ac.Model.Enum;
using Models;
using Ac.Business.TypeS.Extension;
using Ac.Model.S3.Enum;
using Ac.Core.Cache;
using Ac.Core.Extension;

namespace Ac.Business.TypeS.Report.Ledger
{
    public class AccountSummaryService : IAccountSummaryService
    {
        /// <summary>
        /// Per-request state written by GetPageList and read by the private methods; each call
        /// overwrites it.
        /// </summary>
        AccountSummaryQueryParams par;
        /// <summary>
        /// True only when every currency is requested (Cid -1) in CurrencyTotal format; then rows
        /// are built per cached currency and voucher sums are grouped by cid.
        /// </summary>
        bool isMulticurrency;
        List<Ac_Bas_Currency_Dto> currencyList;
        private List<AccountSummaryListDto> emptyAtypeList;
        private List<AccountSummaryListDto> emptySumList;
        List<Ac_Bas_Account_Dto> atypeList;
        /// <summary>
        /// Comma-separated Ids of leaf accounts (SonNum 0), pasted into the IN list of the voucher
        /// query.
        /// </summary>
        string allAtypeId;

        public List<AccountSummaryListDto> GetPageList(AccountSummaryQueryParams par)
        {
            this.par = par;
            isMulticurrency = par.Cid == -1 && par.BookFormats == BookFormat.CurrencyTotal;


            // Used only to list the cids when isMulticurrency is set.
            currencyList = CacheCurrency.Data;

            GetAccountList();

            // Returning here skips BuildEmptyData and the voucher query when the Sid has no usable
            // accounts.
            if (atypeList.Count() == 0)
            {
                return new List<AccountSummaryListDto>();
            }

            BuildEmptyData();

            return DataProcessing();
        }

        /// <summary>
        /// 数据处理
        /// </summary>
        private List<AccountSummaryListDto> DataProcessing()
        {
            //分组统计凭证金额
            var bills = GetBillData();

            // Left join of every account row onto the summed voucher rows by Cid and Aid; accounts
            // with no match keep zero amounts. The Cid on bill rows must equal the Cid
            // BuildEmptyData chose: for example, a request for Cid 0 filters cids 0 and 1, the SQL
            // maps 0 to 1, and the empty rows also use 1.
            var sumData = (from main in emptyAtypeList
                           join a in bills on new { main.Cid, main.Aid } equals new { a.Cid, a.Aid } into billCurrent
                           from current in billCurrent.DefaultIfEmpty()
                           select new AccountSummaryListDto
                           {
                               SortId = main.SortId,
                               Cid = main.Cid,
                               Aid = main.Aid,
                               Type = main.Type,
                               TypeId = main.TypeId,
                               Leveal = main.Leveal,
                               SonNum = main.SonNum,
                               UserCode = main.UserCode,
                               FullName = main.FullName,
                               BorrowTotal = current == null ? 0 : current.BorrowTotal,
                               BorrowTotalY = current == null ? 0 : current.BorrowTotalY,
                               LoanTotal = current == null ? 0 : current.LoanTotal,
                               LoanTotalY = current == null ? 0 : current.LoanTotalY,
                           })
                           .ToList();


            //明细账户
            var dataList = sumData.Where(s => s.SonNum == 0).ToList();

            //非明细账户
            var dataListY = sumData.Where(s => s.SonNum >0).ToList();

            //累加非明细账户下属账户的数据
            for (int k = 0; k < dataListY.Count; k++)
            {
                // current is the same object held in sumData, so adding to it updates the row that
                // is returned.
                var current = dataListY[k];
                
                var typeId =  current.TypeId;
                var length = typeId.Length;

                // A parent collects every leaf row of its Cid whose TypeId starts with its own and
                // is longer; for parent "0001", a leaf "00010003" is added. Only leaf rows are
                // summed, so a grandparent does not also count its middle parents.
                foreach (var item in dataList.Where(i=>i.Cid == current.Cid && i.TypeId.Length > length && i.TypeId.Substring(0,length) == typeId))
                {
                    current.BorrowTotal += item.BorrowTotal;
                    current.BorrowTotalY += item.BorrowTotalY;
                    current.LoanTotal += item.LoanTotal;
                    current.LoanTotalY += item.LoanTotalY;
                }
            }



            //累加5类
            var type5Sums = dataList.Where(p => p.SonNum == 0)
                                  .GroupBy(p => new { p.Cid, p.Type })
                                  .Select(p => new AccountSummaryListDto
                                  {
                                      Cid = p.Key.Cid,
                                      Type = p.Key.Type,
                                      BorrowTotal = p.Sum(s => s.BorrowTotal),
                                      BorrowTotalY = p.Sum(s => s.BorrowTotalY),
                                      LoanTotal = p.Sum(s => s.LoanTotal),
                                      LoanTotalY = p.Sum(s => s.LoanTotalY),
                                  }).ToList();

            //累加1类到5类的总数

            var type5SumsList = (from main in emptySumList
                                 join item in type5Sums on new { main.Cid, main.Type } equals new { item.Cid, item.Type } 
                                 where main.SortId < 7
                                 select new AccountSummaryListDto
                                 {
                                     // The inner join yields a subtotal row only for types 1 to 6
                                     // that have leaf accounts for that Cid; SortId < 7 leaves out
                                     // the total row.
                                     SortId = main.SortId,
                                     Cid = main.Cid,
                                     Type = main.Type,
                                     UserCode = main.UserCode,
                                     FullName = main.FullName,
                                     BorrowTotal = item == null ? 0 : item.BorrowTotal,
                                     BorrowTotalY = item == null ? 0 : item.BorrowTotalY,
                                     LoanTotal = item == null ? 0 : item.LoanTotal,
                                     LoanTotalY = item == null ? 0 : item.LoanTotalY,
                                 }).ToList();


            //累加总计
            var allSums = type5Sums.GroupBy(p => new { p.Cid })
                                  .Select(p => new AccountSummaryListDto
                                  {
                                      Cid = p.Key.Cid,
                                      Type = 7,
                                      BorrowTotal = p.Sum(s => s.BorrowTotal),
                                      BorrowTotalY = p.Sum(s => s.BorrowTotalY),
                                      LoanTotal = p.Sum(s => s.LoanTotal),
                                      LoanTotalY = p.Sum(s => s.LoanTotalY),
                                  }).ToList();

            // The grand total sums all of the Cid's type groups, including any Type value outside
            // 1 to 6 that has no subtotal row.
            var allSumsList = (from main in emptySumList
                               join item in allSums on new { main.Cid } equals new { item.Cid }
                               where main.SortId == 7
                               select new AccountSummaryListDto
                               {
                                   SortId = main.SortId,
                                   Cid = main.Cid,
                                   Type = main.Type,
                                   UserCode = main.UserCode,
                                   FullName = main.FullName,
                                   BorrowTotal = item == null ? 0 : item.BorrowTotal,
                                   BorrowTotalY = item == null ? 0 : item.BorrowTotalY,
                                   LoanTotal = item == null ? 0 : item.LoanTotal,
                                   LoanTotalY = item == null ? 0 : item.LoanTotalY,
                               }).ToList();


            // These filters apply only to account rows; subtotal and total rows are always added
            // afterwards.
            var expressionWhere = PredicateBuilder.True<AccountSummaryListDto>();

            // Hides accounts deeper than the requested grade.
            expressionWhere = expressionWhere.And(s=>s.Leveal <= par.ATypeGrade);
            if (!par.ShowAccountsWithTotalData)
            {
                // Only BorrowTotal and LoanTotal are checked, so a row whose only nonzero values
                // are the Y amounts is hidden.
                expressionWhere = expressionWhere.And(s => 
                s.BorrowTotal != 0 || s.LoanTotal != 0
                );

            }

            // Subtotals have SortId 1 to 6 and accounts start at 8, so within each Cid and Type
            // the subtotal comes before its accounts, and the Type 7 total comes after types 1 to
            // 6.
            var result = sumData.Where(expressionWhere.Compile()).Union(type5SumsList).Union(allSumsList).OrderBy(s=>s.Cid).ThenBy(s=>s.Type).ThenBy(s=>s.SortId).ToList();

            return result;

        }


        private List<Ac_Bas_Account_Dto> GetAccountList()
        {
            // Only accounts of par.Sid with a non-empty UserCode; the UserCode order becomes the
            // SortId order.
            String sqlWhere = string.Format(" Sid  = {0} AND UserCode !='' ", par.Sid);

            string atypeSql = string.Format(@" SELECT id,FullName,TypeId,UserCode,SonNum ,Leveal,Direction ,[Type]   FROM dbo.Ac_Bas_Account  WHERE {0}   ORDER BY UserCode ", sqlWhere);

            atypeList = DbManger.SqlQueryable<Ac_Bas_Account_Dto>(atypeSql).ToList();

            // Vouchers are fetched only for leaf accounts; parents get their amounts from the
            // rollup in DataProcessing.
            allAtypeId = string.Join(",", atypeList.Where(s => s.SonNum == 0).Select(s => s.Id).ToArray());


            return atypeList;
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <returns></returns>
        private List<AccountSummaryListDto> GetBillData()
        {
            String selectField = string.Empty;

            String where = string.Empty;

            string groupCondition = string.Empty;


            where += string.Format("  a.Sid = {0}  AND a.BillDate BETWEEN  '{1}' AND  '{2}'  AND {3}", par.Sid, par.BillDateStart.Format("yyyy-MM-dd"), par.BillDateEnd.Format("yyyy-MM-dd"), Extension.SqlFunExtension.PermissionFiltering(par.CreateTypeId, "a.CreateId", BaseInfoType.Etype));

            //凭证状态
            if (par.BookkStatus == 0)
            {
                where += " AND a.BillState IN (0,3) ";
            }
            else if (par.BookkStatus == 1)  //已记账
            {
                //凭证状态是已记账的，并且不是已红冲的单据
                where += " AND a.BillState = 3  AND a.RedState = 0   ";

            }
            else if (par.BookkStatus == 2)  //未记账
            {
                where += " AND a.BillState =  0  ";
            }


            //科目id
            where += string.Format("  AND b.Aid IN ({0}) ", allAtypeId);

            // A start of 0 or more applies, but an end applies only above 0, so an end of 0 sets
            // no upper bound.
            if (par.VoucherNoStart != null && par.VoucherNoStart >= 0)
            {
                where += string.Format(" AND a.VoucherNo >= {0} ", par.VoucherNoStart);
            }

            if (par.VoucherNoEnd != null && par.VoucherNoEnd > 0)
            {
                where += string.Format(" AND a.VoucherNo <= {0} ", par.VoucherNoEnd);
            }



            // Cid -1 applies no filter; 0 or 1 matches stored cids 0 and 1 together; anything
            // above 1 must match exactly.
            if (par.Cid != -1)
            {
                where += par.Cid > 1 ? " AND b.Cid = " + par.Cid : " AND b.Cid In (0,1) ";
            }
            //如果查询多币别账，则需要按币别分组
            if (isMulticurrency || par.Cid != -1)
            {
                // Grouping by cid splits each account's sums per currency; without it all
                // currencies merge into one row per Aid.
                selectField = " ,t.cid ";
                groupCondition += " ,t.cid ";
            }


            selectField = " t.Aid  " + selectField + @"  ,
                SUM(t.BorrowTotal) AS BorrowTotal,
                SUM(t.LoanTotal) AS LoanTotal ";


            // In CurrencyTotal format each line's Total goes to the side that is nonzero: a line
            // with BorrowTotal 100 and Total 15 adds 15 to BorrowTotalY and 0 to LoanTotalY. In
            // other formats these columns are not selected.
            if (par.BookFormats == BookFormat.CurrencyTotal)
            {
                selectField += @" , SUM( CASE WHEN t.BorrowTotal !=0 THEN t.Total ELSE 0 END ) AS BorrowTotalY,
                SUM( CASE WHEN t.LoanTotal !=0 THEN t.Total ELSE 0 END ) AS LoanTotalY  ";
            }
            

            // The inner query maps cid 0 to 1 before grouping, so lines stored under 0 and 1 sum
            // together.
            var list = DbManger.SqlQueryable<AccountSummaryListDto>(string.Format(@"SELECT {0}
                        FROM (
	                        SELECT 
		                        CASE b.Cid WHEN 0 THEN 1 ELSE b.Cid END AS Cid ,
		                        b.Aid,  b.Total , b.BorrowTotal ,b.LoanTotal 
	                        FROM dbo.Ac_Bill_Voucher_Index a 
	                        JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid 
	                        WHERE {1}
                         ) t
                        GROUP BY 
                        t.Aid  {2}  ", selectField, where, groupCondition)).ToList();


            

            return list;
        }

        /// <summary>
        /// 构建初始数据
        /// </summary>
        private void BuildEmptyData()
        {

            emptyAtypeList = new List<AccountSummaryListDto>();
            emptySumList = new List<AccountSummaryListDto>();

            // Indentation indexed by Leveal: 0 spaces, then 3, then 4 more per level, so Leveal
            // must be 0 to 9.
            string[] spaceLength = new string[] { "", "   ", "       ", "           ", "               ", "                   ", "                       ", "                           ", "                               ", "                                   " };

            // When not splitting by currency, a single set of rows is built. It uses Cid 0 for
            // "all currencies", Cid 1 when 0 or 1 is requested, or the requested Cid otherwise.
            int[] cids = isMulticurrency ? currencyList.Select(p => p.cid).ToArray() : new int[] { par.Cid == -1 ? 0 : (par.Cid == 0 ? 1 : par.Cid) };

            // Index i gives the subtotal row Type i + 1 and UserCode (i + 1) * 10, so the third
            // label gets Type 3 and UserCode "30".
            string[] domainName = { "资产", "负债", "共同", "权益", "成本", "损益" };

            foreach (var cid in cids)
            {
                // SortId restarts at 8 for each cid, so account rows of different cids share
                // SortIds and are kept apart by sorting on Cid first.
                int SortId = 8; //从8自增，方便后续排序

                foreach (var item in atypeList)
                {
                    AccountSummaryListDto add = new AccountSummaryListDto();

                    add.SortId = SortId++;
                    add.Cid = cid;
                    add.Aid = item.Id;
                    add.Type = item.Type;
                    add.TypeId = item.TypeId;
                    add.Leveal = item.Leveal;
                    add.SonNum = item.SonNum;
                    add.UserCode = item.UserCode;
                    // The label is padded by account level so the hierarchy shows in the name
                    // column.
                    add.FullName = spaceLength[item.Leveal] + item.FullName;


                    emptyAtypeList.Add(add);

                }

                for (int i = 0; i < domainName.Length; i++)
                {


                    AccountSummaryListDto add = new AccountSummaryListDto();


                    add.SortId = i + 1;
                    add.Cid = cid;
                    add.Type = i + 1;
                    add.UserCode = ((i + 1)*10).ToString();
                    add.FullName = domainName[i];

                    emptySumList.Add(add);
                }
                // The total row has SortId 7 and Type 7 and no UserCode; DataProcessing fills it
                // by matching SortId 7.
                emptySumList.Add(new AccountSummaryListDto() { SortId = 7, Cid = cid, Type = 7,FullName = "总计" }); //添加总计

            }

        }
    }
}
