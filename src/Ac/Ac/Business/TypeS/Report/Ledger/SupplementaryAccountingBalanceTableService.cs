/*
 * Answers a balance-table query by storing the request parameters and derived flags in instance
 * fields, then running the period, account and data-processing helpers in a fixed order; because
 * state passes between calls through these fields, each instance holds the state of one request at
 * a time.
 */
using Ac.Core.Cache;
using Ac.IBusiness.Report.Ledger;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using Ac.Business.Core.Bill;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ac.Business.TypeS.Report.Ledger
{
    public partial class SupplementaryAccountingBalanceTableService : ISupplementaryAccountingBalanceTableService
    {
        /// <summary>
        /// 请求参数缓存
        /// </summary>
        private SupplementaryAccountingBalanceTableQueryParams par;
        /// <summary>
        /// 是否为多币种
        /// </summary>
        private bool isMulticurrency;
        private Ac_Bas_Period_Db period;
        /// <summary>
        /// 币种列表
        /// </summary>
        private List<Ac_Bas_Currency_Dto> currencyList;
        /// <summary>
        /// 科目树
        /// </summary>
        private List<Ac_Bas_Account_Dto> atypeList;
        /// <summary>
        /// 全空的默认汇总列表        /// </summary>
        private List<SupplementaryAccountingBalanceTableListDto> emptySumList;
        /// <summary>
        /// 所有科目id        /// </summary>
        private string allAtypeId;
        /// <summary>
        /// 是否同年查询
        /// </summary>
        private bool isSameYearQuery;

        /// <summary>
        /// Returns an empty list early when no account matches the requested level range; otherwise
        /// it returns whatever DataProcessing builds.
        /// </summary>
        public List<SupplementaryAccountingBalanceTableListDto> GetPageList(SupplementaryAccountingBalanceTableQueryParams par)
        {
            this.par = par;
            // Multicurrency applies only when Cid is -1 and the book format is CurrencyTotal; any
            // other combination is single-currency.
            isMulticurrency = par.Cid == -1 && par.BookFormats == Model.Enum.Report.BookFormat.CurrencyTotal;
            currencyList = CacheCurrency.Data;
            GetPeriodDate();

            // A null start period or null period counts as year 0, so if both are null the query
            // counts as same-year.
            isSameYearQuery = (PeriodService.GetStartUsingPeroidInfo(par.Sid)?.FYear ?? 0) == (period?.FYear ?? 0);

            GetAccountList();
            // With DisplayEndLevelAccount set, only leaf accounts (SonNum 0) qualify; otherwise
            // SonNum == SonNum always holds. Example: grades 1 to 2 with leaves only, where every
            // such account has children, gives zero matches.
            if (atypeList.Where(main => main.Leveal >= par.ATypeGradeStart && main.Leveal <= par.ATypeGradeEnd && main.SonNum == (par.DisplayEndLevelAccount ? 0 : main.SonNum)).Count() == 0)
                return new List<SupplementaryAccountingBalanceTableListDto>();

            return DataProcessing();
        }
    }
}
