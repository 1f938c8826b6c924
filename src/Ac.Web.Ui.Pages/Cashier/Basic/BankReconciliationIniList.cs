/*
 * Supplies data for a bank reconciliation initial-balance page. Initialize reads the Sid 2 cashier
 * period joined to its accounting period. It puts a period label and print/export permissions into
 * the page context, and sends the enable state, begin date and an edit flag to the client.
 * GetDataList lists cashier accounts of AccountType 1 valid for the given cid, with their
 * enterprise and bank initial records, and then computes defaults and the difference for each row.
 */
using System.Collections.Generic;
using System.Linq;
using Ac.Model.Cashier;
using Galbenia.Web.Ajax;
using Ac.Web.Ui;
using Ac.Web.Core;
using Galbenia.Web.Script;
using System.Data;
using SqlSugar;
using System.Web;
using Galbenia.Web;
using Models;

namespace Ac.Web.Ui.Pages.Cashier.Basic
{
    public class BankReconciliationIniList : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // The null checks below cover the case where no period row is found, giving a
            // placeholder label, false flags and an empty begin date.
            var periodInfo = DbManger.BizDb.Queryable<Ac_Bas_Cashier_Period_Db, Ac_Bas_Period_Db>((m, b) => new JoinQueryInfos(JoinType.Inner, m.PeriodId == b.Id)).Where((m) => m.Sid == 2).Select((m, b) => new Ac_Bas_Cashier_Period_Dto()
            {
                Id = m.Id,
                IsEnable = m.IsEnable,
                PeriodId = b.Id,
                FYear = b.FYear,
                FMonth = b.FMonth,
                FbeginData = b.FbeginData,
            }).First();
            Context.SetQueryConditionDataSource(SourceType.PeriodQuery);
            Context["PeriodInfo"] = null == periodInfo ? "无" : string.Format("{0}年{1}月", periodInfo.FYear, periodInfo.FMonth);
            Context["Limit_BankReconciliationIni_Print"] = UserPermission.Limit_BankReconciliationIni_Print;
            Context["Limit_BankReconciliationIni_Export"] = UserPermission.Limit_BankReconciliationIni_Export;
            AddClientContext("IsEnable", null != periodInfo && periodInfo.IsEnable, true);
            AddClientContext("FbeginData", null == periodInfo ? "" : periodInfo.FbeginData.Format("yyyy-MM-dd"), true);
            // Editing is allowed only when a period exists, it is not yet enabled, and the user
            // holds the update permission.
            AddClientContext("CanModify", null != periodInfo && !periodInfo.IsEnable && UserPermission.Limit_BankReconciliationIni_Update, true);
        }
        [WebMethod]
        public ObjResult<List<BankReconciliationIniListDto>> GetDataList(int cid)
        {
            // The cid and Sid conditions sit inside the left-join clauses, so accounts without
            // init records still appear, with empty init values.
            var result = DbManger.BizDb.Queryable<Ac_Bas_Cashier_Account_Db, Ac_Bas_Account_Db, Ac_Bas_Cashier_Account_Init_Db, Ac_Bas_Cashier_Bank_Init_Db>((cashier, atype, cashierIni, bankIni) => new JoinQueryInfos(JoinType.Inner, cashier.Aid == atype.Id, JoinType.Left, cashier.Id == cashierIni.Caid && cashierIni.Sid == 2 && cashierIni.Cid == cid, JoinType.Left, cashier.Id == bankIni.Caid && bankIni.Sid == 2 && bankIni.Cid == cid))
                .Where((cashier, atype) => cashier.Sid == 2 && cashier.AccountType == 1 && atype.Sid == 2)
                .WhereIF(cid == 1, (cashier, atype) => atype.ValidCid <= 1 || atype.ValidCid == 9999)
                .WhereIF(cid > 1, (cashier, atype) => atype.ValidCid == cid || atype.ValidCid == 9999)
                .OrderBy((cashier) => cashier.UserCode)
                .Select((cashier, atype, cashierIni, bankIni) => new BankReconciliationIniListDto()
                {
                    Caid = cashier.Id,
                    UserCode = cashier.UserCode,
                    FullName = cashier.FullName,
                    AccountType = cashier.AccountType,
                    BankAccount = cashier.BankAccount,
                    BankName = cashier.BankName,
                    AFullName = atype.FullName,
                    EnterpriseIniTotalY = cashierIni.IniTotalY,
                    BankIniId = bankIni.Id,
                    EnterpriseAdjustTotalY = bankIni.EnterpriseAdjustTotalY,
                    EnterpriseBorrowTotalY = bankIni.EnterpriseBorrowTotalY,
                    EnterpriseLoanTotalY = bankIni.EnterpriseLoanTotalY,
                    BankIniTotalY = bankIni.BankIniTotalY,
                    BankBorrowTotalY = bankIni.BankBorrowTotalY,
                    BankLoanTotalY = bankIni.BankLoanTotalY,
                    BankAdjustTotalY = bankIni.BankAdjustTotalY,
                })
                .ToList();
            result.ForEach(item =>
            {
                // Sid and Cid are not selected by the query, so they are set on each row here.
                item.Sid = 2;
                item.Cid = cid;
                // A BankIniId of 0 is taken as no saved bank record, so the enterprise adjusted
                // balance defaults to the enterprise initial balance.
                if (item.BankIniId == 0)
                {
                    item.EnterpriseAdjustTotalY = item.EnterpriseIniTotalY;
                }
                // For example, enterprise adjusted 500 and bank adjusted 300 give a difference of
                // 200.
                item.DifferenceTotal = item.EnterpriseAdjustTotalY - item.BankAdjustTotalY;
            });
            return new ObjResult<List<BankReconciliationIniListDto>>(result);
        }
    }
}
