/*
 * Backs a page for batch-editing the special unit price coefficients in VIP settings. Initialize
 * builds a points-rule choice string from the Bas_VipPointRuleSet rows and copies the product type
 * id, code and name from the page parameters into Context. SaveBathPriceData sends the client's
 * edited row, operation and values to the stored procedure Gp_nVipPriceUpdate and returns that
 * procedure's return value. getPriceTitleList maps each price field to its display name. Each
 * method opens and disposes its own database context.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using JalviTec.ORM;
using System.Linq;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.VipModules.UI.Report
{
    /// <summary>
    /// 特殊单元价格系数设置批量修改
    /// </summary>
    public class VipSpXxSetBatchEdit : ParamsPagerController<VipSpXxSetEditPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Element 1 of the returned pair is the joined "id=title" list. The argument is not
            // read by GetVipCardYhLx.
            string pjxx = GetVipCardYhLx("0")[1].ToString();
            // The fixed entries 9999 and 0 always come first, and the rules follow after a comma
            // only when there are any, so no stray comma appears. For example, rules (3,A) and
            // (5,B) give "9999=不积分,0=按卡类型,3=A,5=B".
            Context["returnString"] = pjxx == "" ? "9999=不积分,0=按卡类型" : "9999=不积分,0=按卡类型," + pjxx;
            Context["ptypeid"] = pageParams.TypeId;
            Context["usercode"] = pageParams.UserCode;
            Context["fullname"] = pageParams.FullName;
        }

        /// <summary>
        /// 获取优惠类型价格名称列表
        /// </summary>
        /// <param name="tid"></param>
        /// <returns></returns>
        public object[] GetVipCardYhLx(string tid)
        {
            // Keeps the value 1 when the rule table has no rows.
            int strType = 1;//默认会员系数
            string retValue = "";
            string retString = "";
            string strSql = "SELECT * FROM Bas_VipPointRuleSet ORDER BY Title";
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                DataTable dt = context.QueryDataTable(strSql, null, null, null, CommandType.Text);
                foreach (DataRow dr in dt.Rows)
                {
                    // retString is empty only while the first row is being read, so strType ends
                    // up as the id of the first rule in Title order.
                    if (retString == "")
                    {
                        strType = Convert.ToInt32(dr["id"]);
                    }
                    retString = retString + dr["id"].ToString() + "=" + dr["title"].ToString() + ",";
                }
                if (retString != "")
                {
                    // Drops the trailing comma. For example, "3=A,5=B," has length 8, and keeping
                    // 7 characters gives "3=A,5=B".
                    retValue = ApplicationUtil.Left(retString, retString.Length - 1);
                }
                return new object[] { strType, retValue };
            }
        }

        /// <summary>
        /// VIP设置批量修改:保存VIP设置批量修改的价格系数
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [WebMethod]
        public int SaveBathPriceData(HashObject obj)
        {
            int result = 0;
            try
            {
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters parms = new SqlDbParameters();
                    parms.Add("@OperatorID", SessionManager.EID);
                    // ptypeid, sOpear, sOpValue, sOldValue and jf are required: ToString on a
                    // missing value throws, and the catch below reports that throw as a save
                    // failure. usercode and fullname fall back to "".
                    parms.Add("@ParId", obj["ptypeid"].ToString());
                    parms.Add("@usercode", obj["usercode"] ?? "");
                    parms.Add("@fullname", obj["fullname"] ?? "");
                    parms.Add("@queryMode", 0);
                    parms.Add("@strRow", obj.GetValue<string>("sValue", ""));
                    parms.Add("@strGen", obj["sOpear"].ToString());
                    parms.Add("@strPriceValue", obj["sOpValue"].ToString());
                    parms.Add("@strOldValue", obj["sOldValue"].ToString());
                    parms.Add("@jf", obj["jf"].ToString());
                    result = context.ExecuteReturnValueProcedure("Gp_nVipPriceUpdate", parms);
                }
            }
            catch (Exception ex)
            {
                // The original exception is only logged. The caller receives a generic message
                // with no inner exception attached.
                Log.Log(TelriDor.LogLevel.Error, ex.Message, ex);
                throw new Exception("执行保存算法出错！");
            }

            return result;
        }

        /// <summary>
        ///  获取优惠类型价格名称列表
        /// </summary>
        /// <returns></returns>
        [WebMethod, NeedSyncProxy]
        public IHashObject getPriceTitleList()
        {
            string ePrice = "SELECT FiledName,SetName FROM Bas_PriceNameSet";
            HashObject hs = new HashObject();
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                IHashObjectList VipPriceTitleList = context.Select(ePrice, null);
                foreach (HashObject VipPriceTitle in VipPriceTitleList)
                {
                    // Keys are lower-cased, so callers look up price names by the lower-case field
                    // name.
                    hs.Add(VipPriceTitle.GetValue<string>("filedname").ToLower(), VipPriceTitle.GetValue<string>("setname"));
                }
                return hs;
            }
        }

    }
}
