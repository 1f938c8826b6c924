/*
 * Builds a page that shows two voucher sections. The first is the requested bill; the second is
 * the credence voucher that Main_MonthProc_ImportCost and Main_ListTable link to that bill.
 * Initialize reads the header of the requested bill into pageParams and Context. It then works on
 * the object returned by pageParams.Clone, so the second section can change bill number and type
 * while pageParams is never reassigned. When no link is found and the exchange page is shown, the
 * second section is emptied. Otherwise it is filled from WEB_VIEWACCOUNTINDEX and a second
 * AccountDataSource. GetBillAssist forwards print requests with the print type forced to 1.
 */
using Galbenia.Web;
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.DbConnection;
using System.Linq;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.UI.Credence.PageParam;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common;

namespace TelriDor.Web.CoreModules.UI.Credence
{
    public class AccountCredenceSelfMade : ParamsPagerController<AccountCredenceSelfMadeParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Unlike the one-argument version used by AccountCredence, GetAccountCredenceIndex
            // here leaves pageParams alone. The copy into pageParams is therefore done right
            // below.
            DataTable indexDataSource = GetAccountCredenceIndex(pageParams.BillNumberId, pageParams.BillType);
            if (indexDataSource != null && indexDataSource.Rows.Count > 0)
            {
                // BFullName and CFullName may be absent and then become an empty string. The other
                // columns are read without a check.
                pageParams.BFullName = indexDataSource.Columns.Contains("BFullName")
                    ? indexDataSource.Rows[0]["BFullName"].ToString()
                    : "";
                // The date becomes year, month and day joined by 年, 月 and 日. For example, month 5
                // and day 7 give 05月07日.
                pageParams.BillDate = Convert.ToDateTime(indexDataSource.Rows[0]["BillData"].ToString())
                    .ToString("yyyy年MM月dd日");

                pageParams.CFullName = indexDataSource.Columns.Contains("CFullName")
                    ? indexDataSource.Rows[0]["CFullName"].ToString()
                    : "";
                pageParams.Comment = indexDataSource.Rows[0]["Comment"].ToString();
                pageParams.DFullName = indexDataSource.Rows[0]["DFullName"].ToString();
                pageParams.EFullName = indexDataSource.Rows[0]["EFullName"].ToString();
            }

            // These assignments come after the copy above, so on a found row they carry the
            // database values rather than the request values.
            Context["billdata"] = pageParams.BillDate;
            Context["dfullname"] = pageParams.DFullName;
            Context["cfullname"] = pageParams.CFullName;
            Context["bfullname"] = pageParams.BFullName;
            Context["efullname"] = pageParams.EFullName;
            Context["billcode"] = pageParams.BillCode;
            Context["billtype"] = pageParams.BillType;
            Context["billnumberid"] = pageParams.BillNumberId;
            Context["printcount"] = pageParams.PrintCount;
            Context["LIMIT_Bacth_PRINT"] = LimitSetting.LIMIT_LICENCE_BILL_PRINT;
            Context["LIMIT_Bacth_EXPORT"] = LimitSetting.LIMIT_LICENCE_BILL_EXPORT;
            // The first grid is bound to pageParams itself.
            Context["list"] = new AccountDataSource(this.pageParams);
            Context["showexchangespage"] = pageParams.IsShowExChange;
            // Everything for the second section is set on this object, so the first section's
            // values stay as they are.
            AccountCredenceSelfMadeParam newpageparam = pageParams.Clone();
            // A bill number of 0 stands for no linked voucher until the lookup below finds one.
            // The type is fixed to the credence voucher type.
            newpageparam.BillNumberId = 0;
            newpageparam.BillType = (int)BillType.ACCOUNT_CREDENCE_VCHTYPE;
            // The inner join requires a Main_ListTable row with the same MonthProcID. ISNULL turns
            // a null CredenceBillNumberID into 0, so a null link and a missing link end up the
            // same.
            string str_SQL =
                "SELECT TOP 1 ISNULL(CredenceBillNumberID,0) AS CredenceBillNumberID FROM Main_MonthProc_ImportCost A INNER JOIN Main_ListTable B ON A.MonthProcID=B.MonthProcID WHERE A.BillNumberId=@BillNumberID AND A.BillType=@BillType";
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@BillNumberID", pageParams.BillNumberId);
            dbParams.Add("@BillType", pageParams.BillType);
            using (var connection = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                Galbenia.Web.Script.IHashObject hashObject = connection.SelectFirstRow(str_SQL, dbParams);
                // When no row comes back or the key is absent, the bill number stays 0.
                if (hashObject != null && hashObject.ContainsKey("credencebillnumberid"))
                {
                    newpageparam.BillNumberId = hashObject.GetValue<int>("credencebillnumberid", 0);
                }
                else
                {
                    newpageparam.BillNumberId = 0;
                }
            }

            // The second section is emptied only when both conditions hold: no link and
            // IsShowExChange true. With IsShowExChange false, the else branch still runs, and it
            // looks up bill number 0.
            if ((newpageparam.BillNumberId == 0 && this.pageParams.IsShowExChange))
            {
                Context["billdata1"] = string.Empty;
                Context["dfullname1"] = string.Empty;
                Context["cfullname1"] = string.Empty;
                Context["bfullname1"] = string.Empty;
                Context["efullname1"] = string.Empty;
                // An empty table replaces the data source, and showcostspage false tells the page
                // that the second section is absent.
                Context["list1"] = new DataTable();
                Context["showcostspage"] = false;
            }
            else
            {
                // This is read before the finance override below, so the second header always
                // describes the linked voucher, or bill 0.
                DataTable indexDataSource1 = GetAccountCredenceIndex(newpageparam.BillNumberId, newpageparam.BillType);
                if (TelriDor.Web.Config.UserConfigSetting.Finance)
                {
                    //适配预提费用后，查询的是本身
                    newpageparam.BillNumberId = this.pageParams.BillNumberId;
                    newpageparam.BillType = this.pageParams.BillType;
                    newpageparam.IsFrom = true;
                }
                // With no row, the second header keeps whatever the clone carried.
                if (indexDataSource1 != null && indexDataSource1.Rows.Count > 0)
                {
                    newpageparam.BFullName = indexDataSource1.Columns.Contains("BFullName")
                        ? indexDataSource1.Rows[0]["BFullName"].ToString()
                        : "";
                    newpageparam.BillDate = Convert.ToDateTime(indexDataSource1.Rows[0]["BillData"].ToString())
                        .ToString("yyyy年MM月dd日");
                    newpageparam.CFullName = indexDataSource1.Columns.Contains("CFullName")
                        ? indexDataSource1.Rows[0]["CFullName"].ToString()
                        : "";
                    newpageparam.Comment = indexDataSource1.Rows[0]["Comment"].ToString();
                    newpageparam.DFullName = indexDataSource1.Rows[0]["DFullName"].ToString();
                    newpageparam.EFullName = indexDataSource1.Rows[0]["EFullName"].ToString();
                }

                Context["billdata1"] = newpageparam.BillDate;
                Context["dfullname1"] = newpageparam.DFullName;
                Context["cfullname1"] = newpageparam.CFullName;
                Context["bfullname1"] = newpageparam.BFullName;
                Context["efullname1"] = newpageparam.EFullName;
                // The second grid reads newpageparam as it stands at this point, including any
                // finance override.
                Context["list1"] = new AccountDataSource(newpageparam);
                Context["showcostspage"] = true;
            }
        }

        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public DataTable GetAccountCredenceIndex(long billnumberid, int billtype)
        {
            // This returns the raw table, which may be empty, and changes no page state.
            // Initialize calls it once for each section.
            using (var connection = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                DataTable dt = new DataTable();
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@billNumberId", billnumberid);
                parameters.Add("@billType", billtype);
                dt = connection.QueryDataTable("WEB_VIEWACCOUNTINDEX", parameters, null, null, CommandType.StoredProcedure);
                return dt;
            }
        }

        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            var publicAppService = Resolve<IPublicAppService>();
            //统一凭证打印
            billAssist.PrintType = 1;
            return publicAppService.GetBillAssist(billAssist);

        }
    }
}
