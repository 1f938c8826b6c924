/*
 * Web service that turns typed-in text into one base record for selector controls, and serves
 * cached lookup lists for currencies, digit settings and units. Each precise query compares the
 * text for exact equality with full name and user code (and PyCode for accounts) and takes the
 * result of First, so when several rows match only one comes back. Account and cashier queries are
 * limited to one Sid, which falls back to the logged-in user's Sid when the caller sends 0. The
 * helpers at the end call the web methods to build comma-separated "id=name" strings or a list
 * with an "all" entry.
 */
using Ac.Business.Core.Bill;
using Ac.Core.Cache;
using Ac.Model.Asset;
using Tallenex.Model.Asset;
using Ac.Model.Cashier;
using Ac.Model.Enum.Asset;
using Ac.Model.QueryParams;
using Ac.Model.System;
using System;
using System.Collections.Generic;
using System.Linq;

using Galbenia.Web.Ajax;
using Models;
using SqlSugar;
using System.Linq.Expressions;

namespace Ac.Web.Core.Selecter
{
    public class BaseInfoQueryService : WebService
    {
        #region WebMethod

        /// <summary>
        /// 基础信息精确查询。
        /// </summary>
        /// <returns>返回匹配记录</returns>
        [WebMethod]
        public object PreciseQuery(BaseInfoSelecterParams queryParams)
        {
            // Passes the parameters straight to the resolved IBaseInfoPreciseQueryService and adds
            // no filtering of its own.
            return IocManager.Resolve<Ac.IBusiness.Report.Selecter.Simple.IBaseInfoPreciseQueryService>().Query(queryParams);
        }

        /// <summary>
        /// 固定资产相关信息精确查询。
        /// </summary>
        /// <param name="queryParams">查询参数</param>
        /// <returns>返回查询结果</returns>
        [WebMethod]
        public object PreciseQueryAsset(BaseInfoSelecterParams queryParams)
        {
            // Empty text returns null before any query runs, whatever the Type.
            if (StringExtension.IsNullOrEmpty(queryParams.Text))
            {
                return null;
            }

            // Type picks the table: t asset class, c change type, s asset state, d asset address,
            // a asset index joined with its class. Any other value returns null. The four simple
            // cases return only Id, UserCode and FullName.
            if (queryParams.Type == "t")
            {
                return DbManger.Queryable<Ac_Bas_Asset_Class_Db>()
                    .Where(Expressionable.Create<Ac_Bas_Asset_Class_Db>()
                        .Or(p => p.FullName == queryParams.Text)
                        .Or(p => p.UserCode == queryParams.Text).ToExpression()).Select(p => new { p.Id, p.UserCode, p.FullName }).First();
            }
            else if (queryParams.Type == "c")
            {
                return DbManger.Queryable<Ac_Bas_Asset_Change_Type_Db>()
                    .Where(Expressionable.Create<Ac_Bas_Asset_Change_Type_Db>()
                        .Or(p => p.FullName == queryParams.Text)
                        .Or(p => p.UserCode == queryParams.Text).ToExpression()).Select(p => new { p.Id, p.UserCode, p.FullName }).First();
            }
            else if (queryParams.Type == "s")
            {
                return DbManger.Queryable<Ac_Bas_Asset_State_Db>()
                    .Where(Expressionable.Create<Ac_Bas_Asset_State_Db>()
                        .Or(p => p.FullName == queryParams.Text)
                        .Or(p => p.UserCode == queryParams.Text).ToExpression()).Select(p => new { p.Id, p.UserCode, p.FullName }).First();
            }
            else if (queryParams.Type == "d")
            {
                return DbManger.Queryable<Ac_Bas_Asset_Address_Db>()
                    .Where(Expressionable.Create<Ac_Bas_Asset_Address_Db>()
                        .Or(p => p.FullName == queryParams.Text)
                        .Or(p => p.UserCode == queryParams.Text).ToExpression()).Select(p => new { p.Id, p.UserCode, p.FullName }).First();
            }
            else if (queryParams.Type == "a")//固定资产信息精确查询
            {
                // DateTime.Now is kept only when the bill is not an entry bill, and in that case
                // the WhereIF that uses the date is skipped anyway.
                DateTime postingDate = DateTime.Now;
                if (queryParams.BillType == (int)Ac.Model.Enum.Bill.BillType.AssetEntryBill)
                {
                    // For an entry bill the cutoff is the begin date of the current asset period
                    // while the asset ledger is still at account opening. Otherwise it is the
                    // begin date of the period in which the ledger started being used.
                    postingDate = PeriodService.IsAccountOpening(Ac.Model.Enum.PeriodType.Asset) ? CachePeriod.GetData(Ac.Model.Enum.PeriodType.Asset).FbeginData : PeriodService.GetStartUsingPeroidInfo(Ac.Model.Enum.PeriodType.Asset).FbeginData;
                }
                // The inner join on ClassId means an asset whose class row is missing is never
                // found, and the class full name fills ClassFullName. WhereIF adds a filter only
                // when its condition is true: entry bills keep assets posted strictly before the
                // cutoff, and change bills keep assets whose state is Recorded.
                return DbManger.Queryable<Ac_Bas_Asset_Index_Db>().InnerJoin<Ac_Bas_Asset_Class_Db>(
                        (p, p1) => p.ClassId == p1.Id)
                    .Where(Expressionable.Create<Ac_Bas_Asset_Index_Db, Ac_Bas_Asset_Class_Db>()
                        .Or((p, p1) => p.FullName == queryParams.Text)
                        .Or((p, p1) => p.UserCode == queryParams.Text)
                        .ToExpression()).WhereIF(queryParams.BillType == (int)Ac.Model.Enum.Bill.BillType.AssetEntryBill, p => p.PostingDate < postingDate)
                    .WhereIF(queryParams.BillType == (int)Ac.Model.Enum.Bill.BillType.AssetChangeBill, p => p.AssetState == AssetStateType.Recorded)
                    .WhereIF(queryParams.BillType == (int)Ac.Model.Enum.Bill.BillType.AssetChangeBill, p => !new AssetStateType[] { AssetStateType.NotRecorded, AssetStateType.Cleaned }.Contains(p.AssetState)).Select((p, p1) => new Ac_Bas_Asset_Index_Dto()
                    {
                        Id = p.Id,
                        UserCode = p.UserCode,
                        FullName = p.FullName,
                        Comment = p.Comment,
                        ClassFullName = p1.FullName,
                        OriginalTotal = p.OriginalTotal,
                        InputTax = p.InputTax,
                        PostingDate = p.PostingDate,
                        Did = p.Did,
                        IniDepreciationTotal = p.IniDepreciationTotal,
                    }).First();
            }
            else {
                return null;
            }
        }

        /// <summary>
	    /// 科目精确查询。
	    /// </summary>
	    /// <returns>返回匹配记录</returns>
        [WebMethod]
        public Ac_Bas_Account_Dto PreciseQueryAccount(BaseInfoSelecterParams queryParams)
        {
            BaseInfoSelecterParams par = queryParams;

            var expr = Expressionable.Create<Ac_Bas_Account_Db>();
            // A Sid of 0 means the caller chose none, so the logged-in user's Sid is used.
            var sid = par.Sid == 0 ? LoginUserInfo.Sid : par.Sid;
            expr.And(p => p.Sid == sid);
            expr.And(p => p.IsStop == false);
            // Only accounts that are not stopped and whose SonNum is zero can match.
            expr.And(p => p.SonNum == 0);
            if (StringExtension.IsNullOrEmpty(par.Text))
            {
                // Unlike the other precise queries, empty text gives an empty DTO here rather than
                // null.
                return new Ac_Bas_Account_Dto();
            }
            else
            {
                // Full name, user code and PyCode form one OR group, which is joined by AND to the
                // filters above.
                expr.And(p => p.FullName == par.Text || p.UserCode == par.Text || p.PyCode == par.Text);

                return ObjectMapper.Mapping<Ac_Bas_Account_Dto>(DbManger.Queryable<Ac_Bas_Account_Db>().Where(expr.ToExpression()).First());
            }
        }

        /// <summary>
        /// 收银科目精确查询。
        /// </summary>
        /// <returns>返回匹配记录</returns>
        [WebMethod]
        public Ac_Bas_Cashier_Account_Dto PreciseQueryCashier(BaseInfoSelecterParams queryParams)
        {
            // Empty text returns null before the Sid fallback is worked out.
            if (StringExtension.IsNullOrEmpty(queryParams.Text))
            {
                return null;
            }

            BaseInfoSelecterParams par = queryParams;

            var expr = Expressionable.Create<Ac_Bas_Cashier_Account_Db>();
            var sid = par.Sid == 0 ? LoginUserInfo.Sid : par.Sid;
            expr.And(p => p.Sid == sid);
            // Matches only full name or user code, within the chosen Sid.
            expr.And(p => p.FullName == par.Text || p.UserCode == par.Text);

            return ObjectMapper.Mapping<Ac_Bas_Cashier_Account_Dto>(DbManger.Queryable<Ac_Bas_Cashier_Account_Db>().Where(expr.ToExpression()).First());
        }

        /// <summary>
        /// 获取币别列表。
        /// </summary>
        /// <returns>币别列表</returns>
        [WebMethod]
        public List<Ac_Bas_Currency_Dto> GetCurrencylist()
        {
            // Served from CacheCurrency without querying the database.
            return CacheCurrency.Data;
        }

        /// <summary>
        /// 获取金额、金额系数、汇率、单价配置列表。
        /// </summary>
        /// <returns>金额、金额系数、汇率、单价配置</returns>
        [WebMethod]
        public Dictionary<string, Ac_Digit_Configuration_Dto> GetDigitConfiguration()
        {
            return CacheDigit.Data;
        }

        [WebMethod]
        public List<Ac_Bas_PType_Unit_Dto> GetPTypeUnitlist()
        {
            return IocManager.Resolve<Ac.IBusiness.BasicSet.BaseInfo.IPtypeUnitService>().GetList();
        }

        [WebMethod]
        public string GetUserInfo()
        {
            // Returns only the full name of the logged-in user, not a user object.
            return LoginUserInfo.FullName;
        }

        [WebMethod]
        public string GetAccountFullName(int id)
        {
            // The second argument is fixed to true here, while the voucher variant below takes it
            // from the VoucherShowAccountUserCode financial setting.
            return new Ac.Business.Core.Bill.Voucher.VoucherService().GetAccountFullName(id,true);
        }

        [WebMethod]
        public string GetAccountFullNameForVoucher(int id)
        {
            return new Ac.Business.Core.Bill.Voucher.VoucherService().GetAccountFullName(id,CacheFinancialParameterSetting.Data.VoucherShowAccountUserCode);
        }

        #endregion WebMethod

        #region BaseFunction
        /// <summary>
        /// Builds "cid=fullname" pairs joined by commas. For example, currencies (1, A) and (2, B)
        /// give ",1=A,2=B" after the loop, and Substring(1) drops the leading comma to give
        /// "1=A,2=B". An empty list gives an empty string.
        /// </summary>
        public string GetCurrencylistStr()
        {
            var list = GetCurrencylist();
            string result = string.Empty;
            foreach (var item in list)
            {
                result = result + "," + item.cid + "=" + item.fullname;
            }
            return result.Length > 0 ? result.Substring(1) : result;
        }

        /// <summary>
        /// When hasAll is true and the list is not empty, an entry with cid -1 and the name 全部 is
        /// put at index 0. An empty list is returned without it.
        /// </summary>
        public List<Ac_Bas_Currency_Dto> GetCurrencylist(bool hasAll)
        {
            var list = GetCurrencylist();

            if (list.Any() && hasAll)
            {
                list.Insert(0, new Ac_Bas_Currency_Dto
                {
                    cid = -1,
                    fullname = "全部"
                });
            }
            return list;
        }

        /// <summary>
        /// Same format as GetCurrencylistStr, using the UId and FullName of each unit.
        /// </summary>
        public string GetPTypeUnitlistStr()
        {
            var list = GetPTypeUnitlist();
            string result = string.Empty;
            foreach (var item in list)
            {
                result = result + "," + item.UId + "=" + item.FullName;
            }
            return result.Length > 0 ? result.Substring(1) : result;
        }

        #endregion BaseFunction
    }
}
