/*
 * Checks whether cashier enabling can proceed. Initialize allows saving only with query permission
 * and a cached cashier period that is not yet enabled. Check compares enterprise and bank adjusted
 * opening balances for every bank account of the Sid. It reports success only when all of them
 * match, and it does not enable anything itself.
 */
using Ac.Business.Core.Bill;
using Ac.Core;
using Ac.Core.Cache;
using Ac.Model.Asset;
using Ac.Model.Bill;
using Ac.Model.Cashier;
using Ac.Model.Enum;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Models;
using SqlSugar;
using System.Linq;

namespace Ac.Web.Ui.Pages.Cashier.Basic
{
    public class Enable : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            var cashierData = CacheCashierPeriod.GetData(LoginUserInfo.Sid);
            Context["Limit_Save"] = UserPermission.Limit_CashierEnable_Query && cashierData != null && !cashierData.IsEnable;
        }

        /// <summary>
        /// 启用
        /// </summary>
        [WebMethod]
        public ObjResult<bool> Check()
        {
            // The left joins keep bank accounts that have no enterprise or bank opening rows. Only
            // accounts of type BankAccount are checked.
            var bankIniList = DbManger.BizDb
                .Queryable<Ac_Bas_Cashier_Account_Db, Ac_Bas_Cashier_Account_Init_Db, Ac_Bas_Cashier_Bank_Init_Db>(
                (cashier, cashierIni, bankIni) => new JoinQueryInfos(
                    JoinType.Left, cashier.Id == cashierIni.Caid && cashierIni.Sid == LoginUserInfo.Sid,
                    JoinType.Left, cashier.Id == bankIni.Caid && bankIni.Sid == LoginUserInfo.Sid))
                .Where(cashier => cashier.Sid == LoginUserInfo.Sid && cashier.AccountType == (int)CashierAccountType.BankAccount)
                .Select((cashier, cashierIni, bankIni) => new BankReconciliationIniListDto
                {
                    EnterpriseIniTotalY = cashierIni.IniTotalY,
                    BankIniId = bankIni.Id,
                    EnterpriseAdjustTotalY = bankIni.EnterpriseAdjustTotalY,
                    BankAdjustTotalY = bankIni.BankAdjustTotalY,
                }).ToList();
            foreach (var item in bankIniList)
            {
                // BankIniId 0 means no bank opening row, so the enterprise opening balance stands
                // in for the enterprise adjusted balance.
                if (item.BankIniId == 0)
                {
                    item.EnterpriseAdjustTotalY = item.EnterpriseIniTotalY;
                }
                item.DifferenceTotal = item.EnterpriseAdjustTotalY - item.BankAdjustTotalY;
                // Example: enterprise adjusted 500 against bank adjusted 480 gives a difference of
                // 20, so the check returns false at once. No bank accounts at all gives true.
                if (item.DifferenceTotal != 0)
                {
                    return new ObjResult<bool>(false);
                }
            }
            return new ObjResult<bool>(true);
        }
    }
}
