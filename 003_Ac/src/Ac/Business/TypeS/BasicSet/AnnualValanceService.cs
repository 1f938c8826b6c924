using Ac.IBusiness.BasicSet;
using Ac.Model.QueryParams.BaseInfo;
using Models;
using System.Collections.Generic;
using System.Linq;

namespace Ac.Business.TypeS.BasicSet
{
    /// <summary>
    /// 年末结账
    /// </summary>
    public partial class AnnualValanceService : IAnnualValanceService
    {
        private List<Ac_Bas_Account_Db> GetAccountList()
        {
            // Only leaf accounts (SonNum of 0) are returned, so the closing works on accounts with
            // no children; rows with another Sid are left out.
            return DbManger.GetList<Ac_Bas_Account_Db>(p => p.Sid == 2 && p.SonNum == 0);
        }
        private List<Ac_Bas_Finance_Init_Db> GetFinanceInit()
        {
            return DbManger.GetList<Ac_Bas_Finance_Init_Db>();
        }
        private List<Ac.Model.Asset.Ac_Report_Cash_Project_Index_Db> GetCashProjectInit()
        {
            return DbManger.GetList<Ac.Model.Asset.Ac_Report_Cash_Project_Index_Db>(p => p.Sid == 2);
        }
        private List<Ac_Bill_Voucher_Item_Dto> VoucherCurrencyAccountSummary(List<Ac_Bill_Voucher_Item_Dto> list)
        {
            // Lines sharing currency and account collapse into one item whose four totals are
            // summed, e.g. two lines with BorrowTotal 100 and 50 give 150. Other fields stay at
            // their defaults.
            return list.GroupBy(p => new { p.Cid, p.Aid })
               .Select(gr => new Ac_Bill_Voucher_Item_Dto()
               {
                   Cid = gr.Key.Cid,
                   Aid = gr.Key.Aid,
                   BorrowTotal = gr.Sum(item => item.BorrowTotal),
                   LoanTotal = gr.Sum(item => item.LoanTotal), //原币贷方累计
                   BorrowTotalY = gr.Sum(item => item.BorrowTotalY), //功能借方累计
                   LoanTotalY = gr.Sum(item => item.LoanTotalY), //功能贷方累计
               })
               .ToList();
        }
        public ObjResult<bool> CashierProcessing(AnnualValanceParsms par)
        {
            var proService = new CashierAnnualBalanceService();
            //预处理
            proService.PreProcessing(par);
            // Always returns true; this method itself never returns a false result.
            return new ObjResult<bool>(true);
        }
    }
}
