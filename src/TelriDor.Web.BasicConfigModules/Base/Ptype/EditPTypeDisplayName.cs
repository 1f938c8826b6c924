/*
 * Lets a user rename display labels stored in Sys_RepLanguage rows of type 1. Initialize loads the
 * editable rows, hiding those whose Common2 is in the page's NoVisLangIds, and passes a permission
 * flag to the view. Save writes the new values in one transaction and hands the renamed price
 * labels to a price-name handler on the same connection. It then reloads the language cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using System.Data;
using Galbenia.Dependency;
using Galbenia.Language;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype;
using TelriDor.Web.BasicConfigModules.Application.Services.Ptype;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using JalviTec.ORM;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype
{
    public class PtypeEditDisplayName : ParamsPagerController<PtypeEditDisplayNamePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["title"] = "修改字段名称";
            Context["list"] = GetRepLanguage();
            Context["allow"] = LimitSetting.LIMIT_ALLOW_MODIFYPRICENAME;
        }

        public DataTable GetRepLanguage()
        {
            // The excluded ids are joined into one comma string and split back by dbo.f_split
            // inside the query, so ["a","b"] travels as "a,b". NoVisLangIds must not be null,
            // because String.Join throws on a null list.
            string sql = "select * from Sys_RepLanguage where type=1 and Common2 not in (select a from dbo.f_split(@vislangids,',')) Order By Id";
            using (var instance = IocResolver.Resolve<IDbContextFactory>().Create())
            {
                return instance.QueryDataTable(sql, new { vislangids = String.Join(",", pageParams.NoVisLangIds) });
            }
        }



        [WebMethod]
        public ResultInfo Save(List<RepLanguage> repLanguages)
        {

            var result = new ResultInfo();

           
            using (var instance = IocResolver.Resolve<IDbContextFactory>().Create())
            {
                instance.BeginTransaction();
                try
                {
                    string sql = "Update Sys_RepLanguage set Value=@Value where PlaceholderKey=@PlaceholderKey and type=1;";
                    // If the update reports zero or fewer affected rows, the transaction is rolled
                    // back and an error result is returned without touching price names.
                    if (instance.Execute(sql, repLanguages, instance.Transaction) <= 0)
                    {
                        instance.Rollback();
                        result.Code = "ERROR";
                        result.Msg = "插入数据发生了未知的错误！";
                        return result;
                    }
                    else
                    {
                       // Only entries whose Common1 is "pricename" are collected, keyed by
                       // lower-cased Common2. Two entries with the same key make Add throw, which
                       // lands in the catch and rolls everything back.
                       var priceDic = new Dictionary<string, string>();
                        repLanguages.Where(a => a.Common1 == "pricename").ToList().ForEach(a =>
                        {
                            priceDic.Add(a.Common2.ToLower(), a.Value);
                        });
                        this.Resolve<BillPublicService.Common.Dto.PrePrice.PriceNameSetUtils>().PriceChangeDisplayNameHandle(instance, priceDic, 1);
                    }
                    // The commit comes only after the price handler succeeds, and the "CN"
                    // language cache is reloaded afterwards so the new labels show.
                    instance.Commit();
                    AppLanguage.InitLang("CN");
                    return result;
                }
                catch (Exception e)
                {
                    instance.Rollback();
                    result.Code = "ERROR";
                    result.Msg = e.Message;
                    return result;
                }
            }

           
        }
    }

    [Serializable]
    public class PtypeEditDisplayNamePageParam : PageBaseParams
    {
        /// <summary>
        /// Common2 values that GetRepLanguage leaves out of the editable list.
        /// </summary>
        public List<string> NoVisLangIds { get; set; }
    }

    /// <summary>
    /// One label row. Save updates by PlaceholderKey and Value and uses Common1 and Common2 to pick
    /// out price names.
    /// </summary>
    public class RepLanguage
    {

        public string SystemValue { get; set; }
        public int Type { get; set; }
        public string PlaceholderKey { get; set; }

        public string Value { get; set; }
        public string Common1 { get; set; }
        public string Common2 { get; set; }


    }
}
