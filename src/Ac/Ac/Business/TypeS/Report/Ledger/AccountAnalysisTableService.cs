/*
 * Builds a one-table account analysis for a parent account code. It loads the parent's leaf
 * sub-accounts and sums voucher items per sub-account and for the parent over the current date
 * range and, when QueryHistory is set, over a history range. The figures go into a DataTable with
 * one amount column per sub-account. QueryData fills the fields par, atypeList and currentAtype
 * first, because both SQL builders read atypeList for their account filter and GetParentTotal
 * reads currentAtype.Direction. The result field carries either the lookup error or the finished
 * table, so each instance holds per-call state.
 */
using Ac.IBusiness.Report.Ledger;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using Models;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Ac.Business.TypeS.Report.Ledger
{
    public class AccountAnalysisTableService : IAccountAnalysisTableService
    {
        private AccountAnalysisTableQueryParams par;
        private List<Ac_Bas_Account_Dto> atypeList;
        private Ac_Bas_Account_Dto currentAtype;
        /// <summary>
        /// Replaced by CreateErrorResult when the account lookup finds nothing, and replaced again
        /// by DataProcessing before it is filled.
        /// </summary>
        private ObjResult<AccountAnalysisTableDto> result = new ObjResult<AccountAnalysisTableDto>();
        
        public ObjResult<AccountAnalysisTableDto> QueryData(AccountAnalysisTableQueryParams par)
        {
            this.par = par;
            GetAccountList();
            // Stops before any voucher query when no sub-account remains. result then holds either
            // the lookup error or the initial empty result, which happens when only the parent
            // itself matched and was removed.
            if (atypeList == null || atypeList.Count == 0) return result;
            DataProcessing();
            return result;
        }

        private void DataProcessing()
        {
             var currentBillList = GetBillData(1);
            // Without history, an empty list and a zero total keep the later dictionary and row
            // code working unchanged.
            var historyBillList = par.QueryHistory? GetBillData(2):new List<Ac_Bill_Voucher_Item_Db>();
            var currentTotal = GetParentTotal(1);
            var historyTotal = par.QueryHistory?GetParentTotal(2) : 0.0000M;

            result = new ObjResult<AccountAnalysisTableDto>();

           

            var columnList = new List<AccountAnalysisTableDto.Columns>();
            // Maps each sub-account Id to its FullName for column captions. Every Aid the bill
            // query returns is in atypeList because of its IN filter, so the caption lookups below
            // find a key.
            var dicCurrentAtype = atypeList.OrderBy(p => p.UserCode).ToDictionary(p => p.Id, p => p.FullName);
            // Aid keys are unique because GetBillData groups by account Id.
            var currentDic = currentBillList.ToDictionary(p => p.Aid, p => p.Total.ToTotal());
            var historyDic = historyBillList.ToDictionary(p => p.Aid, p => p.Total.ToTotal());

            DataTable table = new DataTable();
            table.Columns.Add("usercode");
            table.Columns.Add("fullname");
            table.Columns.Add("period");
            table.Columns.Add("totalmount");
            // Amount columns are string-typed so the same columns can also hold the percentage
            // text of the analysis row.
            var amtType = typeof(string);
            // With ShowAccountsWithTotalData, every sub-account gets a column even without
            // vouchers. Otherwise only accounts with activity get one: in the current period, or
            // in either period when history is queried, where Union removes duplicates.
            if (par.ShowAccountsWithTotalData) {
                foreach (var item in dicCurrentAtype) {
                    table.Columns.Add($"aid{item.Key}", amtType);
                    columnList.Add(new AccountAnalysisTableDto.Columns()
                    {
                        Caption = item.Value,
                        DataField = $"aid{item.Key}",
                        Aid = item.Key
                    });
                }
            } else {
                if (!par.QueryHistory) {
                    foreach (var item in currentDic) {
                        table.Columns.Add($"aid{item.Key}", amtType);
                        columnList.Add(new AccountAnalysisTableDto.Columns()
                        {
                            Caption = dicCurrentAtype[item.Key],
                            DataField = $"aid{item.Key}",
                            Aid = item.Key
                        });
                    }
                } else {
                    foreach (var Aid in currentDic.Keys.Union(historyDic.Keys)) {
                        table.Columns.Add($"aid{Aid}", amtType);
                        columnList.Add(new AccountAnalysisTableDto.Columns()
                        {
                            Caption = dicCurrentAtype[Aid],
                            DataField = $"aid{Aid}",
                            Aid = Aid
                        });
                    }
                }
            }
            var dr = table.NewRow();
            dr["usercode"] = par.AccountUserCode;
            dr["fullname"] = par.AccountFullName;
            dr["period"] = "当前期间";
            dr["totalmount"] = currentTotal;
            foreach (var col in columnList) {
                // Accounts with no vouchers in the period show 0.0000.
                dr[col.DataField] = currentDic.ContainsKey(col.Aid) ? currentDic[col.Aid] : 0.0000M;
            }
            table.Rows.Add(dr);
            // Without history the table has just the current-period row.
            if (!par.QueryHistory) {
                result.data = new AccountAnalysisTableDto()
                {
                    ColumnInfo = columnList,
                    ReportData = table
                };
                return;
            }

            var drH = table.NewRow();
            drH["usercode"] = par.AccountUserCode;
            drH["fullname"] = par.AccountFullName;
            drH["period"] = "历史期间";
            drH["totalmount"] = historyTotal;
            foreach (var col in columnList) {
                drH[col.DataField] = historyDic.ContainsKey(col.Aid) ? historyDic[col.Aid] : 0.0000M;
            }
            table.Rows.Add(drH);

            // dr1 holds current minus history, dr2 the change as a percentage of history.
            var dr1 = table.NewRow();
            var dr2 = table.NewRow();

            dr1["usercode"] = string.Empty;
            dr1["fullname"] = string.Empty;
            dr1["period"] = "对比差额";

            dr2["usercode"] = string.Empty;
            dr2["fullname"] = string.Empty;
            dr2["period"] = "对比分析";

            decimal a = currentTotal,b = historyTotal;

            
            
            dr1["totalmount"] = a - b;
            // Example: current 150 and history 100 give a difference of 50 and a ratio of
            // (50/100)*100 = 50, passed through ToPercentage with "%" appended. A zero history
            // value yields "0%" instead of dividing by zero.
            if (a - b == 0.0000M || b == 0.0000M) {
                dr2["totalmount"] = "0%";
            } else {
                dr2["totalmount"] = ((((a - b)/b)*100).ToPercentage()) + "%";
            }
            foreach (var col in columnList) {
                 // a and b are reused per column with the same zero default as the rows above.
                 a = currentDic.ContainsKey(col.Aid) ? currentDic[col.Aid] : 0.0000M;
                 b = historyDic.ContainsKey(col.Aid) ? historyDic[col.Aid] : 0.0000M;
                dr1[col.DataField] = (a - b);
                if ((a - b) == 0.0000M || b == 0.0000M) {
                    dr2[col.DataField] = "0%";
                } else {
                    dr2[col.DataField] = ((((a - b) / b) * 100).ToPercentage()) + "%";
                }
            }
           
            table.Rows.Add(dr1);
            table.Rows.Add(dr2);
            result.data = new AccountAnalysisTableDto()
            {
                ColumnInfo = columnList,
                ReportData = table
            };
        }

        private List<Ac_Bill_Voucher_Item_Db> GetBillData(int type)
        {
            // Sums BorrowTotal minus LoanTotal per account and negates it when the account's
            // Direction is not 0. {0} receives the filter built below.
            var SQL = @"select c.Id as Aid , 
                (SUM(b.BorrowTotal) - SUM(b.LoanTotal) ) * ( case when c.Direction = 0 then  1 else  -1 end ) as Total 
                from Ac_Bill_Voucher_Index a 
                join Ac_Bill_Voucher_Item b on a.Id = b.Mid
                join Ac_Bas_Account c on b.Aid = c.Id
                where a.BillDate between @startDate and @endDate 
                {0}
                group by c.Id,c.Direction ";
     
            // Excludes SourceType 2 and requires RedState 0. It takes BillState 3 only, or 0 and 3
            // when IncludeUnbookkeptVouchers is set, and is limited to the sub-account Ids. A type
            // of 1 picks the current date range; any other value picks the history range.
            var Filter = $" AND a.SourceType != 2  AND {( par.IncludeUnbookkeptVouchers?"a.BillState in (0,3) ": " a.BillState  = 3 ")} AND a.RedState = 0  AND b.Aid IN ({string.Join(",", atypeList.Select(s=>s.Id).ToArray())}) ";
            SQL = string.Format(SQL, Filter);
            var DbpamConditions = new
            {
                startDate = (type == 1 ? par.BillDateStart : par.BillDateStartH).Format("yyyy-MM-dd"),
                endDate = (type == 1 ? par.BillDateEnd : par.BillDateEndH).Format("yyyy-MM-dd")
            };
            return DbManger.Ado.SqlQuery<Ac_Bill_Voucher_Item_Db>(SQL, DbpamConditions).ToList();
            
        }

        private decimal GetParentTotal(int type)
        {
            // Uses the same filter but returns one unsigned sum across all sub-accounts. The sign
            // comes afterwards from the parent's Direction, not from each child's.
            var SQL = @"select (SUM(b.BorrowTotal) - SUM(b.LoanTotal))  as Total  
                from Ac_Bill_Voucher_Index a 
                join Ac_Bill_Voucher_Item b on a.Id = b.Mid
                where a.BillDate between @startDate and @endDate 
                {0} ";

            var Filter = $" AND a.SourceType != 2  AND {(par.IncludeUnbookkeptVouchers ? "a.BillState in (0,3) " : " a.BillState  = 3 ")} AND a.RedState = 0  AND b.Aid IN ({string.Join(",", atypeList.Select(s => s.Id).ToArray())}) ";
            SQL = string.Format(SQL, Filter);
            var DbpamConditions = new
            {
                startDate = (type == 1 ? par.BillDateStart : par.BillDateStartH).Format("yyyy-MM-dd"),
                endDate = (type == 1 ? par.BillDateEnd : par.BillDateEndH).Format("yyyy-MM-dd")
            };
            return DbManger.Ado.GetDecimal(SQL, DbpamConditions).ToTotal() * (currentAtype.Direction?-1:1) ;
        }

        private List<Ac_Bas_Account_Dto> GetAccountList()
        {
            // Under sid 2, matches the account whose UserCode equals the input and has children
            // (SonNum > 0), plus accounts with no children and Leveal > 1 whose code starts with
            // the input.
            var SQL = @"  SELECT ID,FullName,UserCode,Direction from ac_bas_account where sid = 2 AND (( Leveal > 1 AND SonNum = 0 AND UserCode LIKE @UserCode1 ) or (SonNum > 0 AND UserCode = @UserCode )) ";
            atypeList = DbManger.Ado.SqlQuery<Ac_Bas_Account_Dto>(SQL, new { UserCode = par.AccountUserCode, UserCode1 = par.AccountUserCode + "%" });
            // No match sets the error result. atypeList is already empty, so QueryData stops on
            // its count check.
            if (atypeList.Count ==0) {
               CreateErrorResult("科目仅支持父类科目，请确认！");return null;
            }
            // Moves the parent out of the list into currentAtype, leaving only the leaf accounts
            // as columns.
            currentAtype = atypeList.FirstOrDefault(p => p.UserCode == par.AccountUserCode);
            atypeList.Remove(currentAtype);
            return atypeList;
        }

        private void CreateErrorResult(string message) {
            result = ObjResult<AccountAnalysisTableDto>.Error(message);
        }
    }
}
