/*
 * Backs the page for adding or editing one currency. Initialize copies the page parameters into
 * the "obj" context map for the view. Save writes a posted record through the GP_SaveCurrency
 * procedure. HasSaveRight picks which limit flag gates a save, and Ac_CurrencyManner.DoUpdate also
 * calls it, so both save paths share the same add, modify or delete rule.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.AC_Currency.Action;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.Base.AC_Currency
{
    /// <summary>
    /// 添加货币
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(AC_CurrencyLimitValidator), AC_CurrencyPagePowerItem.SeePage)]
    public class Ac_CurrencyAdd : ParamsPagerController<Dtos.Ac_CurrencyAddDto>
    {
        public override void Initialize()
        {
            base.Initialize();

            IHashObject obj = new HashObject();
            obj["cid"] = this.pageParams.CId;
            obj["usercode"] = this.pageParams.UserCode;
            obj["fullname"] = this.pageParams.FullName;
            obj["rate"] = this.pageParams.Rate;
            obj["edittype"] = this.pageParams.EditType;
            obj["isuse"] = this.pageParams.IsUse;
            // For a nonzero CId, the isuse flag from the page parameters is replaced by the first
            // column of Fn_GetIsUse_Items(CId, 1), so the form shows the stored value rather than
            // the posted one.
            if (this.pageParams.CId != 0)
            {
                if (this.pageParams.CId.ToString() != "")
                {
                    using (var cc = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
                    {
                        obj["isuse"] = cc.ExecuteFirstRowSQL(string.Format(@"SELECT [dbo].Fn_GetIsUse_Items({0},1) ", this.pageParams.CId))[0];
                    }
                }
            }
            this.Context["title"] = "";
            // The title suffix is set only for a positive CId; a negative CId still runs the query
            // above but keeps the empty title.
            if (pageParams.CId > 0)
            {
                this.Context["title"] = "--修改";
            }
            this.Context["obj"] = obj;
            this.Context["basistype"] = this.pageParams.BasisType;
        }

        /// <summary>
        /// 保存货币所需的权限：type 3 删除（列表的 DeleteAll 这样传），cid 大于 0 修改，否则新增
        /// </summary>
        internal static bool HasSaveRight(IHashObject data)
        {
            // Type is checked before cid, so type 3 with cid 5 needs the delete right, type 0 with
            // cid 5 needs the modify right, and cid 0 needs the add right.
            return data.GetValue<int>("type") == 3 ? TelriDor.Web.Config.LimitSetting.LIMIT_CURRENCY_BASE_DELETE : data.GetValue<int>("cid") > 0 ? TelriDor.Web.Config.LimitSetting.LIMIT_CURRENCY_BASE_MODIFY : TelriDor.Web.Config.LimitSetting.LIMIT_CURRENCY_BASE_ADD;
        }

        [WebMethod]
        public string Save(HashObject data)
        {
            // Save reports its outcome as a string: empty on success, otherwise a message for the
            // caller to show. Procedure errors are logged and returned rather than thrown.
            if (!HasSaveRight(data))
            {
                return "没有操作权限";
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

                try
                {
                    CustomDapperExtensions.ExecuteReturnValueProcedure(cc, "GP_SaveCurrency", param);
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex.Message);
                    return ex.Message;
                }

                return "";
            }
        }

        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;
    }
}
