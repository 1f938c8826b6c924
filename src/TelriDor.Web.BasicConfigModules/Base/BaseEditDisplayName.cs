/*
 * Lists the display names of one kind (chosen by pageParams.Type) for editing, and saves edited
 * values back. Initialize loads the rows through GetRepLanguage and sets a permission flag; both
 * depend on the page-level Type. GetRepLanguage filters in two stages: hidden language ids in the
 * query, then setting-driven removals in memory. Save checks permission against each row's own
 * Type, then updates values inside one transaction. When any Ptype row is saved, it also hands the
 * price names to the price-name handler, then commits and reloads the CN language.
 */
using Galbenia.Web.Ajax;
using TelriDor.Repository.Entitys.Bas;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base
{
    public class BaseEditDisplayName : ParamsPagerController<BaseEditDisplayNamePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["title"] = "修改字段名称";
            Context["list"] = GetRepLanguage();
            // Only the Ptype (its price names) and Btype kinds can be allowed; each is switched on by its own limit
            // setting.
            Context["allow"] = GetAllow(pageParams.Type);
        }

        /// <summary>
        /// 权限获取
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private bool GetAllow(RepLanguageEnum type)
        {
            // Only Ptype and Btype map to a limit setting; any other kind falls through to false,
            // so its names can be listed but never saved.
            bool allow = false;
            switch (type)
            {
                case RepLanguageEnum.Ptype:
                    allow = LimitSetting.LIMIT_ALLOW_MODIFYPRICENAME;
                    break;
                case RepLanguageEnum.Btype:
                    allow = LimitSetting.LIMIT_ALLOW_MODIFYBTYPENAME;
                    break;
                default:
                    allow = false;
                    break;
            }
            return allow;
        }


        /// <summary>
        /// 获取字段信息
        /// </summary>
        /// <returns></returns>
        public List<RepLanguageDto> GetRepLanguage()
        {
            using (var db = this.IocResolver.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                // Keeps rows of the requested type whose Common2 is blank or not in NoVisLangIds,
                // ordered by Sort; a blank Common2 is always kept.
                var list = db.Queryable<RepLanguage>().Where(a => a.Type == pageParams.Type && (!pageParams.NoVisLangIds.Contains(a.Common2) || string.IsNullOrWhiteSpace(a.Common2))).OrderBy(a => a.Sort)
                    .Select(a => new RepLanguageDto
                    {
                        PlaceholderKey = a.PlaceholderKey,
                        SystemValue = a.SystemValue,
                        Type = a.Type,
						Value = a.Value,
                        Common1 = a.Common1,
                        Common2 = a.Common2            //商品属性显示隐藏
                    }).ToList();
                // This second stage runs in memory after the query, because the removals depend on
                // application settings rather than on columns.
                SpecialRepLanguage(pageParams.Type, list);
                return list;
            }
        }

        private void SpecialRepLanguage(RepLanguageEnum type, List<RepLanguageDto> repLanguages)
        {
            // For Btype, rows whose Common1 contains "btype" are dropped unless third-party
            // payment is in use.
            if (type == RepLanguageEnum.Btype && !UserConfigSetting.UsedThirdPartyPay)
            {
                repLanguages.RemoveAll(a => a.Common1.Contains("btype"));
            }
            // This check applies to every type: "selfmade" rows stay only when ProdcutClassify is
            // exactly "1".
            if (SysDataSetting.ProdcutClassify != "1")
            {
                repLanguages.RemoveAll(a => a.Common1.Contains("selfmade"));
            }
        }

        /// <summary>
        ///  修改 单据显示名称
        /// </summary>
        /// <param name="repLanguages">修改的字段显示名称</param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo Save(List<RepLanguageDto> repLanguages)
        {
            ResultInfo result = new ResultInfo();

            // A null list passes this check. Otherwise one null element or one row of a disallowed
            // type rejects the whole batch before the database is opened.
            if (repLanguages != null && repLanguages.Any(a => a == null || !GetAllow(a.Type)))
            {
                result.Code = "ERROR";
                result.Msg = "没有权限修改字段名称！";
                return result;
            }

            using (var db = this.IocResolver.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                // One transaction covers both the value updates and the price-name handling, so
                // they commit or roll back together.
                db.BeginTransaction();
                try
                {
                    string sql = "Update Sys_RepLanguage set Value=@Value where PlaceholderKey=@PlaceholderKey and type=@Type;";
                    // The statement runs against the whole list; a result of zero or less means no
                    // matching row was updated, and nothing is kept.
                    var insert = db.Execute(sql, repLanguages, db.Transaction);
                    if (insert <= 0)
                    {
                        db.Rollback();
                        result.Code = "ERROR";
                        result.Msg = "插入数据发生了未知的错误！";
                        return result;
                    }
                    #region 更新商品价格
                    // Price-name handling runs only when at least one row in the batch is of the
                    // Ptype kind.
                    if (repLanguages.Any(a=>a.Type == RepLanguageEnum.Ptype))
                    {
                        // Keys are the lowercased Common2 of rows whose Common1 is exactly
                        // "pricename". For example, Common2 "Price1" becomes key "price1". Two
                        // rows that lowercase to the same key make Add throw, which rolls
                        // everything back.
                        var priceDic = new Dictionary<string, string>();
                        //更新商品价格名称
                        repLanguages.Where(a => a.Common1 == "pricename").ToList().ForEach(a => { priceDic.Add(a.Common2.ToLower(), a.Value); });
                        
                        var priceNameSetUtils = Resolve<BillPublicService.Common.Dto.PrePrice.PriceNameSetUtils>();
                        // The same db context is passed in, and Commit only follows this call.
                        priceNameSetUtils.PriceChangeDisplayNameHandle(db, priceDic, 1);
                    }
                    #endregion

                    db.Commit();

                   // The language reload happens only after a successful commit.
                   Galbenia.Language.AppLanguage.InitLang("CN");
                    return result;
                }
                catch (Exception e)
                {
                    // Any exception from the update, the dictionary build or the price handler
                    // rolls back and returns the exception message as the error.
                    db.Rollback();

                    result.Code = "ERROR";
                    result.Msg = e.Message;
                    return result;
                }
            }
        }
    }

    /// <summary>
    /// 页面查询条件对象
    /// </summary>
    [Serializable]
    public class BaseEditDisplayNamePageParam : PageBaseParams
    {        
        /// <summary>
        /// 不可选择的语言
        /// </summary>
        public List<string> NoVisLangIds { get; set; }
        /// <summary>
        /// Type selects which rows GetRepLanguage lists and which limit setting GetAllow consults.
        /// </summary>
        public RepLanguageEnum Type { get; set; }

    }

    /// <summary>
    /// 用户返回对象
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class RepLanguageDto
    {
        public string SystemValue { get; set; }
        public RepLanguageEnum Type { get; set; }

        /// <summary>
        /// Together with Type, PlaceholderKey identifies the row that Save updates.
        /// </summary>
        public string PlaceholderKey { get; set; }
        /// <summary>
        /// Value is the only column Save writes.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Common1 acts as a category marker: the substrings "btype" and "selfmade" drive removal,
        /// and the exact value "pricename" marks price names.
        /// </summary>
        public string Common1 { get; set; }
        /// <summary>
        /// Common2 is matched against NoVisLangIds and, lowercased, becomes the price-name key.
        /// </summary>
        public string Common2 { get; set; }
    }
}
