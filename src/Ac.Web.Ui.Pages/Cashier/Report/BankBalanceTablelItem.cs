/*
 * Detail page of the bank balance adjustment table for one cashier account up to DateEnd.
 * Enterprise-side items are opening items of DataType 0 plus unreconciled account bills. Bank-side
 * items are opening items of DataType 1 plus unreconciled journal entries. Each side is merged
 * with UNION ALL into one list. The four summary rows show the passed-in book and bank balances,
 * the sums of those lists as additions and deductions, and the passed-in adjusted balances, which
 * are not recomputed here.
 */
using Ac.Business.Core.Extension;
using Ac.Core.Cache;
using Ac.Model;
using Ac.Model.Cashier;
using Ac.Model.Cashier.Bill;
using Ac.Model.Cashier.Report;
using Ac.Web.Core;
using Galbenia.Web;
using Models;
using System.Collections.Generic;
using System.Linq;

namespace Ac.Web.Ui.Pages.Cashier.Report
{
    public class BankBalanceTablelItem : PageController<BankBalanceTableDto>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetSettlementType(true);
            // The keys come from nameof, so the client reads them under the exact permission
            // property names.
            Context[nameof(UserPermission.Limit_BankBalanceTablel_Print)] = UserPermission.Limit_BankBalanceTablel_Print;
            Context[nameof(UserPermission.Limit_BankBalanceTablel_Export)] = UserPermission.Limit_BankBalanceTablel_Export;
            GridDataBind();
        }

        private void GridDataBind()
        {
            // Both halves of each union project into Ac_Bas_Cashier_Bank_Init_Item_Dto with the
            // same members, which UNION ALL needs. Bills supply BusinessDate as SettlementDate.
            // pageParams.DateEnd must have a value.
            var getEnterpriseProperty = DbManger.Queryable<Ac_Bas_Cashier_Bank_Init_Item_Db>().Where(p => p.Caid == pageParams.Caid && p.DataType == 0 && p.SettlementDate <= pageParams.DateEnd.Value).Select(p => new Ac_Bas_Cashier_Bank_Init_Item_Dto { SettlementDate = p.SettlementDate, Comment = p.Comment, Eid = p.Eid, SettlementType = p.SettlementType, SettlementNo = p.SettlementNo, BorrowTotalY = p.BorrowTotalY, LoanTotalY = p.LoanTotalY, BorrowTotal = p.BorrowTotal, LoanTotal = p.LoanTotal });
            var getEnterpriseArents = DbManger.Queryable<Ac_Bill_Cashier_Account_Db>().Where(p => p.Caid == pageParams.Caid && p.BusinessDate <= pageParams.DateEnd.Value && p.AccountCheckState == 0).Select(p => new Ac_Bas_Cashier_Bank_Init_Item_Dto { SettlementDate = p.BusinessDate, Comment = p.Comment, Eid = p.Eid, SettlementType = p.SettlementType, SettlementNo = p.SettlementNo, BorrowTotalY = p.BorrowTotalY, LoanTotalY = p.LoanTotalY, BorrowTotal = p.BorrowTotal, LoanTotal = p.LoanTotal });
            var getEnterprise = DbManger.BizDb.UnionAll(getEnterpriseProperty, getEnterpriseArents).ToList();

            var getBankProperty = DbManger.Queryable<Ac_Bas_Cashier_Bank_Init_Item_Db>().Where(p => p.Caid == pageParams.Caid && p.DataType == 1 && p.SettlementDate <= pageParams.DateEnd.Value).Select(p => new Ac_Bas_Cashier_Bank_Init_Item_Dto { BusinessDate = p.BusinessDate, SettlementDate = p.SettlementDate, Comment = p.Comment, Eid = p.Eid, SettlementType = p.SettlementType, SettlementNo = p.SettlementNo, BorrowTotalY = p.BorrowTotalY, LoanTotalY = p.LoanTotalY, BorrowTotal = p.BorrowTotal, LoanTotal = p.LoanTotal });
            // Only rows with AccountCheckState 0 are taken from bills and journal entries; opening
            // items are taken regardless of that state.
            var getBankArents = DbManger.Queryable<Ac_Bill_Cashier_Journal_Db>().Where(p => p.Caid == pageParams.Caid && p.BusinessDate <= pageParams.DateEnd.Value && p.AccountCheckState == 0);
            var getBankArents1 = getBankArents.Select(p => new Ac_Bas_Cashier_Bank_Init_Item_Dto { BusinessDate = p.BusinessDate, SettlementDate = p.SettlementDate, Comment = p.Comment, Eid = p.Eid, SettlementType = p.SettlementType, SettlementNo = p.SettlementNo, BorrowTotalY = p.BorrowTotalY, LoanTotalY = p.LoanTotalY, BorrowTotal = p.BorrowTotal, LoanTotal = p.LoanTotal });
            var getBank = DbManger.BizDb.UnionAll(getBankProperty, getBankArents1).ToList();
            // Cid 9999 sums the BorrowTotal and LoanTotal columns, and any other Cid sums the Y
            // columns. For example, enterprise rows with LoanTotal 100 and 50 under Cid 9999 give
            // 150 on the left plus row, and their BorrowTotal sum is the left minus row. The bank
            // list feeds the right side the same way, with BorrowTotal to plus and LoanTotal to
            // minus.
            var list = new List<dynamic>
            {
                new
                {
                    LeftLabel="企业银行存款出纳余额",
                    LeftValue=pageParams.BookTotal,
                    RightLabel="银行对账单余额",
                    RightValue=pageParams.BankTotal
                },
                new
                {
                    LeftLabel=" 加：银行已收企业未收",
                    LeftValue=getEnterprise.Sum(p=>pageParams.Cid==9999?p.LoanTotal:p.LoanTotalY),
                    RightLabel=" 加：企业已收银行未收",
                    RightValue=getBank.Sum(p=>pageParams.Cid==9999?p.BorrowTotal:p.BorrowTotalY)
                },
                new
                {
                    LeftLabel=" 减：银行已付企业未付",
                    LeftValue=getEnterprise.Sum(p=>pageParams.Cid==9999?p.BorrowTotal:p.BorrowTotalY ),
                    RightLabel=" 减：企业已付银行未付",
                    RightValue=getBank.Sum(p=>pageParams.Cid==9999?p.LoanTotal:p.LoanTotalY )
                },
                new
                {
                    LeftLabel="调整后的余额（企业）",
                    LeftValue=pageParams.BookTotalAdjust,
                    RightLabel="调整后的余额（银行）",
                    RightValue=pageParams.BankTotalAdjust
                },
            };
            // Names are filled after the sums, so they serve only the two detail grids.
            getEnterprise.SetFullName(p => p.Eid, p => p.Efullname, BasType.Etype);
            getBank.SetFullName(p => p.Eid, p => p.Efullname, BasType.Etype);
            Context["GridDataSource"] = list;
            Context["GridEnterpriseDataSource"] = getEnterprise;
            Context["GridBankDataSource"] = getBank;
        }
    }
}
