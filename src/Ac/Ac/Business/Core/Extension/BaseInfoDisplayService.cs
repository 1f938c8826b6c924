/*
 * Fills display names, and optionally user codes, on entities from base-info records found by id.
 * Each SetFullName overload reads the id property named by one lambda and converts the ids to int
 * or long depending on where basType sits in the enum. It passes them to the matching GetItems
 * overload, which routes by basType to a resolved lookup service. The returned dictionary is then
 * used to write each entity's full-name property, and the user-code property when one is given, by
 * reflection.
 */
using Ac.IBusiness.Sys;
using Ac.Model.BaseInfo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Ac.Business.Core.Extension
{
    public static class BaseInfoDisplayService
    {
        /// <summary>
        /// 设置末级名称
        /// </summary>
        /// <typeparam name="T">需要赋值的实体对象类型</typeparam>
        /// <typeparam name="T1">Id类型</typeparam>
        /// <typeparam name="TValue">返回值类型</typeparam>
        /// <param name="target">需要赋值的实体对象</param>
        /// <param name="sourceLambda">Id对象Lambda</param>
        /// <param name="fullNameLambda">fullName赋值对象Lambda</param>
        /// <param name="basType">类型</param>
        /// <param name="userCodeLambda">userCode赋值对象Lambda</param>
        public static void SetFullName<T, T1, TValue>(this List<T> target, Expression<Func<T, T1>> sourceLambda
            , Expression<Func<T, TValue>> fullNameLambda, BasType basType = BasType.Etype, Expression<Func<T, TValue>> userCodeLambda = null)
        {
            // A null or empty list returns at once, so no lookup service is resolved.
            if (target == null || target.Any() == false)
            {
                return;
            }
            // Both lambdas must be plain member accesses such as x => x.Id; anything else (a
            // method call, a conversion) makes the whole call a no-op.
            if ((sourceLambda.Body is MemberExpression) == false || (fullNameLambda.Body is MemberExpression) == false)
            {
                return;
            }
            // Gathers every entity's id, duplicates included, so they can go to the lookup in one
            // batch.
            T1[] ids = target.Select(sourceLambda.Compile()).ToArray();
            PropertyInfo getProperty = ((sourceLambda.Body as MemberExpression).Member as PropertyInfo);//idProperty类型
            PropertyInfo setFullNameProperty = ((fullNameLambda.Body as MemberExpression).Member as PropertyInfo);
            PropertyInfo setUserCodeProperty = userCodeLambda == null ? null : ((userCodeLambda.Body as MemberExpression).Member as PropertyInfo);
            // A read-only full-name property makes the method return before any lookup is made.
            if (setFullNameProperty.CanWrite == false) return;
            dynamic dic;
            // Enum members ordered at or after AssetClass are looked up with long ids, and those
            // before it with int ids. Each id goes through ToString and Parse, so an id of 42
            // becomes "42" and then 42; a non-numeric text throws FormatException.
            if (basType >= BasType.AssetClass)
            {
                //long
                dic = BaseInfoDisplayService.GetItems(basType, Array.ConvertAll(ids, s => long.Parse(s.ToString())));
            }
            else
            {
                //int
                dic = BaseInfoDisplayService.GetItems(basType, Array.ConvertAll(ids, s => int.Parse(s.ToString())));
            }
            // If the lookup finds nothing, for example because basType has no case and GetItems
            // returns an empty dictionary, the method returns and existing names are left
            // untouched.
            if (dic.Count == 0) return;//非取不到数据
            // Once at least one record was found, any entity whose id is not in the dictionary
            // gets an empty string rather than keeping its old value.
            var defVal = string.Empty;//取不到赋默认值
            target.ForEach(x =>
            {
                // The key runs through dynamic binding against the int or long dictionary chosen
                // above, so T1's runtime type has to fit that key type for ContainsKey and the
                // indexer to bind.
                T1 key = (T1)getProperty.GetValue(x);
                setFullNameProperty.SetValue(x, (dic.ContainsKey(key) ? dic[key].FullName : defVal));
                if (setUserCodeProperty != null)
                {
                    // The user code follows the same rule as the name: the record's value if
                    // found, otherwise an empty string.
                    setUserCodeProperty.SetValue(x, (dic.ContainsKey(key) ? dic[key].UserCode : defVal));
                }
            });
        }

        /// <summary>
        /// 设置末级名称
        /// </summary>
        /// <typeparam name="T">需要赋值的实体对象类型</typeparam>
        /// <typeparam name="T1">Id类型</typeparam>
        /// <typeparam name="TValue">返回值类型</typeparam>
        /// <param name="target">需要赋值的实体对象</param>
        /// <param name="sourceLambda">Id对象Lambda</param>
        /// <param name="fullNameLambda">fullName赋值对象Lambda</param>
        /// <param name="basType">类型</param>
        /// <param name="userCodeLambda">userCode赋值对象Lambda</param>
        public static void SetFullName<T, T1, TValue>(this T target, Expression<Func<T, T1>> sourceLambda
            , Expression<Func<T, TValue>> fullNameLambda, BasType basType, Expression<Func<T, TValue>> userCodeLambda = null)
        {
            // Single-entity form of the list overload, with the same checks and the same
            // empty-string default.
            if (target == null)
            {
                return;
            }
            if ((sourceLambda.Body is MemberExpression) == false || (fullNameLambda.Body is MemberExpression) == false)
            {
                return;
            }
            // The id is read through the GetPropertyValue extension here, while the key for the
            // lookup below is read again by reflection.
            T1 id = target.GetPropertyValue(sourceLambda);
            PropertyInfo getProperty = ((sourceLambda.Body as MemberExpression).Member as PropertyInfo);//idProperty类型
            PropertyInfo setFullNameProperty = ((fullNameLambda.Body as MemberExpression).Member as PropertyInfo);
            PropertyInfo setUserCodeProperty = userCodeLambda == null ? null : ((userCodeLambda.Body as MemberExpression).Member as PropertyInfo);
            if (setFullNameProperty.CanWrite == false) return;
            dynamic dic;
            // The same enum-order split applies as in the list overload, but with a single id
            // passed to the params array.
            if (basType >= BasType.AssetClass)
            {
                //long
                dic = BaseInfoDisplayService.GetItems(basType, long.Parse(id.ToString()));
            }
            else
            {
                //int
                dic = BaseInfoDisplayService.GetItems(basType, int.Parse(id.ToString()));
            }
            // An empty result leaves the target unchanged.
            if (dic.Count == 0) return;//非取不到数据
            var defVal = string.Empty;//取不到赋默认值
            T1 key = (T1)getProperty.GetValue(target);
            setFullNameProperty.SetValue(target, (dic.ContainsKey(key) ? dic[key].FullName : defVal));
            if (setUserCodeProperty != null)
            {
                setUserCodeProperty.SetValue(target, (dic.ContainsKey(key) ? dic[key].UserCode : defVal));
            }
        }

        /// <summary>
        /// 获取基础资料
        /// </summary>
        public static Dictionary<int, BasInfo> GetItems(BasType basType, params int[] ids)
        {
            // The service is resolved from IocManager on every call, before the switch, even for
            // the cases that do not use it.
            var basFullNameService = IocManager.Resolve<IBasFullNameService>();
            switch (basType)
            {
                case BasType.Etype:
                    return basFullNameService.GetEtype(ids);
                case BasType.Ptype:
                    return basFullNameService.GetPtype(ids);
                case BasType.Btype:
                    return basFullNameService.GetBtype(ids);
                case BasType.Dtype:
                    return basFullNameService.GetDtype(ids);
                case BasType.Rtype:
                    return basFullNameService.GetRtype(ids);
                case BasType.Ktype:
                    return basFullNameService.GetKtype(ids);
                case BasType.Atype:
                    return basFullNameService.GetAtype(ids);
                case BasType.AtypeShortName:
                    // The short account name comes from a newly created VoucherService rather than
                    // from the resolved service.
                    return (new Bill.Voucher.VoucherService()).GetAccountFullNames(ids);
                case BasType.OtherInOutType:
                    return basFullNameService.GetOtBusinessType(ids);
                case BasType.Workshop:
                    return basFullNameService.GetWorkshop(ids);
                case BasType.AcItem:
                    return basFullNameService.GetAcItem(ids);
                case BasType.Currency:
                    return basFullNameService.GetCurrency(ids);
                case BasType.PtypeUnit:
                    return basFullNameService.GetPtypeUnit(ids);
                default:
                    // Any basType without a case here, including the long-keyed ones, yields an
                    // empty dictionary, which callers treat as "nothing found".
                    return new Dictionary<int, BasInfo>();
            }
        }

        /// <summary>
        /// 获取基础资料
        /// </summary>
        public static Dictionary<long, BasInfo> GetItems(BasType basType, params long[] ids)
        {
            // Each case resolves its own service, so nothing is resolved for an unhandled basType.
            switch (basType)
            {
                case BasType.AssetClass:
                    return IocManager.Resolve<IAssetFullNameService>().GetAssetClass(ids);
                case BasType.AssetChangeType:
                    return IocManager.Resolve<IAssetFullNameService>().GetAssetChangeType(ids);
                case BasType.AssetUseState:
                    return IocManager.Resolve<IAssetFullNameService>().GetAssetState(ids);
                case BasType.AssetAddress:
                    return IocManager.Resolve<IAssetFullNameService>().GetAssetAddress(ids);
                case BasType.AssetInfo:
                    return IocManager.Resolve<IAssetFullNameService>().GetAssetInfo(ids);
                case BasType.CashProject:
                    // Cash projects are long-keyed but are served by the base-info service rather
                    // than the asset service.
                    return IocManager.Resolve<IBasFullNameService>().GetCashProject(ids);
                default:
                    return new Dictionary<long, BasInfo>();
            }
        }
    }
}
