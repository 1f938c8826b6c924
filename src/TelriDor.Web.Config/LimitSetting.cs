/*
 * Answers yes/no permission questions for the session user from a permission table held in the
 * application cache, and removes that table from the cache at several scopes. Every named property
 * calls GetValue, which reads Setting (a new cache lookup scoped by the current session), turns
 * the limit's numeric value into a decimal string key and converts the stored value with
 * Convert.ToBoolean. A missing key, LIMIT_NULL or a non-positive id yields false. Reads and the
 * four removal methods share the Key string and differ only in scope: session user, a given user,
 * tenant plus company, or everything. The class holds no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.Caches;
using Galbenia.Web.Script;
using TelriDor.Web.Core;

namespace TelriDor.Web.Config
{
    public static partial class LimitSetting
    {
        /// <summary>
        /// Computed on each access from ClientCacheKeyItems.Limit. Setting, Setting1 and every
        /// removal method pass this same string, so a read and an invalidation address the same
        /// cache entries. Changing what this returns changes it for all of them at once and keeps
        /// them in step.
        /// </summary>
        public static string Key { get { return ClientCacheKeyItems.Limit.ToString(); } }
        /// <summary>
        /// 返回一个值示，表示是否可以进行操作
        /// </summary>
        public static IHashObject Setting
        {
            // The lookup context is resolved again on each access and not stored, so every
            // property read uses whatever session user the context reports at that moment. A
            // change of session user is picked up without any reset here.
            get
            {
                // The context built from the current session is the only thing that scopes the
                // lookup on the next line. Setting1 is the variant that takes this context from
                // the caller instead.
                var context = new TelriDor.Runtime.Session.UserContext().ToSessionUser();
                // The explicit cast requires AppCache.Get to return a CacheDataResult<object>: any
                // other runtime type throws InvalidCastException. A null return lets the cast
                // succeed but makes result.Data on the next line throw NullReferenceException.
                var result = (CacheDataResult<object>)AppCache.Get(Key, context);
                // The as operator yields null instead of throwing when Data is not an IHashObject.
                // Both GetValue overloads read Keys on the returned object without a null check,
                // so a null from here surfaces there as a NullReferenceException.
                return result.Data as IHashObject;
            }
        }

        /// <summary>
        /// Same lookup as Setting, but scoped by a context the caller supplies rather than one
        /// built from the current session, so it can read the table for a user other than the
        /// session's. Neither GetValue overload calls it; the named properties go through Setting
        /// and therefore reflect the session user only.
        /// </summary>
        public static IHashObject Setting1(TelriDor.Runtime.Session.IUserContext context)
        {
            // The cast carries the same precondition as in Setting: the cache must hand back a
            // CacheDataResult<object>, or the cast throws before any data is read.
            var result = (CacheDataResult<object>)AppCache.Get(Key, context);
            // Returns null when the cached Data is not an IHashObject, so a caller of this method
            // has to check for null before reading Keys or indexing.
            return result.Data as IHashObject;
        }

        /// <summary>
        /// 使缓存失效
        /// </summary>
        public static void InvalidateCache()
        {
            // Evicts only the current session's entry, scoped by SessionManager.EID, the account
            // id and the company id. The second slot is the one InvalidateUserCache fills with an
            // explicit user id, so the two methods differ only in whose entry is removed. The next
            // Setting read for this session then goes back to AppCache for the table.
            AppCache.CacheMgrs.Remove(Key, SessionManager.EID, SessionManager.AccountId(), SessionManager.CompanyID);
        }

        /// <summary>
        /// Targets one chosen user's cached table instead of the session user's. The account and
        /// company still come from the current session, so a user id that belongs under a different
        /// account or company is not matched by these arguments.
        /// </summary>
        public static void InvalidateUserCache(int userId)
        {
            // Worked example: userId 57 becomes Remove(Key, 57, AccountId(), CompanyID). Only the
            // user slot changes compared with InvalidateCache; the remaining scope comes from the
            // session at call time.
            AppCache.CacheMgrs.Remove(Key, userId, SessionManager.AccountId(), SessionManager.CompanyID);
        }

        /// <summary>
        /// 清除与关键字相关的所有缓存
        /// </summary>
        public static void RemoveAll(int tenantID, long companyID)
        {
            // No user id is passed, so the removal under this key is narrowed only by tenant and
            // company, not by user. Both ids come from the caller rather than from SessionManager,
            // so this can reach a tenant and company other than the session's. Note companyID is a
            // long here while tenantID is an int.
            AppCache.CacheMgrs.RemoveMatchAllKey(Key, tenantID, companyID);
        }

        /// <summary>
        /// Broadest removal: it takes no tenant, company or user, so it is not scoped by any of
        /// them and affects every entry CacheMgrs keeps under Key.
        /// </summary>
        public static void Clear()
        {
            // After this call, every Setting or Setting1 read, for any session, has to be served
            // by AppCache again, since nothing under Key is left for these arguments to match.
            AppCache.CacheMgrs.Clear(Key);
        }

        /// <summary>
        /// Enum overload used by every named property. It returns true only when the table holds a
        /// value under the member's number that converts to true; every other path leaves the false
        /// default in place.
        /// </summary>
        public static bool GetValue(OperatorLimit operatorLimit)
        {
            // Starting at false means the LIMIT_NULL branch and a key absent from the table both
            // deny without further code.
            bool result = false;
            // LIMIT_NULL short-circuits before Setting is read, so checking it neither performs a
            // cache lookup nor depends on a table being available.
            if (operatorLimit == OperatorLimit.LIMIT_NULL)
            {
                result = false;
            }
            else
            {
                // Convert.ToInt32 on an enum takes its underlying numeric value, not its name, and
                // that number is what the table is keyed by. Example: a member whose value is 1203
                // becomes 1203 and then the key "1203". An underlying value outside the Int32
                // range would throw OverflowException.
                int limitid = Convert.ToInt32(operatorLimit);
                // Copying Setting into a local makes one cache lookup serve both the Contains test
                // and the indexer on the next line. Reading the property twice would make two
                // lookups, which could return two different tables if the entry were evicted in
                // between.
                IHashObject _setting = Setting;
                // Contains guards the indexer, so a member absent from the table yields false
                // without indexing at all. Convert.ToBoolean(object) passes a bool through, treats
                // numbers as true when nonzero, parses only "True"/"False" strings
                // (case-insensitive), and maps null to false. Examples: stored 1 gives true, 0
                // gives false, "true" gives true, and "1" throws FormatException.
                result = _setting.Keys.Contains(limitid.ToString()) ? Convert.ToBoolean(_setting[limitid.ToString()]) : false;
            }
            return result;
        }

        /// <summary>
        /// Overload for callers holding a raw id instead of an OperatorLimit member. It uses the
        /// same key format and the same boolean conversion, so GetValue(1203) and GetValue of a
        /// member whose value is 1203 look up the same "1203" entry.
        /// </summary>
        public static bool GetValue(int limitid)
        {
            // Any id of zero or below answers false before the cache is touched. The enum overload
            // special-cases only LIMIT_NULL, so the two overloads do not treat every non-positive
            // value alike: a member with a negative value would still be looked up there.
            if (limitid <= 0) return false;
            // As in the enum overload, a single Setting read backs both the existence test and the
            // indexer below, so they see the same table.
            IHashObject _setting = Setting;
            // Example: limitid 1203 gives the key "1203". If the table has no such key the answer
            // is false and the indexer is never reached.
            if (!_setting.Keys.Contains(limitid.ToString()))
            {
                return false;
            }
            // The same Convert.ToBoolean rules apply here: a stored null gives false, a nonzero
            // number gives true, and a string other than "True" or "False" throws FormatException
            // instead of answering.
            return Convert.ToBoolean(_setting[limitid.ToString()]);
        }

        /// <summary>
        /// Obsolete without the error flag produces only a compiler warning, so existing callers
        /// still build and behave exactly as before.
        /// </summary>
        [Obsolete("use GetValue(OperatorLimit operatorLimit) instead")]
        public static bool CheckLimit(OperatorLimit operatorLimit)
        {
            // Pure delegation, so answers match GetValue in every case, including false for
            // LIMIT_NULL.
            return GetValue(operatorLimit);
        }
        /// <summary>
        /// GetValue returns false for LIMIT_NULL without reading Setting, so this property is false
        /// in every session and never makes a cache lookup.
        /// </summary>
        public static bool LIMIT_NULL { get { return GetValue(OperatorLimit.LIMIT_NULL); } }
        /// <summary>
        /// From here on, each named property wraps one GetValue call with its own member. Every
        /// read performs its own Setting lookup, so code testing several permissions in a row makes
        /// one cache lookup per property. A new property has the same shape, and its OperatorLimit
        /// member's numeric value must equal the id the table stores, because that number becomes
        /// the lookup key.
        /// </summary>
        public static bool LIMIT_SALECOLLECTDETAIL_SALE_SEARCH { get { return GetValue(OperatorLimit.LIMIT_SALECOLLECTDETAIL_SALE_SEARCH); } }
        /// <summary>
        /// The print permission is looked up under its own member's number and does not depend on
        /// the search property above. A user can have one without the other, depending only on what
        /// the table holds for each key.
        /// </summary>
        public static bool LIMIT_SALECOLLECTDETAIL_SALE_SEARCH_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALECOLLECTDETAIL_SALE_SEARCH_PRINT); } }
        /// <summary>
        /// Export likewise reads its own key. A true answer for search or print does not make this
        /// true, and a key missing from the table gives false here even when the related keys are
        /// present.
        /// </summary>
        public static bool LIMIT_SALECOLLECTDETAIL_SALE_SEARCH_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SALECOLLECTDETAIL_SALE_SEARCH_EXPORT); } }

        
        /// <summary>
        /// 显示调价单据的单据类型选项
        /// </summary>
        public static bool LIMIT_PRICE_RESPONSE_BILL { get { return GetValue(OperatorLimit.LIMIT_PRICE_RESPONSE_BILL); } }
        /// <summary>
        /// 买货下单表字段是否可修改
        /// </summary>
        public static bool LIMIT_BUYLOADORDER_EXPLAINCOMMENT_CANMODIFY { get { return GetValue(OperatorLimit.LIMIT_BUYLOADORDER_EXPLAINCOMMENT_CANMODIFY); } }
        /// <summary>
        /// 允许进入零售订单
        /// </summary>
        public static bool LIMIT_SALE_ORDER_BILL { get { return GetValue(OperatorLimit.LIMIT_SALE_ORDER_BILL); } }

        /// <summary>
        /// 允许进入零售
        /// </summary>
        public static bool LIMIT_RETAIL_BILL { get { return GetValue(OperatorLimit.LIMIT_RETAIL_BILL); } }
        /// <summary>
        /// 允许进入批发
        /// </summary>
        public static bool LIMIT_SALE_BILL { get { return GetValue(OperatorLimit.LIMIT_SALE_BILL); } }
        /// <summary>
        /// 允许进入新增单位
        /// </summary>
        public static bool LIMIT_GOODS_BASE_ADDNEW { get { return GetValue(OperatorLimit.LIMIT_SALE_BILL); } }

        /// <summary>
        /// 允许进入零售退换单
        /// </summary>
        public static bool LIMIT_SALE_BACK_BILL { get { return GetValue(OperatorLimit.LIMIT_SALE_BACK_BILL); } }
        /// <summary>
        /// 允许进入领用单
        /// </summary>
        public static bool LIMIT_GIVE_BILL { get { return GetValue(OperatorLimit.LIMIT_GIVE_BILL); } }
        /// <summary>
        /// 允许进入发出商品单
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_SEND_BILL { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_SEND_BILL); } }
        /// <summary>
        /// 允许进入寄售销退单
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_BACK_BILL { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_BACK_BILL); } }
        /// <summary>
        /// 允许进入寄售变价单
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_CHANGE_PRICE_BILL { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_CHANGE_PRICE_BILL); } }
        /// <summary>
        /// 允许进入寄售结算单
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_GATHERING_BILL { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_GATHERING_BILL); } }
        /// <summary>
        /// 允许进入个性化配置窗口
        /// </summary>
        public static bool LIMIT_DIYPEIZHI_BILL { get { return GetValue(OperatorLimit.LIMIT_DIYPEIZHI_BILL); } }
        /// <summary>
        /// 允许进入价格基本设置窗口
        /// </summary>
        public static bool LIMIT_PRICE_BASEINFO_SET { get { return GetValue(OperatorLimit.LIMIT_PRICE_BASEINFO_SET); } }
        /// <summary>
        /// 允许进入价格管理窗口
        /// </summary>
        public static bool LIMIT_PRICE_RULE_SET { get { return GetValue(OperatorLimit.LIMIT_PRICE_RULE_SET); } }
        /// <summary>
        /// 允许进入促销管理窗口
        /// </summary>
        public static bool LIMIT_PRICE_PROMOTIONRULE_SET { get { return GetValue(OperatorLimit.LIMIT_PRICE_PROMOTIONRULE_SET); } }
        /// <summary>
        /// 允许进入零售退换单
        /// </summary>
        public static bool LIMIT_RETAIL_BACK_BILL { get { return GetValue(OperatorLimit.LIMIT_RETAIL_BACK_BILL); } }
        /// <summary>
        /// 显示调拨单、调拨订单模块窗口
        /// </summary>
        public static bool LIMIT_SEND_BILL { get { return GetValue(OperatorLimit.LIMIT_SEND_BILL); } }
        /// <summary>
        /// 允许进入调拨退换单
        /// </summary>
        public static bool LIMIT_SEND_BACK_BILL { get { return GetValue(OperatorLimit.LIMIT_SEND_BACK_BILL); } }
        /// <summary>
        /// 允许进入组装拆卸设置窗口
        /// </summary>
        public static bool LIMIT_COMBINATION_SET { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_SET); } }
        /// <summary>
        /// 允许进入组装拆卸订单窗口
        /// </summary>
        public static bool LIMIT_COMBINATION_ORDER_BILL { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_ORDER_BILL); } }
        /// <summary>
        /// 允许进入组合销售单
        /// </summary>
        public static bool LIMIT_COMBINATION_SALE_BILL { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_SALE_BILL); } }
        /// <summary>
        /// 允许进入组合退货单
        /// </summary>
        public static bool LIMIT_COMBINATION_SALE_BACK_BILL { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_SALE_BACK_BILL); } }
        /// <summary>
        /// 允许进入以旧换新单
        /// </summary>
        public static bool LIMIT_SALE_GOODS_EXCHANGE_BILL { get { return GetValue(OperatorLimit.LIMIT_SALE_GOODS_EXCHANGE_BILL); } }
        /// <summary>
        /// 显示零售单的审核操作
        /// </summary>
        public static bool LIMIT_RETAIL_PASS { get { return GetValue(OperatorLimit.LIMIT_RETAIL_PASS); } }
        /// <summary>
        /// 显示批发单的审核操作
        /// </summary>
        public static bool LIMIT_SALE_PASS { get { return GetValue(OperatorLimit.LIMIT_SALE_PASS); } }
        /// <summary>
        /// 显示零售退换单的审核操作
        /// </summary>
        public static bool LIMIT_SALE_BACK_PASS { get { return GetValue(OperatorLimit.LIMIT_SALE_BACK_PASS); } }
        /// <summary>
        /// 显示领用单的审核操作
        /// </summary>
        public static bool LIMIT_GIVE_PASS { get { return GetValue(OperatorLimit.LIMIT_GIVE_PASS); } }
        /// <summary>
        /// 允许审核发出商品单
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_SEND_PASS { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_SEND_PASS); } }
        /// <summary>
        /// 允许审核寄售销退单
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_BACK_PASS { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_BACK_PASS); } }
        /// <summary>
        /// 允许审核寄售变价单
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_CHANGE_PRICE_PASS { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_CHANGE_PRICE_PASS); } }
        /// <summary>
        /// 允许审核寄售结算单
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_GATHERING_PASS { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_GATHERING_PASS); } }
        /// <summary>
        /// 显示零售退换单的审核操作
        /// </summary>
        public static bool LIMIT_RETAIL_BACK_PASS { get { return GetValue(OperatorLimit.LIMIT_RETAIL_BACK_PASS); } }

        /// <summary>
        /// 显示调拨单、调拨订单模块窗口
        /// </summary>
        public static bool LIMIT_SEND_PASS { get { return GetValue(OperatorLimit.LIMIT_SEND_PASS); } }
        /// <summary>
        /// 显示调拨退换单的审核操作
        /// </summary>
        public static bool LIMIT_SEND_BACK_PASS { get { return GetValue(OperatorLimit.LIMIT_SEND_BACK_PASS); } }
        /// <summary>
        /// 允许审核组合销售单
        /// </summary>
        public static bool LIMIT_COMBINATION_SALE_PASS { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_SALE_PASS); } }
        /// <summary>
        /// 允许审核组合退货单
        /// </summary>
        public static bool LIMIT_COMBINATION_SALE_BACK_PASS { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_SALE_BACK_PASS); } }
        /// <summary>
        /// 允许审核以旧换新单
        /// </summary>
        public static bool LIMIT_SALE_GOODS_EXCHANGE_PASS { get { return GetValue(OperatorLimit.LIMIT_SALE_GOODS_EXCHANGE_PASS); } }

        /// <summary>
        /// 显示零售单的过帐操作
        /// </summary>
        public static bool LIMIT_RETAIL_LOAD { get { return GetValue(OperatorLimit.LIMIT_RETAIL_LOAD); } }
        /// <summary>
        /// 显示批发单的过帐操作
        /// </summary>
        public static bool LIMIT_SALE_LOAD { get { return GetValue(OperatorLimit.LIMIT_SALE_LOAD); } }
        /// <summary>
        /// 显示零售退换单的过帐操作
        /// </summary>
        public static bool LIMIT_SALE_BACK_LOAD { get { return GetValue(OperatorLimit.LIMIT_SALE_BACK_LOAD); } }
        /// <summary>
        /// 显示领用单的过帐操作
        /// </summary>
        public static bool LIMIT_GIVE_LOAD { get { return GetValue(OperatorLimit.LIMIT_GIVE_LOAD); } }
        /// <summary>
        /// 允许过帐发出商品单
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_SEND_LOAD { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_SEND_LOAD); } }
        /// <summary>
        /// 允许过帐寄售销退单
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_BACK_LOAD { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_BACK_LOAD); } }
        /// <summary>
        /// 允许过帐寄售变价单
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_CHANGE_PRICE_LOAD { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_CHANGE_PRICE_LOAD); } }
        /// <summary>
        /// 允许过帐寄售结算单
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_GATHERING_LOAD { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_GATHERING_LOAD); } }
        /// <summary>
        /// 显示价格管理的过帐操作
        /// </summary>
        public static bool LIMIT_PRICE_RULE_LOAD { get { return GetValue(OperatorLimit.LIMIT_PRICE_RULE_LOAD); } }
        /// <summary>
        /// 显示促销管理的过操作
        /// </summary>
        public static bool LIMIT_PRICE_PROMOTIONRULE_LOAD { get { return GetValue(OperatorLimit.LIMIT_PRICE_PROMOTIONRULE_LOAD); } }
        /// <summary>
        /// 显示零售退换单的过帐操作
        /// </summary>
        public static bool LIMIT_RETAIL_BACK_LOAD { get { return GetValue(OperatorLimit.LIMIT_RETAIL_BACK_LOAD); } }

        /// <summary>
        /// 显示调拨单、调拨订单模块窗口
        /// </summary>
        public static bool LIMIT_SEND_LOAD { get { return GetValue(OperatorLimit.LIMIT_SEND_LOAD); } }
        /// <summary>
        /// 显示调拨退换单的过帐操作
        /// </summary>
        public static bool LIMIT_SEND_BACK_LOAD { get { return GetValue(OperatorLimit.LIMIT_SEND_BACK_LOAD); } }
        /// <summary>
        /// 允许过帐组合销售单
        /// </summary>
        public static bool LIMIT_COMBINATION_SALE_LOAD { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_SALE_LOAD); } }
        /// <summary>
        /// 允许过帐组合退货单
        /// </summary>
        public static bool LIMIT_COMBINATION_SALE_BACK_LOAD { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_SALE_BACK_LOAD); } }
        /// <summary>
        /// 允许过帐以旧换新单
        /// </summary>
        public static bool LIMIT_SALE_GOODS_EXCHANGE_LOAD { get { return GetValue(OperatorLimit.LIMIT_SALE_GOODS_EXCHANGE_LOAD); } }

        /// <summary>
        /// 允许打印价格变价单
        /// </summary>
        public static bool LIMIT_PRICE_RESPONSE_PRINT { get { return GetValue(OperatorLimit.LIMIT_PRICE_RESPONSE_PRINT); } }
        /// <summary>
        /// 允许打印零售订单
        /// </summary>
        public static bool LIMIT_SALE_ORDER_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_ORDER_PRINT); } }
        /// <summary>
        /// 允许打印零售订单
        /// </summary>
        public static bool LIMIT_SALE_ORDER_STAYAUDIT { get { return GetValue(OperatorLimit.LIMIT_SALE_ORDER_STAYAUDIT); } }
        /// <summary>
        /// 允许打印零售订单
        /// </summary>
        public static bool LIMIT_SALE_ORDER_HASAUDIT { get { return GetValue(OperatorLimit.LIMIT_SALE_ORDER_HASAUDIT); } }
        /// <summary>
        /// 允许打印零售单
        /// </summary>
        public static bool LIMIT_RETAIL_PRINT { get { return GetValue(OperatorLimit.LIMIT_RETAIL_PRINT); } }
        /// <summary>
        /// 允许打印批发单
        /// </summary>
        public static bool LIMIT_SALE_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_PRINT); } }

        /// <summary>
        /// 允许打印批发待审核单
        /// </summary>
        public static bool LIMIT_SALE_STAYAUDIT { get { return GetValue(OperatorLimit.LIMIT_SALE_STAYAUDIT); } }

        /// <summary>
        /// 允许打印批发已审核单
        /// </summary>
        public static bool LIMIT_SALE_HASAUDIT { get { return GetValue(OperatorLimit.LIMIT_SALE_HASAUDIT); } }
        /// <summary>
        /// 允许打印零售退换单
        /// </summary>
        public static bool LIMIT_SALE_BACK_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_BACK_PRINT); } }
        /// <summary>
        /// 允许打印领用单
        /// </summary>
        public static bool LIMIT_GIVE_PRINT { get { return GetValue(OperatorLimit.LIMIT_GIVE_PRINT); } }
        /// <summary>
        /// 允许打印发出商品单
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_SEND_PRINT { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_SEND_PRINT); } }
        /// <summary>
        /// 允许打印寄售销退单
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_BACK_PRINT { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_BACK_PRINT); } }
        /// <summary>
        /// 允许打印寄售变价单
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_CHANGE_PRICE_PRINT { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_CHANGE_PRICE_PRINT); } }
        /// <summary>
        /// 允许打印寄售结算单
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_GATHERING_PRINT { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_GATHERING_PRINT); } }

        /// <summary>
        /// 允许打印单位基础设置
        /// </summary>
        public static bool LIMIT_PRICE_BASEINFO_PRINT { get { return GetValue(OperatorLimit.LIMIT_PRICE_BASEINFO_PRINT); } }
        /// <summary>
        /// 允许打印价格管理
        /// </summary>
        public static bool LIMIT_PRICE_RULE_PRINT { get { return GetValue(OperatorLimit.LIMIT_PRICE_RULE_PRINT); } }
        /// <summary>
        /// 允许打印促销管理
        /// </summary>
        public static bool LIMIT_PRICE_PROMOTIONRULE_PRINT { get { return GetValue(OperatorLimit.LIMIT_PRICE_PROMOTIONRULE_PRINT); } }
        /// <summary>
        /// 允许打印零售退换单
        /// </summary>
        public static bool LIMIT_RETAIL_BACK_PRINT { get { return GetValue(OperatorLimit.LIMIT_RETAIL_BACK_PRINT); } }
        /// <summary>
        /// 允许打印调拨单
        /// </summary>
        public static bool LIMIT_SEND_PRINT { get { return GetValue(OperatorLimit.LIMIT_SEND_PRINT); } }
        /// <summary>
        /// 允许打印调拨退换单
        /// </summary>
        public static bool LIMIT_SEND_BACK_PRINT { get { return GetValue(OperatorLimit.LIMIT_SEND_BACK_PRINT); } }
        /// <summary>
        /// 允许打印组装拆卸设置
        /// </summary>
        public static bool LIMIT_COMBINATION_SET_PRINT { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_SET_PRINT); } }
        /// <summary>
        /// 允许打印组合销售订单
        /// </summary>
        public static bool LIMIT_COMBINATION_SALE_ORDER_PRINT { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_SALE_ORDER_PRINT); } }
        /// <summary>
        /// 允许打印组合销售单
        /// </summary>
        public static bool LIMIT_COMBINATION_SALE_PRINT { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_SALE_PRINT); } }
        /// <summary>
        /// 允许打印组合退货单
        /// </summary>
        public static bool LIMIT_COMBINATION_SALE_BACK_PRINT { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_SALE_BACK_PRINT); } }
        /// <summary>
        /// 允许打印以旧换新单
        /// </summary>
        public static bool LIMIT_SALE_GOODS_EXCHANGE_PRINT { get { return GetValue(OperatorLimit.LIMIT_SALE_GOODS_EXCHANGE_PRINT); } }

        /// <summary>
        /// 允许导出价格变价单
        /// </summary>
        public static bool LIMIT_PRICE_RESPONSE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_PRICE_RESPONSE_EXPORT); } }
        /// <summary>
        /// 允许导出零售订单
        /// </summary>
        public static bool LIMIT_SALE_ORDER_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SALE_ORDER_EXPORT); } }
        /// <summary>
        /// 允许导出零售单
        /// </summary>
        public static bool LIMIT_RETAIL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_RETAIL_EXPORT); } }
        /// <summary>
        /// 允许导出批发单
        /// </summary>
        public static bool LIMIT_SALE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SALE_EXPORT); } }
        /// <summary>
        /// 允许导出零售退换单
        /// </summary>
        public static bool LIMIT_SALE_BACK_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SALE_BACK_EXPORT); } }
        /// <summary>
        /// 允许导出领用单
        /// </summary>
        public static bool LIMIT_GIVE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_GIVE_EXPORT); } }
        /// <summary>
        /// 允许导出发出商品单
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_SEND_EXPORT { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_SEND_EXPORT); } }
        /// <summary>
        /// 允许导出寄售销退单
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_BACK_EXPORT { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_BACK_EXPORT); } }
        /// <summary>
        /// 允许导出寄售变价单
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_CHANGE_PRICE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_CHANGE_PRICE_EXPORT); } }
        /// <summary>
        /// 允许导出寄售结算单
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_GATHERING_EXPORT { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_GATHERING_EXPORT); } }
        /// <summary>
        /// 允许导出基本单位
        /// </summary>
        public static bool LIMIT_PRICE_BASEINFO_EXPORT { get { return GetValue(OperatorLimit.LIMIT_PRICE_BASEINFO_EXPORT); } }
        /// <summary>
        /// 允许导出价格管理
        /// </summary>
        public static bool LIMIT_PRICE_RULE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_PRICE_RULE_EXPORT); } }
        /// <summary>
        /// 允许导出促销管理
        /// </summary>
        public static bool LIMIT_PRICE_PROMOTIONRULE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_PRICE_RULE_EXPORT); } }
        /// <summary>
        /// 允许导出零售退换单
        /// </summary>
        public static bool LIMIT_RETAIL_BACK_EXPORT { get { return GetValue(OperatorLimit.LIMIT_RETAIL_BACK_EXPORT); } }
        /// <summary>
        /// 允许导出调拨单
        /// </summary>
        public static bool LIMIT_SEND_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SEND_EXPORT); } }
        /// <summary>
        /// 允许导出调拨退换单
        /// </summary>
        public static bool LIMIT_SEND_BACK_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SEND_BACK_EXPORT); } }
        /// <summary>
        /// 允许导出组装拆卸设置
        /// </summary>
        public static bool LIMIT_COMBINATION_SET_EXPORT { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_SET_EXPORT); } }
        /// <summary>
        /// 允许导出组合销售订单
        /// </summary>
        public static bool LIMIT_COMBINATION_SALE_ORDER_EXPORT { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_SALE_ORDER_EXPORT); } }
        /// <summary>
        /// 允许导出组合销售单
        /// </summary>
        public static bool LIMIT_COMBINATION_SALE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_SALE_EXPORT); } }
        /// <summary>
        /// 允许导出组合退货单
        /// </summary>
        public static bool LIMIT_COMBINATION_SALE_BACK_EXPORT { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_SALE_BACK_EXPORT); } }
        /// <summary>
        /// 允许导出以旧换新单
        /// </summary>
        public static bool LIMIT_SALE_GOODS_EXCHANGE_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SALE_GOODS_EXCHANGE_EXPORT); } }
        /// <summary>
        /// 允许导入零售订单
        /// </summary>
        public static bool LIMIT_SALE_ORDER_IMPORT { get { return GetValue(OperatorLimit.LIMIT_SALE_ORDER_IMPORT); } }
        /// <summary>
        /// 允许导入批发单
        /// </summary>
        public static bool LIMIT_SALE_IMPORT { get { return GetValue(OperatorLimit.LIMIT_SALE_IMPORT); } }
        /// <summary>
        /// 允许导入零售退换单
        /// </summary>
        public static bool LIMIT_SALE_BACK_IMPORT { get { return GetValue(OperatorLimit.LIMIT_SALE_BACK_IMPORT); } }
        /// <summary>
        /// 允许导入发出商品单
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_SEND_IMPORT { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_SEND_IMPORT); } }
        /// <summary>
        /// 允许导入寄售结算单
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_GATHERING_IMPORT { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_GATHERING_IMPORT); } }
        /// <summary>
        /// 允许导入单位基础设置
        /// </summary>
        public static bool LIMIT_PRICE_BASEINFO_IMPORT { get { return GetValue(OperatorLimit.LIMIT_PRICE_BASEINFO_IMPORT); } }
        /// <summary>
        /// 允许导入调拨单
        /// </summary>
        public static bool LIMIT_SEND_IMPORT { get { return GetValue(OperatorLimit.LIMIT_SEND_IMPORT); } }
        /// <summary>
        /// 允许导入调拨退换单
        /// </summary>
        public static bool LIMIT_SEND_BACK_IMPORT { get { return GetValue(OperatorLimit.LIMIT_SEND_BACK_IMPORT); } }
        /// <summary>
        /// 允许变价单字段是否可修改
        /// </summary>
        public static bool LIMIT_PRICE_RESPONSE_MODIFY { get { return GetValue(OperatorLimit.LIMIT_PRICE_RESPONSE_MODIFY); } }
        /// <summary>
        /// 允许零售订单字段是否可修改
        /// </summary>
        public static bool LIMIT_SALE_ORDER_MODIFY { get { return GetValue(OperatorLimit.LIMIT_SALE_ORDER_MODIFY); } }
        /// <summary>
        /// 允许零售字段是否可修改
        /// </summary>
        public static bool LIMIT_RETAIL_MODIFY { get { return GetValue(OperatorLimit.LIMIT_RETAIL_MODIFY); } }
        /// <summary>
        /// 允许批发字段是否可修改
        /// </summary>
        public static bool LIMIT_SALE_MODIFY { get { return GetValue(OperatorLimit.LIMIT_SALE_MODIFY); } }
        /// <summary>
        /// 允许零售退换字段是否可修改
        /// </summary>
        public static bool LIMIT_SALE_BACK_MODIFY { get { return GetValue(OperatorLimit.LIMIT_SALE_BACK_MODIFY); } }
        /// <summary>
        /// 允许领用单字段是否可修改
        /// </summary>
        public static bool LIMIT_GIVE_MODIFY { get { return GetValue(OperatorLimit.LIMIT_GIVE_MODIFY); } }
        /// <summary>
        /// 允许发出商品单字段是否可修改
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_SEND_MODIFY { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_SEND_MODIFY); } }
        /// <summary>
        /// 允许寄售销退单字段是否可修改
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_BACK_MODIFY { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_BACK_MODIFY); } }
        /// <summary>
        /// 允许寄售变价单字段是否可修改
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_CHANGE_PRICE_MODIFY { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_CHANGE_PRICE_MODIFY); } }
        /// <summary>
        /// 允许寄售结算单字段是否可修改
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_GATHERING_MODIFY { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_GATHERING_MODIFY); } }
        /// <summary>
        /// 允许个性化配置窗口功能是否可修改
        /// </summary>
        public static bool LIMIT_DIYPEIZHI_MODIFY { get { return GetValue(OperatorLimit.LIMIT_DIYPEIZHI_MODIFY); } }
        /// <summary>
        /// 允许零售退换字段是否可修改
        /// </summary>
        public static bool LIMIT_RETAIL_BACK_MODIFY { get { return GetValue(OperatorLimit.LIMIT_RETAIL_BACK_MODIFY); } }
        /// <summary>
        /// 允许调拨单字段是否可修改
        /// </summary>
        public static bool LIMIT_SEND_MODIFY { get { return GetValue(OperatorLimit.LIMIT_SEND_MODIFY); } }
        /// <summary>
        /// 允许调拨退换字段是否可修改
        /// </summary>
        public static bool LIMIT_SEND_BACK_MODIFY { get { return GetValue(OperatorLimit.LIMIT_SEND_BACK_MODIFY); } }
        /// <summary>
        /// 允许组装拆卸设置字段是否可修改
        /// </summary>
        public static bool LIMIT_COMBINATION_SET_MODIFY { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_SET_MODIFY); } }
        /// <summary>
        /// 允许组合销售订单字段是否可修改
        /// </summary>
        public static bool LIMIT_COMBINATION_SALE_ORDER_MODIFY { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_SALE_ORDER_MODIFY); } }
        /// <summary>
        /// 允许组合销售单字段是否可修改
        /// </summary>
        public static bool LIMIT_COMBINATION_SALE_MODIFY { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_SALE_MODIFY); } }
        /// <summary>
        /// 允许组合退货单字段是否可修改
        /// </summary>
        public static bool LIMIT_COMBINATION_SALE_BACK_MODIFY { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_SALE_BACK_MODIFY); } }
        /// <summary>
        /// 允许以旧换新单字段是否可修改
        /// </summary>
        public static bool LIMIT_SALE_GOODS_EXCHANGE_MODIFY { get { return GetValue(OperatorLimit.LIMIT_SALE_GOODS_EXCHANGE_MODIFY); } }
        /// <summary>
        /// 允许查看变价单明细
        /// </summary>
        public static bool LIMIT_PRICE_RESPONSE_VIEW { get { return GetValue(OperatorLimit.LIMIT_PRICE_RESPONSE_VIEW); } }
        /// <summary>
        /// 允许查看零售订单明细
        /// </summary>
        public static bool LIMIT_SALE_ORDER_VIEW { get { return GetValue(OperatorLimit.LIMIT_SALE_ORDER_VIEW); } }
        /// <summary>
        /// 允许查看零售单明细
        /// </summary>
        public static bool LIMIT_RETAIL_VIEW { get { return GetValue(OperatorLimit.LIMIT_RETAIL_VIEW); } }
        /// <summary>
        /// 允许查看批发单明细
        /// </summary>
        public static bool LIMIT_SALE_VIEW { get { return GetValue(OperatorLimit.LIMIT_SALE_VIEW); } }
        /// <summary>
        /// 允许查看零售退换单明细
        /// </summary>
        public static bool LIMIT_SALE_BACK_VIEW { get { return GetValue(OperatorLimit.LIMIT_SALE_BACK_VIEW); } }
        /// <summary>
        /// 允许查看领用单明细
        /// </summary>
        public static bool LIMIT_GIVE_VIEW { get { return GetValue(OperatorLimit.LIMIT_GIVE_VIEW); } }
        /// <summary>
        /// 允许查看发出商品单明细
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_SEND_VIEW { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_SEND_VIEW); } }
        /// <summary>
        /// 允许查看寄售销退单明细
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_BACK_VIEW { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_BACK_VIEW); } }
        /// <summary>
        /// 允许查看寄售变价单明细
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_CHANGE_PRICE_VIEW { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_CHANGE_PRICE_VIEW); } }
        /// <summary>
        /// 允许查看寄售结算单明细
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_GATHERING_VIEW { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_GATHERING_VIEW); } }
        /// <summary>
        /// 允许查看个性化配置窗口功能
        /// </summary>
        public static bool LIMIT_DIYPEIZHI_VIEW { get { return GetValue(OperatorLimit.LIMIT_DIYPEIZHI_VIEW); } }
        /// <summary>
        /// 允许查看零售退换明细
        /// </summary>
        public static bool LIMIT_RETAIL_BACK_VIEW { get { return GetValue(OperatorLimit.LIMIT_RETAIL_BACK_VIEW); } }
        /// <summary>
        /// 允许查看调拨单明细
        /// </summary>
        public static bool LIMIT_SEND_VIEW { get { return GetValue(OperatorLimit.LIMIT_SEND_VIEW); } }
        /// <summary>
        /// 允许查看调拨退换明细
        /// </summary>
        public static bool LIMIT_SEND_BACK_VIEW { get { return GetValue(OperatorLimit.LIMIT_SEND_BACK_VIEW); } }
        /// <summary>
        /// 允许查看组装拆卸设置明细
        /// </summary>
        public static bool LIMIT_COMBINATION_SET_VIEW { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_SET_VIEW); } }
        /// <summary>
        /// 允许查看组装拆卸订单明细
        /// </summary>
        public static bool LIMIT_COMBINATION_ORDER_VIEW { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_ORDER_VIEW); } }
        /// <summary>
        /// 允许查看组合销售单明细
        /// </summary>
        public static bool LIMIT_COMBINATION_SALE_VIEW { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_SALE_VIEW); } }
        /// <summary>
        /// 允许查看组合退换明细
        /// </summary>
        public static bool LIMIT_COMBINATION_SALE_BACK_VIEW { get { return GetValue(OperatorLimit.LIMIT_COMBINATION_SALE_BACK_VIEW); } }
        /// <summary>
        /// 允许查看以旧换新明细
        /// </summary>
        public static bool LIMIT_SALE_GOODS_EXCHANGE_VIEW { get { return GetValue(OperatorLimit.LIMIT_SALE_GOODS_EXCHANGE_VIEW); } }
        /// <summary>
        /// 允许删除变价单
        /// </summary>
        public static bool LIMIT_PRICE_RESPONSE_DELETE { get { return GetValue(OperatorLimit.LIMIT_PRICE_RESPONSE_DELETE); } }
        /// <summary>
        /// 允许删除零售订单
        /// </summary>
        public static bool LIMIT_SALE_ORDER_DELETE { get { return GetValue(OperatorLimit.LIMIT_SALE_ORDER_DELETE); } }
        /// <summary>
        /// 允许删除零售单
        /// </summary>
        public static bool LIMIT_RETAIL_DELETE { get { return GetValue(OperatorLimit.LIMIT_RETAIL_DELETE); } }
        /// <summary>
        /// 允许删除批发单
        /// </summary>
        public static bool LIMIT_SALE_DELETE { get { return GetValue(OperatorLimit.LIMIT_SALE_DELETE); } }
        /// <summary>
        /// 允许删除零售退换单
        /// </summary>
        public static bool LIMIT_SALE_BACK_DELETE { get { return GetValue(OperatorLimit.LIMIT_SALE_BACK_DELETE); } }
        /// <summary>
        /// 允许删除领用单
        /// </summary>
        public static bool LIMIT_GIVE_DELETE { get { return GetValue(OperatorLimit.LIMIT_GIVE_DELETE); } }
        /// <summary>
        /// 允许删除发出商品单
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_SEND_DELETE { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_SEND_DELETE); } }
        /// <summary>
        /// 允许删除寄售销退单
        /// </summary>
        public static bool LIMIT_COMMISSION_SALE_BACK_DELETE { get { return GetValue(OperatorLimit.LIMIT_COMMISSION_SALE_BACK_DELETE); } }
        /// <summary>
        /// 允许修改单据种子数
        /// </summary>
        public static bool LIMIT_BILL_SEED_MODIFY { get { return GetValue(OperatorLimit.LIMIT_BILL_SEED_MODIFY); } }
        /// <summary>
        /// 往来单位字段名称修改权限
        /// </summary>
        public static bool LIMIT_ALLOW_MODIFYBTYPENAME { get { return GetValue(OperatorLimit.LIMIT_ALLOW_MODIFYBTYPENAME); } }
        /// <summary>
        /// 允许查看生态产品
        /// </summary>
        public static bool LIMIT_ECOLOGY_PRODUCT_SEARCH { get { return GetValue(OperatorLimit.LIMIT_ECOLOGY_PRODUCT_SEARCH); } }
        /// <summary>
        /// 允许新增生态产品
        /// </summary>
        public static bool LIMIT_ECOLOGY_PRODUCT_ADD { get { return GetValue(OperatorLimit.LIMIT_ECOLOGY_PRODUCT_ADD); } }
        /// <summary>
        /// 允许修改生态产品
        /// </summary>
        public static bool LIMIT_ECOLOGY_PRODUCT_MODIFY { get { return GetValue(OperatorLimit.LIMIT_ECOLOGY_PRODUCT_MODIFY); } }
        /// <summary>
        /// 允许删除生态产品
        /// </summary>
        public static bool LIMIT_ECOLOGY_PRODUCT_DELETE { get { return GetValue(OperatorLimit.LIMIT_ECOLOGY_PRODUCT_DELETE); } }
        /// <summary>
        /// 允许查看生态产品密码
        /// </summary>
        public static bool LIMIT_ECOLOGY_PRODUCT_PASSWORD { get { return GetValue(OperatorLimit.LIMIT_ECOLOGY_PRODUCT_PASSWORD); } }
        /// <summary>
        /// 生产齐套计算导出
        /// </summary>
        public static bool LIMIT_SELFMADE_COMPLETESET_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SELFMADE_COMPLETESET_EXPORT); } }
        /// <summary>
        /// 生产齐套计算打印
        /// </summary>
        public static bool LIMIT_SELFMADE_COMPLETESET_PRINT { get { return GetValue(OperatorLimit.LIMIT_SELFMADE_COMPLETESET_PRINT); } }
        /// <summary>
        /// 库存齐套计算导出
        /// </summary>
        public static bool LIMIT_STOCK_COMPLETESET_EXPORT { get { return GetValue(OperatorLimit.LIMIT_STOCK_COMPLETESET_EXPORT); } }
        /// <summary>
        /// 库存齐套计算打印
        /// </summary>
        public static bool LIMIT_STOCK_COMPLETESET_PRINT { get { return GetValue(OperatorLimit.LIMIT_STOCK_COMPLETESET_PRINT); } }
        /// <summary>
        /// 委外齐套计算导出
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_COMPLETESET_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_COMPLETESET_EXPORT); } }
        /// <summary>
        /// 委外齐套计算打印
        /// </summary>
        public static bool LIMIT_SUBCONTRACT_COMPLETESET_PRINT { get { return GetValue(OperatorLimit.LIMIT_SUBCONTRACT_COMPLETESET_PRINT); } }
        /// <summary>
        /// 费用分摊明细打印
        /// </summary>
        public static bool LIMIT_BILL_SHARE_DETAIL_PRINT { get { return GetValue(OperatorLimit.LIMIT_BILL_SHARE_DETAIL_PRINT); } }
        /// <summary>
        /// 费用分摊明细导出
        /// </summary>
        public static bool LIMIT_BILL_SHARE_DETAIL_EXPORT { get { return GetValue(OperatorLimit.LIMIT_BILL_SHARE_DETAIL_EXPORT); } }
        /// <summary>
        /// 费用分摊明细修改
        /// </summary>
        public static bool LIMIT_BILL_SHARE_DETAIL_MODIFY { get { return GetValue(OperatorLimit.LIMIT_BILL_SHARE_DETAIL_MODIFY); } }
        /// <summary>
        /// 现金银行流水打印
        /// </summary>
        public static bool LIMIT_ACCOUNT_CASHBANK_STREAM_REPORT_PRINT { get { return GetValue(OperatorLimit.LIMIT_ACCOUNT_CASHBANK_STREAM_REPORT_PRINT); } }
        /// <summary>
        /// 现金银行流水导出
        /// </summary>
        public static bool LIMIT_ACCOUNT_CASHBANK_STREAM_REPORT_EXPORT { get { return GetValue(OperatorLimit.LIMIT_ACCOUNT_CASHBANK_STREAM_REPORT_EXPORT); } }
        /// <summary>
        /// 现金银行流水明细查询
        /// </summary>
        public static bool LIMIT_ACCOUNT_CASHBANK_STREAM_DETAIL_SEARCH { get { return GetValue(OperatorLimit.LIMIT_ACCOUNT_CASHBANK_STREAM_DETAIL_SEARCH); } }
        /// <summary>
        /// 生产预估毛利单录入
        /// </summary>
        public static bool LIMIT_SELFMADEPROFIT_BILL { get { return GetValue(OperatorLimit.LIMIT_SELFMADEPROFIT_BILL); } }
        /// <summary>
        /// 生产预估毛利单查看
        /// </summary>
        public static bool LIMIT_SELFMADEPROFIT_VIEW { get { return GetValue(OperatorLimit.LIMIT_SELFMADEPROFIT_VIEW); } }
        /// <summary>
        /// 生产预估毛利单修改
        /// </summary>
        public static bool LIMIT_SELFMADEPROFIT_MODIFY { get { return GetValue(OperatorLimit.LIMIT_SELFMADEPROFIT_MODIFY); } }
        /// <summary>
        /// 生产预估毛利单删除
        /// </summary>
        public static bool LIMIT_SELFMADEPROFIT_DELETE { get { return GetValue(OperatorLimit.LIMIT_SELFMADEPROFIT_DELETE); } }
        /// <summary>
        /// 生产预估毛利单打印
        /// </summary>
        public static bool LIMIT_SELFMADEPROFIT_PRINT { get { return GetValue(OperatorLimit.LIMIT_SELFMADEPROFIT_PRINT); } }
        /// <summary>
        /// 生产预估毛利单导出
        /// </summary>
        public static bool LIMIT_SELFMADEPROFIT_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SELFMADEPROFIT_EXPORT); } }
        /// <summary>
        /// 生产预估毛利单审核
        /// </summary>
        public static bool LIMIT_AUDIT_SELFMADEPROFIT { get { return GetValue(OperatorLimit.LIMIT_AUDIT_SELFMADEPROFIT); } }
        /// <summary>
        /// 生产毛利预估查询打印
        /// </summary>
        public static bool LIMIT_SELFMADE_SELFMADEPROFIT_PRINT { get { return GetValue(OperatorLimit.LIMIT_SELFMADE_SELFMADEPROFIT_PRINT); } }
        /// <summary>
        /// 生产毛利预估查询导出
        /// </summary>
        public static bool LIMIT_SELFMADE_SELFMADEPROFIT_EXPORT { get { return GetValue(OperatorLimit.LIMIT_SELFMADE_SELFMADEPROFIT_EXPORT); } }
    }
}
