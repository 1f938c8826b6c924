/*
 * Backs the currency list page: Initialize puts a paged data source and the permission flags the
 * view uses into Context. Two web methods write through the same GP_SaveCurrency procedure as
 * Ac_CurrencyAdd.Save. DoUpdate saves one record under Ac_CurrencyAdd.HasSaveRight, while
 * DeleteAll runs the procedure with type 3 for each selected row and reports the rows that failed.
 * Unlike Save, both methods throw when the required right is missing.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using System.Data;
using Newtonsoft.Json.Linq;
using TelriDor.Web.Core.Pages;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.AC_Currency.Action;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script.UI;

namespace TelriDor.Web.BasicConfigModules.Base.AC_Currency
{
    /// <summary>
    /// 货币管理
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(AC_CurrencyLimitValidator), AC_CurrencyPagePowerItem.SeePage)]
    public class Ac_CurrencyManner : ParamsPagerController<Ac_CurrencyMannerPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["CurrencyList"] = new Ac_CurrencyMannerPagerDataSourceProvder(this.pageParams);
            this.Context["isUseEdit"] = TelriDor.Web.Config.LimitSetting.LIMIT_CURRENCY_BASE_MODIFY;
            // Import defaults to off and is switched on only in the foreign-currency branch;
            // editing always follows the modify right.
            this.Context["isImport"] = false;

            if (Config.UserConfigSetting.IsForeignCurrency)
            {
                this.Context["isUseAdd"] = TelriDor.Web.Config.LimitSetting.LIMIT_CURRENCY_BASE_ADD;
                this.Context["isUseDelete"] = TelriDor.Web.Config.LimitSetting.LIMIT_CURRENCY_BASE_DELETE;
                this.Context["isPrint"] = TelriDor.Web.Config.LimitSetting.LIMIT_CURRENCY_BASE_PRINT;
                this.Context["isExport"] = TelriDor.Web.Config.LimitSetting.LIMIT_CURRENCY_BASE_EXPORT;
                this.Context["isImport"] = TelriDor.Web.Config.LimitSetting.LIMIT_CURRENCY_BASE_IMPORT;
            }
            else
            {
                this.Context["isUseAdd"] = false;
                this.Context["isUseDelete"] = false;
                this.Context["isPrint"] = TelriDor.Web.Config.LimitSetting.LIMIT_CURRENCY_BASE_PRINT;
                this.Context["isExport"] = TelriDor.Web.Config.LimitSetting.LIMIT_CURRENCY_BASE_EXPORT;
            }
        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string id = base.InitConfigId(entity);
            // The id from the base call is replaced, so the method returns "Ac_CurrencyManner_0"
            // whatever the entity holds.
            id = "Ac_CurrencyManner";
            return string.Format("{0}_{1}", id, 0);
        }


        [WebMethod]
        public void DoUpdate(IHashObject data)
        {
            if (!Ac_CurrencyAdd.HasSaveRight(data))
            {
                throw new UnauthorizedAccessException("没有操作权限");
            }
            using (var cc = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@cid", data.GetValue<int>("cid"));
                param.Add("@usercode", data.GetValue<string>("usercode"));
                param.Add("@fullname", data.GetValue<string>("fullname"));
                param.Add("@rate", data.GetValue<decimal>("rate"));
                param.Add("@basistype", data.GetValue<int>("basistype"));
                param.Add("@type", data.GetValue<int>("type"));
                // Errors from the procedure propagate to the caller, unlike Ac_CurrencyAdd.Save,
                // which turns them into a returned message.
                CustomDapperExtensions.ExecuteReturnValueProcedure(cc, "GP_SaveCurrency", param);
            }
        }

        [WebMethod]
        public List<HashObject> DeleteAll(HashObjectList datalist)
        {
            // Only the delete right is checked here, since every row is sent with type 3 below.
            if (!TelriDor.Web.Config.LimitSetting.LIMIT_CURRENCY_BASE_DELETE)
            {
                throw new UnauthorizedAccessException("没有删除权限");
            }
            List<HashObject> errlist = new List<HashObject>();
            // One database context serves the whole loop; a failing row is caught and recorded, so
            // the remaining rows are still processed.
            using (var cc = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                foreach (IHashObject item in datalist)
                {
                    try
                    {
                        SqlDbParameters param = new SqlDbParameters();
                        param.Add("@cid", item.GetValue<int>("cid"));
                        param.Add("@usercode", item.GetValue<string>("usercode"));
                        param.Add("@fullname", item.GetValue<string>("fullname"));
                        param.Add("@rate", item.GetValue<decimal>("rate"));
                        param.Add("@basistype", item.GetValue<int>("basistype"));
                        // Type is fixed to 3 whatever the row carries, which is the value
                        // HasSaveRight treats as a delete.
                        param.Add("@type", 3);
                        CustomDapperExtensions.ExecuteReturnValueProcedure(cc, "GP_SaveCurrency", param);
                    }
                    catch (Exception ex)
                    {
                        HashObject hashObject = new HashObject();
                        hashObject["error"] = ex.Message;
                        hashObject["fullname"] = item.GetValue<string>("fullname");
                        errlist.Add(hashObject);
                    }
                }
            }

            // An empty list means every row went through; otherwise each entry pairs the error
            // message with the row's fullname, so two failures out of five rows give two entries.
            return errlist;
        }
    }
}
