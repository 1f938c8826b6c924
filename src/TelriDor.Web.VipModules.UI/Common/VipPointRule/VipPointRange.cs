/*
 * Backs a page that holds one free-text explanation of the VIP points rule, stored in the Explain
 * column of Bas_VipPointRule. Initialize puts the stored text and a LimitSetting flag into the
 * page Context. The SaveRule web method replaces the stored text wholesale by deleting every row
 * and then inserting one.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.VipModules.UI.Common.VipPointRule
{
    [Serializable]
    public class VipPointRulePageParam : PageBaseParams
    {
        public VipPointRulePageParam()
        {
        }
    }
    public class VipPointRule : ParamsPagerController<VipPointRulePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["rule"] = GetJfSetRule();
            Context["IsVisibleOK"] = LimitSetting.LIMIT_VIP_JF_RULE_SET;
        }
        /// <summary>
        /// Only the first row returned is read. With no rows, or when the query throws (the error
        /// is logged), the empty string is returned, so the page never gets null.
        /// </summary>
        public string GetJfSetRule()
        {
            string sReturn = "";

            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    try
                    {
                        string sqlText = "SELECT Explain FROM Bas_VipPointRule";
                        DataTable dt = db.QueryDataTable(sqlText);
                        if (dt.Rows.Count > 0)
                            return dt.Rows[0]["Explain"].ToString();
                    }
                    catch (Exception ex)
                    {
                        base.Log.Log(LogLevel.Error, ex.Message, ex);
                    }
                }
            return sReturn;
        }

        [WebMethod]
        public string SaveRule(string rule)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    //先删除已经有的信息
                    db.Execute("DELETE FROM Bas_VipPointRule");
                    //然后再添加新的信息
                    var parameters = new SqlDbParameters();
                    parameters.Add("@explain", rule);
                    // The affected-row count picks the message: a positive count gives the success
                    // text and 0 gives the failure text. An exception anywhere, including in the
                    // delete, is logged and returns the error text instead of propagating.
                    var count = db.Execute("INSERT INTO Bas_VipPointRule(Explain) VALUES (@explain)", parameters);

                    if (count > 0)
                        return "积分规则说明设置成功!";
                    else
                        return "积分规则说明设置失败!";
                }
                catch (Exception ex)
                {
                    base.Log.Log(LogLevel.Error, ex.Message, ex);
                    return "积分规则说明设置异常!";
                }
            }
        }
    }
}
